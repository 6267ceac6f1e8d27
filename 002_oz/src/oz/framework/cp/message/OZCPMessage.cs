using oz.util;
using oz.framework.cp.message;
using System;

namespace oz.framework.cp.message
{	
	/// <summary> Root object of request / response messages from client to server.
	/// 
	/// </summary>
	public abstract class OZCPMessage
	{
        private OZEnvironment m_environment;
		private OZAttributeList m_uslClientParameters;
		private OZAttributeList m_uslServerParameters;

		internal OZEnvironment Environment
		{
            get
            {
                return m_environment;
            }
            set
            {
                m_environment = value;
            }
		}

        internal OZCPMessage()
		{
			// The environment is created here so Write and Read can use it at once; the parameter
			// lists stay null until assigned.
			m_environment = new OZEnvironment();
		}

		
		/// <summary> Getter method to return client properties list.
		/// 
		/// </summary>
		/// <returns> OZAttributeList USL attribute list.
		/// </returns>
		internal OZAttributeList USLClientParameters
		{
			get
			{
				return m_uslClientParameters;
			}
			set
			{
                // Stores value.Clone() rather than value itself; assigning null throws
                // NullReferenceException.
                m_uslClientParameters = (OZAttributeList)value.Clone();
			}
		}
		
		/// <summary> Getter method to return server properties list.
		/// 
		/// </summary>
		/// <returns> OZAttributeList USL attribute list.
		/// </returns>
		internal OZAttributeList USLServerParameters
		{
			get
			{
				return m_uslServerParameters;
			}
			set
			{
                // Same rule as the client list: the clone is stored, and a null value throws.
                m_uslServerParameters = (OZAttributeList)value.Clone();
			}
		}	
	}
}
