/*
 * Copies the built-in repository from its embedded database into another relational database.
 * Convert opens a source connection to the built-in store and a target connection built from
 * Driver and URL, loading both connection classes by type name through an OZReflector over
 * AssemblyPath. It first creates a fixed set of repository tables and their indexes on the target,
 * then copies the rows of those same tables in the same order, all inside one target transaction
 * that is committed only after both steps finish. The SQL of each created table and one line per
 * copied table are gathered in logTrace and returned. On failure the transaction is rolled back,
 * and for Oracle drivers the tables created so far are dropped.
 */
using System;
using System.Text;
using System.Data;
using System.Collections;

using oz.util;
using oz.framework.db;
using oz.framework.reflection;

namespace oz.framework.repositoryex.adapter
{
    /// <summary>
    /// 内蔵Repository从hsql数据库格式向其他数据库格式转换
    /// </summary>
    public class BuiltinToRDBConvert
    {
        /// <summary>
        /// BuiltinPath, Driver and URL are used directly by Convert, so they need values before it
        /// runs; DateFormat is optional and only changes DATE columns.
        /// </summary>
        private string m_builtin_path;
        private string m_driver;
        private string m_assembly_path;
        private string m_url;
        private string m_dateFormat;

        /// <summary>
        /// Keyed by the name of each table created in this run, and the values are only markers.
        /// Hashtable.Add throws ArgumentException for a key already present, so each table name can
        /// be recorded once per instance.
        /// </summary>
        private Hashtable dropTable = new Hashtable();
        /// <summary>
        /// Collects the CREATE TABLE statements and per-table transfer notes that Convert returns
        /// on success.
        /// </summary>
        private StringBuilder logTrace = new StringBuilder(1024);

        public BuiltinToRDBConvert()
        {
        }

        public string BuiltinPath
        {
            get { return m_builtin_path; }
            set { this.m_builtin_path = value; }
        }

        public string AssemblyPath
        {
            get { return m_assembly_path; }
            set { this.m_assembly_path = value;}
        }
 
        public string Driver
        {
            get { return m_driver; }
            set { this.m_driver = value; }
        }
        
        public string URL
        {
            get { return m_url; }
            set { this.m_url = value; }
        }

        public string DateFormat
        {
            get { return m_dateFormat; }
            set { this.m_dateFormat = value; }
        }

        /// <summary>
        /// Returns the collected log on success. On failure it rolls back, drops the created tables
        /// for Oracle, and throws a new Exception that carries only the original message.
        /// </summary>
        public string Convert()
        {
            OZReflector reflector = null;
            IDbConnection s_conn = null;
            IDbConnection t_conn = null;
            IDbTransaction t_tran = null;
            IDbCommand s_cmd = null;
            IDbCommand t_cmd = null;
            try
            {
                //禁用日志功能
                OZSystem.IsBareServer = true;
                // The reflector resolves the source and target connection classes by name from the
                // assembly path, and it is released in finally.
                reflector = new OZReflector(m_assembly_path, true);
                
                //内蔵数据库连接
                s_conn = (IDbConnection)reflector.Load("com.jaltalin.hsql.HsqlConnection");
                // Backslashes become forward slashes before the path goes into the connection
                // string, so C:\data\repo gives a catalog of C:/data/repo/db_file.
                m_builtin_path = m_builtin_path.Replace("\\", "/");
                String builtinConnURL = "Initial Catalog="+m_builtin_path+"/db_file;"+
                                        "User Id=sa;"+
                                        "Pwd=";
                s_conn.ConnectionString = builtinConnURL;
                s_conn.Open();
                s_cmd = s_conn.CreateCommand();

                //目标数据库连接
                t_conn = (IDbConnection)reflector.Load(m_driver);
                t_conn.ConnectionString = m_url;
                t_conn.Open();
                // All target DDL and inserts run on t_cmd under this one transaction, so the copy
                // is all-or-nothing wherever the target rolls back DDL as well as data.
                t_tran = t_conn.BeginTransaction();
                t_cmd = t_conn.CreateCommand();
                t_cmd.Transaction = t_tran;
                // In ADO.NET a timeout of 0 means no time limit, which matters here because every
                // copied row is sent as a separate INSERT.
                t_cmd.CommandTimeout = 0;

                // Tables must exist before DataTransfer inserts into them, so this order is
                // required.
                InitTables(t_cmd);
                InitDataTransfer(s_cmd, t_cmd);

                t_tran.Commit();
                return logTrace.ToString();
            }
            catch (Exception e)
            {
                // t_tran is still null when the failure came before BeginTransaction, for example
                // when the source connection could not open.
                if (t_tran != null)
                {
                    t_tran.Rollback();
                }
                // Oracle commits DDL implicitly, so the rollback leaves the created tables in
                // place and they are dropped by name. dropTable is empty when the failure came
                // before any table was created, so no statement runs on t_cmd in that case.
                if (Driver.ToLower().IndexOf("oracle") >= 0)
                {
                    tableCheckAndDrop(t_cmd);
                }
                // Only the message is kept; the original exception type and stack trace are not
                // attached.
                throw new Exception(e.Message);
            }
            finally
            {
                // Each resource is checked for null because the try block can fail before any of
                // them is assigned.
                if (reflector != null) reflector.Release();
               
                if (s_cmd != null) s_cmd.Dispose();
                if (t_cmd != null) t_cmd.Dispose();
                
                if (t_tran != null) t_tran.Dispose();

                if (s_conn != null) s_conn.Close();
                if (t_conn != null) t_conn.Close();
            }
        }

        /// <summary>
        /// Creates the tables in a fixed order: system, item, extended item history, category,
        /// group, user, then four permission tables. The permission tables share one static schema
        /// array whose name slot is rewritten before each call, so oz_perm_group, the last name
        /// written, stays in it afterwards.
        /// </summary>
        private void InitTables(IDbCommand cmd) {
            CreateTable(cmd, RDBSchemaDefinition.SYSTEM_TABLE);
            CreateTable(cmd, RDBSchemaDefinition.ITEM_TABLE);
            CreateTable(cmd, RDBSchemaDefinition.ITEM_HISTORY_TABLE_EX);
            CreateTable(cmd, RDBSchemaDefinition.CATEGORY_TABLE);
            CreateTable(cmd, RDBSchemaDefinition.GROUP_TABLE);
            CreateTable(cmd, RDBSchemaDefinition.USER_TABLE);
            RDBSchemaDefinition.PERMISSION_TABLE[0] = "oz_perm_item";
            CreateTable(cmd, RDBSchemaDefinition.PERMISSION_TABLE);
            RDBSchemaDefinition.PERMISSION_TABLE[0] = "oz_perm_category";
            CreateTable(cmd, RDBSchemaDefinition.PERMISSION_TABLE);
            RDBSchemaDefinition.PERMISSION_TABLE[0] = "oz_perm_user";
            CreateTable(cmd, RDBSchemaDefinition.PERMISSION_TABLE);
            RDBSchemaDefinition.PERMISSION_TABLE[0] = "oz_perm_group";
            CreateTable(cmd, RDBSchemaDefinition.PERMISSION_TABLE);
        }

        /// <summary>
        /// Drops every table that CreateTable recorded. Hashtable enumeration order is unspecified,
        /// so the drops run in no set order, and cascade constraints removes dependent constraints
        /// along with each table.
        /// </summary>
        private void tableCheckAndDrop(IDbCommand cmd)
        {
            IDictionaryEnumerator et = this.dropTable.GetEnumerator();
            while (et.MoveNext())
            {
                DropTable(cmd, (string)et.Key);
            }
        }

        /// <summary>
        /// Issues DROP TABLE name cascade constraints, which is Oracle syntax, and lets any failure
        /// reach the caller.
        /// </summary>
        private void DropTable(IDbCommand cmd, string table)
        {
            try
            {
                StringBuilder create_sql = new StringBuilder(512);
                create_sql.Append("DROP TABLE " + table);
                create_sql.Append(" cascade constraints");
                cmd.CommandText = create_sql.ToString();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// tableSchema holds the table name at index 0 and then column name and type pairs, so an
        /// array of length 2n+1 describes n columns. Each pair becomes name type, joined by commas;
        /// for oz_system the statement is CREATE TABLE oz_system (version VARCHAR(127)).
        /// </summary>
        private void CreateTable(IDbCommand cmd, string[] tableSchema)
        {
            StringBuilder create_sql = new StringBuilder(512);
            create_sql.Append("CREATE TABLE " + tableSchema[0]);
            create_sql.Append(" (");
            for (int i = 1; i < tableSchema.Length; i += 2)
            {
                create_sql.Append(tableSchema[i]);
                create_sql.Append(" ");
                // DATE columns take DateFormat instead when it is set, so a DateFormat of
                // TIMESTAMP turns update_time DATE into update_time TIMESTAMP; all other types are
                // copied as written.
                if (OZString.EqualsIgnoreCase("DATE", tableSchema[i+1])) {
                    if (!OZString.IsNullOrEmpty(m_dateFormat))
                        create_sql.Append(m_dateFormat);
                    else
                        create_sql.Append(tableSchema[i + 1]);
                }
                else
                {
                    create_sql.Append(tableSchema[i + 1]);
                }
               
                // A comma follows every pair except the last. With length 3 the only pair starts
                // at i = 1, and 1 + 2 is not below 3, so no comma is added.
                if (i + 2 < tableSchema.Length)
                {
                    create_sql.Append(", ");
                }
            }
            create_sql.Append(")");
            cmd.CommandText = create_sql.ToString();
            cmd.ExecuteNonQuery();

            logTrace.Append(create_sql.ToString());
            logTrace.Append("\r\n\r\n");

            // The table is recorded right after CREATE TABLE succeeds and before its indexes, so a
            // failed index statement still leaves the table on the drop list.
            dropTable.Add(tableSchema[0], "true");

            // create index
            string create_index;
            string index;
            String tableName = tableSchema[0];
            // Index names start with the first seven characters of the table name. oz_category
            // gives oz_cate_idx_id, oz_cate_idx_p_id and oz_cate_idx_fpath, oz_group gives
            // oz_grou_idx_id, and oz_item and oz_user are exactly seven characters long, so they
            // are kept whole.
            if (OZString.IsIncluded(tableName, "oz_item", "oz_category", "oz_user", "oz_group"))
            {
                index = tableSchema[0].Substring(0, 7);
                create_index = "CREATE INDEX " + index + "_idx" + "_id ON " + tableSchema[0] + "  (id)";
                cmd.CommandText = create_index;
                cmd.ExecuteNonQuery();

                create_index = "CREATE INDEX " + index + "_idx" + "_p_id ON " + tableSchema[0] + "  (p_id)";
                cmd.CommandText = create_index;
                cmd.ExecuteNonQuery();

                create_index = "CREATE INDEX " + index + "_idx" + "_fpath ON " + tableSchema[0] + "  (full_path)";
                cmd.CommandText = create_index;
                cmd.ExecuteNonQuery();
            }

            if (OZString.IsIncluded(tableName, "oz_item", "oz_category", "oz_group"))
            {
                index = tableSchema[0].Substring(0, 7);
                create_index = "CREATE INDEX " + index + "_u_id ON " + tableSchema[0] + "  (u_id)";
                cmd.CommandText = create_index;
                cmd.ExecuteNonQuery();
            }

            if (OZString.IsIncluded(tableName, "oz_perm"))
            {
                // Permission index names keep twelve characters. oz_perm_item and oz_perm_user are
                // exactly twelve long and stay whole, while oz_perm_category becomes oz_perm_cate,
                // giving oz_perm_cate_eid and oz_perm_cate_oid.
                index = tableSchema[0].Substring(0, 12);
                create_index = "CREATE INDEX " + index + "_eid ON " + tableSchema[0] + "  (executer_id)";
                cmd.CommandText = create_index;
                cmd.ExecuteNonQuery();

                create_index = "CREATE INDEX " + index + "_oid ON " + tableSchema[0] + "  (object_id)";
                cmd.CommandText = create_index;
                cmd.ExecuteNonQuery();
            }

            // lft and rgt exist only in the category and group schemas, so these two indexes are
            // tied to those table names.
            if (OZString.IsIncluded(tableName, "oz_category", "oz_group"))
            {
                index = tableSchema[0].Substring(0, 7);
                create_index = "CREATE INDEX " + index + "_lft ON " + tableSchema[0] + "  (lft)";
                cmd.CommandText = create_index;
                cmd.ExecuteNonQuery();

                create_index = "CREATE INDEX " + index + "_rgt ON " + tableSchema[0] + "  (rgt)";
                cmd.CommandText = create_index;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Copies rows in the same order that InitTables created the tables. It must set the
        /// permission array's name slot the same way, because that static array still holds
        /// whatever name was written last.
        /// </summary>
        private void InitDataTransfer(IDbCommand s_cmd, IDbCommand t_cmd)
        {
            DataTransfer(s_cmd, t_cmd, RDBSchemaDefinition.SYSTEM_TABLE);
            DataTransfer(s_cmd, t_cmd, RDBSchemaDefinition.ITEM_TABLE);
            DataTransfer(s_cmd, t_cmd, RDBSchemaDefinition.ITEM_HISTORY_TABLE_EX);
            DataTransfer(s_cmd, t_cmd, RDBSchemaDefinition.CATEGORY_TABLE);
            DataTransfer(s_cmd, t_cmd, RDBSchemaDefinition.GROUP_TABLE);
            DataTransfer(s_cmd, t_cmd, RDBSchemaDefinition.USER_TABLE);
            RDBSchemaDefinition.PERMISSION_TABLE[0] = "oz_perm_item";
            DataTransfer(s_cmd, t_cmd, RDBSchemaDefinition.PERMISSION_TABLE);
            RDBSchemaDefinition.PERMISSION_TABLE[0] = "oz_perm_category";
            DataTransfer(s_cmd, t_cmd, RDBSchemaDefinition.PERMISSION_TABLE);
            RDBSchemaDefinition.PERMISSION_TABLE[0] = "oz_perm_user";
            DataTransfer(s_cmd, t_cmd, RDBSchemaDefinition.PERMISSION_TABLE);
            RDBSchemaDefinition.PERMISSION_TABLE[0] = "oz_perm_group";
            DataTransfer(s_cmd, t_cmd, RDBSchemaDefinition.PERMISSION_TABLE);
        }

        /// <summary>
        /// Builds one INSERT for the current reader row with no column list, so values land by
        /// position. The source columns must therefore come back in the same order as the target
        /// table's schema array.
        /// </summary>
        private string ResultSet(IDataReader reader, string table, int fieldCount)
        {
            string strSQL = "INSERT INTO " + table + " VALUES(";
            for (int i = 0; i < fieldCount; i++)
            {
                DataType type = DataTypeConvert.ToDataType(reader.GetFieldType(i));
                switch (type)
                {
                    case DataType.INTEGER:
                        // Integers are written bare, and DBNull becomes NULL; a value of 42
                        // appears as 42.
                        strSQL = strSQL + (reader.IsDBNull(i) ? "NULL" : reader.GetValue(i).ToString());
                        break;
                    case DataType.CHAR:
                    case DataType.LONGVARCHAR:
                    case DataType.VARCHAR:
                        // Text is wrapped in single quotes with inner quotes doubled, so it's
                        // becomes 'it''s'. DBNull is not a null reference and its ToString is
                        // empty, so a missing text value is written as '' rather than NULL.
                        strSQL = strSQL + "'" + EscapeValue(reader.GetValue(i)) + "'";
                        break;
                    case DataType.DATE:
                    case DataType.TIME:
                    case DataType.TIMESTAMP:
                        // Date and time values go through CurrentDateTime to get a literal for the
                        // target database; DBNull stays NULL.
                        strSQL = strSQL + (reader.IsDBNull(i) ? "NULL" : CurrentDateTime((DateTime)reader.GetValue(i)));
                        break;
                    // Any other type is quoted like text, using its ToString form.
                    default:
                        strSQL = strSQL + "'" + EscapeValue(reader.GetValue(i)) + "'";
                        break;
                }
                if (i != fieldCount - 1)
                {
                    strSQL = strSQL + ", ";
                }
            }
            strSQL = strSQL + ")";
            return strSQL;
        }

        private static string EscapeValue(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 时间特别处理
        /// </summary>
        /// <param name="date">待转换的时间</param>
        public string CurrentDateTime(DateTime date)
        {
            string datastr = "";
            // The driver type name chooses the literal syntax. A name containing Oracle uses
            // TO_DATE, one containing SqlConnection uses CAST to DATETIME, and any other name uses
            // the standard TIMESTAMP literal. This match is case-sensitive.
            if (Driver.IndexOf("Oracle") >= 0)
            {
                datastr = "TO_DATE('@YYYY/@MM/@DD @hh:@mm:@ss', 'YYYY/MM/DD hh24:mi:ss')";
            }
            else if (Driver.IndexOf("SqlConnection") >= 0)
            {
                datastr = "CAST('@YYYY.@MM.@DD @hh:@mm:@ss' AS DATETIME)";
            }
            else
            {
                // Other databases (PostgreSQL, MariaDB ...) take a standard timestamp literal.
                datastr = "TIMESTAMP '@YYYY-@MM-@DD @hh:@mm:@ss'";
            }
            // Parts are inserted without zero padding, so hour 7, minute 8 and second 9 give 7:8:9
            // and month 3 gives 3. Milliseconds are not written, so sub-second precision is
            // dropped.
            OZString.Replace(ref datastr, "@YYYY", date.Year.ToString());
            OZString.Replace(ref datastr, "@MM", date.Month.ToString());
            OZString.Replace(ref datastr, "@DD", date.Day.ToString());
            OZString.Replace(ref datastr, "@hh", date.Hour.ToString());
            OZString.Replace(ref datastr, "@mm", date.Minute.ToString());
            OZString.Replace(ref datastr, "@ss", date.Second.ToString());
            return datastr;
        }

        /// <summary>
        /// Reads every row of the named table from the built-in database and inserts each one into
        /// the target through t_cmd, so all inserts share the target transaction. The reader is
        /// closed in finally, before s_cmd is reused for the next table.
        /// </summary>
        private void DataTransfer(IDbCommand s_cmd, IDbCommand t_cmd, string[] tableSchema)
        {
            IDataReader reader = null;
            try
            {
                // The same table name is used on both sides, so the built-in database must hold a
                // table named exactly like the schema array's first slot.
                s_cmd.CommandText = "SELECT * FROM " + tableSchema[0];
                reader = s_cmd.ExecuteReader();
                int fieldCount = reader.FieldCount;
                while (reader.Read())
                {
                    t_cmd.CommandText = ResultSet(reader, tableSchema[0], fieldCount);
                    t_cmd.ExecuteNonQuery();
                }
                // This log line is written only after every row of the table has been inserted.
                logTrace.Append("table=" + tableSchema[0] + " data transer ok.");
                logTrace.Append("\r\n\r\n");
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }
    }
}
