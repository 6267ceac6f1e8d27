/*
 * Adds an alias, procedure name, ordered parameter list, execution time and state to IDMLogTarget.
 */
using System.Collections;

namespace oz.udl
{
	public interface IProcedureLogTarget : IDMLogTarget, IUserDefinedLogTarget {

		string Alias { get; }

		string ProcedureName { get; }

		IList ParameterList { get; }

		long ProcedureExecuteTime { get; }

		string ProcedureState { get; }
	}
}
