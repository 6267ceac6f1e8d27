using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using oz.framework.db;
using oz.util;

namespace com.jaltalin.db
{
	/// <summary>
	/// Handler for databases without their own: lists tables through the provider's ADO.NET
	/// GetSchema, and keys and procedures through the standard INFORMATION_SCHEMA views.
	/// </summary>
	public class OZGeneralHandler : IVendorHandlerEx, IResolveProcedures
	{
		#region IVendorHandlerEx Members
		public string MakeConcatStatement(params string[] args)
		{
			return Utility.ConcatStrings(args);
		}
		
		public DBMetaInfo GetAllTables(IDbConnection conn, string user)
		{
			// Returns null rather than throwing when the provider offers no GetSchema, so callers
			// must check for it.
			return GetPartialTables(conn, user, true, null);
		}

		/// <summary>
		/// Reads the provider's "Tables" collection, and its "Views" collection where it has one.
		/// A connection that is not a DbConnection gives null.
		/// </summary>
		public DBMetaInfo GetPartialTables(IDbConnection con, string user, bool findCrossRef, TableType[] tableTypes)
		{
			DbConnection db = con as DbConnection;
			if (db == null)
				return null;

			DBMetaInfo metaInfo = new DBMetaInfo();
			Hashtable seen = new Hashtable();
			string schema = string.Empty;

			ArrayList collections = new ArrayList();
			collections.Add(db.GetSchema("Tables"));
			if (Utility.Contains(tableTypes, TableType.VIEW) && hasCollection(db, "Views"))
				collections.Add(db.GetSchema("Views"));

			foreach (DataTable tables in collections)
			{
				foreach (DataRow row in tables.Rows)
				{
					schema = textOf(row, "TABLE_SCHEMA", "TABLE_SCHEM", "OWNER");
					string name = textOf(row, "TABLE_NAME", "VIEW_NAME");
					// The Views collection has no type column.
					string type = tables.Columns.Contains("TABLE_TYPE") ? textOf(row, "TABLE_TYPE") : "VIEW";
					TableType tableType = toTableType(type);
					if (name.Length == 0 || !Utility.Contains(tableTypes, tableType) || seen.Contains(schema + "." + name))
						continue;
					seen[schema + "." + name] = name;

					IList schemaContainer = (IList)metaInfo.Schemas[schema];
					if (schemaContainer == null)
					{
						schemaContainer = new ArrayList();
						metaInfo.Schemas[schema] = schemaContainer;
					}
					schemaContainer.Add(new OZTableInfo(name, tableType));

					if (string.Compare(user, schema, true) == 0)
						metaInfo.CurrentSchema = schema;
				}
			}

			// Without a schema named after the user, the one named after the database (MySQL and
			// MariaDB), else the last one read.
			if ((metaInfo.CurrentSchema == null) || (metaInfo.CurrentSchema.Length == 0))
				metaInfo.CurrentSchema = metaInfo.Schemas.Contains(db.Database) ? db.Database : schema;

			return metaInfo;
		}

		private static bool hasCollection(DbConnection db, string name)
		{
			foreach (DataRow row in db.GetSchema("MetaDataCollections").Rows)
			{
				if (string.Compare(textOf(row, "CollectionName"), name, true) == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The first of the named columns the row has; providers differ in name and case.
		/// </summary>
		private static string textOf(DataRow row, params string[] columns)
		{
			foreach (string column in columns)
			{
				if (row.Table.Columns.Contains(column))
					return row.IsNull(column) ? string.Empty : Convert.ToString(row[column]);
			}
			return string.Empty;
		}

		private static TableType toTableType(string type)
		{
			type = type.ToUpper();
			if (type.IndexOf("SYNONYM") >= 0)
				return TableType.SYNONYM;
			if (type.IndexOf("SYSTEM") >= 0)
				return TableType.SYSTEM_TABLE;
			if (type.IndexOf("VIEW") >= 0)
				return TableType.VIEW;
			return TableType.TABLE;
		}

		public string MakeBitAndStatement(string arg1, string arg2)
		{
			throw new NotSupportedException();
		}

		public void GetTableInfo(IDbConnection conn, string encoding, string decoding, bool crossReference, string schema, OZTableInfo tableInfo)
		{
			// No row limit is added, so the schema-only read is the only thing that keeps this
			// query cheap.
			Utility.ExtractTableSchema(conn, "Select * from " + tableInfo.Name, tableInfo);
			if (crossReference)
				addCrossReferences(conn, schema, tableInfo);
		}

		/// <summary>
		/// Adds one CrossReference per column of another table whose foreign key points at this
		/// table's primary key.
		/// </summary>
		private static void addCrossReferences(IDbConnection conn, string schema, OZTableInfo tableInfo)
		{
			IDbCommand cmd = conn.CreateCommand();
			cmd.CommandTimeout = 0;
			cmd.CommandText = "SELECT pk.COLUMN_NAME AS OZ_PK_COLUMN, fk.TABLE_NAME AS OZ_FK_TABLE, fk.COLUMN_NAME AS OZ_FK_COLUMN, rc.*"
				+ " FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS tc"
				+ " JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE pk ON pk.CONSTRAINT_SCHEMA = tc.CONSTRAINT_SCHEMA AND pk.CONSTRAINT_NAME = tc.CONSTRAINT_NAME AND pk.TABLE_NAME = tc.TABLE_NAME"
				+ " JOIN INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS rc ON rc.UNIQUE_CONSTRAINT_SCHEMA = tc.CONSTRAINT_SCHEMA AND rc.UNIQUE_CONSTRAINT_NAME = tc.CONSTRAINT_NAME"
				+ " JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE fk ON fk.CONSTRAINT_SCHEMA = rc.CONSTRAINT_SCHEMA AND fk.CONSTRAINT_NAME = rc.CONSTRAINT_NAME AND fk.POSITION_IN_UNIQUE_CONSTRAINT = pk.ORDINAL_POSITION"
				+ " WHERE tc.CONSTRAINT_TYPE = 'PRIMARY KEY' AND tc.TABLE_NAME = @ozTable"
				+ (OZString.IsNullOrEmpty(schema) ? "" : " AND tc.TABLE_SCHEMA = @ozSchema")
				+ " ORDER BY fk.TABLE_NAME, fk.ORDINAL_POSITION";
			addParameter(cmd, "@ozTable", tableInfo.Name);
			if (!OZString.IsNullOrEmpty(schema))
				addParameter(cmd, "@ozSchema", schema);

			using (IDataReader reader = cmd.ExecuteReader())
			{
				// MySQL and MariaDB name every primary key PRIMARY; their REFERENTIAL_CONSTRAINTS
				// tells the referenced tables apart in REFERENCED_TABLE_NAME.
				int referenced = -1;
				for (int i = 0; i < reader.FieldCount; i++)
				{
					if (string.Compare(reader.GetName(i), "REFERENCED_TABLE_NAME", true) == 0)
						referenced = i;
				}
				while (reader.Read())
				{
					if (referenced >= 0 && string.Compare(Convert.ToString(reader.GetValue(referenced)), tableInfo.Name, true) != 0)
						continue;
					tableInfo.AddCrossReference(new CrossReference(Convert.ToString(reader.GetValue(0)), Convert.ToString(reader.GetValue(1)), Convert.ToString(reader.GetValue(2))));
				}
			}
		}

		private static void addParameter(IDbCommand cmd, string name, string value)
		{
			IDbDataParameter param = cmd.CreateParameter();
			param.ParameterName = name;
			param.DbType = DbType.String;
			param.Value = value;
			cmd.Parameters.Add(param);
		}

		#endregion

		#region IResolveProcedures

		/// <summary>
		/// Lists routines and their parameters from INFORMATION_SCHEMA.ROUTINES and PARAMETERS. As
		/// in the SQL Server handler, a non-empty schemaPattern becomes a prefix match and a
		/// non-empty name a contains match.
		/// </summary>
		public DBMetaInfo GetProcedures(IDbConnection conn, bool supprotFunction, string catalogName, string schemaPattern, string procedureNamePattern)
		{
			schemaPattern = OZString.IsNullOrEmpty(schemaPattern) ? "%" : schemaPattern + "%";
			procedureNamePattern = OZString.IsNullOrEmpty(procedureNamePattern) ? "%" : "%" + procedureNamePattern + "%";
			return readRoutines(conn, supprotFunction, schemaPattern, procedureNamePattern);
		}

		/// <summary>
		/// Same as GetProcedures with the patterns taken as given. The output layout is not read,
		/// so parameters is not used.
		/// </summary>
		public DBMetaInfo GetProcedureInfo(IDbConnection conn, bool supprotFunction, string catalogName, string schemaPattern, string procedureNamePattern, OZAttributeList parameters)
		{
			return readRoutines(conn, supprotFunction, OZString.IsNullOrEmpty(schemaPattern) ? "%" : schemaPattern, procedureNamePattern);
		}

		public DBMetaInfo GetDamoFunctions(IDbConnection conn, bool supprotFunction, string catalogName, string schemaPattern, string procedureNamePattern)
		{
			// D'Amo routines are known only to the vendor handlers that list them.
			throw new NotSupportedException();
		}

		/// <summary>
		/// One entry per routine name; of overloaded routines only the first is kept. Directions
		/// are 1 input, 2 in/out, 3 output; a function's result (ordinal 0) gives its return type.
		/// </summary>
		private static DBMetaInfo readRoutines(IDbConnection conn, bool supprotFunction, string schemaPattern, string procedureNamePattern)
		{
			IDbCommand cmd = conn.CreateCommand();
			cmd.CommandTimeout = 0;
			cmd.CommandText = "SELECT r.ROUTINE_NAME, r.SPECIFIC_NAME, r.ROUTINE_TYPE, r.DATA_TYPE, p.PARAMETER_NAME, p.PARAMETER_MODE, p.DATA_TYPE, p.ORDINAL_POSITION"
				+ " FROM INFORMATION_SCHEMA.ROUTINES r"
				+ " LEFT JOIN INFORMATION_SCHEMA.PARAMETERS p ON p.SPECIFIC_SCHEMA = r.ROUTINE_SCHEMA AND p.SPECIFIC_NAME = r.SPECIFIC_NAME"
				+ " WHERE r.ROUTINE_SCHEMA LIKE @ozSchema AND r.ROUTINE_NAME LIKE @ozName"
				+ " ORDER BY r.ROUTINE_NAME, r.SPECIFIC_NAME, p.ORDINAL_POSITION";
			addParameter(cmd, "@ozSchema", schemaPattern);
			addParameter(cmd, "@ozName", procedureNamePattern == null ? "%" : procedureNamePattern);

			OZOrderedDictionary procedureInfoDict = new OZOrderedDictionary();
			Hashtable specificNames = new Hashtable();
			using (IDataReader reader = cmd.ExecuteReader())
			{
				while (reader.Read())
				{
					string procedureName = reader.GetString(0);
					string specificName = Convert.ToString(reader.GetValue(1));
					DBProcedureInfo procedureInfo = (DBProcedureInfo)procedureInfoDict[procedureName];
					if (procedureInfo == null)
					{
						procedureInfo = new DBProcedureInfo();
						procedureInfo.Name = procedureName;
						bool isFunction = string.Compare(Convert.ToString(reader.GetValue(2)), "FUNCTION", true) == 0;
						procedureInfo.Type = (supprotFunction && isFunction) ? DBProcedureInfo.TYPE_FUNCTION : DBProcedureInfo.TYPE_PROCEDURE;
						if (isFunction && !reader.IsDBNull(3))
							procedureInfo.ReturynType = (int)DataTypeConvert.GetDataType(reader.GetString(3).ToUpper());
						procedureInfoDict[procedureName] = procedureInfo;
						specificNames[procedureName] = specificName;
					}
					// Parameterless routines come back once with null parameter columns.
					if (specificName != (string)specificNames[procedureName] || reader.IsDBNull(7) || Convert.ToInt32(reader.GetValue(7)) == 0)
						continue;

					string mode = reader.IsDBNull(5) ? "IN" : reader.GetString(5).ToUpper();
					int dir = mode == "INOUT" ? DBProcedureInfo.PARAM_IN_OUT : (mode == "OUT" ? DBProcedureInfo.PARAM_OUT : DBProcedureInfo.PARAM_IN);
					string typeName = reader.IsDBNull(6) ? string.Empty : reader.GetString(6);
					string paramName = reader.IsDBNull(4) ? "EMPTY" : reader.GetString(4);
					procedureInfo.AddParam(paramName, (int)DataTypeConvert.GetDataType(typeName.ToUpper()), typeName, dir, DBProcedureInfo.COLUMN_ELEMENT);
				}
			}

			DBMetaInfo metaInfo = new DBMetaInfo();
			metaInfo.ProcedureInfos = procedureInfoDict;
			return metaInfo;
		}

		#endregion
	}
}
