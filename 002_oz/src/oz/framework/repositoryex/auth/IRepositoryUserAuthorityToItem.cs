/*
 * Grants and reads a user's Authority on one item, and lists users holding a permission on an item
 * or items a user holds it on.
 */
using oz.framework.repositoryex.info;
using oz.framework.repository;

namespace oz.framework.repositoryex.auth {
  public interface IRepositoryUserAuthorityToItem {

    IRepository Repository {
      get;
      set;
    }

    AuthorityAccess AccessType {
      get;
    }

    bool Modify(object session, string userID, string itemID, Authority permission, string client_ip);
    Authority GetAuthority(object session, string userID, string itemID);
    IUserInfo[] GetUserInfos(object session, string itemID, Authority permission);
    IItemInfo[] GetItemInfos(object session, string userID, Authority permission);
  }
}
