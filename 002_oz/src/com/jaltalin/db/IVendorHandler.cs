using System.Data;

namespace com.jaltalin.db
{
	/// <summary>
	/// Vendor-specific catalog reading and SQL building, loaded by class name (VendorInfo.LoadHandler).
	/// </summary>
	public interface IVendorHandler
	{
		/// <summary>Lists every table of the connection, grouped by schema.</summary>
		DBMetaInfo GetAllTables(IDbConnection conn, string user);

		/// <summary>Fills the column layout of tableInfo.</summary>
		void GetTableInfo(IDbConnection conn, string encoding, string decoding, bool crossReference, string schema, OZTableInfo tableInfo);

		/// <summary>SQL expression that concatenates the arguments.</summary>
		string MakeConcatStatement(params string[] args);

		/// <summary>SQL expression for the bitwise AND of two arguments.</summary>
		string MakeBitAndStatement(string arg1, string arg2);
	}
}
