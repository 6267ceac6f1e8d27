/*
 * Describes a relational query for logging: alias, query text, state, execution time, prepared
 * values and its QueryType.
 */
using System.Collections;

namespace oz.udl
{
	public interface IRDBLogTarget : IDMLogTarget, IUserDefinedLogTarget
	{

		string Alias { get; }

		string Query { get; }

		string QueryState { get; }

		long QueryExecutionTime { get; }

		bool IsPrepared { get; }

		IList PreparedQueryValues { get; }

		QueryType QueryType { get; }
	}
}
