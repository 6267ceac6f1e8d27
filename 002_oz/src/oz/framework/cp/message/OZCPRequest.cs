using System;
using System.Collections;
using System.Text;
using System.Threading;
using System.Web;
using oz.framework.cp;
using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.framework.log;
using oz.usl;
using oz.util;

namespace oz.framework.cp.message
{
	/// <summary>
	/// Base of every request. The server creates the class named on the wire, reads it, and calls
	/// FetchMessage; the request also serves as the log packet of its own service.
	/// </summary>
	public abstract class OZCPRequest : OZMessage, ILogPacket
	{
		protected OZLog log = OZLogManager.GetLogger("Request");

		/// <summary>
		/// Parameters of the service as "name;value" pairs, for the monitor log.
		/// </summary>
		internal StringBuilder m_svcParams = new StringBuilder();
		internal string m_categoryName;
		internal string m_itemName;

		private long m_startTime = OZSystem.CurrentTimeInMillis;
		private long m_recentLogTime = -1L;
		private int m_recentLogOffset = -1;
		private string m_clientIP;
		private HttpContext m_httpContext;
		private HttpRequest m_httpRequest;
		private int m_serviceStatus;
		private OZCPException m_serviceError;
		private ArrayList[] m_cacheItemIDs;

		internal bool IsUSLRequest;
		internal OZUSLServer OZUSL;
		internal OZRequestType ProcessType = OZRequestType.Protocol;

		internal string ItemName
		{
			get { return m_itemName; }
			set { m_itemName = value; }
		}

		internal string CategoryName
		{
			get { return m_categoryName; }
			set { m_categoryName = value; }
		}

		internal abstract OZMessage FetchMessage(OZDataStream @out, HttpContext current, object session);

		internal abstract Type MessageCodeType { get; }

		/// <summary>
		/// A request with no fields of its own reads and writes nothing after the message code.
		/// </summary>
		internal override void ReadInternal(OZDataStream @in)
		{
		}

		internal override void WriteInternal(OZDataStream @out)
		{
		}

		/// <summary>
		/// Throws when code is not a member of the request's message code enum.
		/// </summary>
		internal void CheckMessageType(Type type, int code)
		{
			if (!Enum.IsDefined(type, code))
			{
				throw new OZCPException(OZErrorCode.COMMON_PROTOCOL_UNKNOWN_SERVICE, "Unknown message code [" + code + "] for " + GetType().Name);
			}
		}

		internal void SetCacheItemIDs(ArrayList[] itemIDs)
		{
			m_cacheItemIDs = itemIDs;
		}

		internal ArrayList[] CacheItemIDs
		{
			get { return m_cacheItemIDs; }
		}

		internal void SetServiceOK()
		{
			m_serviceStatus = (int)OZFrameworkConst.SERVICE_STATUS_OK;
		}

		internal void SetServiceFail(OZCPException e)
		{
			m_serviceStatus = (int)OZFrameworkConst.SERVICE_STATUS_FAIL;
			m_serviceError = e;
		}

		public long StartTime
		{
			get { return m_startTime; }
			set { m_startTime = value; }
		}

		public string ClientIP
		{
			get { return m_clientIP; }
			set { m_clientIP = value; }
		}

		public int ServiceCode
		{
			get { return MessageCode; }
		}

		public string ServiceParameters
		{
			get { return m_svcParams.ToString(); }
		}

		public int ServiceStatus
		{
			get { return m_serviceStatus; }
		}

		public string DBSessionIDs
		{
			get { return null; }
		}

		public HttpContext HttpContext
		{
			get { return m_httpContext; }
			set { m_httpContext = value; }
		}

		public HttpRequest HttpRequest
		{
			get { return m_httpRequest; }
			set { m_httpRequest = value; }
		}

		public string UserName
		{
			get { return Environment.UserName; }
		}

		public long RecentLogTime
		{
			get { return m_recentLogTime; }
			set { m_recentLogTime = value; }
		}

		public int RecentLogOffset
		{
			get { return m_recentLogOffset; }
			set { m_recentLogOffset = value; }
		}

		// Explicit, so that ServiceError in a request names the shared service exceptions.
		OZCPException ILogPacket.ServiceError
		{
			get { return m_serviceError; }
		}

		public string ThreadName
		{
			get { return Thread.CurrentThread.Name; }
		}

		public virtual string DBConns
		{
			get { return string.Empty; }
		}
	}
}
