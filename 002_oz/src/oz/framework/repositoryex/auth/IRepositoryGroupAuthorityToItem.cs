/*
 * Grants and reads a group's Authority on a single item, and lists the groups that hold a
 * permission on an item or the items a group holds. Both Modify and GetAuthority take groupID
 * before itemID.
 */
using oz.framework.repositoryex.info;
using oz.framework.repository;

namespace oz.framework.repositoryex.auth {
  public interface IRepositoryGroupAuthorityToItem {

    IRepository Repository {
      get;
      set;
    }

    AuthorityAccess AccessType {
      get;
    }

    bool Modify(object session, string groupID, string itemID, Authority permission, string client_ip);
    Authority GetAuthority(object session, string groupID, string itemID);
    IGroupInfo[] GetGroupInfos(object session, string itemID, Authority permission);
    IItemInfo[] GetItemInfos(object session, string groupID, Authority permission);
  }
}
