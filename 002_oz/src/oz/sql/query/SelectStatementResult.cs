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
		/// also limits). UNION ALL appends the rows of the following statement. Only one data set
		/// per statement is read; joins are not run by this engine.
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
			QueryAssert.IsTrue(DataSetFilters != null && DataSetFilters.Length == 1,
				"Not supported expression; ", "JOIN");

			int limit = maxRows;
			if (LimitCount > 0 && (limit <= 0 || LimitCount < limit))
				limit = LimitCount;

			DataSetFilter filter = DataSetFilters[0];
			int count = 0;
			while ((limit <= 0 || count < limit) && filter.Next())
			{
				if (Condition != null && !Condition.Execute())
					continue;
				object[] row = new object[table.Columns.Count];
				for (int i = 0; i < row.Length; i++)
				{
					object value = Columns[i].GetValue();
					row[i] = value == null ? DBNull.Value : value;
				}
				table.Rows.Add(row);
				count++;
			}

			if (Union != null && (limit <= 0 || count < limit))
			{
				Union.Prepare();
				Union.fill(table, limit <= 0 ? 0 : limit - count);
			}
		}
	}
}
