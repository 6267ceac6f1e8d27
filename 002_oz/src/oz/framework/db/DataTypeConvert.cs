/*
 * Converts between SQL type names, the DataType enum, CLR Type, ADO.NET DbType and integer type
 * codes. Name lookups use a case-insensitive table that is built on first use. Anything unmatched
 * falls back to VARCHAR, string or DbType.String, and an unknown integer code falls back to the
 * name "OTHER". The mappings are not exact inverses: TINYINT becomes short, and ToDataType(short)
 * gives SMALLINT, so a round trip can change the type.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;

namespace oz.framework.db
{
    public class DataTypeConvert
    {
        /// <summary>
        /// Stays null until the first GetDataType call builds it; keys are matched ignoring case.
        /// </summary>
        private static Hashtable _dataTypesMappingTable;

        /// <summary>
        /// All members are static; the public constructor holds no state.
        /// </summary>
        public DataTypeConvert()
        {
        }

        /// <summary>
        /// Several names share a DataType: INT and INTEGER give INTEGER, NUMBER gives NUMERIC,
        /// STRING gives VARCHAR. A name not present here, such as VARCHAR_IGNORECASE, resolves to
        /// VARCHAR in GetDataType.
        /// </summary>
        private static void initDataTypesMappingTable()
        {
            // Case-insensitive, so "varchar", "VarChar" and "VARCHAR" find the same entry.
            _dataTypesMappingTable = CollectionsUtil.CreateCaseInsensitiveHashtable();
            _dataTypesMappingTable["BIT"] = DataType.BIT;
            _dataTypesMappingTable["TINYINT"] = DataType.TINYINT;
            _dataTypesMappingTable["SMALLINT"] = DataType.SMALLINT;
            _dataTypesMappingTable["INT"] = DataType.INTEGER;
            _dataTypesMappingTable["INTEGER"] = DataType.INTEGER;
            _dataTypesMappingTable["BIGINT"] = DataType.BIGINT;
            _dataTypesMappingTable["FLOAT"] = DataType.FLOAT;
            _dataTypesMappingTable["REAL"] = DataType.REAL;
            _dataTypesMappingTable["DOUBLE"] = DataType.DOUBLE;
            _dataTypesMappingTable["NUMERIC"] = DataType.NUMERIC;
            _dataTypesMappingTable["NUMBER"] = DataType.NUMERIC;
            _dataTypesMappingTable["DECIMAL"] = DataType.DECIMAL;
            _dataTypesMappingTable["CHAR"] = DataType.CHAR;
            _dataTypesMappingTable["VARCHAR"] = DataType.VARCHAR;
            _dataTypesMappingTable["STRING"] = DataType.VARCHAR;
            _dataTypesMappingTable["LONGVARCHAR"] = DataType.LONGVARCHAR;
            _dataTypesMappingTable["DATE"] = DataType.DATE;
            _dataTypesMappingTable["TIME"] = DataType.TIME;
            _dataTypesMappingTable["TIMESTAMP"] = DataType.TIMESTAMP;
            _dataTypesMappingTable["BINARY"] = DataType.BINARY;
            _dataTypesMappingTable["VARBINARY"] = DataType.VARBINARY;
            _dataTypesMappingTable["LONGVARBINARY"] = DataType.LONGVARBINARY;
            _dataTypesMappingTable["JAVA_OBJECT"] = DataType.JAVA_OBJECT;
            _dataTypesMappingTable["DISTINCT"] = DataType.DISTINCT;
            _dataTypesMappingTable["STRUCT"] = DataType.STRUCT;
            _dataTypesMappingTable["ARRAY"] = DataType.ARRAY;
            _dataTypesMappingTable["BLOB"] = DataType.BLOB;
            _dataTypesMappingTable["CLOB"] = DataType.CLOB;
            _dataTypesMappingTable["REF"] = DataType.REF;
            _dataTypesMappingTable["OTHER"] = DataType.OTHER;
        }

        /// <summary>
        /// Builds the table if needed, then looks up the name; an unknown name returns VARCHAR
        /// instead of failing. Example: "number" gives NUMERIC and "TEXT" gives VARCHAR. A null
        /// name makes Hashtable.ContainsKey throw ArgumentNullException.
        /// </summary>
        public static DataType GetDataType(string type)
        {
            if (_dataTypesMappingTable == null)
            {
                initDataTypesMappingTable();
            }
            if (_dataTypesMappingTable.ContainsKey(type))
            {
                return (DataType)_dataTypesMappingTable[type];
            }
            return DataType.VARCHAR;
        }

        /// <summary>
        /// Compares against exact Type objects, so nullable forms such as int?, other types such as
        /// Guid, and a null argument all reach the VARCHAR fallback. Unsigned types share their
        /// signed code: uint gives INTEGER, ulong gives BIGINT.
        /// </summary>
        public static DataType ToDataType(Type type)
        {
            if (Equals(type, typeof(byte[])))
            {
                return DataType.BINARY;
            }
            if (Equals(type, typeof(DateTime)))
            {
                return DataType.TIMESTAMP;
            }
            if (Equals(type, typeof(double)))
            {
                return DataType.DOUBLE;
            }
            if (Equals(type, typeof(bool)))
            {
                return DataType.BIT;
            }
            if (Equals(type, typeof(string)))
            {
                return DataType.VARCHAR;
            }
            if (Equals(type, typeof(decimal)))
            {
                return DataType.DECIMAL;
            }
            if (Equals(type, typeof(float)))
            {
                return DataType.FLOAT;
            }
            if (Equals(type, typeof(long)) || Equals(type, typeof(ulong)))
            {
                return DataType.BIGINT;
            }
            if (Equals(type, typeof(int)) || Equals(type, typeof(uint)))
            {
                return DataType.INTEGER;
            }
            if (Equals(type, typeof(short)) || Equals(type, typeof(ushort)))
            {
                return DataType.SMALLINT;
            }
            if (Equals(type, typeof(byte)) || Equals(type, typeof(sbyte)))
            {
                return DataType.TINYINT;
            }
            return DataType.VARCHAR;
        }

        /// <summary>
        /// Name to DataType to CLR Type; example: "number" gives NUMERIC, which gives decimal.
        /// </summary>
        public static Type ToType(string dataType)
        {
            DataType type = GetDataType(dataType);
            return ToType(type);
        }

        /// <summary>
        /// Fills the slots from last to first, but each slot is independent of the others; an empty
        /// input gives an empty array.
        /// </summary>
        public static Type[] ToType(string[] dataTypes)
        {
            Type[] types = new Type[dataTypes.Length];
            for (int i = dataTypes.Length - 1; i >= 0; i--)
            {
                types[i] = ToType(GetDataType(dataTypes[i]));
            }
            return types;
        }

        /// <summary>
        /// Types with no CLR counterpart here, such as ARRAY, STRUCT, REF or OTHER, become string;
        /// CLOB becomes string and BLOB becomes byte[].
        /// </summary>
        public static Type ToType(DataType type)
        {
            switch (type)
            {
                case DataType.BIT:
                    return typeof(bool);
                case DataType.TINYINT:
                case DataType.SMALLINT:
                    // Both become short rather than byte, so passing the result to ToDataType
                    // gives SMALLINT.
                    return typeof(short);
                case DataType.NUMERIC:
                case DataType.DECIMAL:
                    return typeof(decimal);
                case DataType.INTEGER:
                    return typeof(int);
                case DataType.BIGINT:
                    return typeof(long);
                case DataType.FLOAT:
                case DataType.REAL:
                case DataType.DOUBLE:
                    return typeof(double);
                case DataType.LONGVARCHAR:
                case DataType.CHAR:
                case DataType.VARCHAR:
                case DataType.CLOB:
                    return typeof(string);
                case DataType.DATE:
                case DataType.TIME:
                case DataType.TIMESTAMP:
                    return typeof(DateTime);
                case DataType.LONGVARBINARY:
                case DataType.VARBINARY:
                case DataType.BINARY:
                case DataType.BLOB:
                    return typeof(byte[]);
                default:
                    return typeof(string);
            }
        }

        /// <summary>
        /// Each DbType maps to its CLR counterpart. Unlisted values such as Currency, Object or Xml
        /// become string, and Guid becomes Guid even though ToDataType(Guid) gives VARCHAR.
        /// </summary>
        public static Type ToType(DbType type)
        {
            switch (type)
            {
                case DbType.AnsiString:
                case DbType.String:
                case DbType.AnsiStringFixedLength:
                case DbType.StringFixedLength:
                    return typeof(string);
                case DbType.Binary:
                    return typeof(byte[]);
                case DbType.Byte:
                    return typeof(byte);
                case DbType.Boolean:
                    return typeof(bool);
                case DbType.Double:
                    return typeof(double);
                case DbType.Guid:
                    return typeof(Guid);
                case DbType.Int16:
                    return typeof(short);
                case DbType.Int32:
                    return typeof(int);
                case DbType.Int64:
                    return typeof(long);
                case DbType.SByte:
                    return typeof(sbyte);
                case DbType.Single:
                    return typeof(float);
                case DbType.Date:
                case DbType.DateTime:
                case DbType.Time:
                    return typeof(DateTime);
                case DbType.UInt16:
                    return typeof(ushort);
                case DbType.UInt32:
                    return typeof(uint);
                case DbType.UInt64:
                    return typeof(ulong);
                case DbType.Decimal:
                case DbType.VarNumeric:
                    return typeof(decimal);
                default:
                    return typeof(string);
            }
        }

        /// <summary>
        /// Merges related types: every date and time type becomes DateTime, every floating type
        /// becomes Double, and TINYINT becomes Int16. Anything unlisted, including CLOB, becomes
        /// String.
        /// </summary>
        public static DbType ToDbType(DataType type)
        {
            switch (type)
            {
                case DataType.BIT:
                    return DbType.Boolean;
                case DataType.TINYINT:
                case DataType.SMALLINT:
                    return DbType.Int16;
                case DataType.NUMERIC:
                case DataType.DECIMAL:
                    return DbType.Decimal;
                case DataType.INTEGER:
                    return DbType.Int32;
                case DataType.BIGINT:
                    return DbType.Int64;
                case DataType.FLOAT:
                case DataType.REAL:
                case DataType.DOUBLE:
                    return DbType.Double;
                case DataType.DATE:
                case DataType.TIME:
                case DataType.TIMESTAMP:
                    return DbType.DateTime;
                case DataType.LONGVARBINARY:
                case DataType.VARBINARY:
                case DataType.BINARY:
                case DataType.BLOB:
                    return DbType.Binary;
                default:
                    return DbType.String;
            }
        }

        /// <summary>
        /// Every name returned is a key of the lookup table, so GetDataType(ToTypeName(code))
        /// always resolves. Example: 12 gives "VARCHAR" and then VARCHAR; an unlisted code gives
        /// "OTHER" and then OTHER.
        /// </summary>
        public static string ToTypeName(int type)
        {
            switch (type)
            {
                case -7:
                    return "BIT";
                case -6:
                    return "TINYINT";
                case 5:
                    return "SMALLINT";
                case 4:
                    return "INTEGER";
                case -5:
                    return "BIGINT";
                case 7:
                    return "REAL";
                case 6:
                    return "FLOAT";
                case 8:
                    return "DOUBLE";
                case 1:
                    return "CHAR";
                case 12:
                    return "VARCHAR";
                case -1:
                    return "LONGVARCHAR";
                case 2:
                    return "NUMERIC";
                case 3:
                    return "DECIMAL";
                case 91:
                    return "DATE";
                case 92:
                    return "TIME";
                case 93:
                    return "TIMESTAMP";
                case -2:
                    return "BINARY";
                case -3:
                    return "VARBINARY";
                case -4:
                    return "LONGVARBINARY";
                case 2004:
                    return "BLOB";
                case 2005:
                    return "CLOB";
                case 2006:
                    return "REF";
                case 2003:
                    return "ARRAY";
                case 2002:
                    return "STRUCT";
                case 2001:
                    return "DISTINCT";
                case 2000:
                    return "JAVA_OBJECT";
                default:
                    return "OTHER";
            }
        }
    }
}
