// Stand-in for Oracle.DataAccess.Client (ODP.NET): the parameter type the server code names. No
// Oracle server stands behind it.
using System.Data;

namespace Oracle.DataAccess.Client
{
    public enum OracleDbType
    {
        Clob,
        RefCursor
    }

    /// <summary>A command parameter that also carries its Oracle type.</summary>
    public class OracleParameter : IDbDataParameter
    {
        public OracleDbType OracleDbType { get; set; }
        public DbType DbType { get; set; }
        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public bool IsNullable { get; set; }
        public string ParameterName { get; set; }
        public string SourceColumn { get; set; }
        public DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public object Value { get; set; }
        public byte Precision { get; set; }
        public byte Scale { get; set; }
        public int Size { get; set; }
    }
}
