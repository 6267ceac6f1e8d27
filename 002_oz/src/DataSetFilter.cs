/*
 * Wraps one row source for query evaluation, either a client data set or the select of a subquery,
 * and gives its column names and types, the conditions that restrict it, and a cursor over its
 * rows. SetCondition is meant to run before Next: it walks the conjuncts of a WHERE tree, keeps
 * those that compare one of this filter's columns against an already resolved value, and marks
 * each kept node True in the caller's tree. The first equality or range is stored as lowerBound
 * and upperBound, and the rest are chained into andCondition. Next loads every row on its first
 * call and then returns the rows that pass all three. Bound SqlExpression column nodes read the
 * current row through GetValue. Reset and SetNullRow let a join replay the rows or show an
 * unmatched row.
 */
using System;
using ClientDataSet = oz.dm.mid.ClientDataSet;
using SelectStatement = oz.sql.query.SelectStatement;
using Assertion = oz.framework.exception.QueryAssert;
using DataField = oz.dm.mid.DataField;

internal class DataSetFilter
{
    /// <summary>
    /// Names and types are copied in field order, and load later reads the data set reader by these
    /// same names.
    /// </summary>
    internal DataSetFilter(ClientDataSet clientDataSet)
    {
        DataField[] fields = clientDataSet.Fields;
        int count = fields.Length;

        columnNames = new string[count];
        columnTypes = new oz.framework.db.DataType[count];

        for (int i = 0; i < count; i++)
        {
            columnNames[i] = fields[i].Name;
            columnTypes[i] = fields[i].DataType;
        }

        this.clientDataSet = clientDataSet;
        // Without an alias in the query the set is named by its data set name.
        this.name = clientDataSet.Name;
    }
    /// <summary>
    /// Column names come from each select column's Alias, so an unaliased literal or computed
    /// column gets an empty name. load reads the subquery result by position, which matches this
    /// order. Name is not set here and stays null until it is assigned.
    /// </summary>
    internal DataSetFilter(SelectStatement select)
    {
        SqlExpression[] columns = select.Columns;
        int count = columns.Length;

        columnNames = new string[count];
        columnTypes = new oz.framework.db.DataType[count];

        for (int i = 0; i < count; i++)
        {
            columnNames[i] = columns[i].Alias;
            columnTypes[i] = columns[i].DataType;
        }

        this.select = select;
    }

    internal string Name
    {
        get { return this.name; }
        set { this.name = value; }
    }
    internal bool OutterJoin
    {
        get { return this.outerJoin; }
        set { this.outerJoin = value; }
    }

    internal string[] ColumnNames
    {
        get { return this.columnNames; }
    }
    internal oz.framework.db.DataType[] ColumnTypes
    {
        get { return this.columnTypes; }
    }

    /// <summary>
    /// Conjuncts are sorted into groups: 0 is Like, NotEqual and In, which are only added as extra
    /// conditions; 1 is Equal; 2 is a lower bound; 3 is an upper bound. Other operators, such as
    /// Or, are left untouched. For example, with a = 5 AND b &gt; 3 AND b &lt; 9, a = 5 fills both
    /// bounds, and then b &gt; 3 and b &lt; 9 find a bound already set, so they go to andCondition.
    /// </summary>
    internal void SetCondition(SqlExpression expr)
    {
        oz.sql.ExpressionType exprType;
        SqlExpression columnExpr;
        SqlExpression valueExpr;
        int type;

        exprType = expr.Type;
        columnExpr = expr.Argument1;
        valueExpr = expr.Argument2;

        if (exprType == oz.sql.ExpressionType.And)
        {
            SetCondition(columnExpr);
            SetCondition(valueExpr);
        }
        else
        {
            switch (exprType)
            {
                case oz.sql.ExpressionType.Like:
                case oz.sql.ExpressionType.NotEqual:
                case oz.sql.ExpressionType.In:
                    type = 0;
                    break;
                case oz.sql.ExpressionType.BiggerEqual:
                case oz.sql.ExpressionType.Bigger:
                    type = 2;
                    break;
                case oz.sql.ExpressionType.Smaller:
                case oz.sql.ExpressionType.SmallerEqual:
                    type = 3;
                    break;
                case oz.sql.ExpressionType.Equal:
                    type = 1;
                    break;
                default:
                    return;
            }

            // When only the right side is this filter's column, the node is swapped, so 5 < x
            // becomes x > 5, and then retried. Group 0 is never swapped, because Swap throws for
            // those operators.
            if (columnExpr.DataSetFilter != this)
            {
                if (valueExpr.DataSetFilter == this && type != 0)
                {
                    expr.Swap();
                    SetCondition(expr);
                }

                return;
            }

            Assertion.IsTrue(columnExpr.DataSetFilter == this, "Invalid condition. ");

            // A conjunct is taken only if its value side can already be evaluated: a literal, a
            // negation, or a bound column. Otherwise it stays in the caller's tree.
            if (!valueExpr.IsResolved)
            {
                return;
            }

            switch (type)
            {
                case 0:
                {
                    addAndCondition(expr);
                    return;
                }
                case 1:
                {
                    if (this.lowerBound != null || this.upperBound != null)
                    {
                        addAndCondition(expr);
                        return;
                    }

                    // A copy is stored, because the original node is turned into True below. The
                    // same object serves as both bounds, so Next tests an equality twice.
                    this.lowerBound = new SqlExpression(expr);
                    this.upperBound = this.lowerBound;

                    break;
                }
                case 2:
                {
                    if (this.lowerBound != null)
                    {
                        addAndCondition(expr);
                        return;
                    }
                    this.lowerBound = new SqlExpression(expr);

                    break;
                }
                case 3:
                {
                    if (this.upperBound != null)
                    {
                        addAndCondition(expr);
                        return;
                    }
                    this.upperBound = new SqlExpression(expr);

                    break;
                }
            }

            // The caller's node now always evaluates true, so the condition is tested only through
            // the copy kept here.
            expr.MakeTrue();
        }
    }
    /// <summary>
    /// The rows are read once on the first call and kept, so Reset can walk them again for each
    /// row of an outer table in a join.
    /// </summary>
    internal bool Next()
    {
        if (this.rows == null)
        {
            load();
        }

        // position starts at -1, so the pre-increment reads index 0 first.
        while (++this.position < this.rows.Count)
        {
            this.current = (object[])this.rows[this.position];

            // The rows are not sorted, so rows outside the bounds are skipped, not ended on.
            if (!execute(this.lowerBound) || !execute(this.upperBound))
            {
                continue;
            }

            if (execute(this.andCondition))
            {
                return true;
            }
        }

        // After the last row, current is cleared, so GetValue returns null until Reset and Next
        // are called again.
        this.current = null;
        return false;
    }

    /// <summary>
    /// Starts the rows again from the first.
    /// </summary>
    internal void Reset()
    {
        // The loaded rows are kept and only the cursor moves back. If rows were never loaded, the
        // next call to Next loads them.
        this.position = -1;
        this.current = null;
    }

    /// <summary>
    /// The row of an outer join with no match: every column reads as null.
    /// </summary>
    internal void SetNullRow()
    {
        // position is left as it was, so a later Next continues after the last row read.
        this.current = null;
    }

    /// <summary>
    /// Value of the named column in the current row; null when there is none.
    /// </summary>
    internal object GetValue(string column)
    {
        // Array.IndexOf uses exact, case-sensitive string equality, and the first of any duplicate
        // names wins. An unknown column fails even when no row is current.
        int index = Array.IndexOf(this.columnNames, column);
        Assertion.IsTrue(index >= 0, "Column not found; ", column);
        return this.current == null ? null : this.current[index];
    }

    private void load()
    {
        this.rows = new System.Collections.ArrayList();
        System.Data.IDataReader reader;
        if (this.clientDataSet != null)
        {
            // A referenced set may serve several merge sets: read it from its first row.
            this.clientDataSet.Rewind();
            reader = this.clientDataSet.GetDataReader();
        }
        else
        {
            reader = this.select.GetResult(0);
        }
        using (reader)
        {
            while (reader.Read())
            {
                object[] row = new object[this.columnNames.Length];
                for (int i = 0; i < row.Length; i++)
                {
                    // The data set reader is read by name, a subquery's result by position.
                    object value = this.clientDataSet != null ? reader[this.columnNames[i]] : reader.GetValue(i);
                    // DBNull becomes null, so the null handling in SqlExpression.Execute applies
                    // to database nulls.
                    row[i] = value is DBNull ? null : value;
                }
                this.rows.Add(row);
            }
        }
        this.position = -1;
    }

    private void addAndCondition(SqlExpression e)
    {
        // A copy is kept because e itself is made True below. The copy shares e's operands.
        // Conditions chain left-deep: c1, then (c1 AND c2), then ((c1 AND c2) AND c3).
        SqlExpression a = new SqlExpression(e);

        if (this.andCondition == null)
        {
            this.andCondition = a;
        }
        else
        {
            SqlExpression b = new SqlExpression(oz.sql.ExpressionType.And, this.andCondition, a);

            this.andCondition = b;
        }

        e.MakeTrue();
    }
    private bool execute(SqlExpression e)
    {
        // A missing bound or condition lets every row pass.
        if (e == null) return true;

        return e.Execute();
    }

	private string name;
	private SqlExpression lowerBound;
	private SqlExpression upperBound;
	private SqlExpression andCondition;
	private bool outerJoin;
	private string[] columnNames;
	private oz.framework.db.DataType[] columnTypes;
	private System.Collections.ArrayList rows;
	private int position = -1;
	private object[] current;
	private ClientDataSet clientDataSet;
	private SelectStatement select;
}
