/*
 * Carries the outcome of a GET_TRANSACTION request back to the client as a success flag, an error
 * code and a message, which FrameworkRequestTransaction.FetchMessage fills in.
 */
using oz.framework.cp.io;
using oz.util;
using OZCPResponse = OZMessage;

namespace oz.framework.cp.message
{
	/// <summary>
	/// Result of a GET_TRANSACTION request: success flag, error code and message.
	/// </summary>
	[DenyObfuscation]
	internal class FrameworkResponseTransaction : OZCPResponse
	{
		#region [ attributes ]
		private bool m_excuteError;
		private int m_errrCode;
		private string m_errMsg = string.Empty;
		#endregion
		
		#region [ property ]
		/// <summary>
		/// True on success; FetchMessage sets it to false on failure.
		/// </summary>
		public bool ExcuteError
		{
			get
			{
				return m_excuteError;
			}
			set
			{
				m_excuteError = value;
			}
		}
		
		/// <summary>
		/// Holds the script result on success or the exception message on failure.
		/// </summary>
		public string ErrMsg
		{
			get
			{
				return m_errMsg;
			}
			set
			{
				m_errMsg = value;
			}
		}
		
		public int ErrCode
		{
			get
			{
				return m_errrCode;
			}
			set
			{
				m_errrCode = value;
			}
		}
		#endregion
		#region method

		internal override void ReadInternal(OZDataStream @in)
		{
			// For any code other than GET_TRANSACTION nothing is read, matching WriteInternal,
			// which then writes nothing.
			OZFrameworkConst code = (OZFrameworkConst)MessageCode;
			if (code != OZFrameworkConst.GET_TRANSACTION)
			{
				return;
			}
				
			m_excuteError = @in.ReadBoolean();
			m_errrCode = @in.ReadInt() ;
			m_errMsg = @in.ReadString();
		}


		internal override void WriteInternal(OZDataStream @out)
		{
			OZFrameworkConst code = (OZFrameworkConst)MessageCode;
			if (code != OZFrameworkConst.GET_TRANSACTION)
			{
				return;
			}
			
			// The order here (flag, code, message) must match ReadInternal.
			@out.WriteBoolean(m_excuteError);
			@out.WriteInt(m_errrCode);
			@out.WriteString(m_errMsg);
			
		}
		#endregion
	}
}
