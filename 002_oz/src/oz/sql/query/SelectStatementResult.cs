using System;
using System.Data;
using oz.sql;
using oz.framework.db;
using oz.framework.exception;
using Expression = SqlExpression;

namespace oz.sql.query
{
	/// <summary>
	/// Preparing, checking and running a parsed SELECT over its data set filters.
	/// </summary>
	internal partial class SelectStatement
	{
		/// <summary>
		/// Binds the statement's own columns and condition to its data sets, once.
		/// </summary>
		internal void Prepare()
		{
			if (IsPreProcess)
				return;
			tryBindingDataSets();
			preprocess();
			if (Union != null)
				Union.Prepare();
		}

		/// <summary>
		/// Every column reference in the columns and conditions must be bound to a data set.
		/// </summary>
		internal void Validate()
		{
			if (Condition != null)
				Condition.Validate();
			if (HavingCondition != null)
				HavingCondition.Validate();
			for (int i = 0; i < Columns.Length; i++)
				Columns[i].Validate();
			if (Union != null)
				Union.Validate();
		}

		/// <summary>
		/// Runs the statement and returns its rows (maxRows 0: all rows; LimitCount, when set,
		/// also limits). UNION ALL appends the rows of the following statement.
		/// </summary>
		internal IDataReader GetResult(int maxRows)
		{
			Prepare();
			Validate();

			DataTable table = new DataTable("RESULT");
			for (int i = 0; i < ResultLength && i < Columns.Length; i++)
			{
				string name = Columns[i].Alias;
				if (name == null || name.Length == 0 || table.Columns.Contains(name))
					name = "COLUMN" + (i + 1);
				Type type = Columns[i].DataType == DataType.UNKNOWN ? typeof(object) : DataTypeConvert.ToType(Columns[i].DataType);
				table.Columns.Add(name, type == null ? typeof(object) : type);
			}

			fill(table, maxRows);
			return table.CreateDataReader();
		}

		private void fill(DataTable table, int maxRows)
		{
			int limit = maxRows;
			if (LimitCount > 0 && (limit <= 0 || LimitCount < limit))
				limit = LimitCount;

			int count = 0;
			join(table, 0, limit, ref count);

			if (Union != null && (limit <= 0 || count < limit))
			{
				Union.Prepare();
				Union.fill(table, limit <= 0 ? 0 : limit - count);
			}
		}

		/// <summary>
		/// Nested loops over the filters, the first outermost: each filter is walked again for
		/// every row of the filters before it, with the join conditions it took over. A LEFT JOIN
		/// filter with no matching row gives one row of nulls. False once the limit is reached.
		/// </summary>
		private bool join(DataTable table, int level, int limit, ref int count)
		{
			if (level == DataSetFilters.Length)
			{
				if (Condition != null && !Condition.Execute())
					return true;
				object[] row = new object[table.Columns.Count];
				for (int i = 0; i < row.Length; i++)
				{
					object value = Columns[i].GetValue();
					row[i] = value == null ? DBNull.Value : value;
				}
				table.Rows.Add(row);
				count++;
				return limit <= 0 || count < limit;
			}

			DataSetFilter filter = DataSetFilters[level];
			filter.Reset();
			bool found = false;
			while (filter.Next())
			{
				found = true;
				if (!join(table, level + 1, limit, ref count))
					return false;
			}
			if (!found && filter.OutterJoin)
			{
				filter.SetNullRow();
				return join(table, level + 1, limit, ref count);
			}
			return true;
		}
	}
}
