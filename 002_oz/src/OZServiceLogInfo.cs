/*
 * Collects one service request's log data as an ILogPacket: the start time taken at construction,
 * client, user, service code and parameters, HTTP context, outcome and error. OZMonitorLogTarget
 * reads it to build start and end monitor records.
 */
using System.Threading;
using System.Web;
using oz.dm.meta;
using oz.framework.cp;
using oz.util;
using z9eZ = ILogPacket;
internal sealed class OZServiceLogInfo : z9eZ
{
	private long _startTime;
	/// <summary>
	/// Both stay -1 until a caller sets them.
	/// </summary>
	private long _recentLogTime = -1L;
	private int _recentLogOffset = -1;
	private string _clientIP;
	private string _serviceParameters;
	private string _userName;
	private string _dbConns = string.Empty;
	private int _serviceCode;
	private int _serviceStatus;
	private HttpContext _httpContext;
	private OZCPException _serviceError;
	public long StartTime
	{
		get
		{
			return this._startTime;
		}
		set
		{
			this._startTime = value;
		}
	}
	public string ClientIP
	{
		get
		{
			return this._clientIP;
		}
		set
		{
			this._clientIP = value;
		}
	}
	public int ServiceCode
	{
		get
		{
			return this._serviceCode;
		}
		set
		{
			this._serviceCode = value;
		}
	}
	public string ServiceParameters
	{
		get
		{
			return this._serviceParameters;
		}
		set
		{
			this._serviceParameters = value;
		}
	}
	public int ServiceStatus
	{
		get
		{
			return this._serviceStatus;
		}
	}
	/// <summary>
	/// Always null, and OZMonitorLogTarget copies it as the DB session id of an end record.
	/// </summary>
	public string DBSessionIDs
	{
		get
		{
			return null;
		}
	}
	public HttpContext HttpContext
	{
		get
		{
			return this._httpContext;
		}
		set
		{
			this._httpContext = value;
		}
	}
	public HttpRequest HttpRequest
	{
		get
		{
			if (this._httpContext != null)
			{
				return this._httpContext.Request;
			}
			return null;
		}
		// Ignores the value; the request always comes from HttpContext.
		set
		{
		}
	}
	public string UserName
	{
		get
		{
			return this._userName;
		}
		set
		{
			this._userName = value;
		}
	}
	public int RecentLogOffset
	{
		get
		{
			return this._recentLogOffset;
		}
		set
		{
			this._recentLogOffset = value;
		}
	}
	public long RecentLogTime
	{
		get
		{
			return this._recentLogTime;
		}
		set
		{
			this._recentLogTime = value;
		}
	}
	public OZCPException ServiceError
	{
		get
		{
			return this._serviceError;
		}
		set
		{
			this._serviceError = value;
		}
	}
	public string ThreadName
	{
		get
		{
			return Thread.CurrentThread.Name;
		}
	}
	public string DBConns
	{
		get
		{
			return this._dbConns;
		}
	}
	internal OZServiceLogInfo()
	{
		this._startTime = OZSystem.CurrentTimeInMillis;
	}
	/// <summary>
	/// 9001 marks success and 9002 failure. OZMonitorLogTarget reads ServiceError only when the
	/// status is 9002, so a failing status needs ServiceError set.
	/// </summary>
	internal void SetServiceStatus(bool isSuccessful)
	{
		this._serviceStatus = (isSuccessful ? 9001 : 9002);
	}
	/// <summary>
	/// Builds alias[connection] pairs joined by commas: each pair is written with a leading comma,
	/// then the first character is dropped. Example: aliases A→x and B→y give ",A[x],B[y]", which
	/// becomes "A[x],B[y]". Order follows the Hashtable. A null module or table keeps the previous
	/// value.
	/// </summary>
	public void setDBConns(OZDataModule dm)
	{
		if (dm != null)
		{
			System.Collections.Hashtable conns = dm.DBConns;
			if (conns != null)
			{
				System.IO.StringWriter writer = new System.IO.StringWriter();
				foreach (string alias in conns.Keys)
				{
					writer.Write(string.Concat(new object[]
					{
						",",
						alias,
						"[",
						conns[alias],
						"]"
					}));
				}
				string text = writer.ToString();
				this._dbConns = (text.Length > 0) ? text.Substring(1) : string.Empty;
			}
		}
	}
}
