/*
 * Turns an ILogPacket snapshot into one monitor log record, marked start or end. The constructor
 * passes client, user and HTTP data to the base target and fills the rest. Service code, status
 * and execute time are real only on end records and -1 on start records. Error details are copied
 * only when the status is the failure code 9002. No field changes after construction.
 */
using System.Web;
using oz.framework.cp;
using oz.framework.log;
using oz.util;
using System.Threading;
using z9eZ = ILogPacket;
namespace oz.udl
{
	public class OZMonitorLogTarget : OZUserDefinedLogTarget, IMonitorLogTarget, IUserDefinedLogTarget
	{
		private bool _isEndOfTx;
		private string _mark;
		private string _dbConns = string.Empty;
		private string _svcParams;
		private string _dbSsids;
		private string _errorMsg = "";
		private string _errorStackTrace = "";
		private int _threadID;
		private int _svcCode;
		private int _svcStatus;
		private long _svcTime;
		private long _freeMem;
		private long _totalMem;
		private long _exeTime;
		private int _errorCode;
		private string _threadName;
		/// <summary>
		/// Never assigned here, so ProcessorID is always empty.
		/// </summary>
		private string m_processorid = string.Empty;
		public string Mark
		{
			get
			{
				return this._mark;
			}
		}
		public int ThreadID
		{
			get
			{
				return this._threadID;
			}
		}
		public long ServiceTime
		{
			get
			{
				return this._svcTime;
			}
		}
		public long FreeMemory
		{
			get
			{
				return this._freeMem;
			}
		}
		public long TotalMemory
		{
			get
			{
				return this._totalMem;
			}
		}
		public int ServiceCode
		{
			get
			{
				return this._svcCode;
			}
		}
		public int ServiceStatus
		{
			get
			{
				return this._svcStatus;
			}
		}
		public string ServiceParameter
		{
			get
			{
				return this._svcParams;
			}
		}
		public string DBSessionID
		{
			get
			{
				return this._dbSsids;
			}
		}
		public long ExecuteTime
		{
			get
			{
				return this._exeTime;
			}
		}
		public int ErrorCode
		{
			get
			{
				return this._errorCode;
			}
		}
		public string ErrorMsg
		{
			get
			{
				return this._errorMsg;
			}
		}
		public string ErrorStackTrace
		{
			get
			{
				return this._errorStackTrace;
			}
		}
		public string ThreadName
		{
			get
			{
				return this._threadName;
			}
		}
		public string DBConns
		{
			get
			{
				return this._dbConns;
			}
		}
		public string ProcessorID
		{
			get
			{
				return this.m_processorid;
			}
		}
		internal OZMonitorLogTarget(z9eZ target, bool isEndOfTx, long svcTime, long freeMem, long totalMem) : base(target.ClientIP, target.UserName, target.HttpRequest, target.HttpContext, "")
		{
			this._isEndOfTx = isEndOfTx;
			this._mark = (this._isEndOfTx ? "end" : "start");
			this._svcParams = (this._isEndOfTx ? null : target.ServiceParameters);
			// The hash code of the current Thread object serves as the thread id.
			this._threadID = Thread.CurrentThread.GetHashCode();
			this._svcTime = svcTime;
			this._freeMem = freeMem;
			this._totalMem = totalMem;
			this._svcCode = (this._isEndOfTx ? target.ServiceCode : -1);
			this._svcStatus = (this._isEndOfTx ? target.ServiceStatus : -1);
			// An end record carries the packet's service parameters; a start record gets an empty
			// string.
			this._svcParams = (this._isEndOfTx ? target.ServiceParameters : string.Empty);
			this._dbSsids = (this._isEndOfTx ? target.DBSessionIDs : string.Empty);
			// Elapsed time from the packet's start to svcTime. For example, start 1000 and svcTime
			// 1250 give 250. Start records hold -1.
			this._exeTime = (this._isEndOfTx ? (this._svcTime - target.StartTime) : -1L);
			this._threadName = target.ThreadName;
			// 9002 is the failure status set by OZServiceLogInfo.SetServiceStatus, and
			// ServiceError must then be non-null. A null message or trace becomes an empty string.
			if (this._svcStatus == 9002)
			{
				this._errorCode = (int)target.ServiceError.ErrorCode;
				this._errorMsg = (target.ServiceError.Message ?? "");
				this._errorStackTrace = (target.ServiceError.Trace ?? "");
			}
			this._dbConns = target.DBConns;
		}
	}
}
