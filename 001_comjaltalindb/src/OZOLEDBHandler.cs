/*
 * Builds table listings from the OLE DB provider's own Tables schema rowset instead of SQL, so it
 * works only on an OleDbConnection, and reads column layout through Utility with provider-quoted
 * names. Rows are filtered by the requested TableType values and grouped per schema in
 * DBMetaInfo.Schemas. GetAllTables passes a null filter, which accepts every recognised type.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;

namespace com.jaltalin.db
{
	public class OZOLEDBHandler : IVendorHandlerEx
	{
		#region IVendorHandlerEx Members
		public string MakeConcatStatement(params string[] args)
		{
			return Utility.ConcatStrings(args);
		}

		public DBMetaInfo GetPartialTables(IDbConnection conn, string user, bool findCrossRef, TableType[] tableTypes)
		{
			OleDbConnection con = conn as OleDbConnection;
			if (con == null)
				throw new DataException("Illegal request. Connection is not OleDbConnection");

			DBMetaInfo metaInfo = new DBMetaInfo();
			
			// No type restriction is given; rows are filtered against tableTypes below.
			DataTable tables = con.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[]{null,null,null,null});

			string schema = string.Empty;
			foreach (DataRow row in tables.Rows)
			{
				// The as casts turn a DBNull column into null, so a row without a schema gives
				// schema null, which can then become the fallback CurrentSchema.
				schema = row["TABLE_SCHEMA"] as string;
				string name = row["TABLE_NAME"] as string;
				string type = row["TABLE_TYPE"] as string;
				// OLE DB names types with a space ("SYSTEM TABLE"); rows whose TABLE_TYPE text has no
				// matching TableType name are skipped.
				if (type == null)
					continue;
				// Example: "SYSTEM TABLE" becomes "SYSTEM_TABLE", which Enum.TryParse matches
				// ignoring case.
				type = type.Replace(' ', '_');
				TableType tableType;
				if (!Enum.TryParse(type, true, out tableType))
					continue;

				if (Utility.Contains(tableTypes, tableType))
				{
					OZTableInfo table = new OZTableInfo(name, tableType);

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
			// The names are quoted the provider's way, and the table is qualified with its schema.
			OleDbCommandBuilder quoter = new OleDbCommandBuilder();
			// The direct casts throw InvalidCastException when the connection is not an
			// OleDbConnection, whereas GetPartialTables raises DataException in that case.
			string name = quoter.QuoteIdentifier(tableInfo.Name, (OleDbConnection)conn);
			if (!string.IsNullOrEmpty(schema))
				name = quoter.QuoteIdentifier(schema, (OleDbConnection)conn) + "." + name;
			Utility.ExtractTableSchema(conn, "SELECT * FROM " + name, tableInfo);
		}

		#endregion
	}
}
