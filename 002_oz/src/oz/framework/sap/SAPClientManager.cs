using System;
using System.Collections;
using System.Runtime.CompilerServices;
using oz.framework.log;
using ServerContext = zWjZ;

namespace oz.framework.sap
{
	public abstract class SAPClientManager
	{
		/// <summary>
		/// 로깅을 위한 OZLog 객체
		/// </summary>
		public static OZLog log = OZLogManager.GetLogger("SAPClientManager");

		/// <summary>
		/// Client connection을 담고 있는 hashtable
		/// </summary>
		public IDictionary m_clients = new Hashtable();
		
		/// <summary>
		/// SAP Alias 명이 serverName||client||user.. 인... hashtable
		/// </summary>
		public IDictionary m_aliases = new Hashtable();

		/// <summary>
		/// SAPClientManager singleton 인스턴스
		/// </summary>
		private static SAPClientManager m_instance = null;
		/// <summary>
		/// Synchronized on a static method locks on the type, so concurrent first calls create only
		/// one instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static SAPClientManager GetInstance() 
		{
			if ( m_instance == null ) 
			{
				// 본 어셈블리에서 어셈블리를 참조하면 어셈블리 로딩시 오류가 발생
				// 그러므로, System.Reflection.Assembly 객체를 이용하여 로딩한다.

				try
				{
					Type clazz = ServerContext.AssemblyManager.Assemblies["OZSAPConnector"].Assembly.GetType("oz.sap.net.OZSAPClientManager", true, true);
					m_instance = (SAPClientManager) Activator.CreateInstance(clazz); 
				}
				catch ( Exception ex )
				{
					log.Debug("oz.sap.jco.OZSAPClientManager class loading error : " + ex.Message);
					// m_instance stays null on failure, so every later call retries the load.
					// Callers must handle a null result.
					return null;
				}
			}
			return m_instance;
		}
	}
}
