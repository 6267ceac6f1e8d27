using System;
using System.Web;
using System.Text;
using System.Xml;
using System.Threading;
using System.Collections;

using oz.dm.meta;
using oz.framework.log;
using oz.framework.cp;
using oz.framework.cp.io;
using oz.framework.cp.message;
using oz.framework.errorcode;
using oz.util;
using ozwsConst = ILogPacket;
using WSResponse = oz.framework.ws.WSResponse;
using OZResponseMessage = OZMessage;
using OZServerImpl = zWjZ;
using OZUserInfo = oz.framework.cp.message.OZEnvironment;

/// <summary>
/// Runs web-service requests through the CP protocol and records status, client and timing for the
/// monitor.
/// </summary>
internal abstract class OZWSHandlerBase : ozwsConst
{
	/// <summary>
	/// Trace logger
	/// </summary>
	internal static readonly OZLog log = OZLogManager.GetLogger("OZWSHandler");

	/// <summary>
	/// Empty data stream
	/// </summary>
	internal static readonly OZDataStream EmptyDataStream = new OZDataStream(System.IO.Stream.Null);

	private long startTime;
	private long recentLogTime = -1;
	private int recentLogOffset = -1;
	/// <summary>
	/// 클라이언트 IP
	/// </summary>
	private string clientIP;

	/// <summary>
	/// 서비스 종류
	/// </summary>
	private int serviceCode;
	private string dbConns = String.Empty;
	/// <summary>
	/// 메시지 수신 후 처리 결과(또는 상태)에 따른 적절한 코드값
	/// </summary>
	private int serviceStatus;

	internal abstract WSResponse FetchMessage(XmlTextReader reader, string requestType);

	// 쿼리 스트링에 추가로 넘어온 parameters
	protected internal StringBuilder serviceParameters = new StringBuilder(256);

	/// <summary>
	/// IIS HttpRequest object
	/// </summary>
	private HttpRequest httpRequest;

	/// <summary>
	/// IIS HttpContext object
	/// </summary>
	private HttpContext httpContext;

	/// <summary>
	/// request가 처리되는 과정에서 발생한 예외 객체
	/// error code를 갖도록 구현된 예외 객체임.
	/// </summary>
	private OZCPException serviceError;

	/// <summary>
	/// IOZRequest의 요청 메시지를 받아 IOZResponse에 적합한 응답 메시지를 생성한다.
	/// </summary>
	/// <param name="requests">OZ Request Message interface</param>
	/// <returns>OZ Response Message interface</returns>
	protected internal OZResponseMessage[] FetchMessage(params OZCPRequest[] requests)
	{
		// These checks run before the try, so the monitor is never started or ended for them.
		if (OZCollection.IsNullOrEmpty(requests))
		{
			throw new OZServerRuntimeException(
				"Illegal service status. No request messages");
		}

		HttpContext context = HttpContext.Current;

		if (context == null)
		{
			throw new OZServerRuntimeException(
				"Invalid service state. Cannot retreive current HttpContext");
		}

		try
		{
			// 모니터링 시스템에 시작을 알림.
			if (OZServerImpl.UDLManager.IsMonitorLoggerActivated)
			{
				// Context and request are kept only when the monitor logger is on; otherwise these
				// properties stay null.
				HttpContext = context;
				HttpRequest = context.Request;
			}

			// Set before StartHandler so the monitor sees the client address.
			clientIP = context.Request.UserHostAddress;
			OZServerImpl.MonitorManager.StartHandler(this);

			int maxOfRequestProcessing = requests.Length;
			OZResponseMessage[] responseMessages
				= new OZResponseMessage[maxOfRequestProcessing];
			// One guest identity is shared by every request in the batch.
			OZUserInfo userInfo = new OZUserInfo();
			userInfo.UserName = "guest";
			userInfo.Password = "guest";

			for (int i = 0; i < maxOfRequestProcessing; i++)
			{
				requests[i].ProcessType = OZRequestType.WebService;
				requests[i].Environment = userInfo;
				responseMessages[i] = requests[i].FetchMessage(EmptyDataStream, context, null);
			}

			// 요청된 작업이 성공했으면 성공 코드를 설정한다.
			serviceStatus = 9001;
			return responseMessages;
		}
		catch (OZCPException ex)
		{
			// 9002 marks failure and 9001 success; ServiceError holds the exception.
			serviceStatus = 9002;
			serviceError = ex;
			log.Error("Exception Occured in Message Fetching.", ex);
			throw;
		}
		catch (Exception ex)
		{
			// Non-CP exceptions are wrapped: IOException maps to IORead, anything else to
			// InternalUnhandled.
			serviceStatus = 9002;

			// IOException 여부 파악
			OZErrorCode code = ex is System.IO.IOException ?
				OZErrorCode.IORead : OZErrorCode.InternalUnhandled;

			OZCPException exception
				= new OZCPException(code, "OZWebSerice", ex.Message, ex);

			serviceError = exception;

			throw exception;
		}
		finally
		{
			// Runs on success and failure alike, always after StartHandler.
			OZServerImpl.MonitorManager.EndHandler(this);
		}
	}

	/// <summary>
	/// requests에 대한 처리가 시작된 쓰레드 작업 시간
	/// (System.DateTime.Now.Ticks 값)
	/// </summary>
	public long StartTime
	{
		get
		{
			return startTime;
		}
		set
		{
			startTime = value;
		}
	}

	/// <summary>
	/// 클라이언트 IP
	/// </summary>
	public string ClientIP
	{
		get
		{
			return clientIP;
		}
		set
		{
			clientIP = value;
		}
	}

	public int ServiceCode
	{
		get
		{
			return serviceCode;
		}
		set
		{
			serviceCode = value;
		}
	}

	/// <summary>
	/// 서비스 호출 파라미터
	/// </summary>
	public string ServiceParameters
	{
		get
		{
			return serviceParameters.ToString();
		}
		// Setting appends to the existing text; it never replaces it.
		set
		{
			serviceParameters.Append(value);
		}
	}

	/// <summary>
	/// 메시지 수신 후 처리 결과(또는 상태)에 따른 적절한 코드값
	/// </summary>
	public int ServiceStatus
	{
		// Stays 0 until a batch succeeds or fails.
		get
		{
			return serviceStatus;
		}
	}

	public virtual string DBSessionIDs
	{
		get
		{
			return String.Empty;
		}
	}

	public HttpRequest HttpRequest
	{
		get
		{
			return httpRequest;
		}
		set
		{
			httpRequest = value;
		}
	}

	public HttpContext HttpContext
	{
		get
		{
			return httpContext;
		}
		set
		{
			httpContext = value;
		}
	}

	/// <summary>
	/// FRF 로그인 유저 명
	/// </summary>
	public string UserName
	{
		get
		{
			return String.Empty;
		}
	}

	public int RecentLogOffset
	{
		get
		{
			return recentLogOffset;
		}
		set
		{
			recentLogOffset = value;
		}
	}

	public long RecentLogTime
	{
		get
		{
			return recentLogTime;
		}
		set
		{
			recentLogTime = value;
		}
	}

	public OZCPException ServiceError
	{
		get
		{
			return serviceError;
		}
	}

	public string ThreadName
	{
		get
		{
			// Reports the thread calling the getter, not necessarily the one that ran the
			// requests.
			return Thread.CurrentThread.Name;
		}
	}

	public void setDBConns(OZDataModule dm)
	{
		if (dm != null)
		{
			Hashtable dbConnTable = dm.DBConns;

			if (dbConnTable != null)
			{
				//Connection Name[Total of Open Count]
				System.IO.StringWriter buff = new System.IO.StringWriter();
				// Output looks like "A[2],B[1]"; order follows Hashtable enumeration, and each
				// value must be an int.
				foreach (String key in dbConnTable.Keys)
				{
					buff.Write("," + key + "[" + ((int)dbConnTable[key]) + "]");
				}

				// Substring(1) drops the comma written before the first entry.
				String text = buff.ToString();
				dbConns = text.Length > 0 ? text.Substring(1) : String.Empty;
			}
		}
	}

	public string DBConns
	{
		get
		{
			return dbConns;
		}
	}
}
