using System.Data;
using oz.util;

namespace com.jaltalin.db
{
	/// <summary>
	/// A vendor handler that can list stored procedures and their parameters.
	/// </summary>
	public interface IResolveProcedures
	{
		/// <summary>Procedures matching the patterns, with their parameters.</summary>
		DBMetaInfo GetProcedures(IDbConnection conn, bool supprotFunction, string catalogName, string schemaPattern, string procedureNamePattern);

		/// <summary>One procedure's parameters and, where the vendor allows, its output layout (run with parameters).</summary>
		DBMetaInfo GetProcedureInfo(IDbConnection conn, bool supprotFunction, string catalogName, string schemaPattern, string procedureNamePattern, OZAttributeList parameters);

		/// <summary>D'Amo encryption functions (DamoType set on each entry).</summary>
		DBMetaInfo GetDamoFunctions(IDbConnection conn, bool supprotFunction, string catalogName, string schemaPattern, string procedureNamePattern);
	}
}
