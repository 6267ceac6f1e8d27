/*
 * Fallback vendor handler with minimal metadata support. Concatenation uses Utility's CONCAT form,
 * and column layout comes from a schema-only read of the unqualified table name. GetAllTables
 * returns null, while GetPartialTables and MakeBitAndStatement throw NotSupportedException.
 */
using System;
using System.Data;
using oz.framework.db;

namespace com.jaltalin.db
{
	public class OZGeneralHandler : IVendorHandlerEx
	{
		#region IVendorHandlerEx Members
		public string MakeConcatStatement(params string[] args)
		{
			return Utility.ConcatStrings(args);
		}
		
		public DBMetaInfo GetAllTables(IDbConnection conn, string user)
		{
			return null;
		}

		public DBMetaInfo GetPartialTables(IDbConnection con, string user, bool findCrossRef, TableType[] tableTypes)
		{
			throw new NotSupportedException();
		}

		public string MakeBitAndStatement(string arg1, string arg2)
		{
			throw new NotSupportedException();
		}

		public void GetTableInfo(IDbConnection conn, string encoding, string decoding, bool crossReference, string schema, OZTableInfo tableInfo)
		{
			Utility.ExtractTableSchema(conn, "Select * from " + tableInfo.Name, tableInfo);
		}

		#endregion
	}
}
