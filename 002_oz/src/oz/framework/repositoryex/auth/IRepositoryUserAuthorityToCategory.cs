/*
 * Grants and reads a user's Authority on a category, and lists categories, users or items by a
 * required permission. Modify and GetAuthority both take userID before categoryID.
 */
using oz.framework.repositoryex.info;
using oz.framework.repository;

namespace oz.framework.repositoryex.auth {
  public interface IRepositoryUserAuthorityToCategory {

    IRepository Repository {
      get;
      set;
    }

    AuthorityAccess AccessType {
      get;
    }

    bool Modify(object session, string userID, string categoryID, Authority permission, string client_ip);
    Authority GetAuthority(object session, string userID, string categoryID);
    ICategoryInfo[] GetCategoryInfos(object session, string userID, string categoryID, Authority permission);
    IUserInfo[] GetUserInfos(object session, string categoryID, Authority permission);
    IItemInfo[] GetItemInfos(object session, string userID, string categoryID, Authority permission);
  }
}
