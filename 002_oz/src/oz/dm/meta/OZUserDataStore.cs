using System;
using System.Collections;
using System.Reflection;

using oz.framework.db;
using oz.framework.policy;
using oz.uds;
using oz.udd;
using oz.util;
using OZReflection = oz.dms.ReflectionUtility;
using OZTypeLoader = oz.server.AssemblyConfiguration;
using PathFinder = oz.server.PathFinder;

namespace oz.dm.meta
{
	/// <summary>
	/// Store of user data sets (tag OZUDSTORE). It creates the user class named by CLASSNAME and
	/// hands it the report parameters, a logger, the HTTP context and the pool connections it asks
	/// for. On a bare server LIBRARY may name the DLL to load the class from.
	/// </summary>
	public sealed class OZUserDataStore : OZDataStore
	{
		private string m_className;
		private string m_library;
		private object m_implementation;
		private IDataAction m_dataAction;
		private MethodInfo m_insert;
		private MethodInfo m_update;
		private MethodInfo m_delete;
		private MethodInfo m_commit;
		private MethodInfo m_rollback;
		// alias -> OZConnection handed to the user class, given back on Dispose.
		private Hashtable m_connections = new Hashtable();

		public OZUserDataStore() : base()
		{
			IsUDS = true;
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.UserDataStore; }
		}

		internal override OZAttributeList Attribute
		{
			set
			{
				base.Attribute = value;
				m_className = value["CLASSNAME"];
				m_library = value["LIBRARY"];
			}
		}

		/// <summary>
		/// The user object; null before Init.
		/// </summary>
		internal object Implementation
		{
			get { return m_implementation; }
		}

		/// <summary>
		/// Set when the user class implements IDataAction; otherwise the Insert/Update/Delete
		/// methods below are used.
		/// </summary>
		internal IDataAction DataActionInterface
		{
			get { return m_dataAction; }
		}

		internal MethodInfo InsertMethod
		{
			get { return checkMethod(m_insert, "Insert"); }
		}

		internal MethodInfo UpdateMethod
		{
			get { return checkMethod(m_update, "Update"); }
		}

		internal MethodInfo DeleteMethod
		{
			get { return checkMethod(m_delete, "Delete"); }
		}

		private MethodInfo checkMethod(MethodInfo method, string name)
		{
			if (method == null)
			{
				throw SecureLevelFactory.GetOZBindException(Name, "The user data store has no " + name + " method.");
			}
			return method;
		}

		public override void Init()
		{
			if (OZString.IsNullOrEmpty(m_className))
			{
				throw SecureLevelFactory.GetOZBindException(Name, "CLASSNAME of the user data store is not set.");
			}
			m_implementation = null;
			if (OZSystem.IsBareServer && !OZString.IsNullOrEmpty(m_library))
			{
				try
				{
					Assembly library = Assembly.LoadFile(PathFinder.ReplaceOZHOME(m_library));
					m_implementation = library.CreateInstance(m_className);
				}
				catch (Exception e)
				{
					log.Error("Error loading design time assembly. ", e);
				}
			}
			if (m_implementation == null)
			{
				m_implementation = OZTypeLoader.LoadFromCurrentDomain(m_className, new object[] { });
			}

			if (m_implementation is oz.uds.IParameterRef)
			{
				((oz.uds.IParameterRef)m_implementation).Parameters = DataModule.Parameters;
			}
			if (m_implementation is oz.uds.ILoggerRef)
			{
				((oz.uds.ILoggerRef)m_implementation).Logger = log;
			}
			if (m_implementation is IHttpContextRef)
			{
				((IHttpContextRef)m_implementation).HttpContext = DataModule.CurrentHttpContext;
			}
			if (m_implementation is IConnectionRef)
			{
				((IConnectionRef)m_implementation).Connections = openConnections(((IConnectionRef)m_implementation).Aliases);
			}

			m_dataAction = m_implementation as IDataAction;
			if (m_dataAction == null)
			{
				OZReflection.GetAttribute(m_implementation, typeof(InsertAttribute), out m_insert);
				OZReflection.GetAttribute(m_implementation, typeof(UpdateAttribute), out m_update);
				OZReflection.GetAttribute(m_implementation, typeof(DeleteAttribute), out m_delete);
				OZReflection.GetAttribute(m_implementation, typeof(CommitAttribute), out m_commit);
				OZReflection.GetAttribute(m_implementation, typeof(RollbackAttribute), out m_rollback);
			}

			if (m_implementation is IUserDataStore)
			{
				((IUserDataStore)m_implementation).Init();
			}
		}

		/// <summary>
		/// alias -> IDbConnection (OZUDSConnection) for each pool alias the user class names.
		/// </summary>
		private IDictionary openConnections(string[] aliases)
		{
			Hashtable result = new Hashtable();
			if (aliases == null)
			{
				return result;
			}
			foreach (string alias in aliases)
			{
				if (OZString.IsNullOrEmpty(alias) || result.ContainsKey(alias))
				{
					continue;
				}
				OZConnection connection = DataModule.ConnectionManager.GetConnectionByAlias(alias);
				m_connections[alias] = connection;
				result[alias] = new OZUDSConnection(connection);
			}
			return result;
		}

		public override string Commit()
		{
			if (m_dataAction != null)
			{
				return m_dataAction.Commit();
			}
			if (m_commit != null)
			{
				return m_commit.Invoke(m_implementation, null) as string;
			}
			return null;
		}

		public override void Rollback()
		{
			if (m_dataAction != null)
			{
				m_dataAction.Rollback();
			}
			else if (m_rollback != null)
			{
				m_rollback.Invoke(m_implementation, null);
			}
		}

		/// <summary>
		/// Closes the user object and gives its connections back to their pools.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				if (m_implementation is IUserDataStore)
				{
					((IUserDataStore)m_implementation).Close();
				}
			}
			catch (Exception e)
			{
				log.Error("Error during closing user data store.", e);
			}
			finally
			{
				foreach (DictionaryEntry entry in m_connections)
				{
					DataModule.ConnectionManager.FreeConnectionByAlias((string)entry.Key, (OZConnection)entry.Value);
				}
				m_connections.Clear();
				m_implementation = null;
			}
			base.Dispose();
		}
	}
}
