/*
 * Each node of a parsed SQL expression tree is a literal, a column reference, a value list, a
 * subquery, or an operator over up to two operands. Resolve binds column nodes to the
 * DataSetFilter that owns a matching column and derives data types after visiting the children.
 * Validate then requires every column to be bound, and Unresolve drops the bindings again. At run
 * time Execute evaluates boolean nodes: it reads column values from the bound filter's current row
 * and orders them with Compare. DataSetFilter.SetCondition rewrites trees in place through Swap
 * and MakeTrue.
 */
using System;
using oz.sql;
using oz.framework.db;
using Assertion = oz.framework.exception.QueryAssert;
using SelectStatement = oz.sql.query.SelectStatement;

internal class SqlExpression
{
    /// <summary>
    /// Copies only the type, data type, operands, like escape and subquery. The operands and
    /// subquery are shared rather than cloned. Value, value list, table, column, bound filter and
    /// alias are not copied.
    /// </summary>
    internal SqlExpression(SqlExpression e)
    {
        this.exprType = e.Type;
        this.dataType = e.DataType;
        this.expr1 = e.Argument1;
        this.expr2 = e.Argument2;
        this.likeEscape = e.LikeEscape;
        this.select = e.select;
    }
    internal SqlExpression(SelectStatement s)
    {
        this.exprType = oz.sql.ExpressionType.Query;
        this.select = s;
    }
    /// <summary>
    /// Values become hashtable keys, so duplicates collapse into one entry. A null cannot be a key,
    /// so it only sets hasNullValue. The data type is VARCHAR whatever the list holds.
    /// </summary>
    internal SqlExpression(System.Collections.IList list)
    {
        this.exprType = oz.sql.ExpressionType.ValueList;
        this.dataType = DataType.VARCHAR;

        int count = list.Count;
        this.valueList = new System.Collections.Hashtable(count, 1f);

        for (int i = 0; i < count; i++)
        {
            object value = list[i];

            if (value != null)
            {
                this.valueList[value] = 1;
            }
            else
            {
                this.hasNullValue = true;
            }
        }
    }
    internal SqlExpression(oz.sql.ExpressionType type, SqlExpression e, SqlExpression e2)
    {
        this.exprType = type;
        this.expr1 = e;
        this.expr2 = e2;
    }
    /// <summary>
    /// A null column name stands for *, optionally qualified by a table as table.*.
    /// </summary>
    internal SqlExpression(string tableName, string columnName)
    {
        this.tableName = tableName;

        if (columnName == null)
        {
            this.exprType = ExpressionType.Asterix;
        }
        else
        {
            this.exprType = ExpressionType.Column;
            this.columnName = columnName;
        }
    }
    internal SqlExpression(string tableName, string columnName, bool isquoted)
    {
        this.tableName = tableName;

        if (columnName == null)
        {
            this.exprType = ExpressionType.Asterix;
        }
        else
        {
            this.exprType = ExpressionType.Column;
            this.columnName = columnName;
            this.isQuoted = isquoted;
        }
    }
    internal SqlExpression(DataType dataType, object o)
    {
        this.exprType = ExpressionType.Value;
        this.dataType = dataType;
        this.value = o;
    }

    internal char LikeEscape
    {
        get { return this.likeEscape; }
        set { this.likeEscape = value; }
    }
    internal DataType DataType
    {
        get { return this.dataType; }
        set { this.dataType = value; }
    }
    /// <summary>
    /// The operands stay attached, but Execute returns true for this node without looking at them.
    /// </summary>
    internal void MakeTrue()
    {
        this.exprType = oz.sql.ExpressionType.True;
    }

    internal bool IsAggregate
    {
		get { return IsAggregateExpression(exprType); }
    }
    internal static bool IsAggregateExpression(oz.sql.ExpressionType type)
	{
		switch (type)
		{
			case ExpressionType.Count:
			case ExpressionType.Maximum:
            case ExpressionType.Minimum:
            case ExpressionType.Sum:
            case ExpressionType.Average:
            case ExpressionType.DistinctCount:
				return true;
		}

		return false;
    }
    internal bool Descending
    {
        get { return this.descending; }
        set { this.descending = value; }
    }
    internal void SetAlias(string alias, bool isQuoted)
    {
        this.alias = alias;
        this.isAliasQuoted = isQuoted;
    }

    /// <summary>
    /// An explicit alias wins; otherwise a column uses its own name and an aggregate takes its
    /// first operand's name, so SUM(price) is named price. Literals and other expressions get an
    /// empty string.
    /// </summary>
    internal string Alias
    {
        get
        {
            if (this.alias != null)
            {
                return this.alias;
            }
            else if (ExpressionType.Value == this.exprType)
            {
                return string.Empty;
            }
            else if (ExpressionType.Column == this.exprType)
            {
                return this.columnName;
            }
            else if (IsAggregate)
            {
                return this.expr1.ColumnName;
            }
            else
            {
                return string.Empty;
            }
        }
    }
    /// <summary>
    /// Follows the same order as Alias: explicit alias, then column, then the aggregate's first
    /// operand.
    /// </summary>
    internal bool IsAliasQuoted
    {
        get
        {
            if (this.alias != null)
            {
                return this.isAliasQuoted;
            }
            else if (ExpressionType.Column == this.exprType)
            {
                return this.isQuoted;
            }
            else
            {
                return (IsAggregate && this.expr1.isQuoted);
            }
        }
    }
    internal oz.sql.ExpressionType Type
    {
        get { return this.exprType; }
    }
    internal SqlExpression Argument1
    {
        get { return this.expr1; }
    }
    internal SqlExpression Argument2
    {
        get { return this.expr2; }
    }
    internal DataSetFilter DataSetFilter
    {
        get { return this.dataSetFilter; }
    }
    internal void Validate()
    {
        // Only column nodes need a binding, and the recursion into operands and subquery covers
        // the whole tree.
        Assertion.IsTrue(exprType != ExpressionType.Column || dataSetFilter != null, "Column not found; ", this.columnName);

        if (this.expr1 != null)
        {
            this.expr1.Validate();
        }

        if (this.expr2 != null)
        {
            this.expr2.Validate();
        }

        if (this.select != null)
        {
            this.select.Validate();
        }
    }

    internal void Resolve(DataSetFilter filter)
    {
        // A column matches when it has no table name or its table name equals the filter's Name.
        // Column names are compared with culture-aware, case-sensitive string.Compare. The
        // assertion rejects a column that is already bound to a filter with a different name, so
        // an unqualified column found in two sets fails.
        if (filter != null && exprType == ExpressionType.Column)
        {
            if (this.tableName == null || filter.Name.Equals(this.tableName))
            {
                string[] names = filter.ColumnNames;

                for (int i = 0, n = names.Length; i < n; i++)
                {
                    if (string.Compare(names[i], columnName) == 0)
                    {
                        Assertion.IsTrue(dataSetFilter == null || dataSetFilter.Name.Equals(filter.Name), "Column not found; ", this.columnName);

                        // Binding records the filter's name as the table name and takes the
                        // column's type, which the type derivation below then keeps.
                        this.dataSetFilter = filter;
                        this.tableName = filter.Name;
                        this.dataType = filter.ColumnTypes[i];
                    }
                }
            }
        }

        if (this.expr1 != null)
        {
            this.expr1.Resolve(filter);
        }

        if (this.expr2 != null)
        {
            this.expr2.Resolve(filter);
        }

        // The subquery is prepared and resolved against the same filter, so its references to
        // outer columns can bind to it.
        if (this.select != null)
        {
            this.select.Prepare();
            this.select.Resolve(filter, false);
        }

        // A known type, from a literal, from binding, or from an earlier Resolve, is kept. Only
        // UNKNOWN is derived from the operator.
        if (dataType != DataType.UNKNOWN) return;

		switch (this.exprType)
		{
			case ExpressionType.Query:
			{
				// A scalar subquery takes the type of its first select column.
				this.dataType = this.select.Columns[0].DataType;

				break;
			}
			case ExpressionType.Negate:
			case ExpressionType.Add:
			case ExpressionType.Subtract:
			case ExpressionType.Multiply:
			case ExpressionType.Divide:
            case ExpressionType.Concat:
			case ExpressionType.Function:
			case ExpressionType.In:
			case ExpressionType.Sum:
			case ExpressionType.Minimum:
			case ExpressionType.Maximum:
			case ExpressionType.Average:
			{
				// These operators get no derived type, so they fail here whenever their type is
				// still unknown.
				throw new System.Data.DataException("Not supported expression; " + this.exprType.ToString());
			}
			case ExpressionType.Not:
			case ExpressionType.And:
			case ExpressionType.Or:
			case ExpressionType.Equal:
			case ExpressionType.NotEqual:
			case ExpressionType.BiggerEqual:
			case ExpressionType.Bigger:
			case ExpressionType.Smaller:
			case ExpressionType.SmallerEqual:
            case ExpressionType.Like:
			{
				this.dataType = DataType.BIT;

				break;
			}
			case ExpressionType.Count:
			{
				this.dataType = DataType.INTEGER;

				break;
			}
			case ExpressionType.DistinctCount:
			{
                // Only COUNT(DISTINCT *) gets INTEGER here; for other arguments the type stays as
                // it was.
                if (this.expr1.Type == ExpressionType.Asterix)
                {
				    this.dataType = DataType.INTEGER;
                }

				break;
			}
        }
    }

    internal bool IsResolved
    {
		get
		{
			// Subqueries, operators and value lists all report false. DataSetFilter.SetCondition
			// uses this to decide whether a conjunct's value side can be taken.
			if (this.exprType == ExpressionType.Value || this.exprType == ExpressionType.Negate) return true;
			return (this.exprType == ExpressionType.Column && this.dataSetFilter != null);
		} 
    }
    /// <summary>
    /// Undoes Resolve: column references drop their bound filter so the tree can be bound to a
    /// filter again. Table names and types found by Resolve are kept.
    /// </summary>
    internal void Unresolve()
    {
        // Only the binding is cleared. tableName and dataType set by Resolve remain.
        if (this.exprType == ExpressionType.Column)
        {
            this.dataSetFilter = null;
        }
        if (this.expr1 != null)
        {
            this.expr1.Unresolve();
        }
        if (this.expr2 != null)
        {
            this.expr2.Unresolve();
        }
        if (this.select != null)
        {
            this.select.unresolve();
        }
    }
    internal static bool IsComparable(ExpressionType type)
	{
		// Only the six equality and ordering operators count as comparable; Like and In do not.
		switch (type)
		{
			case ExpressionType.Equal:
			case ExpressionType.NotEqual:
			case ExpressionType.BiggerEqual:
			case ExpressionType.Bigger:
			case ExpressionType.Smaller:
			case ExpressionType.SmallerEqual:
				return true;
		}

		return false;
    }

    internal string ColumnName
    {
        get
        {
            if (this.exprType == ExpressionType.Column)
            {
                if (this.dataSetFilter == null)
                {
                    return this.columnName;
                }
                return this.columnName;
            }
            else
            {
                return Alias;
            }
        }
    }
    internal string TableName
    {
        get
        {
			// A bound column reports its filter's name. Nodes other than columns and * report an
			// empty string.
			if (ExpressionType.Asterix == this.exprType) return this.tableName;

            if (ExpressionType.Column == this.exprType)
            {
                if (this.dataSetFilter == null)
                {
                    return this.tableName;
                }

                return this.dataSetFilter.Name;
            }

            return string.Empty;
        }
    }
    internal bool IsDistinctAggregate
    {
        get
        {
            return this.isDistinctAggregate;
        }
        // On a Count node this toggles between Count and DistinctCount. Turning it off resets the
        // type to INTEGER, while turning it on keeps the current type. Other node types only store
        // the flag.
        set
        {
            this.isDistinctAggregate = value;
            if (exprType == ExpressionType.Count || exprType == ExpressionType.DistinctCount)
            {
                this.exprType = value ? ExpressionType.DistinctCount : ExpressionType.Count;
                this.dataType = value ? this.dataType : DataType.INTEGER;
            }
        }
    }

    /// <summary>
    /// The operator is mirrored as the operands trade places, so the meaning is kept: a &lt;= b
    /// becomes b &gt;= a, and Equal stays Equal. NotEqual and every other operator throw.
    /// </summary>
    internal void Swap()
    {
        ExpressionType e;

        switch (this.exprType)
        {
            case ExpressionType.SmallerEqual: { e = ExpressionType.BiggerEqual; break; }
            case ExpressionType.BiggerEqual: { e = ExpressionType.SmallerEqual; break; }
            case ExpressionType.Smaller: { e = ExpressionType.Bigger; break; }
            case ExpressionType.Bigger: { e = ExpressionType.Smaller; break; }
            case ExpressionType.Equal: { e = ExpressionType.Equal; break; }
            default:
                { throw new System.Data.DataException("Condition cannot be swapped; " + this.exprType); }
        }

        this.exprType = e;

        SqlExpression temp = this.expr1;
        this.expr1 = this.expr2;
        this.expr2 = temp;
    }
    internal object GetValue(DataType type)
    {
        object result = GetValue();

        // A null result, or a node already of the requested type, is returned unchanged.
        if (result == null || dataType == type) return result;

        System.Type target = DataTypeConvert.ToType(type);
        // There is no conversion when the target type is unknown, is object, or already fits the
        // value. Otherwise the value is converted with the invariant culture, so text such as
        // "1.5" parses the same on every machine.
        if (target == null || target == typeof(object) || target.IsInstanceOfType(result)) return result;
        return Convert.ChangeType(result, target, System.Globalization.CultureInfo.InvariantCulture);
    }
    internal object GetValue()
    {
        // Leaves are evaluated directly. A column yields null when its filter has no current row,
        // for example after SetNullRow. A subquery returns its scalar result converted toward this
        // node's type.
        switch (this.exprType)
        {
            case ExpressionType.Value:
                return this.value;
            case ExpressionType.Column:
                {
                    // The value of the bound data set's current row.
                    return this.dataSetFilter.GetValue(this.columnName);
                }
            case ExpressionType.Function:
                {
                    throw new System.Data.DataException("Not supported expression; " + this.exprType.ToString());
                }
            case ExpressionType.Query:
                {
                    return this.select.GetScalarValue(this.dataType);
                }
        }

        if (this.expr1 != null)
        {
            this.expr1.GetValue(dataType);
        }
        if (this.expr2 != null)
        {
            this.expr2.GetValue(dataType);
        }

        // Arithmetic and concatenation are never computed and fail here. Logic and comparison
        // nodes return their boolean from Execute.
        Assertion.IsFalse(this.exprType == ExpressionType.Add || this.exprType == ExpressionType.Subtract ||
            this.exprType == ExpressionType.Multiply || this.exprType == ExpressionType.Divide || this.exprType == ExpressionType.Concat, "Not supported expression; ", this.exprType);

        return Execute();
    }

    internal bool Execute()
	{
		// Like and In are rejected before anything else. True, Not, And and Or are evaluated here,
		// and And and Or short-circuit through the C# && and || operators.
		Assertion.IsFalse
		(exprType == ExpressionType.Like || exprType == ExpressionType.In,
		"Not supported expression; ", exprType);

		switch (this.exprType)
		{
			case ExpressionType.True: 
				return true;
			case ExpressionType.Not: 
				Assertion.IsTrue(this.expr2 == null, "Unexpected token; ", this.expr2 != null ? this.expr2.Alias : null);
				return !expr1.Execute();
			case ExpressionType.And:
				return (expr1.Execute() && expr2.Execute());
			case ExpressionType.Or:
				return (expr1.Execute() || expr2.Execute());
		}

		Assertion.IsTrue(expr1 != null, "General error. ");
		Assertion.IsTrue(expr2 != null, "General error. ");

		Assertion.IsTrue(IsComparable(this.exprType), "Not supported expression; ", this.exprType);

        // Operands are fetched without conversion, and Compare reconciles differing types.
        object a = expr1.GetValue();
        object b = expr2.GetValue();
        if (a == null || b == null)
        {
            // IS NULL and IS NOT NULL come as = and <> against the NULL literal; any other
            // comparison with null is false.
            if (expr2.exprType != ExpressionType.Value || expr2.value != null) return false;
            // Only Equal and NotEqual can be true here. For example, a null column = NULL gives
            // true, while a non-null column = NULL gives false.
            return this.exprType == ExpressionType.Equal ? a == null : (this.exprType == ExpressionType.NotEqual && a != null);
        }

        int c = Compare(a, b);
        switch (this.exprType)
        {
            case ExpressionType.Equal: return c == 0;
            case ExpressionType.NotEqual: return c != 0;
            case ExpressionType.Bigger: return c > 0;
            case ExpressionType.BiggerEqual: return c >= 0;
            case ExpressionType.Smaller: return c < 0;
            // The default case is SmallerEqual, since the earlier IsComparable check leaves only
            // six operators.
            default: return c <= 0;
        }
    }

    /// <summary>
    /// Numbers compare as numbers (a numeric text against a number too), dates as dates, anything
    /// else as invariant text.
    /// </summary>
    private static int Compare(object a, object b)
    {
        System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
        // The checks run in order: DateTime first, then bool, then numbers. A date against text
        // therefore converts the text with Convert.ToDateTime, which throws if it is not a date.
        if (a is DateTime || b is DateTime)
        {
            return Convert.ToDateTime(a, inv).CompareTo(Convert.ToDateTime(b, inv));
        }
        if (a is bool || b is bool)
        {
            return Convert.ToBoolean(a, inv).CompareTo(Convert.ToBoolean(b, inv));
        }
        if (IsNumber(a) || IsNumber(b))
        {
            double x, y;
            // Both sides must parse as doubles from their invariant text. For example, 10 against
            // "9" gives 10 > 9, whereas text order would put "10" first. If either side fails to
            // parse, the comparison falls through to ordinal text.
            if (double.TryParse(Convert.ToString(a, inv), System.Globalization.NumberStyles.Float, inv, out x)
                && double.TryParse(Convert.ToString(b, inv), System.Globalization.NumberStyles.Float, inv, out y))
            {
                // Two decimals compare exactly, without the rounding that conversion to double can
                // bring.
                if (a is decimal && b is decimal) return ((decimal)a).CompareTo((decimal)b);
                return x.CompareTo(y);
            }
        }
        // Ordinal comparison goes by UTF-16 code units, so case matters and "B" sorts before "a".
        return string.CompareOrdinal(Convert.ToString(a, inv), Convert.ToString(b, inv));
    }

    private static bool IsNumber(object o)
    {
        // Only the built-in integer and floating types and decimal count. char and numeric strings
        // do not.
        return o is int || o is long || o is short || o is byte || o is double || o is float || o is decimal
            || o is uint || o is ulong || o is ushort || o is sbyte;
    }

    private ExpressionType exprType;
    private SqlExpression expr1;
    private SqlExpression expr2;
    /// <summary>
    /// Used only by Value nodes. A null here is the NULL literal that Execute recognizes for = and
    /// &lt;&gt;.
    /// </summary>
    private object value;
    private System.Collections.IDictionary valueList;
    private bool hasNullValue;
    private DataType dataType;
    private SelectStatement select;
    private char likeEscape;
    private string tableName;
    private string columnName;
    /// <summary>
    /// Set by Resolve when a column matches a filter and cleared by Unresolve. GetValue reads the
    /// current row through it.
    /// </summary>
    private DataSetFilter dataSetFilter;
    private bool isQuoted;
    private string alias;
    private bool isAliasQuoted;
    private bool descending;
    private bool isDistinctAggregate;
}
