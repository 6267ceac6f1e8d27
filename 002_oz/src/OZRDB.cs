/*
 * Repository database access for one connection-pool alias: it hands out pooled connections with
 * an open transaction, runs SQL built by string concatenation, and creates and upgrades the
 * repository tables. Callers usually take an OZSqlCmd from Xmoq and pass it through several query
 * methods so they share one transaction. Commit, Rollback or Release then end it, free the pooled
 * connection and clear the command's Transaction, so a second end call does nothing. Categories,
 * groups and users form nested sets in lft and rgt with a full_path string, and permissions are
 * five mask columns per executer and object.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Text;

using oz.util;
using oz.framework.db;
using oz.framework.log;
using oz.framework.errorcode;
using oz.framework.repository;
using oz.framework.repositoryex.adapter.impl;
using oz.framework.repositoryex.adapter.rdb;
using znkZ = HashUtil;
using zDfZ = oz.framework.repositoryex.adapter.RDBSchemaDefinition;
using zKeZ = oz.dms.DBConnectionManager;
using zyfZ = RepositoryException;

internal class OZRDB {

    /// <summary>
    /// Shared by all instances; each query is logged here at debug level and each wrapped failure
    /// at error level.
    /// </summary>
    private static readonly OZLog logger = OZLogManager.GetLogger ( "RDB" );

    private string   alias;
    private VendorInfo    vendorInfo;
    /// <summary>
    /// Stays null when LoadHandler throws; makeConcatStatement then builds a plain CONCAT call
    /// itself.
    /// </summary>
    private com.jaltalin.db.IVendorHandler  vendorHandler;
    private string          dateExpression;
    private zKeZ   connectionManager;
    /// <summary>
    /// Pool found for the alias; every connection from GetConnection and Xmoq comes from it and
    /// goes back to it through FreeConnection.
    /// </summary>
    private SimpleConnectionManager      connectionPool;

    public OZRDB ( string dbAlias ) {
        alias = dbAlias;

        connectionManager = zWjZ.ConnectionManager;
        connectionPool = connectionManager.GetConnectionPoolByAlias ( alias );

        // An unknown alias fails construction outright, so every built instance has a pool.
        if ( connectionPool == null ) {
            String message = "Cannot find such an alias. " + alias;
            logger.Error ( message );
            throw new zyfZ ( message );
        }
        vendorInfo   = zWjZ.VendorManager.GetVendorInfo ( connectionPool.Vendor );
        // A handler that fails to load is only logged; the instance still works with vendorHandler
        // left null.
        try{
          vendorHandler    = vendorInfo.LoadHandler ();
        }catch(Exception e){
          logger.Error ( e.Message);
        }
        dateExpression   = vendorInfo.DateExpression;
        // Used when the vendor sets no date expression; the tokens inside are the ones
        // CurrentDateTime replaces.
        if ( OZString.IsNullOrEmpty ( dateExpression ) ) {
            dateExpression = "TO_DATE('@YYYY-@MM-@DD @hh:@mm:@ss', 'YYYY-MM-DD HH24:MI:SS')";
        }
    }

    #region Transaction Layer

    /// <summary>
    /// Returns a pooled connection with a transaction already begun on it; pair it with the Commit
    /// or Rollback that takes ref OZConnection so the connection goes back to the pool. Any
    /// failure, in the pool or in BeginTransaction, is logged and rethrown as zyfZ with the
    /// original message appended.
    /// </summary>
    public OZConnection GetConnection () {
        try{
            OZConnection con = connectionPool.GetConnection ();
            con.Transaction = con.Connection.BeginTransaction ();
            return con;
        }catch(Exception e){
            logger.Error ( "Failed to get repository db connection", e);
            throw new zyfZ ( "Failed to get repository db connection; " + e.Message );
        }
    }

    /// <summary>
    /// Rolls back and frees the connection only when both the connection and its transaction exist;
    /// errors are logged and swallowed. The finally always nulls the caller's variable, so a later
    /// Rollback or Commit on it returns at once.
    /// </summary>
    public void Rollback ( ref OZConnection con ) {
        try {
            if ( con != null && con.Transaction != null ) {
                con.Transaction.Rollback ();
                connectionPool.FreeConnection ( con );
            }
        } catch ( Exception e ) {
            logger.Error ( "Failed to rollback; ", e );
        } finally {
            con = null;
        }
    }

    /// <summary>
    /// Same shape as Rollback: a commit failure is logged only, not rethrown, and the caller's
    /// variable is nulled either way.
    /// </summary>
    public void Commit ( ref OZConnection con ) {
        try {
            if ( con != null && con.Transaction != null ) {
                con.Transaction.Commit ();
                connectionPool.FreeConnection ( con );
            }
        } catch ( Exception e ) {
            logger.Error ( "Failed to commit; ", e );
        } finally {
            con = null;
        }
    }

    /// <summary>
    /// Opens the command most query methods run on: a pooled connection, a command with the pool's
    /// query timeout, and one transaction set both on the OZSqlCmd and on its inner command so
    /// every statement runs inside it. The transaction lasts until Commit, Rollback or Release ends
    /// it.
    /// </summary>
    public OZSqlCmd Xmoq () {
        try{
            OZConnection con = connectionPool.GetConnection ();
            OZSqlCmd cmd = new OZSqlCmd ( OZData.CreateCommand ( con.Connection, connectionPool.CpInfo.QueryTimeout ), con );
            cmd.Transaction = con.Connection.BeginTransaction ();
            cmd.Command.Transaction = cmd.Transaction;
            return cmd;
        } catch(Exception e){
            logger.Error ( "Failed to get repository db connection; ", e);

            throw new zyfZ ( "Failed to get repository db connection; " + e.Message );
        }
    }

    /// <summary>
    /// Takes the command by value, so it ends the transaction and frees the connection but leaves
    /// the caller's variable set; the cleared Transaction keeps further end calls on that object
    /// from acting again.
    /// </summary>
    public void Rollback ( OZSqlCmd cmd ) {
        this.Rollback ( ref cmd );
    }

    /// <summary>
    /// Transaction is set to null before the connection is freed, which is what lets the guards in
    /// the end methods skip a command that has already been ended.
    /// </summary>
    public void Rollback ( ref OZSqlCmd cmd ) {
        try {
            if ( cmd != null && cmd.Transaction != null ) {
                cmd.Transaction.Rollback ();
                cmd.Transaction = null;
                connectionPool.FreeConnection ( cmd.OZConn );
            }
        } catch ( Exception e ) {
            logger.Error ( "Failed to rollback; ", e );
        } finally {
            cmd = null;
        }
    }

    public void Commit ( OZSqlCmd cmd ) {
        this.Commit ( ref cmd );
    }

    /// <summary>
    /// Unlike the other end methods, a failed commit is rethrown as zyfZ after logging, so callers
    /// see it; the variable is still nulled in finally.
    /// </summary>
    public void Commit ( ref OZSqlCmd cmd ) {
        try {
            if ( cmd != null && cmd.Transaction != null ) {
                cmd.Transaction.Commit ();
                cmd.Transaction = null;
                connectionPool.FreeConnection ( cmd.OZConn );
            }
        } catch ( Exception e ) {
            logger.Error ( "Failed to commit; ", e );
            throw new zyfZ ( "Failed to commit; " + e.Message );
        } finally {
            cmd = null;
        }
    }
    public void Release ( OZSqlCmd cmd ) {
        this.Release ( ref cmd );
    }
    /// <summary>
    /// Ends the transaction with a commit, not a rollback, then frees the connection; errors are
    /// logged and swallowed. Execute uses it to end the command it opened itself.
    /// </summary>
    public void Release ( ref OZSqlCmd cmd ) {
        try {
            if ( cmd != null && cmd.Transaction != null ) {
                cmd.Transaction.Commit ();
                cmd.Transaction = null;
                connectionPool.FreeConnection ( cmd.OZConn );
            }
        } catch ( Exception e ) {
            logger.Error ( "Failed to release; ", e );
        } finally {
            cmd = null;
        }
    }

    #endregion

    #region Query Layer

    /// <summary>
    /// Joins the values with a comma separator through OZString.ToString, for use inside the IN (
    /// ... ) clauses built below.
    /// </summary>
    public string MakeParameter ( IList list ) {
        return OZString.ToString ( ",", list );
    }

    /// <summary>
    /// One-statement transaction: on success Commit nulls cmd, so the Rollback in finally does
    /// nothing; if the statement throws, cmd is still set and the finally rolls it back and frees
    /// the connection.
    /// </summary>
    public int Update ( string query ) {
        OZSqlCmd cmd = Xmoq ();
        try {
            int retval = this.Update ( cmd, query );

            Commit ( ref cmd );
            return retval;
        } finally {
            Rollback ( ref cmd );
        }
    }

    /// <summary>
    /// Runs inside the caller's transaction and returns the affected row count; the caller ends the
    /// transaction. A failure becomes zyfZ whose message holds the query text followed by the
    /// driver's message.
    /// </summary>
    public int Update ( OZSqlCmd cmd, string query ) {
        cmd.Command.CommandText = query;

        if ( logger.IsDebugEnabled ) logger.Debug ( query );

        try {
            return cmd.Command.ExecuteNonQuery ();
        } catch ( Exception e ) {
            string msg = "Failed to execute query; " + query;
            logger.Error ( msg, e );
            throw new zyfZ ( msg + e.Message );
        }
    }

    /// <summary>
    /// Arguments come in table, condition pairs. For (oz_item, id = 5, oz_group, id = 7) two DELETE
    /// statements run and their row counts are added. An empty or odd-length list runs nothing and
    /// returns 0.
    /// </summary>
    public int DeleteRows ( OZSqlCmd cmd, params string[] tableNwhere ) {
        if ( OZCollection.IsNullOrEmpty ( tableNwhere ) || tableNwhere.Length % 2 != 0 ) return 0;

        int rowCount = tableNwhere.Length / 2;
        int ret = 0;
        for ( int i = 0; i < rowCount; i++ ) {
            ret += Update ( cmd, "DELETE FROM " + tableNwhere[2 * i] + " WHERE " + tableNwhere[2 * i + 1] );
        }
        return ret;
    }

    /// <summary>
    /// Arguments come in table, set-clause, condition triples; a count not divisible by three
    /// returns 0 without running anything. Each triple yields one UPDATE and the affected counts
    /// are summed.
    /// </summary>
    public int UpdateRows ( OZSqlCmd cmd, params string[] tableNsetNwhere ) {
        if ( OZCollection.IsNullOrEmpty ( tableNsetNwhere ) || tableNsetNwhere.Length % 3 != 0 ) return 0;

        int rowCount = tableNsetNwhere.Length / 3;
        int ret = 0;
        for ( int i = 0; i < rowCount; i++ ) {
            ret += Update ( cmd, "UPDATE " + tableNsetNwhere[3 * i] + " SET " + tableNsetNwhere[3 * i + 1] + " WHERE " + tableNsetNwhere[3 * i + 2] );
        }
        return ret;
    }

    /// <summary>
    /// Null-tolerant close used in finally blocks; a failure while closing is logged, never thrown,
    /// so it cannot hide the exception already on its way out.
    /// </summary>
    private void close ( IDataReader reader ) {
        if ( reader != null ) {
            try {
                reader.Close ();
            } catch ( Exception e ) {
                logger.Error ( "Failed to close DataReader;", e );
            }
        }
    }

    /// <summary>
    /// With a caller's command the live reader is returned and the caller must close it before
    /// running another statement on that command. With null a private command is opened, the rows
    /// are buffered, and the finally ends that command with Release, so the returned reader no
    /// longer needs the connection.
    /// </summary>
    public IDataReader Execute ( OZSqlCmd cmd, string query ) {
        bool isLocal = false;
        if ( cmd == null ) {
            isLocal = true;
            cmd = Xmoq ();
        }

        cmd.Command.CommandText = query;

        if ( logger.IsDebugEnabled ) logger.Debug ( query );

        IDataReader reader = null;
        try {
            reader = cmd.Command.ExecuteReader ();
            // A null reader is turned into an exception here, which the catch below wraps again
            // with the query text.
            if ( reader == null )
                throw new zyfZ ( "Failed to execute query; DataReader is null; " + query );
            if ( isLocal ) {
                // The rows are read before the local command's connection goes back to the pool.
                DataTable rows = new DataTable ();
                rows.Load ( reader );
                return rows.CreateDataReader ();
            }
            return reader;
        } catch ( Exception e ) {
            string msg = "Failed to execute query; " + query;
            logger.Error ( msg, e );
            close ( reader );
            throw new zyfZ ( msg + e.Message );
        } finally {
            if ( isLocal )
                Release ( ref cmd );
        }
    }

    /// <summary>
    /// Returns the first column of the first row, or null when the query returns no row; it needs a
    /// command and does not open one itself.
    /// </summary>
    public Object ExecuteScalar ( OZSqlCmd cmd, string query ) {
        cmd.Command.CommandText = query;

        if ( logger.IsDebugEnabled ) logger.Debug ( query );

        try {
            return cmd.Command.ExecuteScalar ();
        } catch ( Exception e ) {
            string msg = "Failed to execute query; " + query;
            logger.Error ( msg, e );
            throw new zyfZ ( msg + e.Message );
        }
    }

    /// <summary>
    /// Collects column 0 of every row into a list; the reader is always closed, even on failure.
    /// With a null cmd, Execute supplies buffered rows from its own command.
    /// </summary>
    public ArrayList GetFirstColumn ( OZSqlCmd cmd, string query ) {
        IDataReader reader = this.Execute ( cmd, query );
        ArrayList datalist = new ArrayList ();
        try {
            while ( reader.Read () ) {
                datalist.Add ( reader[0] );
            }
        } catch ( Exception e ) {
            string msg = "Failed to execute query";
            logger.Error ( msg, e );
            throw new zyfZ ( msg + e.Message );
        } finally {
            close ( reader );
        }
        return datalist;
    }

    /// <summary>
    /// A loaded vendor handler decides the syntax. Otherwise no pieces give an empty string, one
    /// piece is returned as is, and more are joined into one call: ('/', t.name) becomes " CONCAT(
    /// '/' , t.name)".
    /// </summary>
    private string makeConcatStatement ( params string[] args ) {

        if ( vendorHandler != null ) 
            return vendorHandler.MakeConcatStatement ( args );

        if ( OZCollection.IsNullOrEmpty ( args ) ) return string.Empty;
        if ( args.Length == 1 ) return args[0];

        StringBuilder sb = new StringBuilder ( 256 );
        sb.Append ( " CONCAT( " + args[0] );
        for ( int i = 1; i < args.Length; i++ ) {
            sb.Append ( " , " + args[i] );
        }
        sb.Append ( ')' );

        return sb.ToString ();
    }

    /// <summary>
    /// Builds a SQL date literal for the current local time by filling the dateExpression tokens.
    /// Parts are not zero-padded: a month of 3 puts 3 into the expression, not 03, and a minute of
    /// 5 puts 5.
    /// </summary>
    public string CurrentDateTime {
        get {
            string cdt = dateExpression;

            DateTime dt = DateTime.Now;
            OZString.Replace ( ref cdt, "@YYYY", dt.Year.ToString () );
            OZString.Replace ( ref cdt, "@MM", dt.Month.ToString () );
            OZString.Replace ( ref cdt, "@DD", dt.Day.ToString () );
            OZString.Replace ( ref cdt, "@hh", dt.Hour.ToString () );
            OZString.Replace ( ref cdt, "@mm", dt.Minute.ToString () );
            OZString.Replace ( ref cdt, "@ss", dt.Second.ToString () );

            return cdt;
        }
    }

    /// <summary>
    /// Same filling as CurrentDateTime, but the moment comes from a Windows file time, converted to
    /// local time by DateTime.FromFileTime.
    /// </summary>
    public string ToDateType ( long datetime ) {
        string cdt = dateExpression;

        DateTime dt = DateTime.FromFileTime( datetime );
        OZString.Replace ( ref cdt, "@YYYY", dt.Year.ToString () );
        OZString.Replace ( ref cdt, "@MM", dt.Month.ToString () );
        OZString.Replace ( ref cdt, "@DD", dt.Day.ToString () );
        OZString.Replace ( ref cdt, "@hh", dt.Hour.ToString () );
        OZString.Replace ( ref cdt, "@mm", dt.Minute.ToString () );
        OZString.Replace ( ref cdt, "@ss", dt.Second.ToString () );

        return cdt;
    }

    /// <summary>
    /// Takes the date from the file time but puts the given hour, minute and second strings in as
    /// written, e.g. 23, 59 and 59 for the last second of that day.
    /// </summary>
    public string ToDateType ( long datetime, string hh, string mm, string ss) {
        string cdt = dateExpression;

        DateTime dt = DateTime.FromFileTime ( datetime );
        OZString.Replace ( ref cdt, "@YYYY", dt.Year.ToString () );
        OZString.Replace ( ref cdt, "@MM", dt.Month.ToString () );
        OZString.Replace ( ref cdt, "@DD", dt.Day.ToString () );
        OZString.Replace ( ref cdt, "@hh", hh);
        OZString.Replace ( ref cdt, "@mm", mm);
        OZString.Replace ( ref cdt, "@ss", ss);

        return cdt;
    }

    /// <summary>
    /// Looks the schema type up in the vendor's FieldTypes map and returns the vendor spelling; a
    /// type without a non-empty mapping is used unchanged.
    /// </summary>
    private string convertFieldType ( string fieldType ) {
        string mapped = vendorInfo.FieldTypes[fieldType] as string;
        if ( ! OZString.IsNullOrEmpty ( mapped ) ) return mapped;
        
        return fieldType;
    }

    /// <summary>
    /// True only when built-in guest access is on and the name is exactly guest, case-sensitive;
    /// the lookup methods below then answer with fixed guest values instead of querying oz_user.
    /// </summary>
    public static bool isAccessGuest ( string uID ) {
        return OZRDBRepositoryAdapter.RDBGuestAccess && "guest".Equals ( uID );
    }

    /// <summary>
    /// 0x100001 is the ID InitTables gives the guest account.
    /// </summary>
    public static bool isAccessGuest ( int uid ) {
        return OZRDBRepositoryAdapter.RDBGuestAccess && uid == 0x100001;
    }

    /// <summary>
    /// Builds an in-memory guest profile, not a database row: root group, view and read permission,
    /// and both times set to now.
    /// </summary>
    public static OZUserInfo XFoq () {
        OZUserInfo temp = new OZUserInfo ();
        temp.ID = "guest";
        temp.Name = "guest";
        temp.Description = "";
        temp.GroupID = "/";
        temp.GroupName = "/";
        temp.LastLoginTime = OZSystem.CurrentTimeInMillis;
        temp.LoginIP = "";
        temp.SessionID = "";
        temp.UpdateTime = OZSystem.CurrentTimeInMillis;
        temp.IsLoggedIn = false;
        temp.IsLoginEnabled = true;
        temp.Password = "guest";
        temp.Permission = Authority.View | Authority.Read;

        return temp;
    }
    #endregion

    #region DataBase Management Layer

    /// <summary>
    /// tableSchema holds the table name at index 0 followed by name, type pairs; {t, id, INT, name,
    /// VARCHAR(50)} gives CREATE TABLE t (id INT, name VARCHAR(50)), with each type passed through
    /// convertFieldType. Indexes are added afterwards for the repository tables matched below.
    /// </summary>
    public void CreateTable ( OZSqlCmd cmd, string[] tableSchema ) {
        StringBuilder sql = new StringBuilder ( 512 );
        sql.Append ( "CREATE TABLE " + tableSchema[0] );
        sql.Append ( " (" );

        int field;
        for ( field = 1; field < tableSchema.Length; field += 2 ) {
            sql.Append ( tableSchema[field] );
            sql.Append ( " " );
            sql.Append ( convertFieldType ( tableSchema[field + 1] ) );
            // The separator is written only when another pair follows, so no trailing comma
            // appears.
            if ( field + 2 < tableSchema.Length ) sql.Append ( ", " );
        }
        sql.Append ( ")" );
        this.Update ( cmd, sql.ToString () );

        if ( OZString.IsIncluded ( tableSchema[0], new string[] { "oz_item", "oz_category", "oz_user", "oz_group" } ) ) {
            // Index names use the first seven characters of the table name: oz_category gives
            // oz_cate_idx_id, and oz_item gives oz_item_idx_id.
            string idx = tableSchema[0].Substring ( 0, 7 );
            string indexQuery = "CREATE INDEX " + idx + "_idx_id ON " + tableSchema[0] + "  (id)";
            this.Update ( cmd, indexQuery );

            indexQuery = "CREATE INDEX " + idx + "_idx_p_id ON " + tableSchema[0] + "  (p_id)";
            this.Update ( cmd, indexQuery );

            indexQuery = "CREATE INDEX " + idx + "_idx_fpath ON " + tableSchema[0] + "  (full_path)";
            this.Update ( cmd, indexQuery );
        }
        if ( OZString.IsIncluded ( tableSchema[0], new string[] { "oz_item", "oz_category", "oz_group" } ) ) {
            string idx = tableSchema[0].Substring ( 0, 7 );

            string indexQuery = "CREATE INDEX " + idx + "_u_id ON " + tableSchema[0] + "  (u_id)";
            this.Update ( cmd, indexQuery );
        }

        if ( OZString.IsIncluded ( tableSchema[0], new string[] { "oz_perm" } ) ) {
            // Twelve characters keep the permission tables apart: oz_perm_item stays whole, while
            // oz_perm_category becomes oz_perm_cate.
            string idx = tableSchema[0].Substring ( 0, 12 );
            string indexQuery = "CREATE INDEX " + idx + "_eid ON " + tableSchema[0] + "  (executer_id)";
            this.Update ( cmd, indexQuery );

            indexQuery = "CREATE INDEX " + idx + "_oid ON " + tableSchema[0] + "  (object_id)";
            this.Update ( cmd, indexQuery );
        }

        if ( OZString.IsIncluded ( tableSchema[0], new string[] { "oz_category", "oz_group" } ) ) {
            string idx = tableSchema[0].Substring ( 0, 7 );

            string indexQuery = "CREATE INDEX " + idx + "_lft ON " + tableSchema[0] + "  (lft)";
            this.Update ( cmd, indexQuery );

            indexQuery = "CREATE INDEX " + idx + "_rgt ON " + tableSchema[0] + "  (rgt)";
            this.Update ( cmd, indexQuery );
        }

        // history
        if ( OZString.IsIncluded ( tableSchema[0], new string[] { "oz_user_history" } ) ) {
            string idx = tableSchema[0].Substring ( 0, 7 );

            string indexQuery = "CREATE INDEX " + idx + "_cdate ON " + tableSchema[0] + "  (create_date)";
            this.Update ( cmd, indexQuery );

            indexQuery = "CREATE INDEX " + idx + "_uid ON " + tableSchema[0] + "  (user_id)";
            this.Update ( cmd, indexQuery );

            indexQuery = "CREATE INDEX " + idx + "_task ON " + tableSchema[0] + "  (task_category)";
            this.Update ( cmd, indexQuery );
        }
    }

    /// <summary>
    /// Returns true when the table had to be created or rebuilt or, with preventTableCreation, when
    /// it is missing or lacks a checked column; false when it exists and passes the check. With
    /// preventTableCreation set, nothing is created or dropped.
    /// </summary>
    private bool isNewTable ( OZSqlCmd cmd, string[] tableSchema, bool preventTableCreation ) {
        IDataReader reader = null;
        // The savepoint lets a failed SELECT on a missing table be undone without losing the
        // caller's earlier statements; where savepoints are unsupported, trySql returns false and
        // the probe runs without one.
        bool savepoint = trySql ( cmd, "SAVEPOINT oz_probe" );
        try {
            cmd.Command.CommandText = "SELECT * FROM " + tableSchema[0];
            reader = cmd.Command.ExecuteReader ();
            DataTable schemaTable = reader.GetSchemaTable ();
            Hashtable foundFields = new Hashtable ();
            foreach ( DataRow row in schemaTable.Rows ) {
                string fieldName = (string)row["ColumnName"];

                // Column names are lower-cased before they are stored, so the lookup below matches
                // only schema field names written in lower case.
                if ( fieldName != null ) fieldName = fieldName.ToLower ();
                foundFields[fieldName] = string.Empty;
            }

            // 업무 요청 필드를 다 보내지 않았을 경우.
            for ( int i = 1; i <= foundFields.Count; i++ ) {
                // Only as many declared fields are checked as the table has columns: with columns
                // id and name and a schema declaring id, name and full_path, the loop checks id
                // and name, finds both, and returns false.
                if ( foundFields[tableSchema[( i - 1 ) * 2 + 1]] == null ) {
                    // PreventTableCreation을 하면 table을 drop하면 안됨
                    if ( preventTableCreation ) return true;

                    // A missing column is handled by dropping the table and creating it again,
                    // which discards its rows.
                    this.Update ( cmd, "DROP TABLE " + tableSchema[0] );
                    CreateTable ( cmd, tableSchema );
                    return true;
                }
            }

            return false;
        } catch ( Exception ) {
            // Reached when the SELECT fails, which is taken as a missing table: the reader is
            // closed, the transaction goes back to the savepoint, and savepoint is cleared so the
            // finally does not release it twice.
            close ( reader );
            if ( savepoint ) trySql ( cmd, "ROLLBACK TO SAVEPOINT oz_probe" );
            if ( savepoint ) trySql ( cmd, "RELEASE SAVEPOINT oz_probe" );
            savepoint = false;
            if ( preventTableCreation ) return true;
            CreateTable ( cmd, tableSchema );
            return true;
        } finally {
            close ( reader );
            if ( savepoint ) trySql ( cmd, "RELEASE SAVEPOINT oz_probe" );
        }
    }

    // A failed probe aborts the whole transaction on some databases (PostgreSQL); rolling back
    // to a savepoint keeps the work done before it. Where the syntax is unknown it is skipped.
    private bool trySql ( OZSqlCmd cmd, string sql ) {
        try {
            cmd.Command.CommandText = sql;
            cmd.Command.ExecuteNonQuery ();
            return true;
        } catch ( Exception ) {
            return false;
        }
    }

    /// <summary>
    /// Default form: a table that fails the check is dropped and recreated.
    /// </summary>
    private bool isNewTable ( OZSqlCmd cmd, string[] tableSchema ) {
        return this.isNewTable ( cmd, tableSchema, false );
    }

    /// <summary>
    /// Runs at start-up on one transaction. The order matters because the version stored in
    /// oz_system decides which upgrade steps run on the other tables. Each isNewTable call creates
    /// a missing table, and its return value chooses between inserting seed rows and upgrading
    /// existing ones. props is written only when the guest-access setting must be switched off.
    /// </summary>
    public void InitTables ( OZSqlCmd cmd, IStringDictionary props ) {
        bool isNewWhole = false;
        bool isNewChkOutCmt = false;
        bool hasAssignedAdministrator = false;
        // A new oz_system gets the current version row, and no upgrade step runs.
        if ( this.isNewTable ( cmd, zDfZ.SYSTEM_TABLE ) ) {
            this.Update ( cmd, "INSERT INTO oz_system VALUES('5.2.0101 20180814 15:30')" );
            isNewWhole = false;
        } else {
            cmd.Command.CommandText = "SELECT version FROM oz_system";
            string oldVersion = cmd.Command.ExecuteScalar () as string;
            // An empty version, or a first digit below 5, marks the whole schema as old. Otherwise
            // the first three characters are read as a number: 5.0 sets both isNewChkOutCmt and
            // hasAssignedAdministrator, and 5.1 sets only hasAssignedAdministrator.
            if ( OZString.IsNullOrEmpty ( oldVersion ) ) {
                isNewWhole = true;
            } else if ( OZString.ParseInt ( "" + oldVersion[0] ) < 5 ) {
                isNewWhole = true;
            } else {
                isNewWhole = false;
                if ( double.Parse ( oldVersion.Substring ( 0, 3 ), CultureInfo.InvariantCulture ) < 5.1 ) {
                    isNewChkOutCmt = true;
                }
                // v5.2에 추가된 필드
		if ( double.Parse ( oldVersion.Substring ( 0, 3 ), CultureInfo.InvariantCulture ) < 5.2 ) {
		    hasAssignedAdministrator = true;
		}
            }

            // The stored version is raised only when some upgrade step is due, before those steps
            // run below.
            if ( isNewWhole || isNewChkOutCmt || hasAssignedAdministrator ) {
                this.Update ( cmd, "UPDATE oz_system SET version = " + OZString.ToQueryString ( "5.2.0101 20180814 15:30" ) );
            }
        }

        if ( !isNewTable ( cmd, zDfZ.ITEM_TABLE ) ) {
            if ( isNewChkOutCmt ) {
                string ddl;
                // The alias @builtin_hssql gets ADD COLUMN syntax; other databases get plain ADD.
                if ( this.alias.Equals ( "@builtin_hssql" ) ) {
                  ddl = "ALTER TABLE oz_item ADD COLUMN chkout_cmt VARCHAR(1000)";
                } else {
                  ddl = "ALTER TABLE oz_item ADD chkout_cmt VARCHAR(1000)";
                }
                this.Update ( cmd, ddl );
                logger.Info ( "Success to oz_item table added 'chkout_cmt' column." );
            }
        }

        // Ensures the extended item-history table first, since the copy below inserts into it.
        isNewTable ( cmd, zDfZ.ITEM_HISTORY_TABLE_EX );
        // preventTableCreation keeps a missing legacy history table from being created, so the
        // copy runs only for an old schema whose legacy table still exists. A failed copy is
        // logged and start-up continues.
        if ( isNewWhole && ! isNewTable ( cmd, zDfZ.ITEM_HISTORY_TABLE, true ) ) {
            logger.Info ( "Copying legacy history information. " );
            try {
                string ddl = "INSERT INTO " + zDfZ.ITEM_HISTORY_TABLE_EX[0] + " (id, version, chkin_user_name, chkin_time, chkin_folder)  SELECT * FROM " + zDfZ.ITEM_HISTORY_TABLE[0];
                this.Update ( cmd, ddl );
                logger.Info ( "Success to copy legacy history informations. " );
            } catch ( Exception e ) {
                logger.Error ( "Failed to copy legacy history informations. ", e );
            }
        }

        // Seed row for a new category table: id 0, p_id -1, path /, and nested-set bounds 1 and 2.
        if ( isNewTable ( cmd, zDfZ.CATEGORY_TABLE ) ) {
            //the base category
            string ddl = "INSERT INTO oz_category VALUES(0,-1,'/','/','base category', " + this.CurrentDateTime + ",1,-1,1,2 )";
            this.Update ( cmd, ddl );
        }

        // Seed root group with id 0, p_id -1 and nested-set bounds 1 and 4.
        if ( isNewTable ( cmd, zDfZ.GROUP_TABLE ) ) {
            //the root group
            string ddl = "INSERT INTO oz_group VALUES(" + 0 + ",-1,'','/', 'root group'," + this.CurrentDateTime + ",1,-1,1,4)";
            this.Update ( cmd, ddl );
        }

        System.Data.IDataReader reader = null;

        if ( isNewTable ( cmd, zDfZ.USER_TABLE ) ) {
            // AccountInit is set whenever user accounts are seeded, and also further down when no
            // user has admin_id 0x100000.
            OZRDBRepositoryAdapter.AccountInit = true;
            //dummy user
            CreateUser ( cmd, -1, -1, string.Empty, string.Empty, "dummy user", string.Empty, false, -1 );

            // The admin account, with ID 0x100000 and an admin_id equal to that ID, is created
            // only in daemon mode.
            if ( OZSystem.IsDaemon ) {
                CreateUser ( cmd, 0x100000, 0, "admin", "/admin", "the administrator of OZServer", "admin", true, 0x100000 );
            }

            // A guest row is made only when built-in guest access is off; with it on,
            // isAccessGuest answers guest look-ups without a row.
            if ( !OZRDBRepositoryAdapter.RDBGuestAccess ) {
                CreateUser ( cmd, 0x100001, 0, "guest", "/guest", "the anonymous account", "guest", true, -1 );
            }
        } else {
            string ddl;

            // v5.2에 추가된 필드
            if ( hasAssignedAdministrator ) {
                // Columns added for schemas older than 5.2; the admin row then gets an admin_id
                // equal to its own ID.
                if ( this.alias.Equals ( "@builtin_hssql" ) ) {
                    ddl = "ALTER TABLE oz_user ADD COLUMN allow_ip VARCHAR(255)";
                    this.Update ( cmd, ddl );
                    ddl = "ALTER TABLE oz_user ADD COLUMN admin_id INT";
                    this.Update ( cmd, ddl );
                } else {
                    ddl = "ALTER TABLE oz_user ADD allow_ip VARCHAR(255)";
                    this.Update ( cmd, ddl );
                    ddl = "ALTER TABLE oz_user ADD admin_id INT";
                    this.Update ( cmd, ddl );
                }
                logger.Info ( "Success to oz_item table added 'allow_ip,admin_id' column." );

                ddl = "UPDATE oz_user SET admin_id = " + 0x100000 + " where ID = " + 0x100000;
                this.Update ( cmd, ddl );
            }

            // admin_id가 다시 기본으로 생성되어야 하는 경우 체크
            ddl = "select * from oz_user where admin_id = " + 0x100000;
            // The reader comes from the shared command and is closed before the next statement
            // runs on it.
            reader = this.Execute ( cmd, ddl );
            if ( !reader.Read () ) {
                OZRDBRepositoryAdapter.AccountInit = true;
            }
            close ( reader );

            // An existing guest row wins over built-in guest access: the flag is turned off for
            // this process and the property is written back as false.
            if ( OZRDBRepositoryAdapter.RDBGuestAccess ) {
                ddl = "select * from oz_user where ID = " + 0x100001;
                reader = this.Execute ( cmd, ddl );
                if ( reader.Read () ) {
                    logger.Warn ( "Because the guest account already exists, REPOSITORY_RDB_BUILTIN_GUEST_ACCESS has been operating the property to false." );
                    OZRDBRepositoryAdapter.RDBGuestAccess = false;
                    props["REPOSITORY_RDB_BUILTIN_GUEST_ACCESS"] = "false";
                }
                close ( reader );
            }
        }

        // PERMISSION_TABLE is one shared schema whose name slot is overwritten before each call,
        // so the four permission tables are checked against the same columns.
        zDfZ.PERMISSION_TABLE[0] = "oz_perm_item";
        this.isNewTable ( cmd, zDfZ.PERMISSION_TABLE );
        zDfZ.PERMISSION_TABLE[0] = "oz_perm_category";
        this.isNewTable ( cmd, zDfZ.PERMISSION_TABLE );
        zDfZ.PERMISSION_TABLE[0] = "oz_perm_user";
        this.isNewTable ( cmd, zDfZ.PERMISSION_TABLE );
        zDfZ.PERMISSION_TABLE[0] = "oz_perm_group";
        this.isNewTable ( cmd, zDfZ.PERMISSION_TABLE );

        //history
        zDfZ.PERMISSION_TABLE[0] = "oz_user_history";
        this.isNewTable ( cmd, zDfZ.USER_HISTORY_TABLE );
    }

    
    // #. oz_user
    //    ID, GROUP_ID, NAME, FULL_PATH, DESCRIPTION, CREATE_TIME, ENABLED, PASSWD, ENABLE_LOGIN, UPDATE_TIME, SESSION_ID
    public void CreateUser ( OZSqlCmd cmd, int userID, int groupID, string name, string fullPath, string description, string password, bool enableLogin, int admin_id ) {
        // A password carrying the encripted_ marker is taken as already prepared: the text after
        // the ten-character marker goes through OZString.FromBase64String, so x encripted_abc
        // passes abc on. Any other password is stored as znkZ.Hash of it.
        if ( password.IndexOf ( "encripted_" ) >= 0 ) {
            password = password.Substring ( password.IndexOf ( "encripted_" ) + 10 );
            password = OZString.FromBase64String ( password );
        } else {
            password = znkZ.Hash ( password );
        }

        // Values follow oz_user's column order; both time columns get CurrentDateTime, and
        // allow_ip starts empty.
        string ddl = "INSERT INTO oz_user VALUES(" + userID + "," + 
                                         groupID + "," + 
                                         OZString.ToQueryString ( name ) + "," + 
                                         OZString.ToQueryString ( fullPath ) + "," + 
                                         OZString.ToQueryString ( description ) + "," + 
                                         this.CurrentDateTime + ",1," + 
                                         OZString.ToQueryString ( password ) + ",0,0,'',"+
                                         (enableLogin?"1,":"0,")+
                                         this.CurrentDateTime+",'',"+ // allow ip
                                         admin_id+
                                         ")" ;
        this.Update ( cmd, ddl );
    }

    /// <summary>
    /// Columns 2 to 6 are the five masks. They are OR-ed into permission, so rows for a user and
    /// its groups add up: mask1 values of 1 and 4 give 5.
    /// </summary>
    private void readPermission ( IDataReader reader, Authority[] permission ) {
        permission[0] |= (Authority)reader.GetInt32 ( 2 );
        permission[1] |= (Authority)reader.GetInt32 ( 3 );
        permission[2] |= (Authority)reader.GetInt32 ( 4 );
        permission[3] |= (Authority)reader.GetInt32 ( 5 );
        permission[4] |= (Authority)reader.GetInt32 ( 6 );
    }
    
    
    /// <summary>
    /// Each mask is compared with &gt;=, as a number, not as a bit test: a required mask1 of 2
    /// matches stored values 2, 3 or 6 but not 1.
    /// </summary>
    private string createPermissionCondition ( Authority[] permission ) {
        return "   mask1  >= " + (int)permission[0] + 
               "   AND mask2  >= " + (int)permission[1] + 
               "   AND mask3  >= " + (int)permission[2] + 
               "   AND mask4  >= " + (int)permission[3] + 
               "   AND mask5  >= " + (int)permission[4];

    }
    
    /// <summary>
    /// Union of the masks granted on one object to any listed executer. An empty executer list, or
    /// no matching row, gives five zero masks. Only DataException is wrapped here; zyfZ from
    /// Execute passes through.
    /// </summary>
    public Authority[] GetPermission ( OZSqlCmd cmd, string table, IList executerIDs, int objectID ) {

        IDataReader reader = null;
        Authority[] permission = new Authority[5];
        if ( OZCollection.IsNullOrEmpty ( executerIDs ) ) return permission;

        try {
            string query = "SELECT * FROM " + table + 
                           " WHERE executer_id IN (" + this.MakeParameter ( executerIDs ) + 
                           ") AND object_id = " + objectID;

            reader = this.Execute ( cmd, query );
            if ( !reader.Read () ) return permission;
            do {
                readPermission ( reader, permission );
            } while ( reader.Read () );
            return permission;
        } catch ( DataException e ) {
            string msg = "Failed to get permission; ";
            logger.Error ( msg, e );
            throw new zyfZ ( msg + e.Message );
        } finally {
            close ( reader );
        }
    }
    
    /// <summary>
    /// Same union, taken over every object in the table for the listed executers.
    /// </summary>
    public Authority[] GetPermission ( OZSqlCmd cmd, string table, IList executerIDs ) {
        
        IDataReader reader = null;
        Authority[] permission = new Authority[5];
        if ( OZCollection.IsNullOrEmpty ( executerIDs ) ) return permission;

        try {
            string query = "SELECT * FROM " + table + 
                           " WHERE executer_id IN (" + this.MakeParameter ( executerIDs ) + " ) ";

            reader = this.Execute ( cmd, query );
            if ( !reader.Read () ) return permission;
            do {
                readPermission ( reader, permission );
            } while ( reader.Read () );

            return permission;
        } catch ( DataException e ) {
            string msg = "Failed to get permission; ";
            logger.Error ( msg, e );
            throw new zyfZ ( msg + e.Message );
        } finally {
            close ( reader );
        }
    }
    
    /// <summary>
    /// Object IDs, once each, on which some listed executer holds at least the given masks.
    /// </summary>
    public IList GetAvailableObjects ( OZSqlCmd cmd, string table, Authority[] permission, IList executerIDs ) {
        if ( OZCollection.IsNullOrEmpty ( executerIDs ) ) return new ArrayList ();

        string findIDQuery ;
        findIDQuery = "SELECT DISTINCT object_id FROM " + table + " WHERE executer_id IN (" +
               this.MakeParameter ( executerIDs ) + ") AND" + this.createPermissionCondition ( permission );
        
        return this.GetFirstColumn ( cmd, findIDQuery );
    }

    /// <summary>
    /// extraTable is appended right after the table name, and extraJoin and extraCondition right
    /// after the IN clause, so they must carry their own comma or AND. Each row adds its object ID,
    /// which repeats when several executers match, and stores its masks under the key
    /// executerID-objectID, taken from columns 0 and 1. An empty executer list returns empty
    /// results.
    /// </summary>
    public void GetAvailableObjects ( OZSqlCmd cmd, string table, Authority[] permission, IList executerIDs, string extraTable, string extraJoin, string extraCondition, out IList objectIDs, out IDictionary permissions ) {
        IDataReader reader = null;
        objectIDs = new ArrayList ();
        permissions = new Hashtable ();

        if ( OZCollection.IsNullOrEmpty ( executerIDs ) ) return;

        string findIDQuery = "SELECT DISTINCT "+table+".*  FROM " + table + extraTable +
                             " WHERE "+table+".executer_id IN (" + this.MakeParameter ( executerIDs ) + 
                             ")"+extraJoin+extraCondition+" AND " + this.createPermissionCondition ( permission );

        reader = this.Execute ( cmd, findIDQuery );
        try {

            while ( reader.Read () ) {
                // A fresh array per row keeps each entry in permissions separate; the argument's
                // array, already used in the query, is not touched.
                permission = new Authority[5];
                readPermission ( reader, permission );

                int objectID = reader.GetInt32 ( 1 );
                objectIDs.Add ( objectID );
                string key = reader.GetInt32 ( 0 ) + "-" + objectID;
                permissions[key] = permission;
            }
            return;
        } catch ( DataException e ) {
            string msg = "Failed to get permission; ";
            logger.Error ( msg, e );
            throw new zyfZ ( msg + e.Message );
        } finally {
            close ( reader );
        }
    }

    /// <summary>
    /// Reverse of GetAvailableObjects: the executers holding at least the given masks on one
    /// object, with each row's masks keyed executerID-objectID.
    /// </summary>
    public void GetAvailableExecuters ( OZSqlCmd cmd, string table, Authority[] permission, int objectID, out ArrayList executerIDs, out Hashtable permissions ) {
        IDataReader reader = null;

        executerIDs = new ArrayList ();
        permissions = new Hashtable ();

        string findIDQuery = "SELECT * FROM " + table + 
                             " WHERE object_id = " + objectID + " AND " + this.createPermissionCondition ( permission );

        try {
            reader = this.Execute ( cmd, findIDQuery );

            while ( reader.Read () ) {
                permission = new Authority[5];
                readPermission ( reader, permission );

                int executerID = reader.GetInt32 ( 0 );
                executerIDs.Add ( executerID );
                string key = executerID + "-" + reader.GetInt32 ( 1 );
                permissions[key] = permission;
            }
            return;
        } catch ( DataException e ) {
            string msg = "Failed to get permission; ";
            logger.Error ( msg, e );
            throw new zyfZ ( msg + e.Message );
        } finally {
            close ( reader );
        }
    }
    
    /// <summary>
    /// Union of the masks of every matching object and executer pair, e.g. two rows with mask2
    /// values of 1 and 2 give 3; if either list is empty, five zero masks are returned without a
    /// query.
    /// </summary>
    public Authority[] GetMaxPermission ( OZSqlCmd cmd, string table, Authority[] permission, IList objectIDs, IList executerIDs ) {
        Authority[] maxPermission;

        Authority[] mp = new Authority[5];
        maxPermission = mp;
        if ( OZCollection.IsNullOrEmpty ( objectIDs ) || OZCollection.IsNullOrEmpty ( executerIDs ) ) return maxPermission;

        string query = "SELECT * FROM " + table + 
                       " WHERE object_id IN (" + this.MakeParameter ( objectIDs ) + 
                       ")  AND executer_id IN (" + this.MakeParameter ( executerIDs ) + 
                       ") AND " + this.createPermissionCondition ( permission );

        IDataReader reader = this.Execute ( cmd, query );
        try {
            while ( reader.Read () ) {
                this.readPermission ( reader, maxPermission );
            }
            return maxPermission;
        } catch ( DataException e ) {
            string msg = "Failed to get permission; ";
            logger.Error ( msg, e );
            throw new zyfZ ( msg + e.Message );
        } finally {
            close ( reader );
        }
    }
    
    /// <summary>
    /// Number of matching permission rows; 0, without a query, when either list is empty.
    /// </summary>
    public int GetPermissionCount ( OZSqlCmd cmd, string table, Authority[] permission, IList objectIDs, IList executerIDs ) {
        if ( OZCollection.IsNullOrEmpty ( objectIDs ) || OZCollection.IsNullOrEmpty ( executerIDs ) ) return 0;

        string countQuery;
        
        countQuery =  "SELECT count(*) FROM " + table + 
                         " WHERE object_id IN (" + this.MakeParameter ( objectIDs ) + 
                         ")  AND executer_id IN (" + this.MakeParameter ( executerIDs ) + 
                         ") AND " + this.createPermissionCondition ( permission );

        return Convert.ToInt32 ( this.ExecuteScalar ( cmd, countQuery ) );
    }
    // #.get parentID
    public int GetParentID ( OZSqlCmd cmd, string table, string parentPath, string newPath, out OZErrorCode result ) {
        string query;


        // One query fetches both the parent and any row already at newPath. result stays UNDEFINED
        // on success. An existing newPath sets ALREADY_EXISTS. A missing parent sets
        // PARENT_NOT_EXISTS, overriding that, and -1 is returned. Paths are compared in C#,
        // case-sensitive.
        query = "SELECT DISTINCT id, full_path FROM " + table + " WHERE full_path IN ( " + 
                OZString.ToQueryString ( parentPath ) + ", " + 
                OZString.ToQueryString ( newPath ) + ")";

        IDataReader reader = this.Execute ( cmd, query );

        result = OZErrorCode.UNDEFINED;
        int parentID = -1;
        try {
            while ( reader.Read () ) {
                string fullPath = reader.GetString ( 1 );
                if ( string.Equals ( fullPath, parentPath ) ) {
                    parentID = reader.GetInt32 ( 0 );
                } else if ( string.Equals ( fullPath, newPath ) ) {
                    result = OZErrorCode.MNGR_REPOSITORY_CATEGORY_ALREADY_EXISTS;
                }
            }

            if ( -1 == parentID ) {
                result = OZErrorCode.MNGR_REPOSITORY_CATEGORY_PARENT_NOT_EXISTS;
            }
        } catch ( Exception e ) {
            throw new zyfZ ( e.Message );
        } finally {
            close ( reader );
        }
        return parentID;
    }
    
    
    // #.get parentPath
    public string GetParentPath ( OZSqlCmd cmd, string table, int parentID, string newName ) {
        
        string query;
        
        
        // Fetches the parent row and any sibling already named newName in one query. The parent
        // row is recognised by its id; a sibling is recognised by its p_id and raises an
        // exception. A missing parent also throws; otherwise the parent's full_path is returned.
        query = "SELECT DISTINCT id, p_id, full_path FROM " + table + 
                " WHERE id = " + parentID + " OR ( p_id = " + parentID + " AND name = " + OZString.ToQueryString ( newName ) + ")";

        string parentPath = null;
        
        IDataReader reader = this.Execute ( cmd, query );
        
        try {
            while ( reader.Read () ) {
                if ( reader.GetInt32 ( 0 ) == parentID ) {
                    parentPath = reader.GetString ( 2 );
                } else if ( reader.GetInt32 ( 1 ) == parentID ) {
                    throw new zyfZ ( newName + " : Already exists" );
                }
            }
                
            if ( parentPath == null ) {
                throw new zyfZ ( parentID + " : This parent ID does not exist" );
            }
        } finally {
            if ( reader != null ) reader.Dispose ();
        }
        
        return parentPath;
    }
    
    
    /// <summary>
    /// Duplicates the org = 1 rows matched by where into new rows. newFields holds name, expression
    /// pairs; a schema field named there (case-insensitive, last pair wins) is selected as the
    /// expression aliased to its name, and other fields are copied. With fields id, u_id, org and
    /// newFields u_id, 7, org, 0, the SELECT reads id, 7 u_id, 0 org.
    /// </summary>
    public int Copy ( OZSqlCmd cmd, string[] tableSchema, string[] newFields, string where ) {
        StringBuilder nvpair = new StringBuilder ( 256 );
        StringBuilder field  = new StringBuilder ( 256 );
        string fieldName;
        
        int k;
        
        for ( int i = 1; i < tableSchema.Length; i += 2 ) {
            if ( i != 1) {
                nvpair.Append ( ", " );
                field.Append ( ", " );
            }
            fieldName = tableSchema[i];
            for ( k = newFields.Length - 2; k >= 0; k -= 2 ) {
                if ( OZString.EqualsIgnoreCase ( fieldName, newFields[k] ) ) break;
            }
            
            field.Append ( fieldName );
            nvpair.Append ( k < 0 ? fieldName : newFields[k + 1] + " " + newFields[k] );
        }
        
        string query = 
           "INSERT INTO " + tableSchema[0] + " ( " + field.ToString () + ")" + 
           "   SELECT " + nvpair.ToString () + " FROM " + tableSchema[0] + " WHERE org = 1 " + where;
        return this.Update ( cmd, query );
    }

    /// <summary>
    /// Gives an object an administrator, looking only at the first row for the id. A u_id of -1
    /// means none, so that org = 1 row gets userID and the count returns without a commit; any
    /// other u_id throws. With no row at all, Copy inserts an org = 0 row, and exactly one inserted
    /// row is required.
    /// </summary>
    public int AddObjectAdministrator ( OZSqlCmd cmd, string[] tableSchema, int userID, int objectID ) {
        String query;
        
        query = "SELECT org, u_id, name FROM " + tableSchema[0] + " WHERE id = " + objectID;

        IDataReader reader = null;

        try {
            reader = this.Execute ( cmd, query );
            int userIDofAdmin;
            while ( reader.Read () ) {
                userIDofAdmin = reader.GetInt32 ( 1 );
                // no administrator
                if ( -1 == userIDofAdmin ) {
                    // The reader is closed before the UPDATE because it uses the same command.
                    close ( reader );
                    reader = null;

                    query = "UPDATE " + tableSchema[0] + " SET u_id = " + userID + ", update_time = " + this.CurrentDateTime + " WHERE id = " + objectID + " AND org = 1";
                    int ret = this.Update ( cmd, query );
                    
                    return ret;
                }

                // has already userID as administrator
                if ( userID == userIDofAdmin ) {
                    throw new zyfZ ( userID + " is already an administrator" );
                } else {
                    throw new zyfZ ( this.GetUserID ( cmd, userIDofAdmin ) + " is current administrator. Revoke permission in advance. " );
                }
            }

            // copy with new userID
            close ( reader );
            reader = null;

            String[] newFields = new String[] {"u_id", userID.ToString (), 
                                               "org", "0",
                                               "update_time", this.CurrentDateTime };
            String where = " AND id = " + objectID;
            int count = this.Copy ( cmd, tableSchema, newFields, where );
            if ( count != 1 ) {
                throw new zyfZ ( "Affected record is more than one. Check table data." );
            }

            // This commit ends the transaction of the command the caller passed in; since it
            // clears cmd.Transaction, the caller's own Commit or Rollback on that object
            // afterwards does nothing.
            this.Commit ( ref cmd );
            return count;
        } finally {
            close ( reader );
        }
    }


    /// <summary>
    /// Standalone form with its own command: committed on success, rolled back by the finally if
    /// anything throws.
    /// </summary>
    public int AddObjectAdministrator ( string[] tableSchema, int userID, int objectID ) {
        OZSqlCmd cmd = null;
        try {
            cmd = this.Xmoq ();
            int count = this.AddObjectAdministrator ( cmd, tableSchema, userID, objectID );
            Commit ( ref cmd );
            return count;
        } finally {
            Rollback ( ref cmd );
        }
    }

    // 현재 접속 Client의 권한 체크는 Adapter에서 수행한다.
    // Adapter가 모든 종류의 Client에서 호출될 수 있으므로 
    // RDBAdapter에서 권한관련 체크를 하면 중복 체크될 수 있다. 성능 저하를 일으킴
    // Adapter에서 권한이 있는지 파악하면 여기서는 그냥 지우기만 하면 됨.
    // 지우고 현재 계정이 소유권한이 없는 경우에는 그 권한을 가져와야 한다.
    // 이미 이 프로시져를 통해 올바른 권한인지 파악이 이루어진 상태이다.
    public int RemoveObjectAdministrator ( string table, int userID, int objectID ) {
        if ( userID == 0 ) {
            throw new zyfZ ( "Removing admin account is not allowed. " );
        }
        OZSqlCmd cmd = Xmoq ();
        string query;
        try {
            // 소유권한 지우기
            int count = 0;
            // Two steps in one transaction: delete the user's org = 0 ownership row, then set u_id
            // to -1 on the org = 1 row the user holds. If neither step matches a row, the user was
            // no administrator, and the exception lets the finally roll both back.
            query = "DELETE FROM " + table + " WHERE id = " + objectID + " AND org = 0 AND u_id = " + userID;
            count = this.Update ( cmd, query );

            // 상속시키고 소유권한이 다시 없어지는 경우 다시 소유권한 할당
            query = "UPDATE " + table + " SET u_id = -1 WHERE id = " + objectID + " AND org = 1 AND u_id = " + userID;
            count += this.Update ( cmd, query );

            if ( count == 0 ) {
                throw new zyfZ ( userID + " is not an administrator" );
            }
            this.Commit ( ref cmd );
            return count;
        } finally {
            Rollback ( ref cmd );
        }
    }

    public int[] GetIDs ( string fullPath ) {
        return zzfZ.GetCandidateIDs ( fullPath );
    }

    /// <summary>
    /// Picks the first candidate, in the given order, not already used as an id: with candidates
    /// 11, 12 and 13, and 11 taken, the result is 12. If every candidate is taken, it throws.
    /// </summary>
    public int GetUniqueID ( OZSqlCmd cmd, string table, int[] IDs ) {
        ArrayList availIDs = new ArrayList ( IDs );
        string query;
        
        query = "SELECT id FROM " + table + " WHERE id in ( " + this.MakeParameter ( availIDs ) + ")";
            
        IDataReader reader = this.Execute ( cmd, query );
        try {
            while ( reader.Read () ) {
                availIDs.Remove ( reader.GetInt32 ( 0 ) );
            }
        } catch ( Exception e ) {
            string msg = "Failed to get id";
            logger.Error ( msg, e);
            throw new zyfZ ( msg );
        } finally {
            reader.Close ();
        }
        if ( availIDs.Count == 0 ) {
            throw new zyfZ ( "Failed to get unique ID of table " + table );
        }
        
        return (int)availIDs[0];
    }

    /// <summary>
    /// Nested-set ancestors: every P2 whose lft..rgt interval holds a listed node's lft, the node
    /// itself included. With root 1..8, A 2..5 and B 3..4, B's parents are root, A and B in lft
    /// order. Only the first column of each P2 row is returned.
    /// </summary>
    public IList GetParents ( OZSqlCmd cmd, string table, IList nodes ) {
        if ( OZCollection.IsNullOrEmpty ( nodes ) ) return new ArrayList ();
        return this.GetFirstColumn ( cmd, "SELECT DISTINCT P2.* FROM " + table + " P1, " + table + " P2 " + 
           " WHERE (P1.id IN (" + this.MakeParameter ( nodes ) + 
           "))    AND P1.lft BETWEEN P2.lft AND P2.rgt ORDER BY P2.lft, P2.update_time " );
    }
    
    // caller는 reader.Close()를 해줘야 합니다.
    public IDataReader GetParents ( OZSqlCmd cmd, string table, IList nodes, string extraFields, string extraTable, string extraJoin ) {
        // An empty node list gives a DummyReader instead of running a query, so callers can always
        // read and close the result.
        if ( OZCollection.IsNullOrEmpty ( nodes ) ) return new DummyReader ();
        return this.Execute ( cmd, "SELECT DISTINCT P2.* " + 
           extraFields + " FROM " + table + " P1, " + table + " P2 " + 
           extraTable + " WHERE (P1.id IN (" + this.MakeParameter ( nodes ) + 
           "))    AND P1.lft BETWEEN P2.lft AND P2.rgt " + extraJoin + " ORDER BY P2.lft, P2.update_time " );
    }

    public IList GetParents ( OZSqlCmd cmd, string table, params int[] nodeIDs ) {
        return this.GetParents ( cmd, table, new ArrayList ( nodeIDs ) );
    }
    
    public IDataReader GetParents ( OZSqlCmd cmd, string table, string extraFields, string extraTable, string extraJoin, params int[] nodeIDs ) {
        return this.GetParents ( cmd, table, new ArrayList ( nodeIDs ), extraFields, extraTable, extraJoin );
    }
    
    
    public ArrayList GetChildren ( OZSqlCmd cmd, string table, params int[] nodeIDs ) {
        return this.GetChildren ( cmd, table, new ArrayList ( nodeIDs ) );
    }
    
    public IDataReader GetChildren ( OZSqlCmd cmd, string table, string extraFields, string extraTable, string extraJoin, params int[] nodeIDs ) {
        return this.GetChildren ( cmd, table, new ArrayList ( nodeIDs ), extraFields, extraTable, extraJoin );
    }
    
    /// <summary>
    /// Nested-set descendants: every P1 whose lft lies inside a listed node's interval, the node
    /// itself included, ordered by lft; only the first column is kept.
    /// </summary>
    public ArrayList GetChildren ( OZSqlCmd cmd, string table, IList nodes ) {
        if ( OZCollection.IsNullOrEmpty ( nodes ) ) return new ArrayList ();
        return this.GetFirstColumn ( cmd, "SELECT distinct P1.*  FROM " + table + "  P1, " + table + "  P2 " + 
           " WHERE P1.lft BETWEEN P2.lft AND P2.rgt" + 
           "    AND P2.id IN (" + this.MakeParameter ( nodes ) + ") ORDER BY P1.lft " );
    }
    
    public IDataReader GetChildren ( OZSqlCmd cmd, string table, IList nodes, string extraFields, string extraTable, string extraJoin ) {
        if ( OZCollection.IsNullOrEmpty ( nodes ) ) return new DummyReader ();
        return this.Execute ( cmd, "SELECT distinct P1.* " + extraFields + 
           "  FROM " + table + "  P1, " + table + "  P2 " + extraTable + 
           " WHERE P1.lft BETWEEN P2.lft AND P2.rgt" + 
           "  AND P2.id IN (" + this.MakeParameter ( nodes ) + ")" + 
           extraJoin + " ORDER BY P1.lft " );
    }
    
    /// <summary>
    /// Names of the direct children of parentID, found by p_id, not by interval.
    /// </summary>
    public IList GetSiblingNames ( OZSqlCmd cmd, string table, int parentID ) {
        return this.GetFirstColumn ( cmd, "SELECT name FROM " + table + " WHERE p_id = " + parentID );
    }
    
    // Obsolete method: does nothing.
    public int UpdateItemPath(OZSqlCmd cmd, OZRepositoryCategory[] categories){return 0;}
    
    public int UpdateFullPath ( OZSqlCmd cmd, string table, int objectID ) {
        int left, right;
        this.Get ( cmd, table, objectID, out left, out right );
        return this.UpdateFullPath ( cmd, table, objectID, left, right );
    }
    
    /// <summary>
    /// Rebuilds full_path for the object and then for its descendants. A row whose p_id is 0, or
    /// whose p_id cannot be read, gets '/' plus its name, which avoids a double slash under the
    /// root path; every other row gets its parent's org = 1 path, then '/', then its name.
    /// </summary>
    public int UpdateFullPath ( OZSqlCmd cmd, string table, int objectID, int left, int right ) {
        int count = 0;
        string query;



        string[] newFields = new String[] { "(SELECT p.full_path FROM " + table + " p WHERE p.id = " + table + ".p_id AND p.org = 1)", "'/'", "name" };

        OZSqlCmd _cmd = cmd;
        Object objId = this.ExecuteScalar ( _cmd, "SELECT p_id FROM " + table + " WHERE id = " + objectID );
        if ( objId == null )
            objId = "0";

        query = "UPDATE " + table + 
                "   SET full_path = " + 
                ( objId.ToString ().Equals ( "0" ) 
                  ? makeConcatStatement ( "'/'", table + ".name" )
                  : this.makeConcatStatement ( newFields )  ) +
                " WHERE " + table + ".id = " + objectID;
        count += this.Update ( cmd, query );
        
        // One UPDATE per lft value inside the interval, in increasing order, so a parent's path is
        // written before its children read it: left 2 and right 7 run four statements, for lft 3
        // to 6, and yield paths such as /a and then /a/b.
        for ( int i = left + 1; i < right; ++i ) {
            query = "UPDATE " + table + 
                    "   SET full_path = " + this.makeConcatStatement ( newFields ) + 
                    "   WHERE lft = " + i + " AND rgt <= " + right;
            count += this.Update ( cmd, query );
        }
        return count;
    }


    /// <summary>
    /// A single UPDATE for the listed rows, whose parent paths are read from parentTable;
    /// descendants are not touched. An empty list runs nothing.
    /// </summary>
    public int UpdateFullPath ( OZSqlCmd cmd, string table, string parentTable, ArrayList objectIDs ) {
        string[] newFields = new String[] { "(SELECT p.full_path FROM " + parentTable + " p WHERE p.id = " + table + ".p_id AND p.org = 1)", "'/'", "name" };

        if ( OZCollection.IsNullOrEmpty ( objectIDs ) ) return 0;
        
        string query = "UPDATE " + table + 
                       "   SET full_path = " + this.makeConcatStatement ( newFields ) + 
                       "   WHERE id IN (" + this.MakeParameter ( objectIDs ) + ")";
        return this.Update ( cmd, query );
    }

    /// <summary>
    /// Reads an object's nested-set bounds; a missing id throws instead of returning defaults.
    /// </summary>
    public void Get ( OZSqlCmd cmd, string table, int objectID, out int left, out int right ) {
        string query;
        
        query = "SELECT lft, rgt FROM " + table + " WHERE id = " + objectID;
        
        IDataReader reader = this.Execute ( cmd, query );
        try {
            if ( !reader.Read () ) {
                throw new zyfZ ( "Failed to get left, right by object ID;" + objectID );
            }
            
            left  = reader.GetInt32 ( 0 );
            right = reader.GetInt32 ( 1 );
        } finally {
            if ( reader != null ) reader.Dispose ();
        }
    }
    
    
    /// <summary>
    /// Moves a subtree under a new parent. The subtree is first parked at values at or below zero,
    /// the gap it left is closed, a gap of its width is opened at the new parent's rgt, and the
    /// parked rows are shifted into it. Moving A 2..3 under C, in root 1..8 with B 4..7 and C 5..6,
    /// ends with B 2..7, C 3..6 and A 4..5.
    /// </summary>
    public int UpdateParentID ( OZSqlCmd cmd, string table, int objectID, int parentID ) {
        int left, right;
        this.Get ( cmd, table, objectID, out left, out right );
        
        int count;
        string query;
        
        // After this step the subtree's rgt values run from left - right up to 0, which is the
        // marker the last shift uses to find it; rows outside the subtree keep positive bounds.
        query = "UPDATE " + table + "   SET rgt = rgt - " + ( right ) + 
                         ",        lft = lft - " + right +
                " WHERE rgt <= " + ( right ) + "   AND lft >= " + ( left );
        count  = this.Update ( cmd, query );
        
        query = "UPDATE " + table + "   SET rgt = rgt - " + ( right - left + 1 ) + " WHERE rgt > " + right;
        count += this.Update ( cmd, query );
        
        query = "UPDATE " + table + "   SET lft = lft - " + ( right - left + 1 ) + " WHERE lft > " + right;
        count += this.Update ( cmd, query );
        
        query = "SELECT rgt FROM " + table + " WHERE id = " + parentID;
        // The parent's rgt is read after the gap is closed, so it already reflects the removed
        // width.
        Object val = this.ExecuteScalar ( cmd, query );
        if ( val == null ) {
            throw new zyfZ ( "Can't find record whose id is " + parentID );
        }
        int newParentRight = Convert.ToInt32 ( val );
        
        query = "UPDATE " + table + "   SET lft = lft + " + (right - left + 1) + " WHERE lft > " + (newParentRight) + 
                "   AND rgt >= " + (newParentRight);
        count += this.Update ( cmd, query );
        
        query = "UPDATE " + table + "   SET rgt = rgt + " + (right - left + 1) + " WHERE rgt >= " + newParentRight;
        count += this.Update ( cmd, query );
        
        // Adding newParentRight + right - left puts the subtree root's lft at the parent's old rgt
        // and its rgt just below the parent's new rgt.
        query = "UPDATE " + table + "   SET rgt = rgt + " + ( newParentRight + right - left ) + 
                ",        lft = lft + " + ( newParentRight + right - left ) + 
                " WHERE rgt <= 0";
        count += this.Update ( cmd, query );
        
        query = "UPDATE " + table + "   SET p_id =  " + parentID + " WHERE id = " + objectID;
        count += this.Update ( cmd, query );

        this.Get ( cmd, table, objectID, out left, out right );
        // The returned count is the one from UpdateFullPath; the row counts of the shift steps are
        // not added to it.
        count = this.UpdateFullPath ( cmd, table, objectID, left, right );
        return count;
    }
    
    
    /// <summary>
    /// Inserts a new last child: the parent's rgt and every later bound grow by 2, and the node
    /// takes lft parentRight and rgt parentRight + 1. An empty parent 1..2 becomes 1..4, with the
    /// child at 2..3. The id is the first free candidate derived from the new path.
    /// </summary>
    public int CreateNode ( OZSqlCmd cmd, string table, int parentID, string name, string description ) {
        String query;
        int    parentLeft, parentRight;
        string parentFullPath;

        query = "SELECT distinct lft, rgt, full_path FROM " + table + " WHERE id = " + parentID;
        
        IDataReader reader = this.Execute ( cmd, query );
        
        try {
            if ( reader.Read () ) {
                parentLeft     = reader.GetInt32 ( 0 );
                parentRight    = reader.GetInt32 ( 1 );
                parentFullPath = reader.GetString ( 2 );
            } else {
                throw new zyfZ ( "Parent is not found." );
            }
        } finally {
            if ( reader != null ) reader.Dispose ();
        }
        
        query = "UPDATE " + table + "   SET lft = lft + 2  WHERE lft > " + ( parentRight ) + 
                "   AND rgt >= " + ( parentRight );
        this.Update ( cmd, query );
        query = "UPDATE " + table + "   SET rgt = rgt + 2  WHERE rgt >= " + ( parentRight );
        this.Update ( cmd, query );

        int[] candidateIDs = this.GetIDs ( OZString.MakeCategoryPath ( parentFullPath, name ) );
        int   id = this.GetUniqueID ( cmd, table, candidateIDs );
        
        
        // Same column layout as the base category row in InitTables; the path is built by
        // OZString.MakeCategoryPath from the parent's path and the name.
        query = "INSERT INTO " + table + 
                " VALUES(" + id + ", " + parentID + ", " + 
                    OZString.ToQueryString ( name ) + ", " + 
                    OZString.ToQueryString ( OZString.MakeCategoryPath ( parentFullPath, name ) ) + "," + 
                    OZString.ToQueryString ( description ) + ", " + 
                    this.CurrentDateTime + ", 1, -1, " +
                    parentRight + "," + ( parentRight + 1 ) + ")" ;
        this.Update ( cmd, query );
        return id;
    }
    
    
    /// <summary>
    /// Deletes a node and its whole subtree, then shifts later bounds down by the subtree width.
    /// For id 0 only rows strictly inside its interval are deleted, so that row itself stays.
    /// </summary>
    public int DeleteNode ( OZSqlCmd cmd, string table, int id ) {
        int count;
        
        String query;
        int    left, right;
        
        query = "SELECT distinct lft, rgt, full_path FROM " + table + " WHERE id = " + id;
        
        IDataReader reader = this.Execute ( cmd, query );
        
        try {
            if ( reader.Read () ) {
                left = reader.GetInt32 ( 0 );
                right = reader.GetInt32 ( 1 );
                
            } else {
                throw new zyfZ ( "Delete target is not found." );
            }
        } finally {
            if ( reader != null ) reader.Dispose ();
        }
        
        query = "DELETE FROM " + table + ( id != 0 ? " WHERE rgt <= " + right + " AND lft >= " + left : " WHERE rgt < " + right + " AND lft > " + left );
        count = this.Update ( cmd, query );
        
        query = "UPDATE " + table + "   SET rgt = rgt - " + ( right - left + 1 ) + " WHERE rgt > " + right;
        count += this.Update ( cmd, query );
        
        query = "UPDATE " + table + "   SET lft = lft - " + ( right - left + 1 ) + " WHERE lft > " + right;
        count += this.Update ( cmd, query );
        return count;
    }


    /// <summary>
    /// The integer lookups below return int.MinValue when no row matches and leave the decision to
    /// the caller; the string-returning ones throw instead.
    /// </summary>
    internal int GetGroupID ( OZSqlCmd cmd, string groupID ) {
        return this.getScalarValue ( cmd, "select id from oz_group where full_path=" + OZString.ToQueryString ( groupID ), groupID );
    }

    internal string GetGroupName ( OZSqlCmd cmd, string groupID ) {
        object retval = this.ExecuteScalar ( cmd, "select name from oz_group where full_path=" + OZString.ToQueryString ( groupID ) );
        if ( ! ( retval is string ) )
            throw new zyfZ ( "Cannot find specified object. " + groupID );
        return retval as string;
    }

    internal int GetParentGroupID ( OZSqlCmd cmd, string groupID ) {
        return this.getScalarValue ( cmd, "select p_id from oz_group where full_path=" + OZString.ToQueryString ( groupID ), groupID );
    }

    /// <summary>
    /// Returns 0 for the built-in guest; otherwise the p_id of the user row with that name.
    /// </summary>
    internal int GetUserGroupID ( OZSqlCmd cmd, string userID ) {
        if ( isAccessGuest ( userID ) ) {
            return 0;
        }
        return this.getScalarValue ( cmd, "select p_id from oz_user where name=" + OZString.ToQueryString ( userID ), userID );
    }

    internal int GetUserID ( OZSqlCmd cmd, string userID ) {
        if ( isAccessGuest ( userID ) ) {
            return 0x100001;
        }

        return getScalarValue ( cmd, "select id from oz_user where name=" + OZString.ToQueryString ( userID ), userID );
    }

    /// <summary>
    /// OZString.GetCategoryName ( userID )이 이미 가져온 상태.
    /// </summary>
    internal int[] GetAdminID ( OZSqlCmd cmd, string userID ) {
        // Holds the named user's id, admin_id and p_id, in that order; the guest gets 0x100001
        // with -1 for the other two.
        int[] idList = new int[3];
        if ( isAccessGuest ( userID ) ) {
            idList[0] = 0x100001;
            idList[1] = -1;
            idList[2] = -1;
            return idList;
        }

        string queryString = "select id,ADMIN_ID,p_id from oz_user where name=" + OZString.ToQueryString ( userID );
        using ( IDataReader reader = Execute ( cmd, queryString ) ) {
            if ( !reader.Read () ) {
                throw new zyfZ( OZErrorCode.MNGR_REPOSITORY_USER_NOT_EXISTS, "Name is not exist ;" + userID );
            }
            idList[0] = reader.GetInt32 ( 0 );
            // A NULL admin_id reads as -1; if reading the value fails, the user's own id is used.
            try {
                idList[1] = reader.IsDBNull ( 1 ) ? -1 : reader.GetInt32 ( 1 );
            } catch ( System.Exception ) {
                idList[1] = idList[0];
            }

            idList[2] = reader.GetInt32 ( 2 );
        }

        return idList;
    }

    /// <summary>
    /// Returns guest for 0x100001 under built-in guest access; otherwise the user's name, and an
    /// unknown id throws.
    /// </summary>
    internal string GetUserID ( OZSqlCmd cmd, int userID ) {
        if ( isAccessGuest ( userID ) ) {
            return "guest";
        }
        return getScalarValue ( cmd, "select name from oz_user where id=" + userID, userID );
    }

    internal int GetCategoryID ( OZSqlCmd cmd, string categoryID ) {
        return getScalarValue ( cmd, "select id from oz_category where full_path=" + OZString.ToQueryString ( categoryID ), categoryID );
    }

    internal string GetCategoryID ( OZSqlCmd cmd, int categoryID ) {
        return getScalarValue ( cmd, "select full_path from oz_category where id=" + categoryID, categoryID );
    }

    /// <summary>
    /// Splits the item path into its name and its parent category path. A missing category gives
    /// int.MinValue as p_id, which matches no row, so int.MinValue comes back.
    /// </summary>
    internal int GetItemID ( OZSqlCmd cmd, string itemID ) {
        return getScalarValue ( cmd, "select id from oz_item where name=" + OZString.ToQueryString ( OZString.GetCategoryName ( itemID ) ) + " and p_id=" + this.GetCategoryID ( cmd, OZString.GetParentCategory ( itemID ) ), itemID );
    }

    internal bool HasCategory ( OZSqlCmd cmd, string categoryID ) {
        // Any returned value counts as present, whatever its type.
        return ( null != ExecuteScalar ( cmd, "select id from oz_category where full_path=" + OZString.ToQueryString ( categoryID ) ) );
    }

    /// <summary>
    /// Any non-string result, null included, comes back as an empty string.
    /// </summary>
    internal string GetExcuteScalarValue ( OZSqlCmd cmd, string query ) {
        object retval = ExecuteScalar ( cmd, query );
        if ( ! ( retval is string ) )
            return "";
        return retval as string;
    }

    internal int GetOZRCount ( OZSqlCmd cmd ) {
        return this.getScalarValue ( cmd, "select count(*) from oz_item where name like '%.ozr'" );
    }

    /// <summary>
    /// Only full_path is returned, since ExecuteScalar takes the first column; a missing id gives
    /// an empty string.
    /// </summary>
    internal string GetFullPath ( OZSqlCmd cmd, int id, string table ) {
        string query = "select full_path, name from " + table + " where id = " + id;
        return this.GetExcuteScalarValue ( cmd, query );
    }

    /// <summary>
    /// Sets the masks for one user on one category: it updates first and, when no row was updated,
    /// inserts one with the user id, the category id and the five masks. A user whose admin_id is
    /// 0x100000 is refused before anything is written.
    /// </summary>
    internal void updateObjectAuthority ( OZSqlCmd cmd, string userID, string categoryID, Authority permission, string table ) {
        int[] adminInfo = this.GetAdminID ( cmd, userID );
        int userIDC = adminInfo[0];
        int adminID = adminInfo[1];

        int categoryIDi = this.GetCategoryID ( cmd, categoryID );

        if ( 0x100000 == adminID ) {
            throw new zyfZ ( "Permission of admin account is not changable." );
        }

        // update
        Authority[] authority = zxfZ.MakePermission ( permission );
        string query = "UPDATE " + table + 
                       "   SET mask1 = " + (int)authority[0] + 
                       ",        mask2 = " + (int)authority[1] + 
                       ",        mask3 = " + (int)authority[2] + 
                       ",        mask4 = " + (int)authority[3] + 
                       ",        mask5 = " + (int)authority[4] + 
                       " WHERE object_id = " + categoryIDi + 
                       "   AND executer_id = " + userIDC;
        int count = this.Update ( cmd, query );
        if ( count == 0 ) {
            query = "INSERT INTO " + table + " VALUES(" + userIDC + ", " + categoryIDi + ", " + 
                (int)authority[0] + "," + (int)authority[1] + "," + (int)authority[2] + "," + (int)authority[3] + "," + (int)authority[4] +")";
            count = this.Update ( cmd, query );
        }
    }

    /// <summary>
    /// int.MinValue stands for no row.
    /// </summary>
    private int getScalarValue ( OZSqlCmd cmd, string query, string objectID ) {
        int ret = int.MinValue;

        Object val = this.ExecuteScalar ( cmd, query );
        if ( val == null ) return ret;

        return Convert.ToInt32 ( val );
    }

    private int getScalarValue ( OZSqlCmd cmd, string query ) {
        int ret = int.MinValue;

        Object val = this.ExecuteScalar ( cmd, query );
        if ( val == null ) return ret;

        return Convert.ToInt32 ( val );
    }

    /// <summary>
    /// Throws when the value is missing or is not a string.
    /// </summary>
    private string getScalarValue ( OZSqlCmd cmd, string query, int objectID ) {
        object retval = this.ExecuteScalar ( cmd, query );
        if ( ! ( retval is string ) )
            throw new zyfZ ( "Cannot find specified object. " + objectID );
        return retval as string;
    }

    /// <summary>
    /// Returns the trimmed name; a null, empty or blank name throws, as does one holding a reserved
    /// character.
    /// </summary>
    [ErrorCode(OZErrorCode.MNGR_REPOSITORY_USER)]
    internal string CheckNameSanity(string name) {

        if ( name != null ) name = name.Trim();
        if ( OZString.IsNullOrEmpty ( name ) ) {
            throw new zyfZ ( "Name is null or empty" );
        }
        scanReservedCharacter ( name );
        return name;
    }

    private static  char[] reservedCharacters = new char[]{'\\', '/', '"', '*', ';', ':', '<', '>', '|', '@' };
    /// <summary>
    /// Scans the reserved list from its end, so the reported character is the last one in the list
    /// that occurs, not the first in the name: a/b:c reports ':'.
    /// </summary>
    private void scanReservedCharacter(string suspect) {
        for ( int i = reservedCharacters.Length - 1; i >= 0; i-- ) {
            if ( suspect.IndexOf ( reservedCharacters[i] ) != -1) {
                throw new zyfZ ( "Reserved character is used : " + reservedCharacters[i] );
            }
        }
    }

    /// <summary>
    /// Public form of the integer lookup; int.MinValue when no row matches.
    /// </summary>
    internal int GetScalarValue ( OZSqlCmd cmd, string query ) {
        return this.getScalarValue ( cmd, query, "" );
    }

    /// <summary>
    /// Quotes the value with OZString.ToQueryString, then applies the vendor's replacements in
    /// order Key0, Key1 and so on, turning each vds[0] target into its vds[1] replacement; later
    /// pairs see the output of earlier ones. With no target table the quoted value is returned as
    /// is.
    /// </summary>
    internal string EscapeString(string source) {
        source = OZString.ToQueryString ( source );
        Hashtable[] vds = this.vendorInfo.getDBExpression ();

        if ( vds[0] == null )
            return source;

        for ( int i = 0; i < vds[0].Count; i++ ) {
            string sKey = "Key" + i;
            string sTarget = (String)vds[0][sKey];
            string sChange = (String)vds[1][sKey];
            source = OZString.Replace ( source, sTarget, sChange );
        }

        return source;
    }
    #endregion


    #region DummyReader
    /// <summary>
    /// 쿼리 모듈에서 query하라는 조건이 아무 것도 없거나 
    /// null일 경우 쿼리모듈이 DummyReader를 리턴해준다.
    /// </summary>
    internal class DummyReader : DataReader {

        public DummyReader () {
            
        }
    }
    #endregion

}
