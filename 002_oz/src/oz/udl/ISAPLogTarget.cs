/*
 * Adds a SAP function's name, type, input parameters, result set types, execution time and state
 * to IDMLogTarget.
 */
using System.Collections;

namespace oz.udl
{
	public interface ISAPLogTarget : IDMLogTarget, IUserDefinedLogTarget {

		string FunctionName { get; }

		string FunctionType { get; }

		IDictionary InputParameters { get; }

		string ResultSetTypes { get; }

		long FunctionExecuteTime { get; }

		string FunctionState { get; }
	}
}
