/*
 * Adds a listing of the groups under a group, optionally recursive. GetAuthGroupInfoList repeats
 * the base signature, so one implementation satisfies both.
 */
using oz.framework.repositoryex.info;
using oz.framework.repository;

namespace oz.framework.repositoryex.adapter {
  public interface RepositoryGroup : IRepositoryGroup {
    IGroupInfo[] GetGroupInfoListInGroup(object session, string groupID, bool isRecursive);
    IGroupInfo[] GetAuthGroupInfoList(object session, string _groupID);
  }
}
