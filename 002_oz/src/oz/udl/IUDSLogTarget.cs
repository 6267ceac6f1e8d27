/*
 * Adds an executed command, its QueryType, execution time and state.
 */
namespace oz.udl
{
	public interface IUDSLogTarget : IDMLogTarget, IUserDefinedLogTarget
	{

		string ExecuteCommand { get; }

		QueryType QueryType { get; }

		long CommandExecuteTime { get; }

		string CommandState { get; }
	}
}
