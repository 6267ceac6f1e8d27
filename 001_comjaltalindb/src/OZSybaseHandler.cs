/*
 * Lists Sybase user tables, views and system tables by joining sysobjects to sysusers for the
 * owner name, and reads a table's column layout through Utility. Objects are grouped per owner in
 * DBMetaInfo.Schemas, and GetAllTables passes a null type filter so every listed object is kept.
 * The current schema is the owner equal to the user name ignoring case, otherwise the owner of the
 * last row read, or an empty string when the query returns nothing.
 */
using System;
using System.Collections;
using System.Data;

namespace com.jaltalin.db
{
	public class OZSybaseHandler : IVendorHandlerEx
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
				cmd.CommandText = "select sysusers.name, sysobjects.name tableName, type " + 
								  "  from sysobjects, sysusers where  type in ('S', 'U', 'V') and sysusers.uid = sysobjects.uid";
				reader = cmd.ExecuteReader();

				string schema = string.Empty;
				while (reader.Read())
				{
					schema = reader.GetString(0);
					string name = reader.GetString(1);
					string type = reader.GetString(2);

					OZTableInfo table;
					TableType tableType;
					// U maps to TABLE, V to VIEW and S to SYSTEM_TABLE; any other value read falls
					// back to TABLE.
					switch(type)
					{
						case "U":
							tableType = TableType.TABLE;
							break;

						case "V":
							tableType = TableType.VIEW;
							break;

						case "S":
							tableType = TableType.SYSTEM_TABLE;// 在JDBC是system table，不是synonym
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
			// The schema is prefixed unquoted, e.g. dbo and orders give SELECT top 1 * FROM
			// dbo.orders.
			Utility.ExtractTableSchema(conn, "SELECT top 1 * FROM " + ((schema != null && schema.Length > 0) ? schema + "." : string.Empty) + tableInfo.Name, tableInfo);
		}

		#endregion
	}
}
