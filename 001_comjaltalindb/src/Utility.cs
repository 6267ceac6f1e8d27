/*
 * Shared helpers for the vendor handlers. They build a CONCAT expression, read a query's column
 * metadata into an OZTableInfo, test a TableType against an optional filter, and add a typed
 * stored-procedure parameter to a command from DBProcedureInfo direction codes.
 */
using System;
using System.Data;

namespace com.jaltalin.db
{
	internal sealed class Utility
	{
		internal static string ConcatStrings(params string[] args)
		{
			if ((args == null)||(args.Length == 0))
				return string.Empty;

			if (args.Length == 1)
				return args[0];

			System.Text.StringBuilder str = new System.Text.StringBuilder(256);
			// Example: a, b, c give " CONCAT( a , b , c)"; no arguments give an empty string, and
			// a single argument is returned unchanged.
			str.Append(" CONCAT( " + args[0]);
			for (int i = 1; i < args.Length; i++)
			{
				str.Append(" , " + args[i]);
			}
			str.Append(')');

			return str.ToString();
		}

		internal static void ExtractTableSchema(IDbConnection conn, string query, OZTableInfo tableInfo)
		{
			IDataReader reader = null;
			IDbCommand cmd = conn.CreateCommand();
			cmd.CommandTimeout = 0;
			cmd.CommandText = query;

			// Any failure is discarded, leaving tableInfo with whatever columns were added before
			// it, possibly none.
			try
			{
				// SchemaOnly asks only for column metadata, so no data rows are read. Each
				// schema-table row appends to the six column lists in the same order, which keeps
				// them aligned by index.
				reader = cmd.ExecuteReader(CommandBehavior.SchemaOnly);

				DataTable schemaTable = reader.GetSchemaTable();

				DataRowCollection schemaRows = schemaTable.Rows;
				foreach (DataRow row in schemaRows)
				{
					DataRow schemaRow = row;

					tableInfo.AddColumnName((string)schemaRow["ColumnName"]);
					tableInfo.AddColumnType((Type)schemaRow["DataType"]);
					tableInfo.AddNumericScale(schemaRow["NumericScale"]);
					tableInfo.AddColumnSize(schemaRow["ColumnSize"]);
					tableInfo.AddNumericPrecision(schemaRow["NumericPrecision"]);
					tableInfo.AddProviderType(schemaRow["ProviderType"]);
				}

			}
			catch (Exception)
			{
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}

		internal static bool Contains(TableType[] tabTypes, string type)
		{
			TableType t = TableType.TABLE;

			try
			{
				// A string that names no TableType, ignoring case, is treated as TABLE.
				t = (TableType)Enum.Parse(typeof(TableType), type, true);
			}
			catch {}

			return Contains(tabTypes, t);
		}

		internal static bool Contains(TableType[] tabTypes, TableType type)
		{
			// A null filter accepts every type; an empty array accepts none.
			if (tabTypes == null)
				return true;

			foreach(TableType tt in tabTypes)
				if (tt == type)
					return true;

			return false;
		}

		#region SetParamData
		public static void SetParamData(	IDbCommand cmd,  
											DBProcedureInfo.ProcedureParamInfo param,
											string paramName,
											string paramValue)
		{
			IDbDataParameter param1 = cmd.CreateParameter();
			param1.ParameterName = paramName;
			param1.DbType = oz.framework.db.DataTypeConvert.ToDbType(oz.framework.db.DataTypeConvert.GetDataType(param.ParamTypeName));
			// Direction codes as the procedure readers assign them: 2 is in/out and 3 is output.
			switch (param.Direction)
			{
				case 1:
					param1.Direction = ParameterDirection.Input;
					break;
				case 2:
					param1.Direction = ParameterDirection.InputOutput;
					break;
				case 3:
					param1.Direction = ParameterDirection.Output;
					break;
				case 4:
					param1.Direction = ParameterDirection.ReturnValue;
					break;
			}

			// Output and return-value parameters get no value; a direction code outside 1–4 keeps
			// the parameter's initial direction.
			if ((param1.Direction == ParameterDirection.Input)
				||(param1.Direction == ParameterDirection.InputOutput))
			{
				param1.Value = paramValue;
			}

			// Decimal gets precision 38, String size 4000 and Binary int.MaxValue; other types
			// keep the provider's defaults.
			if (DbType.Decimal == param1.DbType)
				param1.Precision = 38;
			else if (DbType.String == param1.DbType)
				param1.Size = 4000;
			else if (DbType.Binary == param1.DbType)
				param1.Size = int.MaxValue;
			cmd.Parameters.Add(param1);
		}
		#endregion
	}
}
