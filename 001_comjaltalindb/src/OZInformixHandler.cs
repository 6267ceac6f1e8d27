/*
 * Lists Informix tables and views from the systables catalog and reads a table's column layout
 * through Utility. GetAllTables delegates to GetPartialTables with a null type filter, which
 * Utility.Contains treats as accepting every type. Rows are grouped into per-owner lists in
 * DBMetaInfo.Schemas. The current schema is the owner matching the user name ignoring case,
 * otherwise the owner of the last row read, or an empty string when no rows come back.
 */
using System;
using System.Collections;
using System.Data;

namespace com.jaltalin.db
{
	public class OZInformixHandler : IVendorHandlerEx
	{
		#region IVendorHandlerEx Members
		public string MakeConcatStatement(params string[] args)
		{
			return Utility.ConcatStrings(args);
		}

		public DBMetaInfo GetPartialTables(IDbConnection conn, string user, bool findCrossRef, TableType[] tableTypes)
		{
			DBMetaInfo metaInfo = new DBMetaInfo();

			IDataReader reader = null;
			try	
			{
				IDbCommand cmd = conn.CreateCommand();
				cmd.CommandTimeout = 0;
				cmd.CommandText = "SELECT owner, tabname, tabtype FROM 'informix'.systables";
				
				reader = cmd.ExecuteReader();

				string schema = string.Empty;
				while (reader.Read())
				{
					schema = reader.GetString(0);
					string name = reader.GetString(1);
					string type = reader.GetString(2);

					OZTableInfo table;
					TableType tableType;
					// Only the codes T and V are told apart; any other tabtype value is reported
					// as TABLE.
					switch(type)
					{
						case "T":
							tableType = TableType.TABLE;
							break;

						case "V":
							tableType = TableType.VIEW;
							break;

						default:
							tableType = TableType.TABLE;
							break;
					}
					if (Utility.Contains(tableTypes, tableType))
					{
						table = new OZTableInfo(name, tableType);

						IList schemaContainer = (IList)metaInfo.Schemas[schema];
						if (schemaContainer == null) 
						{
							schemaContainer = new ArrayList();
							metaInfo.Schemas[schema] = schemaContainer;
						}
						schemaContainer.Add(table);

						if (string.Compare(user, schema, true) == 0)
							metaInfo.CurrentSchema = schema;
					}
				}
				if ((metaInfo.CurrentSchema == null)||(metaInfo.CurrentSchema.Length == 0))
					metaInfo.CurrentSchema = schema;
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}

			return metaInfo;
		}

		public DBMetaInfo GetAllTables(IDbConnection conn, string user)
		{
			return this.GetPartialTables(conn, user, true, null);
		}

		public string MakeBitAndStatement(string arg1, string arg2)
		{
			throw new NotSupportedException();
		}

		public void GetTableInfo(IDbConnection conn, string encoding, string decoding, bool crossReference, string schema, OZTableInfo tableInfo)
		{
			// A non-blank schema is trimmed and single-quoted before the name, e.g. schema " abc "
			// and table t give SELECT first 1 * FROM 'abc'.t; first 1 limits the statement to one
			// row.
			Utility.ExtractTableSchema(conn, "SELECT first 1 * FROM " + ((schema != null && schema.Trim().Length > 0) ? "'" + schema.Trim() + "'." : string.Empty) + tableInfo.Name, tableInfo);
		}

		#endregion
	}
}
