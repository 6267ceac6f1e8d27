/*
 * Lists SQL column types as integer codes, most matching the JDBC java.sql.Types constants, so a
 * driver's type code can be cast straight to this enum. Several names share one code, so they
 * compare equal, and turning such a value back into a name cannot tell them apart.
 */
using oz.script.js;

namespace oz.framework.db {
	[JScriptMember]
	public enum DataType {
		/// <summary>
		/// Only members carrying JScriptProperty get a script-side name; the aliases and the
		/// object-style types further down have none.
		/// </summary>
		[JScriptProperty("BIT")]          BIT          = -7         ,
		[JScriptProperty("TINYINT")]      TINYINT      = -6         ,
		[JScriptProperty("SMALLINT")]     SMALLINT     = 5          ,
		[JScriptProperty("INTEGER")]      INTEGER      = 4          ,
		[JScriptProperty("BIGINT")]       BIGINT       = -5         ,
		[JScriptProperty("FLOAT")]        FLOAT        = 6          ,
		[JScriptProperty("REAL")]         REAL         = 7          ,
		[JScriptProperty("DOUBLE")]       DOUBLE       = 8          ,
		[JScriptProperty("NUMERIC")]      NUMERIC      = 2          ,
		              /// <summary>
		              /// Alias of NUMERIC: both are 2, so either name yields the same value.
		              /// </summary>
		              NUMBER       = 2          ,
		[JScriptProperty("DECIMAL")]      DECIMAL      = 3          ,
		[JScriptProperty("CHAR")]         CHAR         = 1          ,
		[JScriptProperty("VARCHAR")]      VARCHAR      = 12         ,
		[JScriptProperty("LONGVARCHAR")]  LONGVARCHAR  = -1         ,
		[JScriptProperty("DATE")]         DATE         = 91         ,
		              /// <summary>
		              /// Alias of DATE at 91, distinct from TIMESTAMP at 93.
		              /// </summary>
		              DATETIME     = 91         ,
		[JScriptProperty("TIME")]         TIME         = 92         ,
		[JScriptProperty("TIMESTAMP")]    TIMESTAMP    = 93         ,
		[JScriptProperty("BINARY")]       BINARY       = -2         ,
		[JScriptProperty("VARBINARY")]    VARBINARY    = -3         ,
		[JScriptProperty("LONGVARBINARY")]LONGVARBINARY= -4         ,
		              JAVA_OBJECT  = 2000       ,
		              DISTINCT     = 2001       ,
		              STRUCT       = 2002       ,
		              ARRAY        = 2003       ,
		[JScriptProperty("BLOB")]         BLOB         = 2004       ,
		[JScriptProperty("CLOB")]         CLOB         = 2005       ,
		[JScriptProperty("OTHER")]        OTHER        = 1111       ,
		              REF          = 2006       ,
		              INT          = 4          ,
		              /// <summary>
		              /// No other member here uses the code 100.
		              /// </summary>
		              VARCHAR_IGNORECASE = 100  ,
		              NULL         = 0          ,
		              UNKNOWN      = 0          , // type not yet known (same value as NULL)
	}
}
