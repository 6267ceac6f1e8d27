/*
 * Evaluates script syntax-tree nodes by walking the tree. Most nodes first call Interpret on their
 * children, each of which pushes its result onto xyOQ.x4PQ; the node then pops those results and
 * pushes its own. Binary nodes evaluate child 0 and then child 1, so the first Pop returns the
 * right operand (v1) and the second returns the left (v2). Values on the stack are boxed int,
 * double, bool, string, DateTime or OZNull, and each node checks their runtime types, throwing
 * OZInterpretException with an xyOQ.xpQ prefix on a mismatch. Variables are held in the hashtables
 * xyOQ.xNPQ and xyOQ.x6PQ, and data-set fields are read through xyOQ.xIPQ or xyOQ.xWPQ.
 */
using System;
using System.Text;
using System.Collections;

using oz.dm.meta;
using oz.framework.db;
using OZParser = ScriptParser;
using OZNode = SimpleNode;
using OZIdentifierNode = z1hZ;
using OZInterpretException = Error;
using OZContextField = oz.dm.mid.DataField;

/// <summary>
/// Evaluates the right-hand child, converts the popped value to the type code of an existing
/// variable node, and stores it in that stored node's xYOQ. Assignment never creates a variable.
/// </summary>
class OZAssignNode : OZNode
{
    public OZAssignNode(int _id) : base(_id) { }
    public OZAssignNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        // The right side runs before the left child is checked, so any side effects in the
        // expression have already happened when a cast or lookup error is raised below.
        JJTGetChild(1).Interpret();
        Object rValue = xyOQ.x4PQ.Pop();

        String symbol;
        OZIdentifierNode currentNode;
        try
        {
            // A left child that is not an identifier node fails this cast; the message includes
            // the value that was already computed.
            currentNode = (OZIdentifierNode)JJTGetChild(0);
        }
        catch (InvalidCastException)
        {
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":illegal context error occured while type casting: " + rValue);
        }
        symbol = currentNode.xpQ;
        Hashtable vtable;

        // Global targets are looked up in xyOQ.xNPQ and all other identifiers in xyOQ.x6PQ. The
        // following lookup replaces currentNode with the node held in the table, so the value
        // lands on that stored node and not on the parse-tree node.
        if (currentNode is OZGlobalVariableNode)
            vtable = xyOQ.xNPQ;
        else
            vtable = xyOQ.x6PQ;

        //variable assignment
        if ((currentNode = (OZIdentifierNode)vtable[symbol]) != null)
        {
            try
            {
                // Codes 1/51, 2/52, 3/53, 4/54 and 5/55 share one conversion each; the error texts
                // name them BOOL, INT, DOUBLE, STRING and Date. Any other code assigns nothing,
                // but the node is still written back at the end.
                switch (currentNode.xHQ)
                {
                    case 1:
                    case 51:
                        // Numbers become true when nonzero, so 0.0 gives false and 3 gives true.
                        // Strings go through Convert.ToBoolean, which accepts only "true" or
                        // "false" in any case; for example, "yes" throws FormatException, which is
                        // caught below.
                        if (rValue is bool)
                            currentNode.xYOQ = rValue;
                        else if (rValue is Int32)
                            currentNode.xYOQ = ((int)rValue != 0);
                        else if (rValue is Double)
                            currentNode.xYOQ = ((double)rValue != 0);
                        else if (rValue is String)
                            currentNode.xYOQ = Convert.ToBoolean(rValue);
                        else
                        {
                            if (rValue is OZNull) //null
                                throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ": 'null' value assignment is illegal");
                            else
                                throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ": illegal type conversion '" + Type(rValue) + "' to BOOL");
                        }
                        break;
                    case 2:
                    case 52:
                        // A double is truncated toward zero, so 2.9 gives 2 and -2.9 gives -2.
                        // Convert.ToInt32 turns "12" into 12 but throws on "1.5". An OZNull value
                        // here gets the generic conversion text with the type name "null".
                        if (rValue is bool)
                            currentNode.xYOQ = (((bool)rValue) ? 1 : 0);
                        else if (rValue is Int32)
                            currentNode.xYOQ = rValue;
                        else if (rValue is Double)
                            currentNode.xYOQ = (int)(double)rValue;
                        else if (rValue is String)
                            currentNode.xYOQ = Convert.ToInt32(rValue);
                        else
                            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":illegal type conversion '" + Type(rValue) + "' to INT");

                        break;
                    case 3:
                    case 53:
                        if (rValue is bool)
                            currentNode.xYOQ = ((((bool)rValue) ? 1d : 0d));
                        else if (rValue is Int32)
                            currentNode.xYOQ = (double)(int)rValue;
                        else if (rValue is Double)
                            currentNode.xYOQ = rValue;
                        else if (rValue is String)
                            currentNode.xYOQ = Convert.ToDouble(rValue);
                        else
                        {
                            if (rValue is OZNull) //null
                                throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ": 'null' value assignment is illegal");
                            else
                                throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":illegal type conversion '" + Type(rValue) + "' to DOUBLE");
                        }
                        break;
                    case 4:
                    case 54:
                        // A DateTime assigned to a string variable is stored as the DateTime
                        // itself and not as text. Convert.ToString on a double follows the current
                        // culture.
                        if (rValue is Int32)
                            currentNode.xYOQ = Convert.ToString(rValue);
                        else if (rValue is Double)
                            currentNode.xYOQ = Convert.ToString(rValue);
                        else if (rValue is String)
                            currentNode.xYOQ = rValue;
                        else if (rValue is bool)
                            currentNode.xYOQ = ((bool)rValue) ? "true" : "false";
                        else if (rValue is DateTime)
                            currentNode.xYOQ = (DateTime)rValue;
                        else
                        {
                            if (rValue is OZNull) //null
                                throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ": 'null' value assignment is illegal");
                            else
                                throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":illegal type conversion '" + Type(rValue) + "' to STRING");
                        }
                        break;
                    case 5:
                    case 55:
                        if (rValue is DateTime)
                            currentNode.xYOQ = (DateTime)rValue;
                        else
                        {
                            if (rValue is OZNull) //null
                                throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ": 'null' value assignment is illegal");
                            else
                                throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":illegal type conversion '" + Type(rValue) + "' to Date.");
                        }
                        break;
                }

                // This writes the same object back under the same key, so the table entry keeps
                // its identity.
                vtable[symbol] = currentNode;
            }
            catch (Exception e)
            {
                // Every exception from the try block lands here, including the
                // OZInterpretExceptions thrown above. The message the caller finally sees
                // therefore depends only on the target's type code: INT and DOUBLE targets get the
                // number-representation text, and all others get the generic text after the
                // exception is written to the console.
                switch (currentNode.xHQ)
                {
                    case 3:
                    case 53:
                        throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":string is not a DOUBLE type number representation or excess the representaion limit.\n" +
                            "sym: [" + symbol + "] <= val :[" + rValue + "]");

                    case 2:
                    case 52:
                        throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":string is not a INT type number representation or excess the representaion limit.\n" +
                            "sym: [" + symbol + "] <= val: [" + rValue + "]");
                    default:
                        Console.WriteLine(e);
                        throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ": unknown error occured while type casting: sym: [" + symbol + "] <= val: [" + rValue + "]");
                }
            }
        }
        else
        {
            // Reached when the symbol is not in the chosen table; the popped value is shown in
            // brackets.
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":undefied L-value symbol : "
                    + symbol + "[" + rValue + "]");
        }

    }

    /// <summary>
    /// Maps a runtime value to the type name used in conversion error messages; any unlisted type
    /// gives "unknown".
    /// </summary>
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

/// <summary>
/// Reading a global pushes the xYOQ of the node stored under this node's name xpQ in xyOQ.xNPQ, not
/// this node's own xYOQ. Qualifier is not read here.
/// </summary>
class OZGlobalVariableNode : OZIdentifierNode
{
    public String Qualifier;
    public OZGlobalVariableNode(int _id) : base(_id) { }
    public OZGlobalVariableNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        OZGlobalVariableNode currentNode = (OZGlobalVariableNode)xyOQ.xNPQ[xpQ];
        // The Hashtable indexer gives null for a missing key, so an undeclared global ends up
        // here.
        if (currentNode == null)
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":undefined global symbol : " + xpQ);

        xyOQ.x4PQ.Push(currentNode.xYOQ);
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
    /// <summary>
    /// Error messages concatenate values, so an OZNull operand appears there as the word null.
    /// </summary>
    public override String ToString()
    {
        return "null";
    }
}

/// <summary>
/// Pushes v2 &amp; v1 after the right operand is popped first. Both operands must be Int32; bools
/// are rejected. For example, 6 &amp; 3 gives 2.
/// </summary>
class OZBitAndNode : OZNode
{

    public OZBitAndNode(int _id) : base(_id) { }
    public OZBitAndNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        /** check type */
        JJTGetChild(0).Interpret();
        JJTGetChild(1).Interpret();

        // Popping in this order makes v1 the right operand and v2 the left.
        Object v1 = xyOQ.x4PQ.Pop();
        Object v2 = xyOQ.x4PQ.Pop();

        if (v2 is Int32 && v1 is Int32)
            xyOQ.x4PQ.Push((Int32)v2 & (Int32)v1);
        else
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":Bitwise AND must got integer argument",
            v2, " & ", v1);
    }
}

/// <summary>
/// Uses two's-complement inversion, so ~5 gives -6 and ~0 gives -1. Only Int32 is accepted.
/// </summary>
class OZBitComplementNode : OZNode
{

    public OZBitComplementNode(int _id) : base(_id) { }
    public OZBitComplementNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        /** check type */
        JJTGetChild(0).Interpret();
        Object v1 = xyOQ.x4PQ.Pop();
        if (v1 is Int32)
            xyOQ.x4PQ.Push(~(Int32)v1);
        else
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":Bitwise COMPLEMENT must got integer argument");
    }
}

/// <summary>
/// Integer-only bitwise OR of the left (v2) and right (v1) operands; for example, 6 | 3 gives 7.
/// </summary>
class OZBitOrNode : OZNode
{

    public OZBitOrNode(int _id) : base(_id) { }
    public OZBitOrNode(OZParser _parser, int _id) : base(_parser, _id) { }
    public override void Interpret()
    {
        JJTGetChild(0).Interpret();
        JJTGetChild(1).Interpret();

        Object v1 = xyOQ.x4PQ.Pop();
        Object v2 = xyOQ.x4PQ.Pop();

        if (v2 is Int32 && v1 is Int32)
            xyOQ.x4PQ.Push(((Int32)v2) | ((Int32)v1));
        else
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":Bitwise OR must got integer argument",
            v2, " | ", v1);
    }
}

/// <summary>
/// Integer-only bitwise XOR; for example, 6 ^ 3 gives 5.
/// </summary>
class OZBitXorNode : OZNode
{
    public OZBitXorNode(int _id) : base(_id) { }
    public OZBitXorNode(OZParser _parser, int _id) : base(_parser, _id) { }
    public override void Interpret()
    {
        JJTGetChild(0).Interpret();
        JJTGetChild(1).Interpret();

        Object v1 = xyOQ.x4PQ.Pop();
        Object v2 = xyOQ.x4PQ.Pop();

        if (v2 is Int32 && v1 is Int32)
            xyOQ.x4PQ.Push(((Int32)v2) ^ ((Int32)v1));
        else
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":Bitwise XOR must got integer argument",
            v2, " ^ ", v1);
    }
}

/// <summary>
/// Runs its children in order. Anything a child pushes stays on the stack, because this node pops
/// nothing.
/// </summary>
class OZBlockNode : OZNode
{
    public OZBlockNode(int _id) : base(_id) { }
    public OZBlockNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        int max = JJTGetNumChildren();
        for (int i = 0; i < max; i++)
            JJTGetChild(i).Interpret();
    }
}

/// <summary>
/// A double is truncated to int before the zero test, so 0.5 gives false and 1.2 gives true. A
/// string is true only when its uppercase form equals "TRUE"; any other string gives false instead
/// of an error. DateTime and OZNull throw.
/// </summary>
class OZBoolCastNode : OZNode
{
    public OZBoolCastNode(int _id) : base(_id) { }
    public OZBoolCastNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        JJTGetChild(0).Interpret();
        Object v1 = xyOQ.x4PQ.Pop();
        if (v1 is bool)
            xyOQ.x4PQ.Push((bool)v1);
        else if (v1 is Int32)
            xyOQ.x4PQ.Push(((int)v1 != 0));
        else if (v1 is Double)
            xyOQ.x4PQ.Push(((int)(double)v1 != 0));
        else if (v1 is String)
            xyOQ.x4PQ.Push(((String)v1).ToUpper().Equals("TRUE"));
        else
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":illegal type conversion 'unknown' to BOOL");

    }
}

class OZDoubleCastNode : OZNode
{

    public OZDoubleCastNode(int _id) : base(_id) { }
    public OZDoubleCastNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        JJTGetChild(0).Interpret();
        Object v1 = xyOQ.x4PQ.Pop();
        if (v1 is bool)
            xyOQ.x4PQ.Push(((bool)v1) ? 1d : 0);
        else if (v1 is Int32)
            xyOQ.x4PQ.Push((double)(int)v1);
        else if (v1 is Double)
            xyOQ.x4PQ.Push(v1);
        else if (v1 is String)
            xyOQ.x4PQ.Push(Convert.ToDouble(v1));
        else
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":illegal type conversion 'unknown' to DOUBLE");
    }

}

/// <summary>
/// A double operand is truncated, but a decimal string is rounded half up by adding 0.5 before
/// truncation.
/// </summary>
class OZIntCastNode : OZNode
{
    public OZIntCastNode(int _id) : base(_id) { }
    public OZIntCastNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        JJTGetChild(0).Interpret();
        Object v1 = xyOQ.x4PQ.Pop();
        if (v1 is bool)
            xyOQ.x4PQ.Push(((bool)v1) ? 1 : 0);
        else if (v1 is Int32)
            xyOQ.x4PQ.Push(v1);
        else if (v1 is Double)
            xyOQ.x4PQ.Push((int)(double)v1);
        else if (v1 is String)
        {
            try
            {
                // Integer text is tried first. Text that is an integer but beyond Int32 range
                // raises OverflowException, which neither catch handles.
                xyOQ.x4PQ.Push(Int32.Parse((String)v1));
            }
            catch (FormatException)
            {
                try
                {
                    // Reached for decimal text: "2.5" gives 3, "2.4" gives 2, and "-2.5" gives
                    // (int)(-2.0), which is -2.
                    xyOQ.x4PQ.Push((int)(Double.Parse((String)v1) + 0.5));
                }
                catch (FormatException)
                {
                    throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":illegal type conversion not a number representation: " + v1);
                }
            }
        }
        else
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":illegal type conversion 'unknown' to INT");
    }
}

/// <summary>
/// Doubles use the "G" format and DateTime its default ToString, so both depend on the current
/// culture. OZNull throws.
/// </summary>
class OZStringCastNode : OZNode
{
    public OZStringCastNode(int _id) : base(_id) { }
    public OZStringCastNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        JJTGetChild(0).Interpret();
        Object v1 = xyOQ.x4PQ.Pop();
        if (v1 is bool)
            xyOQ.x4PQ.Push(((bool)v1) ? "true" : "false");
        else if (v1 is Int32)
            xyOQ.x4PQ.Push(((int)v1).ToString());
        else if (v1 is Double)
            xyOQ.x4PQ.Push(((double)v1).ToString("G"));
        else if (v1 is DateTime)
            xyOQ.x4PQ.Push(((DateTime)v1).ToString());
        else if (v1 is String)
            xyOQ.x4PQ.Push((String)v1);
        else
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":illegal type conversion 'unknown' to STRING");

    }

}

/// <summary>
/// Behaves like OZBlockNode: it runs its children in order and leaves whatever they push on the
/// stack.
/// </summary>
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


/// <summary>
/// Interpret does nothing and pushes nothing. Label and Alias are not read in this class.
/// </summary>
class OZNoOpNode : OZNode
{
    internal String Label;
    internal String Alias;

    public OZNoOpNode(int _id) : base(_id) { }
    public OZNoOpNode(OZParser _parser, int _id) : base(_parser, _id) { }

    public override void Interpret()
    { }
}

/// <summary>
/// Each child is evaluated and popped straight after, so the Date must come first and the day count
/// second. A negative count moves back; day 30 of a 31-day month plus 3 lands on day 2 of the next
/// month.
/// </summary>
class OZDateAddNode : OZNode
{
    public OZDateAddNode(int _id) : base(_id) { }
    public OZDateAddNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        int intResult = 0;
        JJTGetChild(0).Interpret();
        DateTime DATEValue;

        Object Object1 = xyOQ.x4PQ.Pop();
        if (!(Object1 is DateTime))
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ": dateAdd: 1st argument must be 'Date' type: '" + Object1 + "'");
        DATEValue = ((DateTime)Object1);

        JJTGetChild(1).Interpret();
        Object Object2 = xyOQ.x4PQ.Pop();
        if (!(Object2 is Int32))
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ": dateAdd: 2nd argument must be <day amount> integer: '" + Object2 + "'");
        intResult = ((int)Object2);

        xyOQ.x4PQ.Push(DATEValue.AddDays(intResult));
    }

}

/// <summary>
/// Counts calendar days between two Dates, ignoring time of day. The result is positive when the
/// second Date is later, negative when it is earlier, and 0 for the same day.
/// </summary>
class OZDateIntervalNode : OZNode
{
    public OZDateIntervalNode(int _id) : base(_id) { }
    public OZDateIntervalNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        JJTGetChild(0).Interpret();
        DateTime DATE1, DATE2, HIDATE, LODATE;
        int intValue, intResult;

        Object Object1 = xyOQ.x4PQ.Pop();
        if (!(Object1 is DateTime))
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ": dateInterval: 1st argument must be 'Date' type: '" + Object1 + "'");
        DATE1 = ((DateTime)Object1);

        JJTGetChild(1).Interpret();
        Object Object2 = xyOQ.x4PQ.Pop();
        if (!(Object2 is DateTime))
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ": dateInterval: 2nd argument must be 'Date' type: '" + Object2 + "'");
        DATE2 = ((DateTime)Object2);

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
        // Steps the earlier date one day at a time until year, month and day match, so the work
        // grows with the gap. For example, day 10 against day 13 takes 3 steps, giving 3, or -3 if
        // the arguments are swapped.
        while (!(
                        (HIDATE.Year == LODATE.Year) &&
                        (HIDATE.Month == LODATE.Month) &&
                        (HIDATE.Day == LODATE.Day)
                        ))
        {
            LODATE = LODATE.AddDays(1);
            intResult += 1;
        }

        xyOQ.x4PQ.Push(intValue * intResult);
    }
}

/// <summary>
/// Takes four Int32 children (year, month, day, days to add) and pushes one part of the resulting
/// date chosen by FunctionName.
/// </summary>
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

        // Each child is popped straight after it is evaluated; the i in the error message counts
        // from zero.
        for (i = 0; i < 4; i++)
        {
            JJTGetChild(i).Interpret();
            Object Object = xyOQ.x4PQ.Pop();

            if (!(Object is Int32))
                throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ": dateRollAndGet: " + i + "th argument must be integer: '" + Object + "'");
            intValues[i] = ((int)Object);
        }

        // An invalid date such as month 13 or day 31 of a 30-day month makes the DateTime
        // constructor throw ArgumentOutOfRangeException, which is not wrapped.
        DateTime DATE = new DateTime(intValues[0], intValues[1], intValues[2]);
        DATE = DATE.AddDays(intValues[3]);
        int intResult = 0;

        // A three-character name returns the day of month. Otherwise only the fourth character
        // matters: 'o' gives DayOfWeek with Sunday as 0, 't' the month, 'r' the year, and 's' or
        // any other character 0.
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

        xyOQ.x4PQ.Push(intResult);
    }
}

/// <summary>
/// Reads one field value, either from xyOQ.xIPQ when that is set or from a data set found by name.
/// DataKind is overwritten on every Interpret.
/// </summary>
class OZDataSetFieldNode : OZNode
{
    internal string DataSetName;
    internal string FieldName;
    internal bool onlyDATA;
    internal string Name;
    internal String Alias;
    internal DataType DataKind;

    /// <summary>
    /// Splits at the first dot only: "emp.name" gives ["emp", "name"] and "a.b.c" gives ["a",
    /// "b.c"]. With no dot, or a dot at position 0, element 0 is null and element 1 is the whole
    /// input, so ".x" keeps its dot.
    /// </summary>
    public static String[] SplitDSetFieldName(String _src)
    {
        String[] rst = new String[2];
        int idx = _src.IndexOf('.');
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
        // Returns whether the concatenation of key, data set and field appears in _sa by exact,
        // case-sensitive string comparison.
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
        // The parts are joined with no separator, so "ab"+"c" and "a"+"bc" both give "abc" and
        // match the same entry.
        String dsetField = _odiKey + _datasetName + _fieldName;

        // ループ処理
        for (i = 0; i < _sa.Length; i++)
        {
            // A null element in _sa throws NullReferenceException, because Equals is called on the
            // element.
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
        // With no xyOQ.xIPQ, the field comes from the data set named DataSetName in xyOQ.xWPQ.
        // Otherwise DataSetName is ignored and FieldName is looked up in xyOQ.xIPQ.
        if (xyOQ.xIPQ == null)
        { //selected DataSet == null
            DataSet = xyOQ.xWPQ.GetDataSet(DataSetName);
            if (DataSet == null)
                throw new OZInterpretException(xANQ, x1dQ, 3, "unknown table or table is null: " + DataSetName);
            dataField = DataSet.GetField(FieldName);
            if (dataField == null)
                throw new OZInterpretException(xANQ, x1dQ, 3, "unknown field or field is null[OZField]: " + FieldName);
            // OZFieldException from reading the type or the string is rewrapped with level 3, the
            // level used for every data-access error in this method.
            try
            {
                DataKind = dataField.FieldType;
                szResult = dataField.GetString();
            }
            catch (OZFieldException e)
            {
                throw new OZInterpretException(xANQ, x1dQ, 3, e.Message);
            }
            // The field's text and DataKind are handed to OZIdentifierNode.GetData, with the
            // OZField in the last slot and null for the other field slot; the other path below
            // fills the slots the opposite way round.
            xyOQ.x4PQ.Push(OZIdentifierNode.GetData(xyOQ.xpQ, FieldName, szResult, DataKind, xANQ, x1dQ, null, dataField));
            return;
        }

        OZContextField hcField = xyOQ.xIPQ.GetField(FieldName);
        if (hcField == null)
            throw new OZInterpretException(xANQ, x1dQ, 3, "unknown field of field is null[hc.Field]: " + FieldName);

        DataKind = hcField.DataType;
        szResult = hcField.GetString();

        xyOQ.x4PQ.Push(OZIdentifierNode.GetData(xyOQ.xpQ, FieldName, szResult, DataKind, xANQ, x1dQ, hcField, null));
        return;
    }

}

/// <summary>
/// Computes v2 / v1 with the left operand v2. Int by int is integer division truncating toward
/// zero, so 7/2 gives 3 and -7/2 gives -3. A double on either side gives a double, so 7/2.0 gives
/// 3.5. A bool counts as 1 or 0, except that bool by bool is rejected. Strings throw, and DateTime
/// or OZNull fall through to the final throw.
/// </summary>
class OZDivideNode : OZNode
{
    public OZDivideNode(int _id) : base(_id) { }
    public OZDivideNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        /** check type */
        JJTGetChild(0).Interpret();
        JJTGetChild(1).Interpret();

        Object v1 = xyOQ.x4PQ.Pop();
        Object v2 = xyOQ.x4PQ.Pop();

        if (v2 is Int32)
        {
            if (v1 is Int32)
            {
                // An Int32 divisor of 0 raises DivideByZeroException, which is not wrapped.
                xyOQ.x4PQ.Push((Int32)v2 / (Int32)v1);
                return;
            }
            else if (v1 is Double)
            {
                xyOQ.x4PQ.Push((Int32)v2 / (Double)v1);
                return;
            }
            else if (v1 is bool)
            {
                // A false divisor becomes integer 0, so this also raises DivideByZeroException.
                xyOQ.x4PQ.Push((Int32)v2 / (((bool)v1) ? 1 : 0));
                return;
            }
            else if (v1 is String)
                throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":division with string! ", v2, " / ", v1);
        }
        else if (v2 is Double)
        {
            if (v1 is Int32)
            {
                xyOQ.x4PQ.Push((Double)v2 / (Int32)v1);
                return;
            }
            else if (v1 is Double)
            {
                xyOQ.x4PQ.Push((Double)((Double)v2 / (Double)v1));
                return;
            }
            else if (v1 is bool)
            {
                // The divisor is int, but the division is done in double, so false gives Infinity
                // or NaN instead of an exception.
                xyOQ.x4PQ.Push((Double)((Double)v2 / (((bool)v1) ? 1 : 0)));
                return;
            }
            else if (v1 is String)
                throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":division with string! ", v2, " / ", v1);
        }
        else if (v2 is bool)
        {
            if (v1 is Int32)
            {
                xyOQ.x4PQ.Push(((bool)v2 ? 1 : 0) / (Int32)v1);
                return;
            }
            else if (v1 is Double)
            {
                xyOQ.x4PQ.Push((Double)((bool)v2 ? 1d : 0d) / (Double)v1);
                return;
            }
            else if (v1 is bool)
                throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":division between boolean type: ",
                v2, " / ", v1);
            else if (v1 is String)
                throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":division with string type: ", v2, " / ", v1);
        }
        else if (v2 is String)
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":division with string type: ", v2, " / ", v1);


        throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + ":division invalid type: ",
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
        // Pushes the literal value stored in DoubleValue when the node was built; there are no
        // children.
        xyOQ.x4PQ.Push(DoubleValue);
    }
}

/// <summary>
/// Int and double compare by numeric value, so 2 == 2.0 is true. Strings compare with ordinal
/// case-sensitive Equals, and DateTime with Equals, which compares ticks only. Any non-null value
/// against OZNull gives false, while other mixed-type pairs throw.
/// </summary>
class OZEqualNode : OZNode
{

    public OZEqualNode(int _id) : base(_id) { }
    public OZEqualNode(OZParser _parser, int _id) : base(_parser, _id) { }
    public override void Interpret()
    {
        /** check type */
        JJTGetChild(0).Interpret();
        JJTGetChild(1).Interpret();
        Object v1 = xyOQ.x4PQ.Pop();
        Object v2 = xyOQ.x4PQ.Pop();

        if (v2 is Int32)
        {
            if (v1 is Int32)
                xyOQ.x4PQ.Push(((Int32)v2 == (Int32)v1));
            else if (v1 is Double)
                xyOQ.x4PQ.Push(((Int32)v2 == (Double)v1));
            else if (v1 is OZNull)
                xyOQ.x4PQ.Push(false);
            else
                throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + " : equality test is not allowed between int and 'boolean,string,Date' :  ", v2, " == ", v1);
        }
        else if (v2 is Double)
        {
            if (v1 is Int32)
                xyOQ.x4PQ.Push(((Double)v2 == (Int32)v1));
            else if (v1 is Double)
                xyOQ.x4PQ.Push(((Double)v2 == (Double)v1));
            else if (v1 is OZNull)
                xyOQ.x4PQ.Push(false);
            else
                throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + " : equality test is not allowed between double and 'boolean,string,Date' :  ", v2, " == ", v1);
        }
        else if (v2 is bool)
        {
            if (v1 is bool)
                xyOQ.x4PQ.Push(((bool)v2 == (bool)v1));
            else if (v1 is OZNull)
                xyOQ.x4PQ.Push(false);
            else
                throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + " : equality test is not allowed between boolean and non-boolean", v2, " == ", v1);
        }
        else if (v2 is String)
        {
            if (v1 is String)
                xyOQ.x4PQ.Push(((String)v2).Equals((String)v1));
            else if (v1 is OZNull)
                xyOQ.x4PQ.Push(false);
            else
                throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + " : equality test is not allowed between string and non-string", v2, " == ", v1);
        }
        else if (v2 is DateTime)
        {
            if (v1 is DateTime)
                xyOQ.x4PQ.Push(((DateTime)v2).Equals((DateTime)v1));
            else if (v1 is OZNull)
                xyOQ.x4PQ.Push(false);
            else
                throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + " : equality test is not allowed between Date and non-Date", v2, " == ", v1);
        }
        else if (v2 is OZNull)
        {
            // Two OZNull values are equal regardless of instance, and an OZNull on the left is
            // false against anything else without error, so null == "x" is false although "x" == 1
            // throws.
            if (v1 is OZNull)
                xyOQ.x4PQ.Push(true);
            else
                xyOQ.x4PQ.Push(false);
        }
        else
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + " : equality invalid type :  ", v2, " == ", v1);

    }
}

class OZFalseNode : OZNode
{
    public OZFalseNode(int _id) : base(_id) { }
    public OZFalseNode(OZParser _parser, int _id) : base(_parser, _id) { }
    public override void Interpret()
    {
        // Pushes a boxed false; there are no children.
        xyOQ.x4PQ.Push(false);
    }
}

/// <summary>
/// Formats a popped DateTime. With Format set, the value goes through OZTimeZone and then
/// DateTime.ToString(Format); without it, the default ToString is used.
/// </summary>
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
        Object Object = xyOQ.x4PQ.Pop();

        // Any cast failure, whether from an OZNull, a string or a null reference, is caught; its
        // stack trace is written to the console and it is reported as a wrong argument type.
        try { nowTime = (DateTime)Object; }
        catch (Exception e)
        {
            Console.WriteLine(e.StackTrace);
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + " :  formatDate :  1th argument must be 'Date' type :  '" + Object + "'");
        }

        if (Format != null)
        {
            // ToUniversalTime treats Local and Unspecified values as local time, so they convert
            // back to the same local time, while a value whose Kind is Utc comes out shifted to
            // machine-local time.
            nowTime = OZTimeZone.GetTimeZone(TimeZoneName)
                .ToLocalTime(nowTime.ToUniversalTime());

            // When TimeZoneName is null, the conversion above still runs but nothing is pushed.
            if (TimeZoneName != null)
                xyOQ.x4PQ.Push(
                        nowTime.ToString(Format)
                    );
        }
        else
        {
            xyOQ.x4PQ.Push(nowTime.ToString());
        }
    }
}
/// <summary>
/// Static helper with a private constructor so that it cannot be instantiated. GetTimeZone returns
/// TimeZone.CurrentTimeZone whatever string it is given.
/// </summary>
class OZTimeZone
{
    public static TimeZone GetTimeZone(String _timeZoneStr)
    {
        return TimeZone.CurrentTimeZone;
    }

    private OZTimeZone()
    {
    }
}

/// <summary>
/// Formats an int or double with Format, which defaults to "G". For example, 1234.5 with "N2" gives
/// "1,234.50" in a culture that groups with commas. A format string .NET rejects throws
/// FormatException without being wrapped.
/// </summary>
class OZFormatNumberNode : OZNode
{
    public String Format = "G";

    public OZFormatNumberNode(int _id) : base(_id) { }
    public OZFormatNumberNode(OZParser _parser, int _id) : base(_parser, _id) { }

    override public void Interpret()
    {
        JJTGetChild(0).Interpret();

        Object Object = xyOQ.x4PQ.Pop();
        if (!((Object is Int32) || (Object is Double)))
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + " :  formatNumber :  1th argument must be 'double' or 'int' type :  '" + Object + "'");

        // A null Format is reported as a bad 2nd argument, and the message shows the number
        // instead of the format.
        if (Format != null)
        {
            if (Object is Double)
                xyOQ.x4PQ.Push(((double)Object).ToString(Format));
            else
                xyOQ.x4PQ.Push(((int)Object).ToString(Format));
        }
        else
        {
            throw new OZInterpretException(xANQ, x1dQ, 2, xyOQ.xpQ + " :  formatNumber :  2nd argument must be 'string' type :  '" + Object + "'");
        }
    }
}
