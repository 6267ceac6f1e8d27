/*
 * Holds the database connection pools defined in the connection pool configuration file and routes
 * connection requests to them. initialize builds one pool per property group. The get and free
 * methods find a pool by key or by alias, compared case-insensitively, and the first match wins.
 * Pools can be added and removed at runtime, and save writes every non-builtin pool back through
 * the configuration base class. A freed connection returns to its pool only if it is not older
 * than the pool; otherwise, or when no pool matches, it is closed directly.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml.Serialization;
using oz.framework.ds;
using oz.framework.log;
using oz.framework.log.Appender;
using oz.framework.errorcode;
using oz.framework.db;
using oz.framework.cp.interceptor.client;
using oz.framework.cp.session;
using oz.framework.cp.io;
using oz.framework.worker;
using oz.framework.cache;
using oz.framework.sap;
using oz.framework.service.db;
using oz.framework.service.db.cache;
using oz.framework.xml;
using oz.util;
using oz.server;
using oz.dm.meta;
using oz.dm.runtime;
using oz.uds.da.dataobject.sapjco;
using AbstractFileConfiguration = PropertiesConfigurationFile;
using ConnectionPool = SimpleConnectionManager;
using ConnectionPoolStatus = valnolin.framework.db.ConnectionPoolStatus;
using ExceptionBuilder = zikZ;


namespace oz.dms
{
	internal sealed class DBConnectionManager : AbstractFileConfiguration, IDBConnectionManager
	{
		internal override string	Name	{ get{ return "ConnectionPool"; } }

		/// <summary>
		/// Pools in insertion order, scanned linearly by every lookup. AddPool and RemovePool
		/// change it, and only RemovePool and isExistAlias take the lock on this.
		/// </summary>
		private ArrayList _connectionPools = new ArrayList();

		public DBConnectionManager()
			: base(PathFinder.ConnectionPoolConfigFileName, OZBareServerConfiguration.Null, false)
		{
		}


		#region Override for Configuration
		/// <summary>
		/// OZDictionary.Split groups the properties into one dictionary per key. A group with no
		/// vendor entry is logged and skipped, and an exception while building one pool is logged
		/// so the remaining pools still load.
		/// </summary>
		protected internal override void initialize(OZProperties props, bool throwOnError)
		{
			OZStringDictionaryCollection infos = OZDictionary.Split(props);
			foreach (string key in infos.Keys)
			{
				try
				{
					IStringDictionary prop = infos[key];
					if (prop == null || prop["vendor"] == null)
					{
						_logger.Error(key, "no vendor name specified");
						continue;
					}

					ConnectionPoolInfo info = new ConnectionPoolInfo(key, prop);
					ConnectionPool pool = ConnectionPool.GetInstance(info);
					_connectionPools.Add(pool);
				}
				catch(Exception ex)
				{
					_logger.Error("Failed to create connection", ex);
				}
			}
		}

		/// <summary>
		/// Releases each pool but leaves them in the list.
		/// </summary>
		internal override void Release()
		{
			foreach (ConnectionPool conPool in _connectionPools)
				conPool.Release();
		}
		#endregion

		#region IDBConnectionManager
		/// <summary>
		/// When the special license is on, ConfirmConnection receives the key under DB_PROPERTY
		/// before any pool lookup. An unknown key yields null, not an exception.
		/// </summary>
		public OZConnection GetConnection(string key, string passwd)
		{
			if (_logger.IsDebugEnabled)
				_logger.Debug("Connection request - " + key);

			if (OZLicense.IsSpecialLicenseEnabled)
			{	// Check the license for connection
				Hashtable hashtable = new Hashtable();
				hashtable["DB_PROPERTY"] = key;
				OZLicense.ConfirmConnection(hashtable);
			}

			ConnectionPool conPool = GetConnectionPoolByKey(key);
			if (conPool == null) 
				return null;

			return conPool.GetConnection();
		}

		/// <summary>
		/// A connection goes back to the pool only if it was created no earlier than the pool. For
		/// example, a pool created at 100 and a connection created at 90 means the connection is
		/// closed through the pool's closeConnection instead of being pooled. A null con with a
		/// matching pool is ignored.
		/// </summary>
		public void FreeConnection(string key, OZConnection con)
		{
			ConnectionPool conPool = GetConnectionPoolByKey(key);
			if (conPool == null)
			{
				// With no matching pool, the connection is closed on its own. Any close error is
				// caught inside closeConnection.
				closeConnection(con);
				return;
			}

			if (conPool != null && con != null)
			{
				// Create point of ConnectionPool must be late than the create point of OZConnection.
				if (conPool.CreationTime <= con.CreationTime)
					conPool.FreeConnection(con);
				else
					closeConnection(conPool, con);
			}
		}

		/// <summary>
		/// Case-insensitive match on Key; the first pool in list order wins, and null is returned
		/// when none matches.
		/// </summary>
		public ConnectionPool GetConnectionPoolByKey(string key)
		{
			foreach (ConnectionPool conPool in _connectionPools)
				if (OZString.EqualsIgnoreCase(key, conPool.Key))
					return conPool;

			return null;
		}

		/// <summary>
		/// A null or empty alias returns null without scanning.
		/// </summary>
		public ConnectionPool GetConnectionPoolByAlias(string alias)
		{
			if (OZString.IsNullOrEmpty(alias))
				return null;

			foreach (ConnectionPool conPool in _connectionPools)
				if (OZString.EqualsIgnoreCase(alias, conPool.Alias))
					return conPool;

			return null;
		}

		/// <summary>
		/// The license check sees the alias under DB_ALIAS. An unknown alias yields null.
		/// </summary>
		public OZConnection GetConnectionByAlias(string alias)
		{
			if (OZLicense.IsSpecialLicenseEnabled)
			{	// Check the license for connection
				Hashtable hashtable = new Hashtable();
				hashtable["DB_ALIAS"] = alias;
				OZLicense.ConfirmConnection(hashtable);
			}

			ConnectionPool conPool = GetConnectionPoolByAlias(alias);
			if (conPool == null) 
				return null;

			return conPool.GetConnection();
		}

		/// <summary>
		/// aliasFileName is ignored; this forwards to the one-argument overload.
		/// </summary>
		public OZConnection GetConnectionByAlias(string alias, string aliasFileName)
		{
			return GetConnectionByAlias(alias);
		}

		/// <summary>
		/// Same return rules as FreeConnection, with the pool found by alias instead of key.
		/// </summary>
		public void FreeConnectionByAlias(string alias, OZConnection con)
		{
			ConnectionPool conPool = GetConnectionPoolByAlias(alias);
			if (conPool == null)
			{
				closeConnection(con);
				return;
			}

			if (conPool != null && con != null)
			{
				// Create point of ConnectionPool must be late than the create point of OZConnection.
				if (conPool.CreationTime <= con.CreationTime)
					conPool.FreeConnection(con);
				else
					closeConnection(conPool, con);
			}
		}

		/// <summary>
		/// useAlias chooses whether the name is matched against each pool's Alias or its Key. This
		/// returns CpInfo, whereas GetPoolInfo returns Information.
		/// </summary>
		public ConnectionPoolInfo GetConnectionPoolInfo(string alias, bool useAlias)
		{
			if (OZString.IsNullOrEmpty(alias))
				return null;

			if (useAlias)
			{
				foreach (ConnectionPool conPool in _connectionPools)
					if (OZString.EqualsIgnoreCase(alias, conPool.Alias))
						return conPool.CpInfo;
			}
			else
			{
				foreach (ConnectionPool conPool in _connectionPools)
					if (OZString.EqualsIgnoreCase(alias, conPool.Key))
						return conPool.CpInfo;
			}

			return null;
		}
		#endregion

		#region Save Configuration to File

		/// <summary>
		/// Writes a comment header, then lets each non-builtin pool write its own entries, so
		/// builtin pools are never written back. Disposing the StreamWriter also closes the stream
		/// passed in.
		/// </summary>
		protected internal override void save(Stream output)
		{
			using (StreamWriter osw = new StreamWriter(output))
			{
				if( _logger.IsDebugEnabled ) _logger.Debug("Start to save connection pool properties");

				osw.WriteLine("###");
				osw.WriteLine("###    DataBase Connection Pool Properties");
				// hh is the 12-hour clock, so the timestamp carries no AM/PM marker.
				osw.WriteLine("###    Last Modified : " + DateTime.Now.ToString("yyyy.MM.dd.hh.mm.ss"));
				osw.WriteLine("###");

				foreach (ConnectionPool pool in _connectionPools)
				{
					if (pool.Information.IsBuiltinDB)
						continue;

					pool.Save(osw);
				}

				osw.WriteLine("###    End.");
				osw.Flush();
			}
		}

		#endregion

		#region AddPool/RemovePool
		/// <summary>
		/// Aliases must be unique, compared case-insensitively. A duplicate, or any failure
		/// building the pool, is logged and rethrown as ManagerException with code
		/// MNGR_CONNPOOL_CONFIG_SAVE, so callers never see the original exception type.
		/// </summary>
		public void AddPool(ConnectionPoolInfo info)
		{
			try
			{
				if (isExistAlias(info.Alias))
					throw new Exception("Alias name '" + info.Alias + "' already exists.");

				_logger.Info("Received the request to add a new pool.");
				ConnectionPool obj = ConnectionPool.GetInstance(info);
				_connectionPools.Add(obj);
				_logger.Info("Success to add a new pool.");
			}
			catch( Exception ex2 )
			{
				string errMsg = "Failed to register connection pool";
				_logger.Error(ExceptionBuilder.CreateMessage(OZErrorCode.MNGR_CONNPOOL_CONFIG_SAVE, errMsg), ex2);
				throw new ManagerException(OZErrorCode.MNGR_CONNPOOL_CONFIG_SAVE, "CONPOOL", errMsg);
			}
		}

		/// <summary>
		/// Under the lock on this, the pool is released before it is removed from the list.
		/// </summary>
		public void RemovePool(string alias)
		{
			lock (this)
			{
				_logger.Info("Received the request to remove a pool '" + alias + "'.");

				ConnectionPool conPool = GetConnectionPoolByAlias(alias);
				conPool.Release();
				_connectionPools.Remove(conPool);
			}
		}

		public ConnectionPoolInfo GetPoolInfo(string alias)
		{
			_logger.Info("Received the request properties of a pool '" + alias + "'.");

			ConnectionPool conPool = GetConnectionPoolByAlias(alias);
			if (conPool == null) return null;

			return conPool.Information;
		}

		/// <summary>
		/// Builtin pools are left out, as in save.
		/// </summary>
		public ConnectionPoolInfo[] GetPoolInfos()
		{
			int size = _connectionPools.Count;
			ArrayList list = new ArrayList(size);
			for (int i=0; i<size; i++)
			{
				ConnectionPool pool = (ConnectionPool)_connectionPools[i];
				if( pool.Information.IsBuiltinDB )
					continue;

				list.Add(pool.Information);
			}

			return ConnectionPoolInfo.ToArray(list);
		}

		/// <summary>
		/// Builtin pools are left out here too, so the statuses line up with GetPoolInfos.
		/// </summary>
		public ConnectionPoolStatus[] GetPoolStatuses()
		{
			int size = _connectionPools.Count;
			ArrayList list = new ArrayList(size);
			for (int i=0; i<size; i++)
			{
				ConnectionPool pool = (ConnectionPool)_connectionPools[i];
				if( pool.Information.IsBuiltinDB )
					continue;

				list.Add(pool.PoolStatus);
			}

			return ConnectionPoolStatus.ToArray(list);
		}
		#endregion

		#region Shut connection
		/// <summary>
		/// Close failures are swallowed and only logged at debug level.
		/// </summary>
		private void closeConnection(OZConnection conn)
		{
			try
			{
				conn.Connection.Close();
				if( _logger.IsDebugEnabled ) _logger.Debug("Closed connection");
			}
			catch( Exception e )
			{
				if( _logger.IsDebugEnabled ) 
					_logger.Debug("Couldn't close connection", e);
			}
		}

		/// <summary>
		/// Hands the raw connection to the pool to close, then logs the pool's status at debug
		/// level.
		/// </summary>
		private void closeConnection(ConnectionPool pool, OZConnection conn)
		{
			pool.closeConnection(conn.Connection);
			if( _logger.IsDebugEnabled )_logger.Debug(pool.getPoolStatus());
		}
		#endregion

		#region private utilities
		/// <summary>
		/// Holds the lock on this while scanning, so the check cannot overlap RemovePool.
		/// </summary>
		private bool isExistAlias(string aliasName)
		{
			bool isExist = false;

			lock (this)
			{
				foreach (ConnectionPool conPool in _connectionPools)
				{
					if (OZString.EqualsIgnoreCase(aliasName, conPool.Alias))
					{
						isExist = true;
						break;
					}
				}
			}

			return isExist;
		}
		#endregion
	}
}
