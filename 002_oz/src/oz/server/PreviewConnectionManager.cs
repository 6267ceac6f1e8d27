/*
 * Supplies connections for previews. On a bare server it opens connections itself from the current
 * pool info through SimpleConnectionManager and closes them on release. Otherwise it forwards each
 * call to the edit server's connection manager captured at construction. Alias lookups replace the
 * stored pool info, which GetConnectionPoolInfo returns whatever alias it is asked for.
 */
using oz.util;
using oz.server;
using oz.framework.db;
using oz.framework.log;
using oz.dm.meta;
using OZEditServer = zWjZ;
using ServerConfig = oz.server.PathFinder;

namespace oz.server
{
	internal class PreviewConnectionManager : IDBConnectionManager
	{
		private static readonly OZLog logger = OZLogManager.GetLogger("PreviewConnectionManager");

		private ConnectionPoolInfo			cpi;
		private IDBConnectionManager		dbcm;

		internal PreviewConnectionManager(ConnectionPoolInfo pi)
		{
			cpi	= pi;
			if(!OZSystem.IsBareServer)
				dbcm = OZEditServer.ConnectionManager;
		}

		internal ConnectionPoolInfo ConnectionInfo
		{
			set
			{
				cpi = value;
			}
			get
			{
				return cpi;
			}
		}
		
		private OZConnection barePreviewConnection()
		{
			if (cpi != null)
			{
				// Forces a single initial connection before the pool manager for this info is
				// fetched; returns null when no pool info has been set.
				cpi.InitialConnections	= 1;
				SimpleConnectionManager theConnManager	= SimpleConnectionManager.GetInstance(cpi);
				return theConnManager.GetConnection();
			}
			return null;
		}

		#region IDBConnectionManager

		public OZConnection GetConnection(string key, string passwd)
		{
			// In bare mode the key and password are ignored; the current pool info decides which
			// connection is opened.
			if(OZSystem.IsBareServer) return barePreviewConnection();
			else		  return dbcm.GetConnection(key, passwd);
		}

		public OZConnection GetConnectionByAlias(string alias)
		{
			// A bare server looks the alias up in the server's pool file (OZ_HOME/config/db.properties).
			if(OZSystem.IsBareServer) return GetConnectionByAlias(alias, ServerConfig.ConnectionPoolConfigFileName);
			else
			{
				// Stores the alias's pool info so that GetConnectionPoolInfo reports it.
				cpi = dbcm.GetConnectionPoolInfo(alias, true);
				return dbcm.GetConnectionByAlias(alias);
			}
		}
		public OZConnection GetConnectionByAlias(string alias, string aliasFileName)
		{
			if(OZSystem.IsBareServer)
			{
				OZProperties aliasProp	= new OZProperties();
				// Relative file names are resolved under OZ_HOME.
				if(!System.IO.Path.IsPathRooted(aliasFileName))
				{
					aliasFileName	= PathFinder.ReplaceOZHOME(@"%OZ_HOME%/" + aliasFileName);
				}
				aliasProp.Load(aliasFileName);
				// The properties are grouped by alias. An unknown alias is logged and yields null,
				// and the previous pool info stays in place.
				IStringDictionary splited = OZDictionary.Split(aliasProp)[alias];
				if(splited == null)
				{
					logger.Warn("Cannot find connection information of alias "+alias);
					return null;
				}
	            
				cpi = new ConnectionPoolInfo(alias, splited);
				return barePreviewConnection();
			}
			else
			{
				cpi = dbcm.GetConnectionPoolInfo(alias, true);
				return dbcm.GetConnectionByAlias(alias);
			}
		}

		public void FreeConnection(string key, OZConnection con)
		{
			if(OZSystem.IsBareServer)
			{
				logger.Debug("Releasing connection. " + key);
				// Bare connections are closed and disposed instead of being returned to a pool.
				con.Connection.Close();
				con.Connection.Dispose();
			}
			else dbcm.FreeConnection(key, con);
		}
		public void FreeConnectionByAlias(string alias, OZConnection con)
		{
			if(OZSystem.IsBareServer)
			{
				logger.Debug("Releasing connection. " + alias);
				con.Connection.Close();
				con.Connection.Dispose();
			}
			else 
				dbcm.FreeConnectionByAlias(alias, con);
		}

		/// <summary>
		/// Ignores its arguments and returns the info set at construction or by the last alias
		/// resolved.
		/// </summary>
		public ConnectionPoolInfo GetConnectionPoolInfo(string alias, bool useAlias)
		{
			return cpi;
		}
		#endregion
	}
}
