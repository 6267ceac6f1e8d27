/*
 * Keeps database connections for one configured alias. The constructor resolves the vendor, builds
 * the pool key and opens the initial connections. With UseDotNetConnectionPool set, GetConnection
 * opens a new connection each time and FreeConnection closes it. Otherwise idle connections sit in
 * connections and checkedOutCount tracks those handed out; getConnection waits on this object's
 * monitor until one is free or the timeout passes, and FreeConnection keeps or closes the returned
 * one and wakes the waiters. FreeConnection, getConnection and Release all lock this instance, so
 * the list and counter are changed under one lock.
 */
using System;
using System.Data;
using System.Collections;
using System.Runtime.CompilerServices;

using oz.util;
using oz.framework;
using oz.framework.cp; // classes of cp-layer
using oz.framework.db; // classes of db-layer
using oz.framework.log;
using ConnectionPoolStatus = valnolin.framework.db.ConnectionPoolStatus;

internal sealed class SimpleConnectionManager
{
	private readonly string alias = string.Empty;

	private VendorInfo vendor;
	
	private OZLog log;
	
	/// <summary>
	/// Its error fields are set when initialization fails; PoolStatus refreshes the counts on each
	/// read and returns this same object.
	/// </summary>
	private ConnectionPoolStatus poolStatus = new ConnectionPoolStatus();
	
	private ConnectionPoolInfo info;
	
	/// <summary>
	/// Idle connections in order: findConnection takes the first and FreeConnection appends at the
	/// end, so the oldest idle one is reused first.
	/// </summary>
	private ArrayList connections = new ArrayList();
	
	/// <summary>
	/// Changed only in the pool's own mode: raised when getConnection delivers and lowered in
	/// FreeConnection.
	/// </summary>
	private int checkedOutCount = 0;
	
	private long creationTime = 0;
	
	/// <summary>
	/// Builds a new manager on every call; nothing is cached here.
	/// </summary>
	public static SimpleConnectionManager GetInstance(ConnectionPoolInfo info)
	{
		return new SimpleConnectionManager(info);
	}

	public ConnectionPoolInfo CpInfo
	{
		get { return info; }
	}
	
	public long CreationTime
	{
		get { return creationTime; }
	}
	
	public SimpleConnectionManager(ConnectionPoolInfo info)
	{
		this.log = OZLogManager.GetLogger("ConnectionPool-" + info.Alias);
		// The vendor is needed before the key and any connection, since FormatKey and connect use
		// it.
		this.vendor = zWjZ.VendorManager.GetVendorInfo(info.Vendor);
		this.alias = info.Alias;
		
		this.info = info;
		// Pooling options are generated before the key is computed from Items.
		this.info.GeneratePoolingOptions();
		this.info.Key = vendor.FormatKey(this.info.Items);
		
		initializeConnectionPool();
	}

	internal string getPoolStatus()
	{
		// Total is idle plus checked out, for example 3 idle and 2 out gives 5.
		return string.Format("Total connections: {0} Available: {1} Checked-out: {2}", 
			(connections.Count + checkedOutCount), 
			connections.Count,
			checkedOutCount);
	}
	
	private void initializeConnectionPool()
	{
		if(this.log.IsDebugEnabled)
		{
			this.log.Debug("Using " + (this.info.UseDotNetConnectionPool ?  ".NET Provider" : "OZServer") + "'s connection pooling mechanism");
		}
		
		try
		{
			this.creationTime = DateTime.Now.ToFileTime();

			// Never opens more than MaxConnections, for example 5 initial and 3 maximum opens 3. A
			// maximum of 0 gives n = 0, so nothing is opened ahead.
			int n = Math.Min(this.info.InitialConnections, this.info.MaxConnections);

			// In this branch one connection is opened and closed at once only to test the
			// settings; it is closed directly, without the close SQLs.
			if(n == 0 || this.info.UseDotNetConnectionPool)
			{
				OZConnection c = this.connect();
				IDbConnection conn = c.Connection;
				conn.Close();
			}
			else
			{
				for (int i = 0; i < n; i++)
				{
					OZConnection c = this.connect();
					this.connections.Add(c);
				}
			}
		}
		catch(Exception e)
		{		
			// A failed connect stops the loop; connections already opened stay in the list, the
			// error is kept in poolStatus, and the constructor does not throw.
			this.poolStatus.Error = e;
			this.poolStatus.Status = Status.CONNECTION_ERROR;
			
			this.log.Error("Failed to connect.", e);
		}
		finally
		{
			// Logs the counts whether initialization worked or failed.
			this.log.Info(this.getPoolStatus());	
		}
	}
	
	public string Key
	{
		get { return this.info.Key; }
	}
	
	private OZConnection connect()
	{
		// Order is create, set the connection string, open, run the init SQLs, then query the
		// session ID; a non-empty URL replaces the vendor-formatted string.
		IDbConnection conn = createConnection();
		if(OZString.IsNullOrEmpty(info.URL))
		{
			conn.ConnectionString = this.vendor.FormatUrl(this.info.Items);
		}
		else
		{
			conn.ConnectionString = info.URL;
		}
		
		conn.Open();

		executeInitSqls(conn);

		string sessionID = this.getDBSessionID(conn);

		OZConnection ret = new OZConnection(conn, sessionID, info.Items["user"], vendor);

		this.log.Info("Opened connection");

		return ret;
	}
	
	private string getDBSessionID(IDbConnection con)
	{
		// Without a session query the ID is empty; any failure in the query is logged at debug
		// level and also gives an empty ID.
		string query = this.info.SessionQuery;

		// do nothing
		if(OZString.IsNullOrEmpty(query)) return string.Empty;
		
		string sessionID = string.Empty;

		IDbCommand cmd = null;
		IDataReader rs = null;

		try
		{
			cmd			= OZData.CreateCommand(con, this.info.QueryTimeout);
			cmd.CommandText = query;

			if(this.log.IsDebugEnabled)
			{
				this.log.Debug("Executing session query " + query);
			}
			
			rs = cmd.ExecuteReader();
			rs.Read();
			
			// Only the first column of the first row is used; if there is no row, reading it
			// throws and the catch leaves the ID empty.
			sessionID = Convert.ToString(rs[0]);
			
			if(this.log.IsDebugEnabled)
			{
				this.log.Debug("Got DB session ID : " + sessionID);
			}
		}
		catch(Exception e)
		{
			if(this.log.IsDebugEnabled)
			{
				this.log.Debug("Failed to execute query", e);
			}
		}
		finally
		{
			OZData.Finalize(ref rs);
		}

		return sessionID;
	}
	
	public void Save(System.IO.StreamWriter @out)
	{
		// Writes a "#" header with the alias, then alias-prefixed key=value lines; for alias "db1"
		// the vendor line is "db1.vendor=" plus the vendor. The assembly line appears only when
		// one is set.
		string cpStr = this.alias + ".";
		
		@out.WriteLine();
		@out.WriteLine();
		
		@out.WriteLine("#");
		@out.WriteLine("#  " + this.alias);
		@out.WriteLine("#");

		@out.WriteLine(cpStr + "vendor=" + this.info.Vendor);
		
		if( !OZString.IsNullOrEmpty(this.info.ReferencingAssembly) )
		{
			@out.WriteLine(cpStr  + "assembly=" + this.info.ReferencingAssembly);
		}
		
		foreach(StringDictionaryEntry item in this.info.Items)
		{
			@out.WriteLine(cpStr + item.Key + "=" + item.Value);
		}
		
		@out.WriteLine(cpStr + "maxconns=" + this.info.MaxConnections);
		@out.WriteLine(cpStr + "initconns=" + this.info.InitialConnections);
		@out.WriteLine(cpStr + "timeout=" + this.info.TimeOut);
		@out.WriteLine(cpStr + "initSqls=" + this.info.InitSQLs);
		@out.WriteLine(cpStr + "closeSqls=" + this.info.CloseSQLs);
		@out.WriteLine(cpStr + "doConnectionCheck=" + this.info.DoConnectionCheck);
		@out.WriteLine(cpStr + "testQueryString=" + this.info.TestQuery);
		@out.WriteLine(cpStr + "sessionQuery=" + this.info.SessionQuery);
		@out.WriteLine(cpStr + "encodecharset=" + this.info.Encode);
		@out.WriteLine(cpStr + "decodecharset=" + this.info.Decode);
		@out.WriteLine(cpStr + "fetchrow=" + this.info.FetchRow);
		@out.WriteLine(cpStr + "doConnectionCheckMinTime=" + this.info.DoConnectionCheckMinTime);
		@out.WriteLine(cpStr + "doConnectionCheckMaxTime=" + this.info.DoConnectionCheckMaxTime);
		@out.WriteLine(cpStr + "querytimeout=" + this.info.QueryTimeout);
		@out.WriteLine(cpStr + "ignoreQueryError=" + this.info.IgnoreQueryError);
		
		@out.WriteLine();
		
		if(this.log.IsDebugEnabled)
		{
			this.log.Debug("Saved properties");
		}
	}
	
	public string Alias 
	{
		get {return this.alias;}
	}
	
	public string Vendor
	{
		get {return this.vendor.Name;}	
	}
	
	public int CheckedOutConnectionCount
	{
		get { return this.checkedOutCount; }
	}
	
	public ConnectionPoolInfo Information
	{
		get { return this.info; }
	}
	
	public ConnectionPoolStatus PoolStatus
	{
		get 
		{ 
			this.poolStatus.CheckedOutConnectionCount = this.checkedOutCount;
			this.poolStatus.FreeConnectionCount = this.connections.Count;
	
			return this.poolStatus;
		}
	}

	public OZConnection GetConnection()
	{
		try
		{
			// In this mode each call opens a fresh connection, with no count and no limit.
			if(this.info.UseDotNetConnectionPool) return this.connect();
			
			// TimeOut is in seconds and getConnection takes milliseconds, so 30 becomes 30000.
			return getConnection(this.info.TimeOut * 1000);		
		}
		catch(Exception e)
		{
			this.log.Error("Exception occurred during getting connection; " + e.Message);
			// The exception is logged and rethrown unchanged.
			throw;
		}
	}

	/// <summary>
	/// Synchronized locks this instance, the same monitor getConnection waits on, which PulseAll
	/// needs the caller to hold.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public void FreeConnection(OZConnection con)
	{
		if(this.info.UseDotNetConnectionPool)
		{
			this.closeConnection(con.Connection);
			return;
		}
		
		// Taken before the connection is added. With 2 initial connections and 2 idle, the
		// returned one is closed; with 1 idle it is kept and the idle count becomes 2.
		int freeCount = this.connections.Count;
		
		this.log.Info("Start to free a connection. [" + con.SessionID + "]");

		this.checkedOutCount--;

		if(freeCount >= this.info.InitialConnections)
		{
			this.closeConnection(con.Connection);
		}
		else
		{
			// isConnectionOK measures idle age from this time.
			con.LastUsedTime = OZSystem.CurrentTimeInMillis;
			this.connections.Add(con);
			
			if(this.log.IsDebugEnabled)
			{
				this.log.Debug("Returned connection to pool");
			}
		}

		// Wakes threads waiting in getConnection so they retry findConnection.
		System.Threading.Monitor.PulseAll(this);

		if(this.log.IsDebugEnabled)
		{
			this.log.Debug(this.getPoolStatus());
		}
	}

	/// <summary>
	/// Closes only idle connections; checked-out ones and checkedOutCount are left as they are.
	/// </summary>
	public void Release()
	{
		lock(this)
		{
			foreach(OZConnection item in this.connections)
			{
				this.closeConnection(item.Connection);
			}
			this.connections.Clear();
		}
	}

	#region have a doubt
	[MethodImpl(MethodImplOptions.Synchronized)]
	private OZConnection getConnection(long timeout)
	{
		long now  = OZSystem.CurrentTimeInMillis;
		long remainingTime = timeout;
		OZConnection ret = null;
		
		do
		{
			ret = findConnection();
			
			// Recomputed after each attempt, for example a 30000 ms timeout with 12000 ms gone
			// leaves 18000 ms.
			remainingTime = timeout - (OZSystem.CurrentTimeInMillis - now);
			
			if(ret == null)
			{
				if(remainingTime > 0)
				{
					// Waiting happens only while some connection is checked out, since only
					// FreeConnection pulses the monitor.
					if(this.checkedOutCount != 0)
					{
						try
						{
							if(this.log.IsDebugEnabled)
							{
								this.log.Debug("Waiting for connection. Timeout=" + remainingTime);
							}
							
							// Wait releases the lock while waiting, so FreeConnection can run and
							// pulse.
							System.Threading.Monitor.Wait(this, (int)remainingTime);
						}
						catch(System.Threading.ThreadInterruptedException)
						{
						}
					}
				}
				else
				{
					if(this.log.IsDebugEnabled)
					{
						this.log.Debug("Timed-out while waiting for connection");
					}
					throw new DataException("getConnection() timed-out");
				}
			}
			else if(!this.isConnectionOK(ret))
			{
				this.log.Info("Reconnect due to selected connection is bad. ");
				// The bad connection was already closed in isConnectionOK; the new one is not
				// checked again, and a failed connect throws out of this method.
				ret = this.connect();
			}
		}while(ret == null);

		// Counted only once a connection is actually delivered.
		this.checkedOutCount++;
		
		if(this.log.IsDebugEnabled)
		{
			this.log.Debug("Delivered connection from pool [" + ret.SessionID + "]");
			this.log.Debug(this.getPoolStatus());
		}
		
		return ret;
	}
	#endregion
	
	/// <summary>
	/// A closed connection is bad. With checking on, one idle longer than DoConnectionCheckMaxTime
	/// seconds (when above 0) is bad; one idle longer than DoConnectionCheckMinTime seconds runs
	/// TestQuery, if set, and is good only if a row comes back. With checking off, only the
	/// maximum-age rule applies. For minimum 60 and maximum 600, an idle time of 120 s runs the
	/// test and 700 s discards it at once. A bad connection is closed in finally.
	/// </summary>
	private bool isConnectionOK(OZConnection oc)
	{
		IDbConnection con = oc.Connection;
		IDbCommand cmd = null;
		IDataReader rs = null;
		
		bool ret = true;
		
		try
		{
			if(!con.State.Equals(ConnectionState.Closed))
			{
				// doConnectionCheckMaxTime sec passed without db connection. close this connection and reopen it
				long cur = OZSystem.CurrentTimeInMillis;
				
				if(this.info.DoConnectionCheck)
				{
					if(this.info.DoConnectionCheckMaxTime > 0 && cur > oc.LastUsedTime + this.info.DoConnectionCheckMaxTime * 1000)
					{
						ret = false;
					}
					else if(cur > oc.LastUsedTime + this.info.DoConnectionCheckMinTime * 1000)
					{
						if(this.log.IsDebugEnabled)
						{
							this.log.Debug("Checking pooled connection");
						}
						cmd = OZData.CreateCommand(con, this.info.QueryTimeout);
						
						if(!OZString.IsNullOrEmpty(this.info.TestQuery)) // 대부분 없다. 따라서 else if로 하지 않음
						{
							if(this.log.IsDebugEnabled)
							{
								this.log.Debug("Executing test query for pooled connection");
							}

							cmd.CommandText = this.info.TestQuery;

							rs = cmd.ExecuteReader();
							
							ret = rs.Read();
						}
					}
				}
				else if(this.info.DoConnectionCheckMaxTime > 0 && cur > oc.LastUsedTime + this.info.DoConnectionCheckMaxTime * 1000)
				{
					ret = false;
				}
			}
			else
			{
				ret = false;
			}
		}
		catch(Exception e)
		{
			this.log.Error("Pooled connection is not okay", e);
			ret = false;
		}
		finally
		{
			OZData.Finalize(ref rs);
			if(!ret) OZData.Finalize(ref con);
		}

		return ret;
	}
	
	private OZConnection findConnection()
	{
		OZConnection ret = null;
		
		// An idle connection comes first; a new one is opened only when the maximum is 0 (no
		// limit) or fewer than the maximum are checked out, else null tells the caller to wait.
		if(this.connections.Count > 0)
		{
			ret = (OZConnection)this.connections[0];
			this.connections.RemoveAt(0);
		}
		else if(this.info.MaxConnections == 0 || this.checkedOutCount < this.info.MaxConnections)
		{
			ret = this.connect();
		}
		
		return ret;
	}
	
	internal void closeConnection(IDbConnection con)
	{
		try
		{
			// Close SQLs run before the connection closes; failures here are logged at debug level
			// only.
			executeCloseSqls(con);
			con.Close();
			
			if(this.log.IsDebugEnabled)
			{
				this.log.Debug("Closed connection");
			}
		}
		catch(Exception ex)
		{
			if(this.log.IsDebugEnabled)
			{
				this.log.Debug("Couldn't close connection", ex);
			}
		}
	}

	private void executeCloseSqls(IDbConnection con)
	{
		this.executeSqls(con, this.info.CloseSQLs);
	}

	private void executeInitSqls(IDbConnection con)
	{
		this.executeSqls(con, this.info.InitSQLs);
	}

	private void executeSqls(IDbConnection con, string queries)
	{
		if(OZString.IsNullOrEmpty(queries))
		{
			return;
		}
		
		// Splits on ';' and skips empty pieces, so "A;B;" runs A and then B on one reused command.
		string[] arrayOfQueries = queries.Split(new char[]{';'});

		if(OZCollection.IsNullOrEmpty(arrayOfQueries))
		{
			return;
		}
		
		IDbCommand cmd = null;
		int result;
		
		try
		{
			cmd = OZData.CreateCommand(con, this.info.QueryTimeout);

			foreach(string query in arrayOfQueries)
			{
				if(!OZString.IsNullOrEmpty(query))
				{
					if(this.log.IsDebugEnabled)
					{
						this.log.Debug("Executing query [" + query + "]");
					}

					cmd.CommandText = query;
					result = cmd.ExecuteNonQuery();
					
					if(this.log.IsDebugEnabled)
					{
						this.log.Debug("ExecutedQuery [" + query + "]. Result is " + result);
					}
				}
			}
		}
		catch(Exception e)
		{
			// The first failing query stops the rest and is only logged, so connect still goes on
			// after a failed init SQL.
			this.log.Error("Failed to execute queries", e);
		}
	}
	
	private IDbConnection createConnection()
	{
		// ConnectionClassName overrides the vendor's driver; the class comes from the default
		// assembly unless ReferencingAssembly names one.
		string className = this.info.ConnectionClassName;
		
		if(OZString.IsNullOrEmpty(className))
		{
			className = this.vendor.Driver;
		}

		try
		{
			if(OZString.IsNullOrEmpty(this.info.ReferencingAssembly))
			{
				return (IDbConnection)zWjZ.AssemblyManager.Load(className);
			}
			else
			{
				if(this.log.IsDebugEnabled)
				{
					this.log.Debug("Using specified assembly; " + this.info.ReferencingAssembly);
				}

				return (IDbConnection)zWjZ.AssemblyManager.Load(this.info.ReferencingAssembly, className);
			}
		}
		catch(Exception e)
		{
			string message = "Failed to load connection; " + className;

			this.log.Error(message, e);
	
			// Any load failure is turned into an OZCPException with the RDB connection error code
			// and the class name in the message.
			throw new oz.framework.cp.OZCPException(oz.framework.errorcode.OZErrorCode.MDUL_DM_RDB_CONNECTION_NOR, message);
		}
	}
}
