/*
 * Implements IVendorHandler for an HSQL database. The schema methods and MakeBitAndStatement throw
 * NotSupportedException, so string concatenation SQL is the only output it produces.
 */
using System;
using System.Data;
using System.Text;

namespace com.jaltalin.db
{
    public class HsqlHandler : IVendorHandler
    {
        public HsqlHandler()
        {
        }

        public DBMetaInfo GetAllTables(IDbConnection conn, string user)
        {
            throw new NotSupportedException("Schema extraction of OZHSQL db is not supported");
        }

        public void GetTableInfo(IDbConnection conn, string encoding, string decoding, bool crossReference, string schema, OZTableInfo tableInfo)
        {
            throw new NotSupportedException("Schema extraction of OZHSQL db is not supported");
        }

        public string MakeBitAndStatement(string arg1, string arg2)
        {
            throw new NotSupportedException("Schema extraction of OZHSQL db is not supported");
        }

        /// <summary>
        /// Builds nested two-argument CONCAT calls. Null or empty input gives an empty string, and
        /// a single argument is returned as is. Example: ("a","b","c") gives " CONCAT( a ,CONCAT( b
        /// , c))", and ("a","b") gives " CONCAT( a , b)".
        /// </summary>
        public string MakeConcatStatement(params string[] args)
        {
            if (args == null || args.Length == 0)
            {
                return string.Empty;
            }
            if (args.Length == 1)
            {
                return args[0];
            }
            StringBuilder builder = new StringBuilder(256);
            builder.Append(" CONCAT( " + args[0]);
            int openCount = 1;
            for (int i = 1; i < args.Length; i++)
            {
                // Every argument except the last opens another CONCAT; the last is only the second
                // argument of the innermost call.
                if (i != args.Length - 1)
                {
                    builder.Append(" ,CONCAT( " + args[i]);
                    openCount++;
                }
                else
                {
                    builder.Append(" , " + args[i]);
                }
            }
            // Closes each opened CONCAT once, args.Length - 1 parentheses in all.
            builder.Append(')', openCount);
            return builder.ToString();
        }
    }
}
