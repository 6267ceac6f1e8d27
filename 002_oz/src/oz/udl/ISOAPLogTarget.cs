/*
 * Adds a SOAP call's service, port, operation, endpoint, request XML, execution time and state to
 * IDMLogTarget.
 */
namespace oz.udl
{
	public interface ISOAPLogTarget : IDMLogTarget, IUserDefinedLogTarget {

		string ServiceName { get; }

		string Port { get; }

		string Operation { get; }

		string EndPoint { get; }

		string RequestXML { get; }

		long ServiceExecuteTime { get; }

		string ServiceState { get; }
	}
}
