/*
 * Reads Oracle data-dictionary views to describe a database: table, view and synonym names grouped
 * by owner, the column shape of one table, and the arguments of stored procedures and functions.
 * Table listing runs up to three queries on one command and files each row into DBMetaInfo.Schemas
 * through addTableInfo. The three procedure readers build the same all_arguments query, fill its
 * :1 to :4 placeholders with literals from toSqlLiteral, and walk the sorted rows into
 * DBProcedureInfo entries. Row order matters there: getOZProcedureInfo finds the newest entry for
 * a name, and a sequence value that does not rise starts a new entry for the next overload. No
 * state outlives a call apart from the static damoType prefix table used by GetDamoFunctions.
 */
using System;
using System.Collections;
using System.Data;
using com.jaltalin.oracle;
using com.jaltalin.util;
using oz.util;

namespace com.jaltalin.db
{
	/// <summary>
	/// Has no instance fields, so each method works only from its arguments and the open connection
	/// it is given, which stays owned by the caller.
	/// </summary>
	public class OZOracleHandler : IVendorHandlerEx, IVendorHandler, IResolveProcedures
	{
		/// <summary>
		/// Delegates to Utility.ConcatStrings with the arguments in the order given; nothing
		/// Oracle-specific happens here.
		/// </summary>
		public string MakeConcatStatement(params string[] args)
		{
			return Utility.ConcatStrings(args);
		}

		/// <summary>
		/// Returns a DBMetaInfo whose Schemas map each owner to a list of OZTableInfo, running one
		/// query per requested type in the order TABLE, VIEW, SYNONYM. CurrentSchema becomes the
		/// stored owner name that equals user ignoring case; when none does, it falls back to the
		/// owner of the last row read.
		/// </summary>
		public DBMetaInfo GetPartialTables(IDbConnection conn, string user, bool findCrossRef, TableType[] tableTypes)
		{
			DBMetaInfo dbMetaInfo = new DBMetaInfo();
			IDataReader tableRs = null;
			try
			{
				IDbCommand dbCmd = conn.CreateCommand();
				// A timeout of zero means the command waits without a time limit, so listing every
				// visible object is never cut short.
				dbCmd.CommandTimeout = 0;
				// Declared outside the loops so that, when no owner matches user, the fallback at
				// the end sees the last owner read by whichever query ran last.
				string schema = string.Empty;
				string tableName;
				OZTableInfo tableInfo;

				if(Utility.Contains(tableTypes, TableType.TABLE))
				{
					dbCmd.CommandText = "select owner, table_name from all_tables";
					tableRs = dbCmd.ExecuteReader();
					while(tableRs.Read())
					{
						schema = tableRs.GetString(0);
						tableName = tableRs.GetString(1);
						tableInfo = new OZTableInfo(tableName, TableType.TABLE);
						addTableInfo(dbMetaInfo.Schemas, tableInfo, schema);
						// The case-insensitive compare lets a login typed as hr match the stored
						// owner HR, and CurrentSchema takes the stored spelling; every match sets
						// the same value.
						if(string.Compare(user, schema, true) == 0)
						{
							dbMetaInfo.CurrentSchema = schema;
						}
					}
					// The reader must be closed before the same command runs the next query;
					// clearing the variable keeps the finally block from closing it a second time.
					tableRs.Close();
					tableRs = null;
				}

				if(Utility.Contains(tableTypes, TableType.VIEW))
				{
					dbCmd.CommandText = "select owner, view_name from all_views";
					tableRs = dbCmd.ExecuteReader();
					while(tableRs.Read())
					{
						schema = tableRs.GetString(0);
						tableName = tableRs.GetString(1);
						tableInfo = new OZTableInfo(tableName, TableType.VIEW);
						addTableInfo(dbMetaInfo.Schemas, tableInfo, schema);
						if(string.Compare(user, schema, true) == 0)
						{
							dbMetaInfo.CurrentSchema = schema;
						}
					}
					tableRs.Close();
					tableRs = null;
				}

				// The synonym reader is left open after its loop, and the finally block is what
				// closes it.
				if(Utility.Contains(tableTypes, TableType.SYNONYM))
				{
					dbCmd.CommandText = "select owner, synonym_name from all_synonyms";
					tableRs = dbCmd.ExecuteReader();
					while(tableRs.Read())
					{
						schema = tableRs.GetString(0);
						tableName = tableRs.GetString(1);
						tableInfo = new OZTableInfo(tableName, TableType.SYNONYM);
						addTableInfo(dbMetaInfo.Schemas, tableInfo, schema);
						if(string.Compare(user, schema, true) == 0)
						{
							dbMetaInfo.CurrentSchema = schema;
						}
					}
				}

				// Fallback when no owner matched user: the owner of the last row read, or the
				// initial value of schema if no query returned any rows.
				if(dbMetaInfo.CurrentSchema==null || dbMetaInfo.CurrentSchema.Length==0)
				{
					dbMetaInfo.CurrentSchema = schema;
				}
			}
			finally
			{
				if(tableRs!=null)
				{
					tableRs.Close();
				}
			}

			return dbMetaInfo;
		}

		/// <summary>
		/// Passes null for tableTypes, so which object types get listed depends on how
		/// Utility.Contains treats a null array.
		/// </summary>
		public DBMetaInfo GetAllTables(IDbConnection conn, string user)
		{
			return GetPartialTables(conn, user, true, null);
		}

		/// <summary>
		/// Appends tableInfo to the list kept under schema, creating that list on first use; this
		/// relies on the indexer returning null for a missing key. Rows are appended in read order
		/// and never merged, so a name read twice appears twice.
		/// </summary>
		private void addTableInfo(IDictionary infos, OZTableInfo tableInfo, string schema)
		{
			IList names = (IList)infos[schema];

			if(names==null)
			{
				names = new ArrayList();
				infos[schema] = names;
			}
			names.Add(tableInfo);
		}

		/// <summary>
		/// Callers always get NotSupportedException; no Oracle expression is offered.
		/// </summary>
		public string MakeBitAndStatement(string arg1, string arg2)
		{
			throw new NotSupportedException();
		}

        /// <summary>
        /// Describes one table's columns by running a one-row SELECT through
        /// Utility.ExtractTableSchema, which fills tableInfo. Both schema and name go through
        /// quoteIdentifier, so they must match the dictionary spelling exactly, case included,
        /// because Oracle compares quoted identifiers case-sensitively. Example: schema HR and name
        /// EMP give SELECT * FROM "HR"."EMP" WHERE rownum = 1, while schema PUBLIC gives just
        /// "EMP".
        /// </summary>
        public void GetTableInfo(IDbConnection conn, string encoding, string decoding, bool crossReference, string schema, OZTableInfo tableInfo)
        {
            // The rownum = 1 limit means only the column shape is read, not the table's data.
            // Public synonyms are listed under owner PUBLIC, which cannot qualify a name.
            bool qualify = !OZString.IsNullOrEmpty(schema) && string.Compare(schema, "PUBLIC", true) != 0;
            Utility.ExtractTableSchema(conn, "SELECT * FROM " + (qualify ? quoteIdentifier(schema) + "." : "") + quoteIdentifier(tableInfo.Name) + " WHERE rownum = 1", tableInfo);
        }

		/// <summary>
		/// Quotes each dot-separated part on its own so a qualified name stays qualified: one pair
		/// of surrounding double quotes is removed, inner double quotes are doubled, and the part
		/// is wrapped again. Example: EMP.x"y becomes "EMP"."x""y", and "Emp" stays "Emp" rather
		/// than being quoted twice.
		/// </summary>
		private static string quoteIdentifier(string name)
		{
			string[] parts = name.Split('.');
			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i];
				if (part.Length >= 2 && part.StartsWith("\"") && part.EndsWith("\""))
					part = part.Substring(1, part.Length - 2);
				parts[i] = "\"" + part.Replace("\"", "\"\"") + "\"";
			}
			return string.Join(".", parts);
		}

		/// <summary>
		/// Makes a SQL string literal for the placeholder substitution: single quotes are doubled,
		/// and each colon is moved into its own ':' literal joined with ||, so every colon in the
		/// result is followed by a quote and a later Replace of :2, :3 or :4 cannot land inside a
		/// value already inserted. Example: a:2 becomes 'a' || ':' || '2', which Oracle joins back
		/// to a:2. Null becomes ''.
		/// </summary>
		private static string toSqlLiteral(string value)
		{
			if (value == null)
				return "''";
			return "'" + value.Replace("'", "''").Replace(":", "' || ':' || '") + "'";
		}

		/// <summary>
		/// Lists procedures and functions whose owner starts with schemaPattern and whose object or
		/// package name contains procedureNamePattern. The result goes into ProcedureInfos2 as
		/// DBProcedureInfo entries, one per overload, each with its parameters added in sequence
		/// order.
		/// </summary>
		public DBMetaInfo GetProcedures(IDbConnection conn, bool supprotFunction, string catalogName, string schemaPattern, string procedureNamePattern)
		{

			DBMetaInfo dbMetaInfo = new DBMetaInfo();
			IDataReader reader = null;

			try
			{
                IDbCommand dbCmd = conn.CreateCommand();
                dbCmd.CommandTimeout = 0;

                // Caller text is used directly as LIKE patterns, so % and _ in it act as
                // wildcards; '/' is the escape character for the owner and argument patterns but
                // not for the name patterns.
                string procedureSchemaPattern = schemaPattern;
                string procedureNamePatternNew = procedureNamePattern;

                //스키마명 유무 체크
                if (OZString.IsNullOrEmpty(procedureSchemaPattern))
                    procedureSchemaPattern = "%";
                else
                    procedureSchemaPattern = procedureSchemaPattern + "%";

                // The schema above is a prefix match (HR also matches HR2) and the name becomes a
                // substring match: PROC gives %PROC%, matching GET_PROC and PROCESS alike.
                if (OZString.IsNullOrEmpty(procedureNamePatternNew))
                    procedureNamePatternNew = "%";
                else
                    procedureNamePatternNew = "%" + procedureNamePatternNew + "%";

                // Every argument name is accepted; rows whose argument_name is null survive only
                // through the IS NULL branch of the fourth condition.
                string itemArgumentName = "%";

                // Column positions read below: 0 package, 1 owner, 2 object name, 3 argument name,
                // 4 direction code, 5 type code, 6 type name, 13 sequence. Direction is 5 for
                // position 0, which holds a function's return value, else 1 for IN, 4 for OUT, 2
                // for IN/OUT and 0 otherwise; type codes fall back to 1111 for any type not
                // listed, and OBJECT types are named owner.type.
                string defalutPart = "SELECT package_name AS procedure_cat,\n       owner AS procedure_schem,\n       object_name AS procedure_name,\n       argument_name AS column_name,\n       DECODE(position, 0, 5,\n                        DECODE(in_out, 'IN', 1,\n                                       'OUT', 4,\n                                       'IN/OUT', 2,\n                                       0)) AS column_type,\n       DECODE (data_type, 'CHAR', 1,\n                          'VARCHAR2', 12,\n                          'NUMBER', 3,\n                          'LONG', -1,\n                          'DATE', 91,\n                          'RAW', -3,\n                          'LONG RAW', -4,\n                          'TIMESTAMP', 93, \n                          'TIMESTAMP WITH TIME ZONE', -101, \n               'TIMESTAMP WITH LOCAL TIME ZONE', -102, \n               'INTERVAL YEAR TO MONTH', -103, \n               'INTERVAL DAY TO SECOND', -104, \n               'BINARY_FLOAT', 100, 'BINARY_DOUBLE', 101, \n                          'BLOB',2004,\n                          'CLOB',2005,               1111) AS data_type,\n       DECODE(data_type, 'OBJECT', type_owner || '.' || type_name,               data_type) AS type_name,\n       DECODE (data_precision, NULL, data_length,\n                               data_precision) AS precision,\n       data_length AS length,\n       data_scale AS scale,\n       10 AS radix,\n       1 AS nullable,\n       NULL AS remarks,\n       sequence,\n       overload,\n       default_value\n FROM all_arguments\nWHERE owner LIKE :1 ESCAPE '/'\n  AND (object_name LIKE :2 OR  package_name LIKE :3) \n";
                string whereClausePart1 = "";

                // Keeps named arguments plus unnamed rows that have a data type, such as a
                // function's return value; unnamed rows without a data type are dropped.
                whereClausePart1 = "  AND (argument_name LIKE :4 ESCAPE '/'\n       OR (argument_name IS NULL\n           AND data_type IS NOT NULL))\n";

                // The loop depends on this order: rows come grouped by owner and object name, then
                // by overload, each overload in rising sequence.
                string orderbyClausePart = "ORDER BY procedure_schem, procedure_name, overload, sequence\n";

                string procedureSchema = @procedureSchemaPattern;
                string procedureName = procedureNamePatternNew;
                string argumentName = itemArgumentName;

                string cmd = defalutPart + whereClausePart1 + orderbyClausePart;


                // Placeholders are replaced in order :1 to :4. :2 and :3 get the same name
                // pattern, tested against object_name and package_name, so a match on a package
                // name returns all of that package's members.
                cmd = cmd.Replace(":1", toSqlLiteral(procedureSchema));
                cmd = cmd.Replace(":2", toSqlLiteral(procedureName));
                cmd = cmd.Replace(":3", toSqlLiteral(procedureName));
                cmd = cmd.Replace(":4", toSqlLiteral(argumentName));

                dbCmd.CommandText = cmd;

                reader = dbCmd.ExecuteReader();

                ArrayList list = new ArrayList();
                int overload = 1;
                DBProcedureInfo procedureInfo = null;
                // Set after a RECORD argument and cleared whenever a new entry starts; while set,
                // later rows of that entry are added only if their type code is 1111 or their
                // direction is IN.
                bool ignore = false;

                while (reader.Read())
                {
                    // A NULL package_name comes back as DBNull, whose ToString is empty, so the
                    // second test catches it; the name becomes owner.object or
                    // owner.package.object, e.g. HR.PKG.GET_EMP.
                    Object pkg = reader.GetValue(0);
                    string name = reader.GetString(2);

                    if (pkg == null || "".Equals(pkg.ToString()))
                    {
                        name = reader.GetString(1) + "." + name;
                    }
                    else
                    {
                        name = reader.GetString(1) + "." + pkg.ToString() + "." + name;
                    }

                    // Column 13 is the sequence column, so this variable holds the argument's
                    // sequence; it is passed as AddParam's last argument and compared with the
                    // previous parameter's Sequence.
                    overload = reader.GetInt32(13);//프로시져 오버로드
                    // Finds the most recently added entry with this full name, which is the
                    // current overload when the rows belong to one.
                    procedureInfo = getOZProcedureInfo(list, name); 

                    if (procedureInfo == null)
                    {
                        procedureInfo = new DBProcedureInfo();
                        procedureInfo.Name = name;
                        list.Add(procedureInfo);
                        ignore = false;
                    }
                    else
                    {
                        ArrayList paramList = procedureInfo.GetParamList();
                        if (paramList.Count > 0)
                        {
                            DBProcedureInfo.ProcedureParamInfo info = (DBProcedureInfo.ProcedureParamInfo)paramList[paramList.Count - 1];
                            int sequnece = info.Sequence;
                            // With rows sorted by overload and then sequence, a sequence that does
                            // not rise above the last stored one means a new overload began, so a
                            // separate entry with the same name is started. Example: overload 1
                            // has sequences 1 and 2, then overload 2 starts at 1; 1 <= 2 opens the
                            // second entry.
                            if (overload <= sequnece)
                            {
                                procedureInfo = new DBProcedureInfo();
                                procedureInfo.Name = name;
                                list.Add(procedureInfo);
                                ignore = false;
                            }
                        }
                    }

                    string columnName;

                    // Null names come from the kept unnamed rows, such as a function's return
                    // value; they are stored under the name EMPTY.
                    if (reader.IsDBNull(3))
                    {
                        columnName = "EMPTY";
                    }
                    else
                    {
                        columnName = reader.GetString(3);
                    }

                    int columnType;
                    int dataType;

                    //Abnormality datatype value return processing
                    try
                    {
                        // The DECODE results are Oracle NUMBER values that the provider may not
                        // hand back as Int32; the fallback parses their text instead.
                        columnType = reader.GetInt32(4);
                        dataType = reader.GetInt32(5);
                    }
                    catch (Exception)
                    {
                        columnType = Int32.Parse(reader.GetValue(4).ToString());
                        dataType = Int32.Parse(reader.GetValue(5).ToString());
                    }

                    string typeName = reader.GetString(6);//파라미터 타입네임


                    //Argument name pass (even if overloading, remaining parametes information overlap lead to no adjustments
                    if (typeName.ToUpper().IndexOf("RECORD") >= 0)
                    {
                        // The RECORD row itself is never added; it switches on the filter for the
                        // remaining rows of this entry.
                        ignore = true;
                    }
                    else if (!ignore || dataType == 1111 || columnType == 1)
                    {
                        // Direction code 0, an in_out value the query does not map, falls through
                        // the switch and is stored as PARAM_IN.
                        int ColumnType = DBProcedureInfo.PARAM_IN;

                        switch (columnType)
                        {
                            case 1:
                                ColumnType = DBProcedureInfo.PARAM_IN;
                                break;
                            case 4:
                                ColumnType = DBProcedureInfo.PARAM_OUT;
                                break;
                            case 2:
                                ColumnType = DBProcedureInfo.PARAM_IN_OUT;
                                break;
                            case 5:
                                ColumnType = DBProcedureInfo.PARAM_RETURN;
                                procedureInfo.ReturynType = dataType;
                                break;
                        }

                        // With functions unsupported, every added row sets TYPE_PROCEDURE;
                        // otherwise only a return row (code 5) sets TYPE_FUNCTION and Type
                        // otherwise keeps the value DBProcedureInfo gives it.
                        if (!supprotFunction)
                        {
                            procedureInfo.Type = DBProcedureInfo.TYPE_PROCEDURE;
                        }
                        else
                        {
                            if (columnType == 5)
                            {
                                procedureInfo.Type = DBProcedureInfo.TYPE_FUNCTION;
                            }
                        }

                        procedureInfo.AddParam(columnName, dataType, typeName, ColumnType, overload);
                    }
                }

                // An empty list is stored when no rows match.
                dbMetaInfo.ProcedureInfos2 = list;

			}
			finally
			{
				if(reader!=null)
				{
					reader.Close();
				}
			}

			return dbMetaInfo;
		}

		/// <summary>
		/// Searches from the end of the list, so among entries sharing a name the newest is
		/// returned: for [A, B, A2] where A2 is A's second overload, looking up A gives A2. Names
		/// compare case-sensitively; returns null when none match.
		/// </summary>
		protected DBProcedureInfo getOZProcedureInfo(ArrayList procedureMap , string procedureName)
		{
			DBProcedureInfo info = null;
			for ( int i = procedureMap.Count - 1; i >= 0; --i )
			{
				info = (DBProcedureInfo)procedureMap[i];
				if ( info.Name.Equals(procedureName) )
				{
					break;
				}
				// Cleared on each miss so the loop ends with null when nothing matched.
				info = null;
			}

			return info;
		}

		/// <summary>
		/// Reads the parameters of one procedure named as schema.name or schema.package.name: the
		/// schema is the text before the first dot and the name the text after the last dot, both
		/// used without added wildcards. Example: HR.PKG.GET_EMP queries owner HR and object or
		/// package GET_EMP; the package part is not used. A name without a dot makes Substring
		/// throw.
		/// </summary>
		public DBMetaInfo GetProcedureInfo(IDbConnection conn, bool supprotFunction, string catalogName, string schemaPattern, string procedureNamePattern, OZAttributeList parameters)
		{

			DBMetaInfo dbMetaInfo = new DBMetaInfo();
			IDataReader reader = null;

			try
			{
                IDbCommand dbCmd = conn.CreateCommand();
                dbCmd.CommandTimeout = 0;

                string procedureSchemaPattern = schemaPattern;
                String procedureNamePatternNew = procedureNamePattern;

                //스키마명 유무 체크
                String paramSchema = procedureNamePatternNew.Substring(0, procedureNamePatternNew.IndexOf("."));
                procedureNamePatternNew = procedureNamePatternNew.Substring(procedureNamePatternNew.LastIndexOf(".") + 1);

                // The schema taken from the name wins; schemaPattern is kept only when it equals
                // that schema ignoring case, and then keeps its own spelling.
                if (!OZString.EqualsIgnoreCase(procedureSchemaPattern, paramSchema))
                    procedureSchemaPattern = paramSchema;

                // Same all_arguments query and column layout as in GetProcedures.
                string defalutPart = "SELECT package_name AS procedure_cat,\n       owner AS procedure_schem,\n       object_name AS procedure_name,\n       argument_name AS column_name,\n       DECODE(position, 0, 5,\n                        DECODE(in_out, 'IN', 1,\n                                       'OUT', 4,\n                                       'IN/OUT', 2,\n                                       0)) AS column_type,\n       DECODE (data_type, 'CHAR', 1,\n                          'VARCHAR2', 12,\n                          'NUMBER', 3,\n                          'LONG', -1,\n                          'DATE', 91,\n                          'RAW', -3,\n                          'LONG RAW', -4,\n                          'TIMESTAMP', 93, \n                          'TIMESTAMP WITH TIME ZONE', -101, \n               'TIMESTAMP WITH LOCAL TIME ZONE', -102, \n               'INTERVAL YEAR TO MONTH', -103, \n               'INTERVAL DAY TO SECOND', -104, \n               'BINARY_FLOAT', 100, 'BINARY_DOUBLE', 101, \n                          'BLOB',2004,\n                          'CLOB',2005,               1111) AS data_type,\n       DECODE(data_type, 'OBJECT', type_owner || '.' || type_name,               data_type) AS type_name,\n       DECODE (data_precision, NULL, data_length,\n                               data_precision) AS precision,\n       data_length AS length,\n       data_scale AS scale,\n       10 AS radix,\n       1 AS nullable,\n       NULL AS remarks,\n       sequence,\n       overload,\n       default_value\n FROM all_arguments\nWHERE owner LIKE :1 ESCAPE '/'\n  AND (object_name LIKE :2 OR  package_name LIKE :3) \n";
                string whereClausePart1 = "";
                    whereClausePart1 = "  AND (argument_name LIKE :4 ESCAPE '/'\n       OR (argument_name IS NULL\n           AND data_type IS NOT NULL))\n";

                string orderbyClausePart = "ORDER BY procedure_schem, procedure_name, overload, sequence\n";

                string procedureSchema = @procedureSchemaPattern;
                string procedureName = procedureNamePatternNew;
                // All argument names are accepted here too.
                string argumentName = "%";

                string cmd = defalutPart + whereClausePart1 + orderbyClausePart;


                cmd = cmd.Replace(":1", toSqlLiteral(procedureSchema));
                cmd = cmd.Replace(":2", toSqlLiteral(procedureName));
                cmd = cmd.Replace(":3", toSqlLiteral(procedureName));
                cmd = cmd.Replace(":4", toSqlLiteral(argumentName));

                dbCmd.CommandText = cmd;

                reader = dbCmd.ExecuteReader();

                ArrayList list = new ArrayList();
                int overload = 1;
                DBProcedureInfo procedureInfo = null;
                bool ignore = false;

                // Rows are grouped as in GetProcedures; the RECORD filter here compares the
                // direction with DBProcedureInfo.PARAM_IN.
                while (reader.Read())
                {
                    Object pkg = reader.GetValue(0);
                    string name = reader.GetString(2);

                    if (pkg == null || "".Equals(pkg.ToString()))
                    {
                        name = reader.GetString(1) + "." + name;
                    }
                    else
                    {
                        name = reader.GetString(1) + "." + pkg.ToString() + "." + name;
                    }

                    // Column 13 is the sequence column, as in GetProcedures.
                    overload = reader.GetInt32(13);//프로시져 오버로드
                    procedureInfo = getOZProcedureInfo(list, name);

                    if (procedureInfo == null)
                    {
                        procedureInfo = new DBProcedureInfo();
                        procedureInfo.Name = name;
                        list.Add(procedureInfo);
                        ignore = false;
                    }
                    else
                    {
                        ArrayList paramList = procedureInfo.GetParamList();
                        if (paramList.Count > 0)
                        {
                            DBProcedureInfo.ProcedureParamInfo info = (DBProcedureInfo.ProcedureParamInfo)paramList[paramList.Count - 1];
                            int sequnece = info.Sequence;
                            if (overload <= sequnece)
                            {
                                procedureInfo = new DBProcedureInfo();
                                procedureInfo.Name = name;
                                list.Add(procedureInfo);
                                ignore = false;
                            }
                        }
                    }

                    string columnName;

                    if (reader.IsDBNull(3))
                    {
                        columnName = "EMPTY";
                    }
                    else
                    {
                        columnName = reader.GetString(3);
                    }

                    int columnType;
                    int dataType;

                    //아규먼트 데이터 타입이 비정상적으로 넘어오는 경우 예외 처리
                    try
                    {
                        columnType = reader.GetInt32(4);
                        dataType = reader.GetInt32(5);
                    }
                    catch (Exception)
                    {
                        columnType = Int32.Parse(reader.GetValue(4).ToString());
                        dataType = Int32.Parse(reader.GetValue(5).ToString());
                    }

                    string typeName = reader.GetString(6);//파라미터 타입네임


                    //아규먼트 리코드로 넘어올경우 제외 (오버로딩 처리라도, 이 다음에 나오는 파라미터를 인식하지 못하므로 넘김)
                    if (typeName.ToUpper().IndexOf("RECORD") >= 0)
                    {
                        ignore = true;
                    }
                    else if (!ignore || dataType == 1111 || columnType == DBProcedureInfo.PARAM_IN)
                    {
                        int ColumnType = DBProcedureInfo.PARAM_IN;

                        switch (columnType)
                        {
                            case 1:
                                ColumnType = DBProcedureInfo.PARAM_IN;
                                break;
                            case 4:
                                ColumnType = DBProcedureInfo.PARAM_OUT;
                                break;
                            case 2:
                                ColumnType = DBProcedureInfo.PARAM_IN_OUT;
                                break;
                            case 5:
                                ColumnType = DBProcedureInfo.PARAM_RETURN;
                                procedureInfo.ReturynType = dataType;
                                break;
                        }

                        if (!supprotFunction)
                        {
                            procedureInfo.Type = DBProcedureInfo.TYPE_PROCEDURE;
                        }
                        else
                        {
                            if (columnType == 5)
                            {
                                procedureInfo.Type = DBProcedureInfo.TYPE_FUNCTION;
                            }
                        }

                        procedureInfo.AddParam(columnName, dataType, typeName, ColumnType, overload);
                    }
                }

                dbMetaInfo.ProcedureInfos2 = list;

			}
			finally
			{
				if(reader!=null)
				{
					reader.Close();
				}
			}

			return dbMetaInfo;
		}

		/// <summary>
		/// Collects routines from owners whose name starts with DAMO, keeping only objects outside
		/// any package whose names begin with a damoType prefix, and tags each new entry DAMO_IN or
		/// DAMO_OUT by which half of that table matched.
		/// </summary>
		public DBMetaInfo GetDamoFunctions(IDbConnection conn, bool supprotFunction, string catalogName, string schemaPattern, string procedureNamePattern)
		{
			DBMetaInfo dbMetaInfo = new DBMetaInfo();
			IDataReader reader = null;

			try
			{
				IDbCommand dbCmd = conn.CreateCommand();
				dbCmd.CommandTimeout = 0;

				// With these fixed values the branches always give the owner pattern DAMO% and the
				// name pattern %%%, which matches every name.
				string procedureSchemaPattern = "DAMO";
				if ( OZString.IsNullOrEmpty(procedureSchemaPattern) )
					procedureSchemaPattern = "%";
				else
					procedureSchemaPattern = procedureSchemaPattern + "%";
				String keyword = "%";
				if ( OZString.IsNullOrEmpty(keyword) )
					keyword = "%";
				else 
					keyword = "%" + keyword + "%";
				string procName = "%";

				String defalutPart = "SELECT package_name AS procedure_cat,\n       owner AS procedure_schem,\n       object_name AS procedure_name,\n       argument_name AS column_name,\n       DECODE(position, 0, 5,\n                        DECODE(in_out, 'IN', 1,\n                                       'OUT', 4,\n                                       'IN/OUT', 2,\n                                       0)) AS column_type,\n       DECODE (data_type, 'CHAR', 1,\n                          'VARCHAR2', 12,\n                          'NUMBER', 3,\n                          'LONG', -1,\n                          'DATE', 91,\n                          'RAW', -3,\n                          'LONG RAW', -4,\n                          'TIMESTAMP', 93, \n                          'TIMESTAMP WITH TIME ZONE', -101, \n               'TIMESTAMP WITH LOCAL TIME ZONE', -102, \n               'INTERVAL YEAR TO MONTH', -103, \n               'INTERVAL DAY TO SECOND', -104, \n               'BINARY_FLOAT', 100, 'BINARY_DOUBLE', 101, \n                          'BLOB',2004,\n                          'CLOB',2005,               1111) AS data_type,\n       DECODE(data_type, 'OBJECT', type_owner || '.' || type_name,               data_type) AS type_name,\n       DECODE (data_precision, NULL, data_length,\n                               data_precision) AS precision,\n       data_length AS length,\n       data_scale AS scale,\n       10 AS radix,\n       1 AS nullable,\n       NULL AS remarks,\n       sequence,\n       overload,\n       default_value\n FROM all_arguments\nWHERE owner LIKE :1 ESCAPE '/'\n  AND (object_name LIKE :2 OR  package_name LIKE :3) \n";
				String whereClausePart1 = "";
					whereClausePart1 = "  AND (argument_name LIKE :4 ESCAPE '/'\n       OR (argument_name IS NULL\n           AND data_type IS NOT NULL))\n";
				String orderbyClausePart = "ORDER BY procedure_schem, procedure_name, overload, sequence\n";

				string procedureSchema = @procedureSchemaPattern;
				string procedureName = keyword;
				string argumentName = procName;

				String cmd = defalutPart + whereClausePart1  + orderbyClausePart;
			
			
				cmd = cmd.Replace(":1", toSqlLiteral(procedureSchema));
				cmd = cmd.Replace(":2", toSqlLiteral(procedureName));
				cmd = cmd.Replace(":3", toSqlLiteral(procedureName));
				cmd = cmd.Replace(":4", toSqlLiteral(argumentName));

				dbCmd.CommandText = cmd;

				reader = dbCmd.ExecuteReader();

				ArrayList list = new ArrayList();
				int overload = 1;
				DBProcedureInfo procedureInfo = null;
				bool ignore = false;

				while (reader.Read())
				{
					Object pkg = reader.GetValue(0);
					string name = reader.GetString(2);

					if ( pkg == null || "".Equals(pkg.ToString()) )
					{
						name = reader.GetString(1) + "." + name;
					}
					else
					{
						name = reader.GetString(1) + "." + pkg.ToString() + "." + name;
					}

					// Column 13 is the sequence column, as in GetProcedures.
					overload = reader.GetInt32(13);//프로시져 오버로드		
					int columnType;
					int dataType;

					//아규먼트 데이터 타입이 비정상적으로 넘어오는 경우 예외 처리
					try
					{
						columnType = reader.GetInt32(4);
						dataType = reader.GetInt32(5);
					}
					catch(Exception)
					{
						columnType = Int32.Parse(reader.GetValue(4).ToString());
						dataType = Int32.Parse(reader.GetValue(5).ToString());
					}

					String typeName = reader.GetString(6);//파라미터 타입네임

					procedureInfo = getOZProcedureInfo(list, name); 

					// Entries are only started on a row whose column_type is 2 or 5, for an object
					// outside any package, whose upper-cased name starts with one of the damoType
					// prefixes. Earlier rows for that name are not kept, and rows for names that
					// never qualify are dropped.
					if ( procedureInfo == null )
					{
						if (columnType == 2 || columnType == 5 )
						{
							// The bare object name, without owner or package, is upper-cased so
							// the upper-case prefixes can match it.
							String procName1 = reader.GetString(2).ToUpper();
							if ( pkg == null || "".Equals(pkg.ToString()))
							{
								if (procName1.StartsWith(damoType[0])
									|| procName1.StartsWith(damoType[1])
									|| procName1.StartsWith(damoType[2])
									|| procName1.StartsWith(damoType[3]))
								{
									procedureInfo = new DBProcedureInfo();
									procedureInfo.Name = name;
									list.Add(procedureInfo);
									ignore = false;
									procedureInfo.DamoType = DBProcedureInfo.DAMO_IN;
								}
							}			

							// No name can start with prefixes from both halves of damoType, so at
							// most one of these two blocks adds an entry.
							if ( pkg == null || "".Equals(pkg.ToString()))
							{
								if (procName1.StartsWith(damoType[4])
									|| procName1.StartsWith(damoType[5])
									|| procName1.StartsWith(damoType[6])
									|| procName1.StartsWith(damoType[7]))
								{
									procedureInfo = new DBProcedureInfo();
									procedureInfo.Name = name;
									list.Add(procedureInfo);
									ignore = false;
									procedureInfo.DamoType = DBProcedureInfo.DAMO_OUT;
								}
							}	
						} // column 최종 체크
					} // info null 체크

					// Looked up again so the branch below also handles an entry just started
					// above, not only ones from earlier rows.
					procedureInfo = getOZProcedureInfo(list, name); 

					if (procedureInfo != null )
					{
						ArrayList paramList = procedureInfo.GetParamList();
						// Overloads are split the same way as in GetProcedures, by a sequence that
						// does not rise.
						if (paramList.Count > 0)
						{
							DBProcedureInfo.ProcedureParamInfo info = (DBProcedureInfo.ProcedureParamInfo)paramList[paramList.Count - 1];
							int sequnece = info.Sequence;
							if (overload <= sequnece)
							{
								procedureInfo = new DBProcedureInfo();
								procedureInfo.Name = name;
								list.Add(procedureInfo);
								ignore = false;
							}
						}
						string columnName;

						if (reader.IsDBNull(3))
						{
							columnName = "EMPTY";
						}
						else
						{
							columnName = reader.GetString(3);
						}
	
						//아규먼트 리코드로 넘어올경우 제외 (오버로딩 처리라도, 이 다음에 나오는 파라미터를 인식하지 못하므로 넘김)
						if (typeName.ToUpper().IndexOf("RECORD") >= 0)
						{
							ignore = true;
						}
						else if (!ignore || dataType == 1111 ||  columnType == DBProcedureInfo.PARAM_IN)
						{
							int ColumnType = DBProcedureInfo.PARAM_IN;

							switch (columnType)
							{
								case 1:
									ColumnType = DBProcedureInfo.PARAM_IN;
									break;
								case 4:
									ColumnType = DBProcedureInfo.PARAM_OUT;
									break;
								case 2:
									ColumnType = DBProcedureInfo.PARAM_IN_OUT;
									break;
								case 5:
									ColumnType = DBProcedureInfo.PARAM_RETURN;
									procedureInfo.ReturynType = dataType;
									break;
							}

							if (!supprotFunction)
							{
								procedureInfo.Type = DBProcedureInfo.TYPE_PROCEDURE;
							}
							else
							{
								if (columnType == 5 ) 
								{
									procedureInfo.Type = DBProcedureInfo.TYPE_FUNCTION;
								}
							}

							procedureInfo.AddParam(columnName, dataType, typeName, ColumnType, overload);
						}
					}
				}
				// An empty list is stored when no owner, name or prefix matches.
				dbMetaInfo.ProcedureInfos2 = list;

			}
			finally
			{
				if(reader!=null)
				{
					reader.Close();
				}
			}

			return dbMetaInfo;
		}

		/// <summary>
		/// Name prefixes compared with the upper-cased object name: entries 0 to 3 mark DAMO_IN and
		/// 4 to 7 mark DAMO_OUT; StartsWith here is case-sensitive, so the prefixes must stay upper
		/// case.
		/// </summary>
		private static String[] damoType = {"DEC_","ENC_","PRED_META","HASH_STR_DATA","DECRYPT_","ENCRYPT_","INDEX_","DAMO_HASH_DATA"};
	}
}
