/*
 * Monitoring data for one log entry: thread, service timing and status, memory, database session
 * and connections, and error details. It extends IUserDefinedLogTarget directly rather than
 * IDMLogTarget.
 */
namespace oz.udl
{
	public interface IMonitorLogTarget : IUserDefinedLogTarget {

		string Mark { get; }

		int ThreadID { get; }

		long ServiceTime { get; }

		long FreeMemory { get; }

		long TotalMemory { get; }

		int ServiceCode { get; }

		int ServiceStatus { get; }

		string ServiceParameter { get; }

		string DBSessionID { get; }

		long ExecuteTime { get; }

		int ErrorCode { get; }

		string ErrorMsg { get; }
	        
		string ErrorStackTrace { get; }

		string ThreadName { get; }

		string DBConns { get; }
	}
}
