using System.Data;

namespace com.jaltalin.db
{
	/// <summary>
	/// A vendor handler that can list only the requested kinds of tables.
	/// </summary>
	public interface IVendorHandlerEx : IVendorHandler
	{
		/// <summary>tableTypes null means every kind.</summary>
		DBMetaInfo GetPartialTables(IDbConnection conn, string user, bool findCrossRef, TableType[] tableTypes);
	}
}
