/*
 * Adds to IRepositoryUser: recursive listing of a group's users, administrator add, remove, count
 * and list, a per-user allowed-IP setting, an external-login check, user history filtered by date
 * range, task category and IP, and recording of a login.
 */
using oz.framework.repositoryex.info;
using oz.framework.repository;

namespace oz.framework.repositoryex.adapter {
  public interface RepositoryUser : IRepositoryUser {
    IUserInfo[] GetUserInfoListInGroup(object session,string groupID, bool isRecursive);
    bool AddAdmin(object session, string userID, string client_ip);
    bool RemoveAdmin(object session, string userID, string client_ip);
    bool ModifyAllowip(object session, string userID, string allowip, string client_ip);
    bool IsExternalLogin();
    int GetAdminCount(object session);
    IUserInfo[] GetAdminList(object session);
    IUserHistoryInfo[] GetUserHistory(object session,string userID, string sDate, string eDate, string taskCategory, string ip);
    /// <summary>
    /// Unlike the other calls, the session is passed here as a string.
    /// </summary>
    void AddUserLoginHistory(string session, string client_ip);
 }
}
