/*
 * Adds a URL, its access time and access state to IDMLogTarget.
 */
namespace oz.udl
{
	public interface IXMLLogTarget : IDMLogTarget, IUserDefinedLogTarget {
		string URL { get; }
		long URLAccessTime { get; }
		string URLAccessState { get; }
	}
}
