/*
 * Supplies DB2 metadata to the data layer. It lists tables and views from the syscat catalog
 * views, grouped by schema, and reads a table's column layout by selecting one row. It builds
 * procedure parameter descriptions from the rows returned by SYSIBM.SQLPROCEDURECOLS. All three
 * procedure methods decode those rows with the same loop: rows are grouped by procedure name in an
 * ordered map, each column-type code is mapped to a ParamInfo direction, and rows are skipped once
 * a RECORD type appears. GetProcedureInfo then closes its reader and calls GetReturnValue, which
 * runs the first listed procedure to learn whether it returns a result set. GetDamoFunctions keeps
 * only procedures in schema DAMO whose names start with one of eight fixed prefixes.
 */
using System;
using System.Data;
using oz.dm.meta;
using oz.logging;
using oz.dm;
using oz.util;
using System.Collections;
using System.Text;

namespace com.jaltalin.db {

/// <summary>
/// The handler holds no instance state apart from the static prefix table at the end, so every call
/// works only from its arguments and the given connection.
/// </summary>
public class OZDb2Handler : IVendorHandlerEx, IVendorHandler, IResolveProcedures 
{

    /// <summary>
    /// Passes the arguments unchanged to Utility.ConcatStrings and adds nothing DB2-specific.
    /// </summary>
    public String MakeConcatStatement(params String[] args)
    {
	    return Utility.ConcatStrings(args);
    }
    
    /// <summary>
    /// Fills DBMetaInfo.Schemas with one list per schema name. Tables come first and views follow,
    /// and each query runs only when its TableType is in tableTypes.
    /// </summary>
    public DBMetaInfo GetPartialTables(IDbConnection conn, String user, 
				       bool findCrossRef, TableType[] tableTypes)
    {
	    DBMetaInfo info = new DBMetaInfo();
	    IDataReader rs = null;

	    // CurrentSchema starts empty so the check after both loops can tell whether any row's
	    // schema matched the user.
	    info.CurrentSchema = string.Empty;

	    try {
	    	// The same command object serves both queries by swapping CommandText. This works
	    	// because the table reader is closed before the view query executes.
	    	IDbCommand stmt = conn.CreateCommand();
            stmt.CommandTimeout = 0;
	    	String schema = string.Empty;
			string name = null;
			OZTableInfo tableInfo = null;

			if (Utility.Contains(tableTypes, TableType.OZ_TABLE)) {
				stmt.CommandText = "SELECT tabschema, tabname FROM syscat.tables";
				rs = stmt.ExecuteReader();

				while (rs.Read()) {
					schema = rs.GetString(0);
					name = rs.GetString(1);
					tableInfo = new OZTableInfo(name, TableType.OZ_TABLE);
    				addTableInfo(info.Schemas, tableInfo, schema);

					// The user name is compared with the schema ignoring case, so user "db2inst1"
					// makes schema "DB2INST1" current. Later matches overwrite earlier ones, but
					// they can only differ in case.
					if (String.Compare(user, schema, true) == 0) {
			    		info.CurrentSchema = schema;
					}
				}
				
				// Nulling the reader after closing it keeps the finally block from closing it a
				// second time when the view query is skipped.
				rs.Close();
				rs = null;
			}
			
			if (Utility.Contains(tableTypes, TableType.OZ_VIEW)) {
				stmt.CommandText = "SELECT viewschema, viewname FROM syscat.views";
				rs = stmt.ExecuteReader();

				while (rs.Read()) {
					schema = rs.GetString(0);
					name = rs.GetString(1);
					tableInfo = new OZTableInfo(name, TableType.OZ_VIEW);
    				addTableInfo(info.Schemas, tableInfo, schema);

					if (String.Compare(user, schema, true) == 0) {
			    		info.CurrentSchema = schema;
					}
				}
		    }

		    // If no schema matched the user, the schema of the last row read by either query
		    // becomes current. With no rows at all it stays empty.
		    if (info.CurrentSchema == null || info.CurrentSchema.Length == 0) {
				info.CurrentSchema = schema;
	    	}
	    } finally {
			if (rs != null) {
				rs.Close();
			}
		}

	    return info;
    }

    /// <summary>
    /// Passes null for tableTypes, so Utility.Contains alone decides which of the two catalog
    /// queries run.
    /// </summary>
    public DBMetaInfo GetAllTables(IDbConnection conn, String user) 
    {
	    return GetPartialTables(conn, user, true, null);
    }

    /// <summary>
    /// The list for a schema is created the first time that schema is seen. The null check relies
    /// on the dictionary indexer yielding null for an absent key. Because both queries add to the
    /// same dictionary, each schema's list holds its tables before its views.
    /// </summary>
    private void addTableInfo(IDictionary infos, OZTableInfo tableInfo, 
			      String schema)
    {
     	IList list = (IList)infos[schema];
     	if (list == null) {
         	list = new ArrayList();
        	infos[schema] = list;
     	}
     	list.Add(tableInfo);
    }

    /// <summary>
    /// This vendor offers no bitwise-AND expression, so callers get NotSupportedException and must
    /// avoid requesting one.
    /// </summary>
    public String MakeBitAndStatement(String arg1, String arg2)
    {
        throw new System.NotSupportedException();
    }

    /// <summary>
    /// Fills tableInfo in place through Utility.ExtractTableSchema and returns nothing.
    /// </summary>
    public void GetTableInfo(IDbConnection conn, String encoding,
		    String decoding, bool crossReference, String schema, 
		    OZTableInfo tableInfo)
    {
        // The name is appended unquoted and, when a schema is given, qualified with it; otherwise
        // it resolves against the connection's current schema. Fetching one row is enough to read
        // the column layout.
        Utility.ExtractTableSchema(conn, "SELECT * FROM "
            + (schema != null && schema.Length > 0 ? schema + "." : "") + tableInfo.Name 
            + " FETCH FIRST ROW ONLY", tableInfo);

	    // crossReference is not supported in this driver.
    } 

    
    /// <summary>
    /// Calls SYSIBM.SQLPROCEDURECOLS and turns each result row, one per parameter, into a parameter
    /// on a DBProcedureInfo keyed by procedure name. It reads column 2 as the procedure name, 3 as
    /// the parameter name, 4 as the column type, 5 as the data type and 6 as the type name.
    /// </summary>
    public DBMetaInfo GetProcedures(IDbConnection conn, 
                                      bool supprotFunction,
                                      String catalogName,
                                      String schemaPattern,
                                      String procedureNamePattern){

        if (catalogName != null) {
            catalogName = catalogName.Trim();
        }
        if (schemaPattern != null) {
            schemaPattern = schemaPattern.Trim();
        }
        if (procedureNamePattern != null) {
            procedureNamePattern = procedureNamePattern.Trim();
        }
        
        DBMetaInfo info = new DBMetaInfo();
        IDataReader rs = null;
        try{
	    	IDbCommand stmt = conn.CreateCommand();
            stmt.CommandTimeout = 0;

            // The schema becomes a prefix pattern and the name becomes a substring pattern. For
            // example, schema "APP" and name "GET" become "APP%" and "%GET%", and a null or empty
            // input becomes "%".
            if (schemaPattern == null || "".Equals(schemaPattern)) {
            	  schemaPattern = "%";
            }else {
            	  schemaPattern = schemaPattern + "%"; 
            } 
            if (procedureNamePattern == null || "".Equals(procedureNamePattern)) {
            	  procedureNamePattern = "%";
            } else {
                procedureNamePattern = "%" + procedureNamePattern + "%";
            }
            
            string procSql = " ";
            // Single quotes are doubled so each value stays a single SQL string literal. For
            // example, O'X becomes 'O''X', and a null catalog becomes the empty literal ''.
            if(catalogName != null) procSql += "'" + catalogName.Replace("'", "''") + "'";
            else procSql += "''";
            
            procSql += ", '" + schemaPattern.Replace("'", "''") + "'";
            
            procSql += ", '" + procedureNamePattern.Replace("'", "''") + "'";

            procSql += ", ''";
            procSql += ", ''";
            
            stmt.CommandText = "CALL SYSIBM.SQLPROCEDURECOLS (" + procSql + " ) ";

            rs = stmt.ExecuteReader();
            OZOrderedDictionary procedureMap = new OZOrderedDictionary();

            DBProcedureInfo procedureInfo = null;
            bool skipFlag = false;
            
            while (rs.Read()) {
                
                string procedureName = rs.GetString(2);
                
                // The first row of a new name creates its entry and resets skipFlag. Later rows
                // with that name fetch the same entry, so they add parameters to it.
                if (procedureMap[procedureName] == null) {
                    procedureInfo = new DBProcedureInfo();
                    procedureInfo.Name = procedureName;
                    procedureMap[procedureInfo.Name] = procedureInfo;
                    skipFlag = false;
                }
                
                procedureInfo = (DBProcedureInfo)procedureMap[procedureName];
                String columnName = rs.IsDBNull(3) ? null : rs.GetString(3);
                // A parameter with no name, such as an unnamed return value, is recorded as
                // "EMPTY" so that AddParam always receives a name.
                if (columnName == null) {
                    columnName = "EMPTY";
                }
                int columnType  = rs.GetInt16(4);
                int dataType = 0;
                // A null data type is kept as 0. The same 0 becomes ReturynType when it belongs to
                // a return-value row.
                if (!rs.IsDBNull(5)){
                    dataType = rs.GetInt16(5);
                }

                string dataTypeName = rs.GetString(6);
                // Once a RECORD type is seen, that row and every later row are skipped until a
                // procedure name appears for the first time and resets the flag.
                if (dataTypeName.ToUpper().IndexOf("RECORD") >= 0) {
                    skipFlag = true;
                }
                
                if (!skipFlag) {
                    // Codes 1, 2 and 4, 3 and 5 map to IN, OUT, INOUT and RETURNVALUE
                    // respectively; a return value also records its data type as the return type.
                    // Any other code leaves the raw value 1.
                    int columnDirecton = 1;
                    switch (columnType) {
                    case 1:
                        columnDirecton = DBProcedureInfo.ParamInfo.IN;
                        break;
                    case 4:
                    case 2:
                        columnDirecton = DBProcedureInfo.ParamInfo.OUT;
                        break;
                    case 3:
                        columnDirecton = DBProcedureInfo.ParamInfo.INOUT;
                        break;
                    case 5:
                        columnDirecton = DBProcedureInfo.ParamInfo.RETURNVALUE;
                        procedureInfo.ReturynType = dataType;
                        break;
                    }

                    // Without function support every entry is typed PROCEDURE_TYPE. With it, only
                    // a return-value row sets FUNCTION_TYPE, and other rows leave Type unchanged.
                    if(!supprotFunction){
                        procedureInfo.Type = DBProcedureInfo.PROCEDURE_TYPE;
                    }else if (columnType ==5){
                        procedureInfo.Type = DBProcedureInfo.FUNCTION_TYPE;
                    }

                    procedureInfo.AddParam(columnName, dataType, dataTypeName, columnDirecton,
                                           DBProcedureInfo.COLUMN_ELEMENT);
                }
                
            }
            // The map is attached only after the loop finishes. If a read throws, the exception
            // propagates and the finally block closes the reader.
            info.ProcedureInfos = procedureMap;
        }finally{
            if (rs != null) {
                rs.Close();
            }
        }

        return info;
    }

    /// <summary>
    /// Lists procedures exactly as GetProcedures does, then runs the first one with values from
    /// parameters to detect a returned result set.
    /// </summary>
    public DBMetaInfo GetProcedureInfo(IDbConnection conn,
                                      bool supprotFunction,
                                      String catalogName,
                                      String schemaPattern,
                                      String procedureNamePattern,
		    							  OZAttributeList parameters) {
		if (catalogName != null)
		{
			catalogName = catalogName.Trim();
		}
		if (schemaPattern != null)
		{
			schemaPattern = schemaPattern.Trim();
		}
		if (procedureNamePattern != null)
		{
			procedureNamePattern = procedureNamePattern.Trim();
		}

		DBMetaInfo info = new DBMetaInfo();
		IDataReader rs = null;
		try
		{
			IDbCommand stmt = conn.CreateCommand();
            stmt.CommandTimeout = 0;

			if (schemaPattern == null || "".Equals(schemaPattern))
			{
				schemaPattern = "%";
			}
			else
			{
				schemaPattern = schemaPattern + "%";
			} 
			if (procedureNamePattern == null || "".Equals(procedureNamePattern))
			{
				procedureNamePattern = "%";
			} 
			else
			{
				procedureNamePattern = "%" + procedureNamePattern + "%";
			}
            
			string procSql = " ";
			if (catalogName != null) procSql += "'" + catalogName.Replace("'", "''") + "'";
			else procSql += "''";
            
			procSql += ", '" + schemaPattern.Replace("'", "''") + "'";
            
			procSql += ", '" + procedureNamePattern.Replace("'", "''") + "'";

			procSql += ", ''";
			procSql += ", ''";

			stmt.CommandText = "CALL SYSIBM.SQLPROCEDURECOLS (" + procSql + " ) ";

			rs = stmt.ExecuteReader();
			OZOrderedDictionary procedureMap = new OZOrderedDictionary();

			DBProcedureInfo procedureInfo = null;
			bool skipFlag = false;
            
			while (rs.Read()) {
                
				string procedureName = rs.GetString(2);
                
				if (procedureMap[procedureName] == null) {
					procedureInfo = new DBProcedureInfo();
					procedureInfo.Name = procedureName;
					procedureMap[procedureInfo.Name] = procedureInfo;
					skipFlag = false;
				}
                
				procedureInfo = (DBProcedureInfo)procedureMap[procedureName];
				String columnName = rs.IsDBNull(3) ? null : rs.GetString(3);
				if (columnName == null) {
					columnName = "EMPTY";
				}
				int columnType  = rs.GetInt16(4);
				int dataType = 0;
				if (!rs.IsDBNull(5)){
					dataType = rs.GetInt16(5);
				}

				string dataTypeName = rs.GetString(6);
				if (dataTypeName.ToUpper().IndexOf("RECORD") >= 0) {
					skipFlag = true;
				}
                
				if (!skipFlag) {
					int columnDirecton = 1;
					switch (columnType) {
						case 1:
							columnDirecton = DBProcedureInfo.ParamInfo.IN;
							break;
						case 4:
						case 2:
							columnDirecton = DBProcedureInfo.ParamInfo.OUT;
							break;
						case 3:
							columnDirecton = DBProcedureInfo.ParamInfo.INOUT;
							break;
						case 5:
							columnDirecton = DBProcedureInfo.ParamInfo.RETURNVALUE;
							procedureInfo.ReturynType = dataType;
							break;
					}

					if(!supprotFunction){
						procedureInfo.Type = DBProcedureInfo.PROCEDURE_TYPE;
					}else if (columnType == 5){
						procedureInfo.Type = DBProcedureInfo.FUNCTION_TYPE;
					}

					procedureInfo.AddParam(columnName, dataType, dataTypeName, columnDirecton,
						DBProcedureInfo.COLUMN_ELEMENT);
				}
                
			}
			info.ProcedureInfos = procedureMap;
			
			// The first reader is closed before this runs on a second command of the same
			// connection, since the connection may not hold two open readers.
			rs.Close();
			rs = null;
			// GetReturnValue changes the same map object that info already holds, so any
			// result-set parameter it adds shows up in the returned info.
			GetReturnValue(conn, parameters, procedureMap);
		}
		finally
		{
			if (rs != null)
			{
				rs.Close();
			}
		}

		return info;
    }

	/// <summary>
	/// Executes the first procedure in the map as a stored procedure, binding each parameter by
	/// name. If at least one row comes back, it adds a RETURN_VALUE parameter with type name
	/// RESULTSET to that procedure's description.
	/// </summary>
	private void GetReturnValue(IDbConnection conn, OZAttributeList parameters, OZOrderedDictionary procedureMap)
	{
		IDataReader rs = null;
		try
		{
			IDbCommand stmt = conn.CreateCommand();
			stmt.CommandTimeout = 0;

			IEnumerator keyEnum = procedureMap.Keys.GetEnumerator();
			// Only the first procedure in the map is probed; when the name pattern matched several
			// procedures, the rest get no result-set check. An empty map returns without probing.
			if (!keyEnum.MoveNext()) {
				return;
			}
			string procedureName = (string)keyEnum.Current;

			String catalog = conn.Database, schema = string.Empty;
			
			DBProcedureInfo di = (DBProcedureInfo)procedureMap[procedureName];

			ArrayList paramList = di.GetParamList();
			int type = di.Type;

			// Only the procedure name goes into CommandText. The provider builds the call from
			// CommandType.StoredProcedure and the bound parameters.
			stmt.CommandType = CommandType.StoredProcedure;
			stmt.CommandText = procedureName;
	    
			ParameterGenerator pGenerator = ParameterGenerator.CreateParameterGenerator(stmt);

			Hashtable outputParamMap = new Hashtable(); // <paramName,paramValue>
         
			// The counter starts at -1 so the first bound parameter counts as 0 and is labelled 1.
			// An IN parameter followed by an INOUT one yields " 1 : Input = a, 2:InputOutput =
			// b,".
			int inputParamCount = -1;
			StringBuilder debugParams = new StringBuilder();

			for (int i = 0; i < paramList.Count; i++) { // set input params
				DBProcedureInfo.ProcedureParamInfo pi = 
					(DBProcedureInfo.ProcedureParamInfo)paramList[i];
				string paramname = pi.ParamName;
				// Values are looked up by parameter name, and a missing value becomes an empty
				// string, so SetParamData always receives a string.
				String paramValue = parameters[pi.ParamName];

				if ( paramValue == null) {
					paramValue = "";
				}

				switch (pi.Direction){
					case DBProcedureInfo.ParamInfo.IN:
						inputParamCount++;

						debugParams.Append( " " + (inputParamCount + 1) + " : Input = " + paramValue + ",");
						Utility.SetParamData(stmt, pi, paramname, paramValue);
						break;
					case DBProcedureInfo.ParamInfo.OUT:
						inputParamCount++;

						// An OUT parameter whose type name contains CURSOR is added through the
						// generator as a cursor output. Any other OUT parameter is bound with the
						// supplied value.
						if (pi.ParamTypeName.ToUpper().IndexOf("CURSOR") >= 0) {
							pGenerator.AddCursorParameter(stmt, paramname, ParameterDirection.Output);
						} 
						else {
							Utility.SetParamData(stmt, pi, paramname, paramValue);
						}
						break;
					case DBProcedureInfo.ParamInfo.INOUT:
						inputParamCount++;

						debugParams.Append( " " + (inputParamCount + 1) + ":InputOutput = " + paramValue + ",");
						Utility.SetParamData(stmt, pi, paramname, paramValue);
						break;
					case DBProcedureInfo.ParamInfo.RETURNVALUE:
						// A return value is bound only when the procedure is not typed
						// PROCEDURE_TYPE, so with function support off it is never bound.
						if(type != DBProcedureInfo.PROCEDURE_TYPE) {
							inputParamCount++;
							Utility.SetParamData(stmt, pi, paramname, paramValue);
						}
						
						break;
					default:
						break;
				}
			}

			rs = stmt.ExecuteReader();

			// The break means at most one result-set parameter is added per call. If the procedure
			// returns no rows, nothing is added.
			while(rs.Read()){
				di.AddParam("RETURN_VALUE" , 1111 , "RESULTSET", DBProcedureInfo.ParamInfo.RETURNVALUE , DBProcedureInfo.COLUMN_ELEMENT);
				break;
			}
		
		}
		finally
		{
			if (rs != null) {
				rs.Close();
			}
		}
	}

    /// <summary>
    /// Lists procedures in schema DAMO only. The schema and name arguments are overwritten with
    /// "DAMO" and "%", and only the catalog argument reaches the call.
    /// </summary>
    public DBMetaInfo GetDamoFunctions(IDbConnection conn,
                                      bool supprotFunction,
                                      String catalogName,
                                      String schemaPattern,
                                      String procedureNamePattern){

        if (catalogName != null) {
            catalogName = catalogName.Trim();
        }
        if (schemaPattern != null) {
            schemaPattern = schemaPattern.Trim();
        }
        if (procedureNamePattern != null) {
            procedureNamePattern = procedureNamePattern.Trim();
        }
        
        DBMetaInfo info = new DBMetaInfo();
        IDataReader rs = null;
        try{
	    	IDbCommand stmt = conn.CreateCommand();
            stmt.CommandTimeout = 0;

             schemaPattern = "DAMO";
            
            procedureNamePattern = "%";
            string procSql = " ";
            
            if(catalogName != null) procSql += "'" + catalogName.Replace("'", "''") + "'";
            else procSql += "''";
            
            // These two literals are fixed in the code, so they are inserted without quote
            // doubling.
            procSql += ", '" + schemaPattern + "'";
            
            procSql += ", '" + procedureNamePattern + "'";

            procSql += ", ''";
            procSql += ", ''";
            
            stmt.CommandText = "CALL SYSIBM.SQLPROCEDURECOLS (" + procSql + " ) ";

            rs = stmt.ExecuteReader();
            OZOrderedDictionary procedureMap = new OZOrderedDictionary();

            DBProcedureInfo procedureInfo = null;
            bool skipFlag = false;
            
            while (rs.Read()) {
                
                string procedureName = rs.GetString(2);
                
                 // Unlike the other methods, the type columns are read before the map lookup,
                 // because the column type decides whether a procedure may be registered.
                 int columnType  = rs.GetInt16(4);
                int dataType = 0;
                if (!rs.IsDBNull(5)){
                    dataType = rs.GetInt16(5);
                }

                string dataTypeName = rs.GetString(6);

                if (procedureMap[procedureName] == null) {

                    // A procedure is registered only from a row with column type 3 or 5 whose
                    // upper-cased name starts with a listed prefix. "DEC_X" gets TYPE_DEC and
                    // "DECRYPT_X" gets TYPE_ENC. No name can start with prefixes from both groups,
                    // so at most one entry is created per row.
                    if (columnType == 3 ||
                        columnType == 5) {
                        string tempName = rs.GetString(2).ToUpper();
                        if (tempName.StartsWith(damoType[0]) ||
                            tempName.StartsWith(damoType[1]) ||
                            tempName.StartsWith(damoType[2]) ||
                            tempName.StartsWith(damoType[3])
                            ) {
                            procedureInfo = new DBProcedureInfo();
                            procedureInfo.Name = procedureName;
                            procedureMap[procedureInfo.Name] = procedureInfo;
                            skipFlag = false;
                            procedureInfo.DamoType = OZDamoNames.TYPE_DEC;
                        }
                        if (tempName.StartsWith(damoType[4]) ||
                            tempName.StartsWith(damoType[5]) ||
                            tempName.StartsWith(damoType[6]) ||
                            tempName.StartsWith(damoType[7])
                            ) {
                            procedureInfo = new DBProcedureInfo();
                            procedureInfo.Name = procedureName;
                            procedureMap[procedureInfo.Name] = procedureInfo;
                            skipFlag = false;
                            procedureInfo.DamoType = OZDamoNames.TYPE_ENC;
                        }
                    }
                }

                // After registration, each row of the procedure is decoded the same way as in
                // GetProcedures.
                if (procedureMap[procedureName] != null) {

                    procedureInfo = (DBProcedureInfo)procedureMap[procedureName];
                    String columnName = rs.IsDBNull(3) ? null : rs.GetString(3);
                    if (columnName == null) {
                        columnName = "EMPTY";
                    }
                    
                    if (dataTypeName.ToUpper().IndexOf("RECORD") >= 0) {
                        skipFlag = true;
                    }
                    
                    if (!skipFlag) {
                        int columnDirecton = 1;
                        switch (columnType) {
                        case 1:
                            columnDirecton = DBProcedureInfo.ParamInfo.IN;
                            break;
                        case 4:
                        case 2:
                            columnDirecton = DBProcedureInfo.ParamInfo.OUT;
                            break;
                        case 3:
                            columnDirecton = DBProcedureInfo.ParamInfo.INOUT;
                            break;
                        case 5:
                            columnDirecton = DBProcedureInfo.ParamInfo.RETURNVALUE;
                            procedureInfo.ReturynType = dataType;
                            break;
                        }

                        if(!supprotFunction){
                            procedureInfo.Type = DBProcedureInfo.PROCEDURE_TYPE;
                        }else if (columnType ==5){
                            procedureInfo.Type = DBProcedureInfo.FUNCTION_TYPE;
                        }

                        procedureInfo.AddParam(columnName, dataType, dataTypeName, columnDirecton,
                                               DBProcedureInfo.COLUMN_ELEMENT);
                    }
                    
                }
            }
            info.ProcedureInfos = procedureMap;
        }finally{
            if (rs != null) {
                rs.Close();
            }
        }

        return info;
    }

    /// <summary>
    /// Indexes 0 to 3 mark TYPE_DEC names and 4 to 7 mark TYPE_ENC names, so the order of the
    /// entries matters. They are compared with upper-cased names and so must stay upper case.
    /// </summary>
    private static String[] damoType = new string[] {"DEC_", "ENC_", "PRED_META", "HASH_STR_DATA",
                                                        "DECRYPT_", "ENCRYPT_", "INDEX_", "DAMO_HASH_DATA"};


 }
}
