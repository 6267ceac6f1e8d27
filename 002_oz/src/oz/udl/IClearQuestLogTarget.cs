/*
 * Adds execute type, query subtype, query text, execution time and state to IDMLogTarget's fields.
 */
namespace oz.udl
{
	public interface IClearQuestLogTarget : IDMLogTarget, IUserDefinedLogTarget {

		string ExecuteType { get; }

		string QuerySubType { get; }

		string Query { get; }

		long QueryExecuteTime { get; }

		string QueryState { get; }
	}
}
