/*
 * Read-only user snapshot: group link, login state with last IP and time, whether login is
 * enabled, an allowed-IP string and an Authority.
 */
using oz.framework.repository;

namespace oz.framework.repositoryex.info {
  public interface IUserInfo {
    string ID { get; }
    string Name { get; }
    string Password { get; }
    string GroupID { get; }
    string GroupName { get; }
    string Description { get; }
    long UpdateTime { get; }
    bool IsLoggedIn { get; }
    string SessionID { get; }
    bool IsLoginEnabled { get; }
    string LoginIP { get; }
    long LastLoginTime { get; }
    string Allowip { get; }
    Authority Permission { get; }
  }
}
