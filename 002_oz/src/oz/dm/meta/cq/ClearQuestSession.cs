using System;
using System.Runtime.InteropServices;

namespace oz.dm.meta.cq
{
	/// <summary>
	/// A ClearQuest session: creates the ClearQuest COM server's session object (ProgID
	/// "ClearQuest.Session") and calls it through IClearQuestSession. Without ClearQuest installed
	/// (or without COM) the constructor throws NotSupportedException.
	/// </summary>
	internal sealed class ClearQuestSession : IClearQuestSession
	{
		internal const string ProgID = "ClearQuest.Session";

		private readonly object m_comObject;
		private readonly IClearQuestSession m_session;

		public ClearQuestSession()
		{
			Type type = null;
			try
			{
				type = Type.GetTypeFromProgID(ProgID, false);
			}
			catch (Exception)
			{
			}
			if (type == null)
			{
				type = findManagedServer();
			}
			if (type == null)
			{
				throw new NotSupportedException("The ClearQuest COM server (" + ProgID + ") is not installed.");
			}
			m_comObject = Activator.CreateInstance(type);
			m_session = (IClearQuestSession)m_comObject;
		}

		/// <summary>
		/// Where no COM registry serves the ProgID: a managed class carrying
		/// [ProgId("ClearQuest.Session")] in an assembly registered in assembly.properties or
		/// already loaded.
		/// </summary>
		private static Type findManagedServer()
		{
			System.Collections.ArrayList assemblies = new System.Collections.ArrayList();
			oz.server.AssemblyConfiguration manager = zWjZ.AssemblyManager;
			if (manager != null)
			{
				foreach (string alias in manager.Assemblies.Keys)
				{
					if (manager.Assemblies[alias].Assembly != null)
					{
						assemblies.Add(manager.Assemblies[alias].Assembly);
					}
				}
			}
			assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
			foreach (System.Reflection.Assembly assembly in assemblies)
			{
				Type[] types;
				try
				{
					types = assembly.GetExportedTypes();
				}
				catch (Exception)
				{
					continue;
				}
				foreach (Type t in types)
				{
					ProgIdAttribute progId = (ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute));
					if (progId != null && progId.Value == ProgID && typeof(IClearQuestSession).IsAssignableFrom(t))
					{
						return t;
					}
				}
			}
			return null;
		}

		/// <summary>The COM object, for Marshal.ReleaseComObject.</summary>
		internal object ComObject
		{
			get { return m_comObject; }
		}

		public void UserLogon(string login_name, string password, string database_name, int session_type, string database_set)
		{
			m_session.UserLogon(login_name, password, database_name, session_type, database_set);
		}

		public IClearQuestResultSet BuildSQLQuery(string sql_string)
		{
			return m_session.BuildSQLQuery(sql_string);
		}

		public object GetWorkSpace()
		{
			return m_session.GetWorkSpace();
		}

		public IClearQuestResultSet BuildResultSet(object query_def)
		{
			return m_session.BuildResultSet(query_def);
		}

		public IClearQuestQueryDef BuildQuery(string primary_entitydef_name)
		{
			return m_session.BuildQuery(primary_entitydef_name);
		}

		public bool SignOff()
		{
			return m_session.SignOff();
		}
	}
}
