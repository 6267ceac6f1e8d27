/*
 * Grants and reads a group's Authority on a category, and lists categories, groups or items by a
 * required permission. Modify takes categoryID before groupID, while GetAuthority takes groupID
 * first.
 */
using oz.framework.repositoryex.info;
using oz.framework.repository;

namespace oz.framework.repositoryex.auth {
  public interface IRepositoryGroupAuthorityToCategory {

    IRepository Repository {
      get;
      set;
    }

    AuthorityAccess AccessType {
      get;
    }

    bool Modify(object session, string categoryID, string groupID, Authority permission, string client_ip);
    Authority GetAuthority(object session, string groupID, string categoryID);
    ICategoryInfo[] GetCategoryInfos(object session, string groupID, string categoryID, Authority permission);
    IGroupInfo[] GetGroupInfos(object session, string categoryID, Authority permission);
    IItemInfo[] GetItemInfos(object session, string groupID, string categoryID, Authority permission);
  }
}
