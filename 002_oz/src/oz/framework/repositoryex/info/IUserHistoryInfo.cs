/*
 * One logged user action: its time as a long, task category and content, IP and user.
 */
namespace oz.framework.repositoryex.info {
  public interface IUserHistoryInfo {

    long CreateDate { get; }
    string TaskCategory { get; }
    string TaskContent { get; }
    string IP { get; }
    string UserID { get; }

  }
}
