/*
 * Reads table, view, synonym and stored-procedure metadata through ADO.NET interfaces by querying
 * catalog views and returns it as DBMetaInfo. Table listing groups OZTableInfo entries by owner
 * and picks a current schema, while column metadata comes from a one-row SELECT passed to
 * Utility.ExtractTableSchema. The three procedure methods share one ALL_ARGUMENTS query and one
 * row loop. The query text is built by inlining quoted LIKE patterns, and rows are grouped into an
 * ordered dictionary of DBProcedureInfo, each row becoming a parameter with a mapped direction.
 * GetDamoFunctions narrows that loop to objects whose names start with a prefix in damoType.
 */
using System;
using System.Collections;
using System.Data;

using oz.util;

namespace com.jaltalin.db
{
	/// <summary>
	/// Keeps no instance state, so every call creates its own command and reader and closes the
	/// reader before returning.
	/// </summary>
	public class OZTiberoHandler : IVendorHandlerEx, IVendorHandler, IResolveProcedures
	{
		/// <summary>
		/// Object-name prefixes checked in this order by GetDamoFunctions, where the first match
		/// wins. A match at index 0 to 3 gives DamoType 0, and a match at index 4 to 7 gives
		/// DamoType 1.
		/// </summary>
		private static String[] damoType = 
		{
		"DEC_","ENC_","PRED_META","HASH_STR_DATA","DECRYPT_","ENCRYPT_",
		"INDEX_","DAMO_HASH_DATA"
		};

        #region IVendorHandler implementation
        public String MakeConcatStatement(params String[] args)
		{
			return Utility.ConcatStrings(args);
		}


		/// <summary>
		/// Runs one catalog query for each requested kind of object. Each result is grouped under
		/// its owner in dbInfo.Schemas, and the owner that equals user, compared
		/// case-insensitively, becomes CurrentSchema.
		/// </summary>
		public DBMetaInfo GetPartialTables(
			IDbConnection conn, String user, bool findCrossRef, TableType[] tableTypes)
		{
			DBMetaInfo dbInfo = new DBMetaInfo();
			IDataReader reader = null;

			try
			{
				IDbCommand command = conn.CreateCommand();
				// A timeout of zero lets the catalog queries run without a time limit.
				command.CommandTimeout = 0;

				// Starts empty and then holds the owner of the last row read, which is the
				// fallback current schema.
				String schema = String.Empty;
				String tableName;
				OZTableInfo tableInfo;

				if(Utility.Contains(tableTypes, TableType.TABLE))
				{
					command.CommandText = "select owner, table_name from all_tables";
					// The three blocks reuse this one command, so each reader is closed before the
					// next ExecuteReader.
					reader = command.ExecuteReader();
					while(reader.Read()) 
					{
						schema = reader.GetString(0);
						tableName = reader.GetString(1);
						tableInfo = new OZTableInfo(tableName, TableType.TABLE);
						addTableInfo(dbInfo.Schemas, tableInfo, schema);
						// For example, user "scott" matches owner "SCOTT", so CurrentSchema
						// becomes "SCOTT".
						if(string.Compare(user, schema, true) == 0)
						{
							dbInfo.CurrentSchema = schema;
						}
					}
					reader.Close();
					// Setting the reader to null keeps the finally block from closing an already
					// closed reader.
					reader = null;
				}

				if(Utility.Contains(tableTypes, TableType.VIEW))
				{
					command.CommandText = "select owner, view_name from all_views";
					reader = command.ExecuteReader();
					while(reader.Read()) 
					{
						schema = reader.GetString(0);
						tableName = reader.GetString(1);
						tableInfo = new OZTableInfo(tableName, TableType.VIEW);
						addTableInfo(dbInfo.Schemas, tableInfo, schema);
						if(string.Compare(user, schema, true) == 0)
						{
							dbInfo.CurrentSchema = schema;
						}
					}
					reader.Close();
					reader = null;
				}

				if(Utility.Contains(tableTypes, TableType.SYNONYM))
				{
					command.CommandText = "select owner, synonym_name from all_synonyms";
					// This reader stays open after the loop and is closed by the finally block.
					reader = command.ExecuteReader();
					while(reader.Read()) 
					{
						schema = reader.GetString(0);
						tableName = reader.GetString(1);
						tableInfo = new OZTableInfo(tableName, TableType.SYNONYM);
						addTableInfo(dbInfo.Schemas, tableInfo, schema);
						if(string.Compare(user, schema, true) == 0)
						{
							dbInfo.CurrentSchema = schema;
						}
					}
				}
				
				// When no owner matched user, the owner of the last row read is used instead. If
				// no rows were read at all, CurrentSchema is the empty string.
				if(dbInfo.CurrentSchema == null || dbInfo.CurrentSchema.Length == 0)
				{
					dbInfo.CurrentSchema = schema;
				}
			}
			finally
			{
				if(reader != null)
				{
					reader.Close();
				}
			}

			return dbInfo;
		}


		/// <summary>
		/// Passes null as the table types and leaves the filtering to Utility.Contains.
		/// </summary>
		public DBMetaInfo GetAllTables(
			IDbConnection conn, String user)
		{
			return GetPartialTables(conn, user, true, null);
		}


		/// <summary>
		/// Appends tableInfo to the list stored under schema, creating the list the first time that
		/// owner is seen, so entries keep the order in which the rows were read.
		/// </summary>
		private void addTableInfo(
			IDictionary infos, OZTableInfo tableInfo, String schema)
		{
			IList tables = (IList)infos[schema];

			if(tables == null)
			{
				tables = new ArrayList();
				infos[schema] = tables;
			}

			tables.Add(tableInfo);
		}


		/// <summary>
		/// Bitwise AND is not offered by this handler, and every call throws.
		/// </summary>
		public String MakeBitAndStatement(String arg1, String arg2)
		{
			throw new NotSupportedException();
		}
        #endregion IVendorHandler implementation


        #region IVendorHandlerEx implementation
		public void GetTableInfo(
			IDbConnection conn, String encoding, String decoding, bool crossReference,
			String schema, OZTableInfo tableInfo)
		{

			// rownum = 1 limits the query to at most one row, so only the result shape is read for
			// the column metadata. The name is put in unquoted.
			// Public synonyms are listed under owner PUBLIC, which cannot qualify a name.
			String tableName = (OZString.IsNullOrEmpty(schema) || string.Compare(schema, "PUBLIC", true) == 0) ? tableInfo.Name : schema + "." + tableInfo.Name;
			// Only the column shape of the result is used, which Utility.ExtractTableSchema writes
			// into tableInfo.
			Utility.ExtractTableSchema(conn, "SELECT * FROM "+tableName + " WHERE rownum = 1", tableInfo);
			
		}
        #endregion IVendorHandlerEx implementation


		/// <summary>
		/// Wraps value in single quotes and doubles any quote inside it, so O'BRIEN becomes
		/// 'O''BRIEN'. A null value becomes an empty literal ''.
		/// </summary>
		private static String quoteLiteral(String value)
		{
			return "'" + (value == null ? "" : value.Replace("'", "''")) + "'";
		}

        
        #region IResolveProcedures implementation
		/// <summary>
		/// Lists the arguments of procedures whose owner and object name start with the given
		/// patterns. Each procedure, keyed as package.object or just object, becomes one
		/// DBProcedureInfo whose parameters are added in row order.
		/// </summary>
		public  DBMetaInfo GetProcedures(IDbConnection conn, bool supprotFunction, String catalogName, String schemaPattern, String procedureNamePattern)
		{
			DBMetaInfo dbInfo = new DBMetaInfo();
			IDataReader reader = null;
			
			try
			{
				IDbCommand command = conn.CreateCommand();
				command.CommandTimeout = 0;
				
				String schema = schemaPattern;
				String procName = procedureNamePattern;
				// DECODE turns POSITION 0 into code 5 and IN, OUT and IN/OUT into 1, 4 and 2, with
				// any other value giving 0. DATA_TYPE is mapped to numeric codes, and any type not
				// listed gives 1111.
				String sqlProcedures1 =
					"SELECT PACKAGE_NAME AS PROCEDURE_CAT, "
					+"       OWNER AS PROCEDURE_SCHEM, "
					+"       OBJECT_NAME AS PROCEDURE_NAME, "
					+"       ARGUMENT_NAME AS COLUMN_NAME, "
					+"       DECODE(POSITION, 0, 5, DECODE(IN_OUT, 'IN', 1, 'OUT', 4, 'IN/OUT', 2, 0)) AS COLUMN_TYPE, "
					+"       DECODE(DATA_TYPE, 'CHAR', 1, 'VARCHAR', 12, 'VARCHAR2', 12, 'NUMBER', 2, "
					+"              'LONG', -1, 'DATE', 91, 'TIME', 92, 'TIMESTAMP', 93, 'BLOB', 2004, "
					+"              'CLOB', 2005, 'RAW', -3, 'LONG RAW', -4, 'INTERVAL YEAR TO MONTH', -103, "
					+"              'INTERNAL DAY TO SECOND', -104, 'BINARY_FLOAT', 100, 'BINARY_DOUBLE', 101, 1111) AS DATA_TYPE, "
					+"       DATA_TYPE AS TYPE_NAME, "
					+"       DECODE(DATA_PRECISION, NULL, DATA_LENGTH, DATA_PRECISION) AS PRECISION, "
					+"       DATA_LENGTH AS LENGTH, "
					+"       DATA_SCALE AS SCALE, "
					+"       10 AS RADIX, "
					+"       1 AS NULLABLE, "
					+"       NULL AS REMARKS "
					+"  FROM ALL_ARGUMENTS "
					+" WHERE OWNER LIKE :1 ESCAPE '/'";
				// LIKE '%' does not match a NULL ARGUMENT_NAME, so the OR clause is what keeps
				// unnamed rows that have a data type, such as the POSITION 0 row.
				String sqlProcedures2 =
					" AND OBJECT_NAME LIKE :2 ESCAPE '/' "
					+" AND (ARGUMENT_NAME LIKE :3 ESCAPE '/' "
					+" OR (ARGUMENT_NAME IS NULL AND DATA_TYPE IS NOT NULL)) ";
				String sqlProcedures3 =
					" ORDER BY PROCEDURE_SCHEM, PROCEDURE_NAME";

			
				/*
				 * * NOTES: 
				   *  in database-object-name pattern you can use _ symbol to replace one any character and % symbol to replace any one under to any character
				   *  escape character / :: is like escpae character in java '\'
				   */
				String arg1 = schema;
				// The patterns are prefix matches. "SCOTT" becomes 'SCOTT%', and an empty or null
				// schema becomes '%', which matches every owner.
				if(OZString.IsNullOrEmpty(schema)) 
				{
					arg1 = "%";
				}
				else
				{
					arg1 += "%";
				}

				String arg2 = procName;
				if(OZString.IsNullOrEmpty(procName)) 
				{
					arg2 = "%";
				}
				else
				{
					arg2 += "%";	
				}

				String arg3 = "%";
				
				String where = sqlProcedures2;
				
				// Values are inlined, not bound. :1 is replaced only in the first fragment, and :3
				// is replaced before :2, so the caller's procedure pattern is inserted last and
				// its text is never scanned again for a placeholder.
				String check = sqlProcedures1.Replace(":1", quoteLiteral(arg1))
					+ where.Replace(":3", quoteLiteral(arg3)).Replace(":2", quoteLiteral(arg2))
					+ sqlProcedures3;
				command.CommandText = check;
				
				reader = command.ExecuteReader();

				// The dictionary is ordered, so procedures keep the query's ORDER BY order.
				OZOrderedDictionary newInof = new OZOrderedDictionary();
				DBProcedureInfo procInfo = null;
				// Reset for each new procedure. Once a RECORD-typed row is seen, the later rows of
				// that procedure are kept only if their type code is 1111 or their direction code
				// is 1.
				bool isRecordType = false;
				while(reader.Read())
				{
					object owner = null;
					String procedureName = null;
					int columnType, dataType;
					String columnName;
					String typeName;
								
					// Column 0 is PACKAGE_NAME, not the owner. A package PKG with object GET_X
					// gives the key "PKG.GET_X", and a standalone object with a DBNull package
					// gives just "GET_X", because DBNull prints as empty.
					owner = reader.GetValue(0);
					procedureName = reader.GetString(2);
					if(owner != null && ! "".Equals(owner.ToString()))
					{
						procedureName = owner.ToString() + "." + procedureName;
					}

					if(newInof[procedureName] == null)
					{
						procInfo = new DBProcedureInfo();
						procInfo.Name = procedureName;
						newInof[procInfo.Name] = procInfo;
						isRecordType = false;
					}

					// Rows of one procedure all add to the same entry, whether it was created just
					// now or on an earlier row.
					procInfo = (DBProcedureInfo)newInof[procedureName];

					// Rows with no argument name, such as the return row, get the parameter name
					// "EMPTY".
					if(reader.IsDBNull(3))
					{
						columnName = "EMPTY";
					}
					else
					{
						columnName = reader.GetString(3);
					}
					
					try
					{
						// DECODE yields a numeric value that a provider may not hand back as
						// Int32. In that case the text form is parsed instead.
						columnType = reader.GetInt32(4);
						dataType = reader.GetInt32(5);
					}
					catch(Exception)
					{
						columnType = int.Parse(reader.GetValue(4).ToString());
						dataType = int.Parse(reader.GetValue(5).ToString());
					}
					
					typeName = reader.GetString(6);




					// The row naming a RECORD type is itself never added as a parameter.
					if(typeName.ToUpper().IndexOf("RECORD") >= 0)
					{
						isRecordType = true;
					}
					else if(!isRecordType || dataType == 1111 || columnType ==1)
					{
						// Code 0 matches no case and so stays Input.
						int columnTp = (int)ParameterDirection.Input;

						switch(columnType)
						{
						case 1:
							columnTp = (int)ParameterDirection.Input;
							break;
						case 4: 
							columnTp = (int)ParameterDirection.Output;
							break;
						case 2:
						case 3: 
							columnTp = (int)ParameterDirection.InputOutput;
							break;
						case 5: //return type.	
							// The return row gets direction value 4, and its type code is stored
							// as the procedure's return type.
							columnTp = 4;
							procInfo.ReturynType = dataType;
							break;
						}

						// Without function support every procedure gets Type 1. With it, only a
						// procedure that has a return row gets Type 2, and any other keeps the
						// Type its DBProcedureInfo started with.
						if(!supprotFunction)
						{
							procInfo.Type = 1;
						}
						else if(columnType == 5)
						{
							procInfo.Type = 2;
						}
						//call with param name.
						procInfo.AddParam(columnName, dataType, typeName, columnTp, 1);
					}
				}

				dbInfo.ProcedureInfos = newInof;
			}
			finally
			{
				if(reader != null)
				{
					reader.Close();
				}
			}
			return dbInfo;
		}

		/// <summary>
		/// Runs the same query and row loop as GetProcedures, but schemaPattern and
		/// procedureNamePattern are inlined as given, with no '%' appended. A name without
		/// wildcards therefore matches only that exact name, and a null pattern becomes ''.
		/// </summary>
		public DBMetaInfo GetProcedureInfo(IDbConnection conn, bool supprotFunction, String catalogName	,
										  String schemaPattern, String procedureNamePattern, OZAttributeList parameters)
		{
			DBMetaInfo dbInfo = new DBMetaInfo();
			IDataReader reader = null;
			
			try
			{
				IDbCommand command = conn.CreateCommand();
				command.CommandTimeout = 0;
				
				String schema = schemaPattern;
				String procName = procedureNamePattern;
	
				String sqlProcedures1 =
					"SELECT PACKAGE_NAME AS PROCEDURE_CAT, "
					+"       OWNER AS PROCEDURE_SCHEM, "
					+"       OBJECT_NAME AS PROCEDURE_NAME, "
					+"       ARGUMENT_NAME AS COLUMN_NAME, "
					+"       DECODE(POSITION, 0, 5, DECODE(IN_OUT, 'IN', 1, 'OUT', 4, 'IN/OUT', 2, 0)) AS COLUMN_TYPE, "
					+"       DECODE(DATA_TYPE, 'CHAR', 1, 'VARCHAR', 12, 'VARCHAR2', 12, 'NUMBER', 2, "
					+"              'LONG', -1, 'DATE', 91, 'TIME', 92, 'TIMESTAMP', 93, 'BLOB', 2004, "
					+"              'CLOB', 2005, 'RAW', -3, 'LONG RAW', -4, 'INTERVAL YEAR TO MONTH', -103, "
					+"              'INTERNAL DAY TO SECOND', -104, 'BINARY_FLOAT', 100, 'BINARY_DOUBLE', 101, 1111) AS DATA_TYPE, "
					+"       DATA_TYPE AS TYPE_NAME, "
					+"       DECODE(DATA_PRECISION, NULL, DATA_LENGTH, DATA_PRECISION) AS PRECISION, "
					+"       DATA_LENGTH AS LENGTH, "
					+"       DATA_SCALE AS SCALE, "
					+"       10 AS RADIX, "
					+"       1 AS NULLABLE, "
					+"       NULL AS REMARKS "
					+"  FROM ALL_ARGUMENTS "
					+" WHERE OWNER LIKE :1 ESCAPE '/'";
				
				String sqlProcedures2 =
					" AND OBJECT_NAME LIKE :2 ESCAPE '/' "
					+" AND (ARGUMENT_NAME LIKE :3 ESCAPE '/' "
					+" OR (ARGUMENT_NAME IS NULL AND DATA_TYPE IS NOT NULL)) ";
				String sqlProcedures3 =
					" ORDER BY PROCEDURE_SCHEM, PROCEDURE_NAME";

				
/*
 * * NOTES: 
   *  in database-object-name pattern you can use _ symbol to replace one any character and % symbol to replace any one under to any character
   *  escape character / :: is like escpae character in java '\'
   */
				String arg1 = schema;
				String arg2 = procName;

				String arg3 = "%";


				String where = sqlProcedures2;
				
				// The placeholders are replaced in the same order as in GetProcedures, for the
				// same reason.
				String check = sqlProcedures1.Replace(":1", quoteLiteral(arg1))
					+ where.Replace(":3", quoteLiteral(arg3)).Replace(":2", quoteLiteral(arg2))
					+ sqlProcedures3;
				command.CommandText = check;
				
				reader = command.ExecuteReader();

				OZOrderedDictionary newInof = new OZOrderedDictionary();
				DBProcedureInfo procInfo = null;
				bool isRecordType =false;
				while(reader.Read())
				{
					object owner = null;
					String procedureName = null;
					int columnType, dataType;
					String columnName;
					String typeName;
					
					
					owner = reader.GetValue(0);
					procedureName = reader.GetString(2);
					if(owner != null && ! "".Equals(owner.ToString()))
					{
						procedureName = owner.ToString() + "." + procedureName;
					}

					if(newInof[procedureName] == null)
					{
						procInfo = new DBProcedureInfo();
						procInfo.Name = procedureName;
						newInof[procInfo.Name] = procInfo;
						isRecordType = false;
					}

					procInfo = (DBProcedureInfo)newInof[procedureName];

					if(reader.IsDBNull(3))
					{
						columnName = "EMPTY";
					}
					else
					{
						columnName = reader.GetString(3);
					}
				
					try
					{
						columnType = reader.GetInt32(4);
						dataType = reader.GetInt32(5);
					}
					catch(Exception)
					{
						columnType = int.Parse(reader.GetValue(4).ToString());
						dataType = int.Parse(reader.GetValue(5).ToString());
					}
				
					typeName = reader.GetString(6);



					if(typeName.ToUpper().IndexOf("RECORD") >= 0)
					{
						isRecordType = true;
					}
					else if(!isRecordType || dataType == 1111 || columnType ==1)
					{
						int columnTp = (int)ParameterDirection.Input;

						switch(columnType)
						{
							case 1:
								columnTp = (int)ParameterDirection.Input;
								break;
							case 4: 
								columnTp = (int)ParameterDirection.Output;
								break;
							case 2:
							case 3: 
								columnTp = (int)ParameterDirection.InputOutput;
								break;
							case 5: //return type.	
								columnTp = 4;
								procInfo.ReturynType = dataType;
								break;
						}

						if(!supprotFunction)
						{
							procInfo.Type = 1;
						}
						else if(columnType == 5)
						{
							procInfo.Type = 2;
						}
						//call with param name.
						procInfo.AddParam(columnName, dataType, typeName, columnTp, 1);
					}
				}
				dbInfo.ProcedureInfos = newInof;
			}
			finally
			{
				if(reader != null)
				{
					reader.Close();
				}
			}
			return dbInfo;
		}
		#endregion IResolveProcedures implementation

		/// <summary>
		/// The query is always built from owner pattern 'DAMO%' and object pattern '%', whatever
		/// pattern arguments are passed. Only objects whose names start with a damoType prefix are
		/// kept.
		/// </summary>
		public  DBMetaInfo GetDamoFunctions(IDbConnection conn, bool supprotFunction, String catalogName,String schemaPattern, String procedureNamePattern){
			DBMetaInfo dbInfo = new DBMetaInfo();
			IDataReader reader = null;
			
			try
			{
				IDbCommand command = conn.CreateCommand();
				command.CommandTimeout = 0;
				
				String schema =  "DAMO";
				String procName = "%";
				String sqlProcedures1 =
					"SELECT PACKAGE_NAME AS PROCEDURE_CAT, "
					+"       OWNER AS PROCEDURE_SCHEM, "
					+"       OBJECT_NAME AS PROCEDURE_NAME, "
					+"       ARGUMENT_NAME AS COLUMN_NAME, "
					+"       DECODE(POSITION, 0, 5, DECODE(IN_OUT, 'IN', 1, 'OUT', 4, 'IN/OUT', 2, 0)) AS COLUMN_TYPE, "
					+"       DECODE(DATA_TYPE, 'CHAR', 1, 'VARCHAR', 12, 'VARCHAR2', 12, 'NUMBER', 2, "
					+"              'LONG', -1, 'DATE', 91, 'TIME', 92, 'TIMESTAMP', 93, 'BLOB', 2004, "
					+"              'CLOB', 2005, 'RAW', -3, 'LONG RAW', -4, 'INTERVAL YEAR TO MONTH', -103, "
					+"              'INTERNAL DAY TO SECOND', -104, 'BINARY_FLOAT', 100, 'BINARY_DOUBLE', 101, 1111) AS DATA_TYPE, "
					+"       DATA_TYPE AS TYPE_NAME, "
					+"       DECODE(DATA_PRECISION, NULL, DATA_LENGTH, DATA_PRECISION) AS PRECISION, "
					+"       DATA_LENGTH AS LENGTH, "
					+"       DATA_SCALE AS SCALE, "
					+"       10 AS RADIX, "
					+"       1 AS NULLABLE, "
					+"       NULL AS REMARKS "
					+"  FROM ALL_ARGUMENTS "
					+" WHERE OWNER LIKE :1 ESCAPE '/'";
				String sqlProcedures2 =
					" AND OBJECT_NAME LIKE :2 ESCAPE '/' "
					+" AND (ARGUMENT_NAME LIKE :3 ESCAPE '/' "
					+" OR (ARGUMENT_NAME IS NULL AND DATA_TYPE IS NOT NULL)) ";
				String sqlProcedures3 =
					" ORDER BY PROCEDURE_SCHEM, PROCEDURE_NAME";
				/*
				 * * NOTES: 
				   *  in database-object-name pattern you can use _ symbol to replace one any character and % symbol to replace any one under to any character
				   *  escape character / :: is like escpae character in java '\'
				   */
				String arg1 = schema;
				if(OZString.IsNullOrEmpty(schema)) 
				{
					arg1 = "%";
				}
				else
				{
					arg1 += "%";
				}
				
				String arg2 = procName;
				if(OZString.IsNullOrEmpty(procName)) 
				{
					arg2 = "%";
				}
				else
				{
					arg2 += "%";	
				}
				
				String arg3 = "%";
				String where = sqlProcedures2;
				String check = sqlProcedures1.Replace(":1", quoteLiteral(arg1))
					+ where.Replace(":3", quoteLiteral(arg3)).Replace(":2", quoteLiteral(arg2))
					+ sqlProcedures3;
				command.CommandText = check;
				
				reader = command.ExecuteReader();

				OZOrderedDictionary newInof = new OZOrderedDictionary();
				DBProcedureInfo procInfo = null;
				bool isRecordType = false;
				while(reader.Read())
				{
					object owner = null;
					String procedureName = null;
					int columnType, dataType;
					String columnName;
					String typeName;
								
					owner = reader.GetValue(0);
					procedureName = reader.GetString(2);
					if(owner != null && ! "".Equals(owner.ToString()))
					{
						procedureName = owner.ToString() + "." + procedureName;
					}
					try
					{
						columnType = reader.GetInt32(4);
						dataType = reader.GetInt32(5);
					}
					catch(Exception)
					{
						columnType = int.Parse(reader.GetValue(4).ToString());
						dataType = int.Parse(reader.GetValue(5).ToString());
					}
					
					// The type codes are read before the entry lookup here, because they decide
					// whether an entry is created.
					typeName = reader.GetString(6);
					// An entry is created only from a row with code 2 or 5. Rows of an object that
					// come before such a row are dropped, because the check at 664 fails for them.
					if(newInof[procedureName] == null)
					{
						if(columnType == 2 || columnType == 5)
						{
							// Column 2 holds only the object name, so the prefix test ignores the
							// package part of the key. For example, ENC_X matches "ENC_" at index
							// 1 and gets DamoType 0, while ENCRYPT_X fails "ENC_" and matches
							// "ENCRYPT_" at index 5, getting DamoType 1.
							String tempStr = reader.GetString(2).ToUpper();
							
							// The bound of 8 is the length of damoType, and the break keeps only
							// the first prefix that matches.
							for(int i=0; i<8; i++)
							{
								 
								if (tempStr.StartsWith(damoType[i]))
								{
									procInfo = new DBProcedureInfo();
									procInfo.Name = procedureName;
									newInof[procInfo.Name] = procInfo;
									isRecordType = false;
									if(i<4) 
										procInfo.DamoType = 0;
									else
										procInfo.DamoType = 1;
								
									break;
								} 
							}	
						}
					}

					// Rows of objects that never got an entry are skipped. Rows that have an entry
					// go through the same parameter mapping as in GetProcedures.
					if(newInof[procedureName] != null)
					{
						procInfo = (DBProcedureInfo)newInof[procedureName];

						if(reader.IsDBNull(3))
						{
							columnName = "EMPTY";
						}
						else
						{
							columnName = reader.GetString(3);
						}
						if(typeName.ToUpper().IndexOf("RECORD") >= 0)
						{
							isRecordType = true;
						}
						else if(!isRecordType || dataType == 1111 || columnType ==1)
						{
							int columnTp = (int)ParameterDirection.Input;

							switch(columnType)
							{
								case 1:
									columnTp = (int)ParameterDirection.Input;
									break;
								case 4: 
									columnTp = (int)ParameterDirection.Output;
									break;
								case 2:
								case 3: 
									columnTp = (int)ParameterDirection.InputOutput;
									break;
								case 5: //return type.	
									columnTp = 4;
									procInfo.ReturynType = dataType;
									break;
							}

							if(!supprotFunction)
							{
								procInfo.Type = 1;
							}
							else if(columnType == 5)
							{
								procInfo.Type = 2;
							}
							//call with param name.
							procInfo.AddParam(columnName, dataType, typeName, columnTp, 1);
						}
					}
				}
				dbInfo.ProcedureInfos = newInof;
			}
			finally
			{
				if(reader != null)
				{
					reader.Close();
				}
			}
			return dbInfo;
		}
    }// class
}
