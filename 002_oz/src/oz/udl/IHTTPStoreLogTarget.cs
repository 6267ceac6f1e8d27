/*
 * Adds a URL, its access time and access state to IDMLogTarget.
 */
namespace oz.udl
{
	public interface IHTTPStoreLogTarget : IDMLogTarget, IUserDefinedLogTarget {

		string URL { get; }

		long HTTPAccessTime { get; }

		string HTTPAccessState { get; }
	}
}
