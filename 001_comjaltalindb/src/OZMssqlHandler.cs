/*
 * Reads SQL Server metadata: tables, views and synonyms grouped per schema, a table's column
 * layout, and stored-procedure parameters from sp_sproc_columns. The three procedure readers build
 * the same statement text and parse its rows the same way. Rows for one procedure are folded into
 * a DBProcedureInfo kept in an ordered dictionary, with direction codes 1–4 that
 * Utility.SetParamData maps to ParameterDirection. Caller values placed in string literals pass
 * through EscapeLiteral, and concatenation uses the + operator instead of CONCAT.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;

namespace com.jaltalin.db
{
	public class OZMssqlHandler : IVendorHandlerEx, IResolveProcedures
	{
		#region IVendorHandlerEx Members
		/// <summary>
		/// Joins expressions with +, e.g. a, b, c give "a + b + c"; null or empty input gives an
		/// empty string and a single argument is returned as is.
		/// </summary>
		public string MakeConcatStatement(params string[] args)
		{
			if ((args == null)||(args.Length == 0))
				return string.Empty;

			if (args.Length == 1)
				return args[0];

			StringBuilder str = new StringBuilder(256);
			str.Append(args[0]);
			for (int i = 1; i < args.Length; i++)
			{
				str.Append(" + " + args[i]);
			}
			return str.ToString();
		}

		/// <summary>
		/// Runs two queries on one command: INFORMATION_SCHEMA.TABLES for tables and views,
		/// filtered by tableTypes, then sys.synonyms for synonyms. Each object is appended to the
		/// list stored under its schema name in metaInfo.Schemas, and that list is created on first
		/// use.
		/// </summary>
		public DBMetaInfo GetPartialTables(IDbConnection conn, string user, bool findCrossRef, TableType[] tableTypes)
		{
			DBMetaInfo metaInfo = new DBMetaInfo();

			IDataReader reader = null;
			try	
			{
				IDbCommand cmd = conn.CreateCommand();
				cmd.CommandTimeout = 0;
				cmd.CommandText = "select TABLE_SCHEMA, TABLE_NAME, TABLE_TYPE "
					+ " from INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA != 'INFORMATION_SCHEMA'";
				reader = cmd.ExecuteReader();

				string schema = string.Empty;
				while (reader.Read())
				{
					schema = reader.GetString(0);
					string name = reader.GetString(1);
					string type = reader.GetString(2);

					OZTableInfo table;
					TableType tableType;
					// BASE TABLE becomes TABLE and VIEW becomes VIEW; any other TABLE_TYPE text is
					// also reported as TABLE.
					switch(type)
					{
						case "BASE TABLE":
							tableType = TableType.TABLE;
							break;

						case "VIEW":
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

						// The schema whose name equals the user name, ignoring case, becomes
						// CurrentSchema; e.g. user Sales matches schema sales.
						if (string.Compare(user, schema, true) == 0)
							metaInfo.CurrentSchema = schema;
					}
				}
				// With no match, CurrentSchema falls back to the schema of the last row read, even
				// one the type filter dropped, or to an empty string when the query returned no
				// rows.
				if ((metaInfo.CurrentSchema == null)||(metaInfo.CurrentSchema.Length == 0))
					metaInfo.CurrentSchema = schema;

				try  //有一些用户不能访问扩展属性的话，将出错，所以忽略
				{
					// Synonyms are read after CurrentSchema is settled, so their schemas never
					// change it.
					StringBuilder sql = new StringBuilder();
					sql.Append("SELECT obj.object_id as [ObjectId],");
					sql.Append(" obj.name as [Name],");
					sql.Append(" schema_name(obj.schema_id) as [Schema],");
					sql.Append(" obj.create_date as [CreateDate],");
					sql.Append(" obj.base_object_name as [BaseObjectName]");
					sql.Append(" FROM sys.synonyms obj");
					sql.Append(" LEFT OUTER JOIN sys.extended_properties AS ppt");
					sql.Append(" ON obj.object_id = ppt.major_id");
					sql.Append(" AND ppt.minor_id = 0");
					sql.Append(" AND ppt.name = 'MS_Description'");
					sql.Append(" WHERE 1=1");

					cmd.CommandText = sql.ToString();
					// The table reader is closed before the same command runs again, and the outer
					// finally closes whichever reader is current. A failure in this block leaves
					// the table results, and any synonyms already added, in place.
					reader.Close();
					reader = cmd.ExecuteReader();
					// Every synonym is added as TableType.SYNONYM whatever tableTypes asks for.
					while (reader.Read())
					{
						// The synonym's schema comes from schema_name(schema_id), column 2 of the
						// query.
						schema = reader.GetString(2);
						string name = reader.GetString(1);						

						OZTableInfo table = new OZTableInfo(name, TableType.SYNONYM);

						IList schemaContainer = (IList)metaInfo.Schemas[schema];
						if (schemaContainer == null) 
						{
							schemaContainer = new ArrayList();
							metaInfo.Schemas[schema] = schemaContainer;
						}
						schemaContainer.Add(table);
					}
				}
				catch(Exception)
				{}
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
			// Only the column layout is needed, so "top 1" keeps the query small; the schema and
			// table names go into the SQL bracket-quoted.
			string qualifiedName = "[" + tableInfo.Name.Replace("]", "]]") + "]";
			// Closing brackets are doubled inside the quotes, e.g. schema dbo and table a]b give
			// SELECT top 1 * FROM [dbo].[a]]b].
			if ((schema != null) && (schema.Length > 0))
				qualifiedName = "[" + schema.Replace("]", "]]") + "]." + qualifiedName;
			Utility.ExtractTableSchema(conn, "SELECT top 1 * FROM " + qualifiedName, tableInfo);
		}

		#endregion

		#region IResolveProcedures

		/// <summary>
		/// Lists procedures whose owner starts with schemaPattern and whose name contains
		/// procedureNamePattern, together with their parameters. It executes sp_sproc_columns and
		/// reads, per row, the procedure name (column 2), parameter name (3), column type (4), data
		/// type (5) and type name (6).
		/// </summary>
		public DBMetaInfo GetProcedures(IDbConnection conn, bool supprotFunction, string catalogName, string schemaPattern, string procedureNamePattern)
		{
			DBMetaInfo metaInfo = new DBMetaInfo();

			IDataReader reader = null;
			try	
			{
				IDbCommand cmd = conn.CreateCommand();
				cmd.CommandTimeout = 0;
				// Example: schema dbo and name Get become owner pattern dbo% and name pattern
				// %Get%; a null or empty value becomes %, which matches everything.
				if ((schemaPattern == null)||("".Equals(schemaPattern)))
					schemaPattern = "%";
				else
					schemaPattern += "%";
				if ((procedureNamePattern == null)||("".Equals(procedureNamePattern)))
					procedureNamePattern = "%";
				else
					procedureNamePattern = "%" + procedureNamePattern + "%";
                                
				string filter = " ";
				if (catalogName != null)
					filter += "@procedure_qualifier = '" + EscapeLiteral(catalogName) + "'";
				else
					filter += "@procedure_qualifier = null";
				filter += ", @procedure_owner = '" + EscapeLiteral(schemaPattern) + "'";
				filter += ", @procedure_name = '" + EscapeLiteral(procedureNamePattern) + "'";
				filter += ", @column_name = null";

				cmd.CommandText = "exec sp_sproc_columns " + filter + ", @ODBCVer=3";
				reader = cmd.ExecuteReader();

				// The ordered dictionary keeps procedures in the order their first row arrives,
				// keyed by the name without its suffix.
				oz.util.OZOrderedDictionary procedureInfoDict = new oz.util.OZOrderedDictionary();
				DBProcedureInfo procedureInfo = null;
				// aRecord is reset only when a new procedure name first appears, so once a
				// RECORD-typed row is seen, the rest of that procedure's rows are skipped. This
				// relies on each procedure's rows arriving together.
				bool aRecord = false;
				while (reader.Read())
				{
					string procedureName = reader.GetString(2);
					// 将PROCEDURE名字后的";?"去掉
					procedureName = procedureName.Substring(0, procedureName.Length-2);

					if (procedureInfoDict[procedureName] == null)
					{
						procedureInfo = new DBProcedureInfo();
						procedureInfo.Name = procedureName;
						procedureInfoDict[procedureInfo.Name] = procedureInfo;
						aRecord = false;
					}
					procedureInfo = (DBProcedureInfo)procedureInfoDict[procedureName];

					string paramName = reader.GetString(3);
					if (paramName == null)
						paramName = "EMPTY";
					int columnType = reader.GetInt16(4);

					int columnDataType = 0;
					// A null data type in column 5 is recorded as 0.
					if(!reader.IsDBNull(5))
					{
						columnDataType = reader.GetInt16(5);
					}
					string dbtypeName = reader.GetString(6);
					if (dbtypeName.ToUpper().IndexOf("RECORD") >= 0)
						aRecord = true;
					
					if (!aRecord)
					{
						int dir = 1; // Input;
						// Column types map to direction codes: 1 to 1, 2 and 4 to 2, 3 to 3, and 5
						// to 4, which also stores the return data type; any other column type
						// keeps code 1.
						switch (columnType)
						{
							case 1: //sql_param_in:
								dir = 1;
								break;
							case 2:// sql_param_inout:
							case 4:// sql_param_inout_column:
								dir = 2;
								break;
							case 3:// sql_param_out:
								dir = 3;
								break;
							case 5:// sql_param_return:
								dir = 4;
								procedureInfo.ReturynType = columnDataType;
								break;
						}

						// Without function support, every procedure is typed 1. With it, a
						// procedure becomes type 2 once a return-value row is read, and otherwise
						// keeps its initial Type.
						if (!supprotFunction)
							procedureInfo.Type = 1;
						else if(columnType == 5)
							procedureInfo.Type = 2;

						string paramTypeName = dbtypeName;
						procedureInfo.AddParam(paramName,columnDataType, paramTypeName, dir, 1);
					}
				}
				metaInfo.ProcedureInfos = procedureInfoDict;
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}

			return metaInfo;
		}

		/// <summary>
		/// Reads rows the same way as GetProcedures, but the owner and name patterns are sent
		/// exactly as given, with no % added, so without LIKE wildcards they must match a whole
		/// name.
		/// </summary>
		public DBMetaInfo GetProcedureInfo(IDbConnection conn, bool supprotFunction, string catalogName, string schemaPattern, string procedureNamePattern,oz.util.OZAttributeList parameters)
		{
			DBMetaInfo metaInfo = new DBMetaInfo();

			IDataReader reader = null;
			try
			{
				IDbCommand cmd = conn.CreateCommand();
				cmd.CommandTimeout = 0;

				string filter = " ";
				if (catalogName != null)
					filter += "@procedure_qualifier = '" + EscapeLiteral(catalogName) + "'";
				else
					filter += "@procedure_qualifier = null";
				// A null pattern becomes the empty literal '', since EscapeLiteral returns null
				// and concatenating null adds nothing.
				filter += ", @procedure_owner = '" + EscapeLiteral(schemaPattern) + "'";
				filter += ", @procedure_name = '" + EscapeLiteral(procedureNamePattern) + "'";
				filter += ", @column_name = null";
                
				cmd.CommandText = "exec sp_sproc_columns " + filter + ", @ODBCVer=3";
				reader = cmd.ExecuteReader();

				oz.util.OZOrderedDictionary procedureInfoDict = new oz.util.OZOrderedDictionary();
				DBProcedureInfo procedureInfo = null;
				bool aRecord = false;
				while (reader.Read())
				{
					string procedureName = reader.GetString(2);
					// 将PROCEDURE名字后的";?"去掉
					procedureName = procedureName.Substring(0, procedureName.Length-2);

					if (procedureInfoDict[procedureName] == null)
					{
						procedureInfo = new DBProcedureInfo();
						procedureInfo.Name = procedureName;
						procedureInfoDict[procedureInfo.Name] = procedureInfo;
						aRecord = false;
					}
					procedureInfo = (DBProcedureInfo)procedureInfoDict[procedureName];

					string paramName = reader.GetString(3);
					if (paramName == null)
						paramName = "EMPTY";
					int columnType = reader.GetInt16(4);

					int columnDataType = 0;
					if(!reader.IsDBNull(5))
					{
						columnDataType = reader.GetInt16(5);
					}
					string dbtypeName = reader.GetString(6);
					if (dbtypeName.ToUpper().IndexOf("RECORD") >= 0)
						aRecord = true;
					
					if (!aRecord)
					{
						int dir = 1; // Input;
						switch (columnType)
						{
							case 1: //sql_param_in:
								dir = 1;
								break;
							case 2:// sql_param_inout:
							case 4:// sql_param_inout_column:
								dir = 2;
								break;
							case 3:// sql_param_out:
								dir = 3;
								break;
							case 5:// sql_param_return:
								dir = 4;
								procedureInfo.ReturynType = columnDataType;
								break;
						}

						if (!supprotFunction)
							procedureInfo.Type = 1;
						else if(columnType == 5)
							procedureInfo.Type = 2;

						string paramTypeName = dbtypeName;
						procedureInfo.AddParam(paramName,columnDataType, paramTypeName, dir, 1);
					}
				}
				metaInfo.ProcedureInfos = procedureInfoDict;
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}

			return metaInfo;
		}

		/// <summary>
		/// Collects procedures owned by DAMO whose names start with one of the damoType prefixes,
		/// tagging each with DamoType 0 or 1; the caller's schema and name patterns are replaced
		/// before use.
		/// </summary>
		public DBMetaInfo GetDamoFunctions(IDbConnection conn, bool supprotFunction, string catalogName, string schemaPattern, string procedureNamePattern)
		{
			DBMetaInfo metaInfo = new DBMetaInfo();

			IDataReader reader = null;
			try	
			{
				IDbCommand cmd = conn.CreateCommand();
				cmd.CommandTimeout = 0;
				// These fixed values contain no quotes, so they go into the statement without
				// EscapeLiteral.
				schemaPattern = "DAMO";
				procedureNamePattern = "%";
                                
				string filter = " ";
				if (catalogName != null)
					filter += "@procedure_qualifier = '" + EscapeLiteral(catalogName) + "'";
				else
					filter += "@procedure_qualifier = null";
				filter += ", @procedure_owner = '" + schemaPattern + "'";
				filter += ", @procedure_name = '" + procedureNamePattern + "'";
				filter += ", @column_name = null";

				cmd.CommandText = "exec sp_sproc_columns " + filter + ", @ODBCVer=3";
				reader = cmd.ExecuteReader();

				oz.util.OZOrderedDictionary procedureInfoDict = new oz.util.OZOrderedDictionary();
				DBProcedureInfo procedureInfo = null;
				bool aRecord = false;
				while (reader.Read())
				{
					string procedureName = reader.GetString(2);
					// 将PROCEDURE名字后的";?"去掉
					procedureName = procedureName.Substring(0, procedureName.Length-2);
	
					int columnType = reader.GetInt16(4);
					int columnDataType = 0;
					if(!reader.IsDBNull(5))
					{
						columnDataType = reader.GetInt16(5);
					}
					string dbtypeName = reader.GetString(6);

					// With no entry yet, only an output or return-value row (column type 3 or 5)
					// can create one. Names starting with one of prefixes 0–3 get DamoType 0,
					// prefixes 4–7 get DamoType 1, and other names get no entry.
					if (procedureInfoDict[procedureName] == null)
					{
						if ((columnType == 3)||(columnType == 5))
						{
							string prefix = reader.GetString(2).ToUpper();
							if (prefix.StartsWith(damoType[0]) 
								|| prefix.StartsWith(damoType[1]) 
								|| prefix.StartsWith(damoType[2]) 
								|| prefix.StartsWith(damoType[3]))
							{
								procedureInfo = new DBProcedureInfo();
								procedureInfo.Name = procedureName;
								procedureInfoDict[procedureInfo.Name] = procedureInfo;
								aRecord = false;
								procedureInfo.DamoType = 0;
							}
							if (prefix.StartsWith(damoType[4]) 
								|| prefix.StartsWith(damoType[5]) 
								|| prefix.StartsWith(damoType[6]) 
								|| prefix.StartsWith(damoType[7]))
							{
								procedureInfo = new DBProcedureInfo();
								procedureInfo.Name = procedureName;
								procedureInfoDict[procedureInfo.Name] = procedureInfo;
								aRecord = false;
								procedureInfo.DamoType = 1;
							}
						}
					}

					// Rows read before a procedure's entry exists, and rows of procedures without
					// a matching prefix, add no parameter; after that, rows are handled as in
					// GetProcedures.
					if (procedureInfoDict[procedureName] != null)
					{
						procedureInfo = (DBProcedureInfo)procedureInfoDict[procedureName];

						string paramName = reader.GetString(3);
						if (paramName == null)
							paramName = "EMPTY";
    
						if (dbtypeName.ToUpper().IndexOf("RECORD") >= 0)
							aRecord = true;
					
						if (!aRecord)
						{
							int dir = 1; // Input;
							switch (columnType)
							{
								case 1: //sql_param_in:
									dir = 1;
									break;
								case 2:// sql_param_inout:
								case 4:// sql_param_inout_column:
									dir = 2;
									break;
								case 3:// sql_param_out:
									dir = 3;
									break;
								case 5:// sql_param_return:
									dir = 4;
									procedureInfo.ReturynType = columnDataType;
									break;
							}

							if (!supprotFunction)
								procedureInfo.Type = 1;
							else if(columnType == 5)
								procedureInfo.Type = 2;

							string paramTypeName = dbtypeName;
							procedureInfo.AddParam(paramName,columnDataType, paramTypeName, dir, 1);
						}
					}
				}
				metaInfo.ProcedureInfos = procedureInfoDict;
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}

			return metaInfo;
		}

		#endregion

		/// <summary>
		/// Doubles single quotes so a value stays inside its SQL literal, e.g. it's becomes it''s;
		/// null is returned as null.
		/// </summary>
		private static string EscapeLiteral(string value)
		{
			if (value == null)
				return null;
			return value.Replace("'", "''");
		}

		/// <summary>
		/// The first four prefixes select DamoType 0 and the last four select DamoType 1;
		/// GetDamoFunctions compares them against the upper-cased procedure name.
		/// </summary>
		static string[] damoType = new string[]{"DEC_", "ENC_", "PRED_META", "HASH_STR_DATA", "DECRYPT_", 
												"ENCRYPT_", "INDEX_", "DAMO_HASH_DATA"};
	}
}
