/*
 * Adds a file path, its access time and access state to IDMLogTarget.
 */
namespace oz.udl
{
	public interface IFileStoreLogTarget : IDMLogTarget, IUserDefinedLogTarget {
		string FilePath { get; }
		long FileAccessTime { get; }
		string FileAccessState { get; }
	}
}
