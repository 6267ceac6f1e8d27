using System;
using System.Text;
using System.Collections;

using oz.dm.meta;
using oz.framework.db;
using OZParser = ztjZ;
using OZNode = SimpleNode;
using OZIdentifierNode = z1hZ;
using OZInterpretException = Error;

class OZAssignNode : OZNode
{
    public OZAssignNode(int _id) : base(_id) { }
    public OZAssignNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        // The right-hand side is evaluated and popped before the target child is checked, so its
        // side effects happen even when the target is not an identifier.
        JJTGetChild(1).Interpret();
        Object rValue = OZGlobal.OperandStack.Pop();

        String symbol;
        OZIdentifierNode currentNode;
        try
        {
            currentNode = (OZIdentifierNode)JJTGetChild(0);
        }
        catch (InvalidCastException)
        {
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":illegal context error occured while type casting: " + rValue);
        }
        symbol = currentNode.Name;
        Hashtable vtable;

        if (currentNode is OZGlobalVariableNode)
            vtable = OZGlobal.GlobalSymbols;
        else
            vtable = OZGlobal.LocalSymbols;

        //variable assignment
        if ((currentNode = (OZIdentifierNode)vtable[symbol]) != null)
        {
            try
            {
                switch (currentNode.DataKind)
                {
                    case 1:
                    case 51:
                        if (rValue is bool)
                            currentNode.Value = rValue;
                        else if (rValue is Int32)
                            currentNode.Value = ((int)rValue != 0);
                        else if (rValue is Double)
                            currentNode.Value = ((double)rValue != 0);
                        else if (rValue is String)
                            currentNode.Value = Convert.ToBoolean(rValue);
                        else
                        {
                            if (rValue is OZNull) //null
                                throw new OZInterpretException(line, column, 2, OZGlobal.Name + ": 'null' value assignment is illegal");
                            else
                                throw new OZInterpretException(line, column, 2, OZGlobal.Name + ": illegal type conversion '" + Type(rValue) + "' to BOOL");
                        }
                        break;
                    case 2:
                    case 52:
                        if (rValue is bool)
                            currentNode.Value = (((bool)rValue) ? 1 : 0);
                        else if (rValue is Int32)
                            currentNode.Value = rValue;
                        else if (rValue is Double)
                            currentNode.Value = (int)(double)rValue;
                        else if (rValue is String)
                            currentNode.Value = Convert.ToInt32(rValue);
                        else
                            throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":illegal type conversion '" + Type(rValue) + "' to INT");

                        break;
                    case 3:
                    case 53:
                        if (rValue is bool)
                            currentNode.Value = ((((bool)rValue) ? 1d : 0d));
                        else if (rValue is Int32)
                            currentNode.Value = (double)(int)rValue;
                        else if (rValue is Double)
                            currentNode.Value = rValue;
                        else if (rValue is String)
                            currentNode.Value = Convert.ToDouble(rValue);
                        else
                        {
                            if (rValue is OZNull) //null
                                throw new OZInterpretException(line, column, 2, OZGlobal.Name + ": 'null' value assignment is illegal");
                            else
                                throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":illegal type conversion '" + Type(rValue) + "' to DOUBLE");
                        }
                        break;
                    case 4:
                    case 54:
                        if (rValue is Int32)
                            currentNode.Value = Convert.ToString(rValue);
                        else if (rValue is Double)
                            currentNode.Value = Convert.ToString(rValue);
                        else if (rValue is String)
                            currentNode.Value = rValue;
                        else if (rValue is bool)
                            currentNode.Value = ((bool)rValue) ? "true" : "false";
                        else if (rValue is DateTime)
                            currentNode.Value = (DateTime)rValue;
                        else
                        {
                            if (rValue is OZNull) //null
                                throw new OZInterpretException(line, column, 2, OZGlobal.Name + ": 'null' value assignment is illegal");
                            else
                                throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":illegal type conversion '" + Type(rValue) + "' to STRING");
                        }
                        break;
                    case 5:
                    case 55:
                        if (rValue is DateTime)
                            currentNode.Value = (DateTime)rValue;
                        else
                        {
                            if (rValue is OZNull) //null
                                throw new OZInterpretException(line, column, 2, OZGlobal.Name + ": 'null' value assignment is illegal");
                            else
                                throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":illegal type conversion '" + Type(rValue) + "' to Date.");
                        }
                        break;
                }

                // Writes the same node back under its symbol. The table entry stays that node, now
                // holding the converted Value.
                vtable[symbol] = currentNode;
            }
            catch (Exception e)
            {
                // Every exception from the conversion above lands here, including the interpreter
                // exceptions thrown for null or unsupported types. It is replaced by a message
                // chosen only by the declared kind, so for kinds 2, 3, 52 and 53 the text always
                // speaks of a string.
                switch (currentNode.DataKind)
                {
                    case 3:
                    case 53:
                        throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":string is not a DOUBLE type number representation or excess the representaion limit.\n" +
                            "sym: [" + symbol + "] <= val :[" + rValue + "]");

                    case 2:
                    case 52:
                        throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":string is not a INT type number representation or excess the representaion limit.\n" +
                            "sym: [" + symbol + "] <= val: [" + rValue + "]");
                    default:
                        Console.WriteLine(e);
                        throw new OZInterpretException(line, column, 2, OZGlobal.Name + ": unknown error occured while type casting: sym: [" + symbol + "] <= val: [" + rValue + "]");
                }
            }
        }
        else
        {
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":undefied L-value symbol : "
                    + symbol + "[" + rValue + "]");
        }

    }

    private String Type(Object _obj)
    {
        if (_obj is int) return "int";
        else if (_obj is bool) return "bool";
        else if (_obj is double) return "double";
        else if (_obj is String) return "string";
        else if (_obj is DateTime) return "Date";
        else if (_obj is OZNull) return "null";
        else return "unknown";
    }
}

class OZGlobalVariableNode : OZIdentifierNode
{
    public String Qualifier;
    public OZGlobalVariableNode(int _id) : base(_id) { }
    public OZGlobalVariableNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        // Pushes the Value stored in the global table entry, not this node's own Value.
        OZGlobalVariableNode currentNode = (OZGlobalVariableNode)OZGlobal.GlobalSymbols[Name];
        if (currentNode == null)
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":undefined global symbol : " + Name);

        OZGlobal.OperandStack.Push(currentNode.Value);
    }

}

/// <summary>
/// Data type to represent null value
/// </summary>
class OZNull
{
    public OZNull()
    {
    }
    public override String ToString()
    {
        return "null";
    }
}

class OZBitAndNode : OZNode
{

    public OZBitAndNode(int _id) : base(_id) { }
    public OZBitAndNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        /** check type */
        JJTGetChild(0).Interpret();
        JJTGetChild(1).Interpret();

        // Two pops give the right operand first, so v2 is the left operand.
        Object v1 = OZGlobal.OperandStack.Pop();
        Object v2 = OZGlobal.OperandStack.Pop();

        if (v2 is Int32 && v1 is Int32)
            OZGlobal.OperandStack.Push((Int32)v2 & (Int32)v1);
        else
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":Bitwise AND must got integer argument",
            v2, " & ", v1);
    }
}

class OZBitComplementNode : OZNode
{

    public OZBitComplementNode(int _id) : base(_id) { }
    public OZBitComplementNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        /** check type */
        JJTGetChild(0).Interpret();
        Object v1 = OZGlobal.OperandStack.Pop();
        if (v1 is Int32)
            OZGlobal.OperandStack.Push(~(Int32)v1);
        else
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":Bitwise COMPLEMENT must got integer argument");
    }
}

class OZBitOrNode : OZNode
{

    public OZBitOrNode(int _id) : base(_id) { }
    public OZBitOrNode(OZParser _parser, int _id) : base(_parser, _id) { }
    public override void Interpret()
    {
        JJTGetChild(0).Interpret();
        JJTGetChild(1).Interpret();

        Object v1 = OZGlobal.OperandStack.Pop();
        Object v2 = OZGlobal.OperandStack.Pop();

        if (v2 is Int32 && v1 is Int32)
            OZGlobal.OperandStack.Push(((Int32)v2) | ((Int32)v1));
        else
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":Bitwise OR must got integer argument",
            v2, " | ", v1);
    }
}

class OZBitXorNode : OZNode
{
    public OZBitXorNode(int _id) : base(_id) { }
    public OZBitXorNode(OZParser _parser, int _id) : base(_parser, _id) { }
    public override void Interpret()
    {
        JJTGetChild(0).Interpret();
        JJTGetChild(1).Interpret();

        Object v1 = OZGlobal.OperandStack.Pop();
        Object v2 = OZGlobal.OperandStack.Pop();

        if (v2 is Int32 && v1 is Int32)
            OZGlobal.OperandStack.Push(((Int32)v2) ^ ((Int32)v1));
        else
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":Bitwise XOR must got integer argument",
            v2, " ^ ", v1);
    }
}

class OZBlockNode : OZNode
{
    public OZBlockNode(int _id) : base(_id) { }
    public OZBlockNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        // Children run in order and leave on the stack whatever they push.
        int max = JJTGetNumChildren();
        for (int i = 0; i < max; i++)
            JJTGetChild(i).Interpret();
    }
}

class OZBoolCastNode : OZNode
{
    public OZBoolCastNode(int _id) : base(_id) { }
    public OZBoolCastNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        JJTGetChild(0).Interpret();
        Object v1 = OZGlobal.OperandStack.Pop();
        if (v1 is bool)
            OZGlobal.OperandStack.Push((bool)v1);
        else if (v1 is Int32)
            OZGlobal.OperandStack.Push(((int)v1 != 0));
        else if (v1 is Double)
            OZGlobal.OperandStack.Push(((int)(double)v1 != 0));
        else if (v1 is String)
            OZGlobal.OperandStack.Push(((String)v1).ToUpper().Equals("TRUE"));
        else
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":illegal type conversion 'unknown' to BOOL");

    }
}

class OZDoubleCastNode : OZNode
{

    public OZDoubleCastNode(int _id) : base(_id) { }
    public OZDoubleCastNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        JJTGetChild(0).Interpret();
        Object v1 = OZGlobal.OperandStack.Pop();
        if (v1 is bool)
            OZGlobal.OperandStack.Push(((bool)v1) ? 1d : 0);
        else if (v1 is Int32)
            OZGlobal.OperandStack.Push((double)(int)v1);
        else if (v1 is Double)
            OZGlobal.OperandStack.Push(v1);
        else if (v1 is String)
            OZGlobal.OperandStack.Push(Convert.ToDouble(v1));
        else
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":illegal type conversion 'unknown' to DOUBLE");
    }

}

class OZIntCastNode : OZNode
{
    public OZIntCastNode(int _id) : base(_id) { }
    public OZIntCastNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        JJTGetChild(0).Interpret();
        Object v1 = OZGlobal.OperandStack.Pop();
        if (v1 is bool)
            OZGlobal.OperandStack.Push(((bool)v1) ? 1 : 0);
        else if (v1 is Int32)
            OZGlobal.OperandStack.Push(v1);
        else if (v1 is Double)
            OZGlobal.OperandStack.Push((int)(double)v1);
        else if (v1 is String)
        {
            try
            {
                OZGlobal.OperandStack.Push(Int32.Parse((String)v1));
            }
            catch (FormatException)
            {
                try
                {
                    // The fallback for text that is not a plain integer adds 0.5 and then
                    // truncates toward zero. So "3.7" gives 4 and "3.2" gives 3, but "-3.7" gives
                    // -3. An OverflowException from Int32.Parse is not a FormatException, so it
                    // escapes both handlers.
                    OZGlobal.OperandStack.Push((int)(Double.Parse((String)v1) + 0.5));
                }
                catch (FormatException)
                {
                    throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":illegal type conversion not a number representation: " + v1);
                }
            }
        }
        else
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":illegal type conversion 'unknown' to INT");
    }
}

class OZStringCastNode : OZNode
{
    public OZStringCastNode(int _id) : base(_id) { }
    public OZStringCastNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        JJTGetChild(0).Interpret();
        Object v1 = OZGlobal.OperandStack.Pop();
        if (v1 is bool)
            OZGlobal.OperandStack.Push(((bool)v1) ? "true" : "false");
        else if (v1 is Int32)
            OZGlobal.OperandStack.Push(((int)v1).ToString());
        else if (v1 is Double)
            OZGlobal.OperandStack.Push(((double)v1).ToString("G"));
        else if (v1 is DateTime)
            OZGlobal.OperandStack.Push(((DateTime)v1).ToString());
        else if (v1 is String)
            OZGlobal.OperandStack.Push((String)v1);
        else
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":illegal type conversion 'unknown' to STRING");

    }

}

class OZStatementListNode : OZNode
{
    public OZStatementListNode(int _id) : base(_id) { }
    public OZStatementListNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        int max = JJTGetNumChildren();
        for (int i = 0; i < max; i++)
            JJTGetChild(i).Interpret();

    }
}


class OZNoOpNode : OZNode
{
    internal String Label;
    internal String Alias;

    public OZNoOpNode(int _id) : base(_id) { }
    public OZNoOpNode(OZParser _parser, int _id) : base(_parser, _id) { }

    /// <summary>
    /// Does nothing and pushes nothing, so a parent must not pop a value for it.
    /// </summary>
    public override void Interpret()
    { }
}

class OZDateAddNode : OZNode
{
    public OZDateAddNode(int _id) : base(_id) { }
    public OZDateAddNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        int intResult = 0;
        JJTGetChild(0).Interpret();
        DateTime DATEValue;

        Object Object1 = OZGlobal.OperandStack.Pop();
        if (!(Object1 is DateTime))
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + ": dateAdd: 1st argument must be 'Date' type: '" + Object1 + "'");
        DATEValue = ((DateTime)Object1);

        JJTGetChild(1).Interpret();
        Object Object2 = OZGlobal.OperandStack.Pop();
        // Only an int day count is accepted, and a negative count moves back. A result outside the
        // DateTime range throws ArgumentOutOfRangeException from AddDays.
        if (!(Object2 is Int32))
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + ": dateAdd: 2nd argument must be <day amount> integer: '" + Object2 + "'");
        intResult = ((int)Object2);

        OZGlobal.OperandStack.Push(DATEValue.AddDays(intResult));
    }

}

class OZDateIntervalNode : OZNode
{
    public OZDateIntervalNode(int _id) : base(_id) { }
    public OZDateIntervalNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        JJTGetChild(0).Interpret();
        DateTime DATE1, DATE2, HIDATE, LODATE;
        int intValue, intResult;

        Object Object1 = OZGlobal.OperandStack.Pop();
        if (!(Object1 is DateTime))
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + ": dateInterval: 1st argument must be 'Date' type: '" + Object1 + "'");
        DATE1 = ((DateTime)Object1);

        JJTGetChild(1).Interpret();
        Object Object2 = OZGlobal.OperandStack.Pop();
        if (!(Object2 is DateTime))
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + ": dateInterval: 2nd argument must be 'Date' type: '" + Object2 + "'");
        DATE2 = ((DateTime)Object2);

        // The sign is +1 when the second date is later and -1 otherwise. Two times on the same day
        // give 0 whichever way they compare.
        if (DATE2 > DATE1)
        {
            intValue = 1;
            HIDATE = DATE2;
            LODATE = DATE1;
        }
        else
        {
            intValue = -1;
            HIDATE = DATE1;
            LODATE = DATE2;
        }

        intResult = 0;
        // Counts whole calendar days by stepping the earlier date forward one day at a time, so
        // time of day is ignored and the cost grows with the gap. From the 28th to the 3rd of the
        // next month in a 31-day month gives 6, and the same calendar day gives 0.
        while (!(
                        (HIDATE.Year == LODATE.Year) &&
                        (HIDATE.Month == LODATE.Month) &&
                        (HIDATE.Day == LODATE.Day)
                        ))
        {
            LODATE = LODATE.AddDays(1);
            intResult += 1;
        }

        OZGlobal.OperandStack.Push(intValue * intResult);
    }
}

class OZDateRollNode : OZNode
{
    private const int IDX_ADD = 3;
    private const int IDX_DAY = 2;
    private const int IDX_MONTH = 1;
    private const int IDX_YEAR = 0;
    public String FunctionName;

    public OZDateRollNode(int _id) : base(_id) { }
    public OZDateRollNode(OZParser _parser, int _id) : base(_parser, _id) { }

    public override void Interpret()
    {
        int i;
        int[] intValues = new int[4];

        for (i = 0; i < 4; i++)
        {
            JJTGetChild(i).Interpret();
            Object Object = OZGlobal.OperandStack.Pop();

            if (!(Object is Int32))
                throw new OZInterpretException(line, column, 2, OZGlobal.Name + ": dateRollAndGet: " + i + "th argument must be integer: '" + Object + "'");
            intValues[i] = ((int)Object);
        }

        // The children are year, month, day and a day offset, in that order. An invalid year,
        // month or day makes the DateTime constructor throw ArgumentOutOfRangeException, which is
        // not wrapped.
        DateTime DATE = new DateTime(intValues[0], intValues[1], intValues[2]);
        DATE = DATE.AddDays(intValues[3]);
        int intResult = 0;

        // The result is chosen by the length of FunctionName and its fourth character. A
        // three-character name gives the day of month. 'o' gives the day of week with Sunday as 0.
        // 't' gives the month and 'r' the year, while 's' and any other character leave 0.
        if (FunctionName.Length == 3)
            intResult = DATE.Day;
        else
        {
            switch (FunctionName[3])
            {
                case 's':
                    break;
                case 'o':
                    intResult = (int)DATE.DayOfWeek;
                    break;
                case 't':
                    intResult = DATE.Month;
                    break;
                case 'r':
                    intResult = DATE.Year;
                    break;
            }
        }

        OZGlobal.OperandStack.Push(intResult);
    }
}

class OZDataSetFieldNode : OZNode
{
    internal string DataSetName;
    internal string FieldName;
    internal bool onlyDATA;
    internal string Name;
    internal String Alias;
    internal DataType DataKind;

    public static String[] SplitDSetFieldName(String _src)
    {
        String[] rst = new String[2];
        int idx = _src.IndexOf('.');
        // A dot at index 0 or no dot at all gives a null data set name and the whole text as the
        // field. Only the first dot splits, so "a.b.c" gives "a" and "b.c".
        if (idx > 0)
        {
            rst[0] = _src.Substring(0, idx);
            rst[1] = _src.Substring(idx + 1);
        }
        else
        {
            rst[0] = null;
            rst[1] = _src;
        }
        return rst;
    }

    /**
         * カッコで括られてない、DataSet.Fieldが検知されたらこれをかます。
         * _sa：カッコで括られた部分をリスト化した文字列配列。
         * _datasetName：DataSetの名称。
         * _fieldName：Field名。
         */
    public static bool CheckDSetFieldName(String[] _sa, String _odiKey, String _datasetName, String _fieldName)
    {
        bool rtn = false;

        // リストが未定義ならtrue
        if (_sa == null)
        {
            return true;
        }

        // 値がnullならば""処理
        if (_odiKey == null)
        {
            _odiKey = "";
        }
        if (_datasetName == null)
        {
            _datasetName = "";
        }
        if (_fieldName == null)
        {
            _fieldName = "";
        }

        int i;
        // The three parts are joined with no separator, so "ab" + "c" and "a" + "bc" match the
        // same entry. Equals is ordinal and case-sensitive, and a null element in _sa throws.
        String dsetField = _odiKey + _datasetName + _fieldName;

        // ループ処理
        for (i = 0; i < _sa.Length; i++)
        {
            if (_sa[i].Equals(dsetField))
            {
                rtn = true;
                break;
            }
        }
        return rtn;
    }

    public OZDataSetFieldNode(int _id) : base(_id) { }
    public OZDataSetFieldNode(OZParser _parser, int _id) : base(_parser, _id) { }
    public override void Interpret()
    {
        String szResult;
        OZDataSet DataSet;
        OZField dataField;
        // With no selected data set the field is looked up by DataSetName in the data source. With
        // one selected, DataSetName is ignored and only FieldName is used. Both paths overwrite
        // DataKind on each call.
        if (OZGlobal.SelectedDataSet == null)
        { //selected DataSet == null
            DataSet = OZGlobal.DataSource.GetDataSet(DataSetName);
            if (DataSet == null)
                throw new OZInterpretException(line, column, 3, "unknown table or table is null: " + DataSetName);
            dataField = DataSet.GetField(FieldName);
            if (dataField == null)
                throw new OZInterpretException(line, column, 3, "unknown field or field is null[OZField]: " + FieldName);
            try
            {
                DataKind = dataField.FieldType;
                szResult = dataField.GetString();
            }
            catch (OZFieldException e)
            {
                throw new OZInterpretException(line, column, 3, e.Message);
            }
            OZGlobal.OperandStack.Push(OZIdentifierNode.GetData(OZGlobal.Name, FieldName, szResult, DataKind, line, column, null, dataField));
            return;
        }

        OZContextField hcField = OZGlobal.SelectedDataSet.GetField(FieldName);
        if (hcField == null)
            throw new OZInterpretException(line, column, 3, "unknown field of field is null[hc.Field]: " + FieldName);

        DataKind = hcField.DataType;
        szResult = hcField.GetString();

        OZGlobal.OperandStack.Push(OZIdentifierNode.GetData(OZGlobal.Name, FieldName, szResult, DataKind, line, column, hcField, null));
        return;
    }

}

class OZDivideNode : OZNode
{
    public OZDivideNode(int _id) : base(_id) { }
    public OZDivideNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        /** check type */
        JJTGetChild(0).Interpret();
        JJTGetChild(1).Interpret();

        Object v1 = OZGlobal.OperandStack.Pop();
        Object v2 = OZGlobal.OperandStack.Pop();

        if (v2 is Int32)
        {
            if (v1 is Int32)
            {
                // The right operand is popped first because the left child pushed first. Int by
                // int division truncates toward zero, so -7 / 2 gives -3, and a zero divisor
                // throws DivideByZeroException, which is not wrapped here.
                OZGlobal.OperandStack.Push((Int32)v2 / (Int32)v1);
                return;
            }
            else if (v1 is Double)
            {
                OZGlobal.OperandStack.Push((Int32)v2 / (Double)v1);
                return;
            }
            else if (v1 is bool)
            {
                OZGlobal.OperandStack.Push((Int32)v2 / (((bool)v1) ? 1 : 0));
                return;
            }
            else if (v1 is String)
                throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":division with string! ", v2, " / ", v1);
        }
        else if (v2 is Double)
        {
            if (v1 is Int32)
            {
                OZGlobal.OperandStack.Push((Double)v2 / (Int32)v1);
                return;
            }
            else if (v1 is Double)
            {
                OZGlobal.OperandStack.Push((Double)((Double)v2 / (Double)v1));
                return;
            }
            else if (v1 is bool)
            {
                // A double divided by false is double division by zero and gives infinity or NaN,
                // not an exception.
                OZGlobal.OperandStack.Push((Double)((Double)v2 / (((bool)v1) ? 1 : 0)));
                return;
            }
            else if (v1 is String)
                throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":division with string! ", v2, " / ", v1);
        }
        else if (v2 is bool)
        {
            if (v1 is Int32)
            {
                OZGlobal.OperandStack.Push(((bool)v2 ? 1 : 0) / (Int32)v1);
                return;
            }
            else if (v1 is Double)
            {
                OZGlobal.OperandStack.Push((Double)((bool)v2 ? 1d : 0d) / (Double)v1);
                return;
            }
            else if (v1 is bool)
                throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":division between boolean type: ",
                v2, " / ", v1);
            else if (v1 is String)
                throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":division with string type: ", v2, " / ", v1);
        }
        else if (v2 is String)
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":division with string type: ", v2, " / ", v1);


        // This is reached by any type pair not handled above, such as an int and a Date or
        // anything with OZNull.
        throw new OZInterpretException(line, column, 2, OZGlobal.Name + ":division invalid type: ",
            v2, " / ", v1);
    }
}

class OZDoubleNode : OZNode
{
    public double DoubleValue;

    public OZDoubleNode(int _id) : base(_id) { }
    public OZDoubleNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        OZGlobal.OperandStack.Push(DoubleValue);
    }
}

class OZEqualNode : OZNode
{

    public OZEqualNode(int _id) : base(_id) { }
    public OZEqualNode(OZParser _parser, int _id) : base(_parser, _id) { }
    public override void Interpret()
    {
        /** check type */
        JJTGetChild(0).Interpret();
        JJTGetChild(1).Interpret();
        Object v1 = OZGlobal.OperandStack.Pop();
        Object v2 = OZGlobal.OperandStack.Pop();

        // An int and a double compare numerically, so 1 == 1.0 is true. OZNull is unequal to every
        // value except another OZNull.
        if (v2 is Int32)
        {
            if (v1 is Int32)
                OZGlobal.OperandStack.Push(((Int32)v2 == (Int32)v1));
            else if (v1 is Double)
                OZGlobal.OperandStack.Push(((Int32)v2 == (Double)v1));
            else if (v1 is OZNull)
                OZGlobal.OperandStack.Push(false);
            else
                throw new OZInterpretException(line, column, 2, OZGlobal.Name + " : equality test is not allowed between int and 'boolean,string,Date' :  ", v2, " == ", v1);
        }
        else if (v2 is Double)
        {
            if (v1 is Int32)
                OZGlobal.OperandStack.Push(((Double)v2 == (Int32)v1));
            else if (v1 is Double)
                OZGlobal.OperandStack.Push(((Double)v2 == (Double)v1));
            else if (v1 is OZNull)
                OZGlobal.OperandStack.Push(false);
            else
                throw new OZInterpretException(line, column, 2, OZGlobal.Name + " : equality test is not allowed between double and 'boolean,string,Date' :  ", v2, " == ", v1);
        }
        else if (v2 is bool)
        {
            if (v1 is bool)
                OZGlobal.OperandStack.Push(((bool)v2 == (bool)v1));
            else if (v1 is OZNull)
                OZGlobal.OperandStack.Push(false);
            else
                throw new OZInterpretException(line, column, 2, OZGlobal.Name + " : equality test is not allowed between boolean and non-boolean", v2, " == ", v1);
        }
        else if (v2 is String)
        {
            if (v1 is String)
                OZGlobal.OperandStack.Push(((String)v2).Equals((String)v1));
            else if (v1 is OZNull)
                OZGlobal.OperandStack.Push(false);
            else
                throw new OZInterpretException(line, column, 2, OZGlobal.Name + " : equality test is not allowed between string and non-string", v2, " == ", v1);
        }
        else if (v2 is DateTime)
        {
            if (v1 is DateTime)
                OZGlobal.OperandStack.Push(((DateTime)v2).Equals((DateTime)v1));
            else if (v1 is OZNull)
                OZGlobal.OperandStack.Push(false);
            else
                throw new OZInterpretException(line, column, 2, OZGlobal.Name + " : equality test is not allowed between Date and non-Date", v2, " == ", v1);
        }
        else if (v2 is OZNull)
        {
            if (v1 is OZNull)
                OZGlobal.OperandStack.Push(true);
            else
                OZGlobal.OperandStack.Push(false);
        }
        else
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + " : equality invalid type :  ", v2, " == ", v1);

    }
}

class OZFalseNode : OZNode
{
    public OZFalseNode(int _id) : base(_id) { }
    public OZFalseNode(OZParser _parser, int _id) : base(_parser, _id) { }
    public override void Interpret()
    {
        OZGlobal.OperandStack.Push(false);
    }
}

class OZFormatDateNode : OZNode
{
    public String Format;
    public String TimeZoneName = "G";

    public OZFormatDateNode(int _id) : base(_id) { }
    public OZFormatDateNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        JJTGetChild(0).Interpret();
        DateTime nowTime;
        Object Object = OZGlobal.OperandStack.Pop();

        // A non-DateTime value, OZNull included, fails the unboxing cast, and the failure is
        // reported as a wrong argument type.
        try { nowTime = (DateTime)Object; }
        catch (Exception e)
        {
            Console.WriteLine(e.StackTrace);
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + " :  formatDate :  1th argument must be 'Date' type :  '" + Object + "'");
        }

        if (Format != null)
        {
            // The value is taken to UTC and back to the current machine zone, because GetTimeZone
            // ignores its argument.
            nowTime = OZTimeZone.GetTimeZone(TimeZoneName)
                .ToLocalTime(nowTime.ToUniversalTime());

            // Output is pushed only when TimeZoneName is not null. Otherwise nothing is pushed for
            // this call.
            if (TimeZoneName != null)
                OZGlobal.OperandStack.Push(
                        nowTime.ToString(Format)
                    );
        }
        else
        {
            OZGlobal.OperandStack.Push(nowTime.ToString());
        }
    }
}
class OZTimeZone
{
    /// <summary>
    /// Always returns the current machine time zone, whatever name is passed.
    /// </summary>
    public static TimeZone GetTimeZone(String _timeZoneStr)
    {
        return TimeZone.CurrentTimeZone;
    }

    /// <summary>
    /// The private constructor means the type is used only through its static member.
    /// </summary>
    private OZTimeZone()
    {
    }
}

class OZFormatNumberNode : OZNode
{
    /// <summary>
    /// A null Format is reported as a bad second argument. The "G" default keeps that from
    /// happening unless Format is cleared.
    /// </summary>
    public String Format = "G";

    public OZFormatNumberNode(int _id) : base(_id) { }
    public OZFormatNumberNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        JJTGetChild(0).Interpret();

        Object Object = OZGlobal.OperandStack.Pop();
        if (!((Object is Int32) || (Object is Double)))
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + " :  formatNumber :  1th argument must be 'double' or 'int' type :  '" + Object + "'");

        if (Format != null)
        {
            // Int and double use their own ToString overloads with the current culture, so custom
            // patterns can print differently for each type.
            if (Object is Double)
                OZGlobal.OperandStack.Push(((double)Object).ToString(Format));
            else
                OZGlobal.OperandStack.Push(((int)Object).ToString(Format));
        }
        else
        {
            throw new OZInterpretException(line, column, 2, OZGlobal.Name + " :  formatNumber :  2nd argument must be 'string' type :  '" + Object + "'");
        }
    }
}
