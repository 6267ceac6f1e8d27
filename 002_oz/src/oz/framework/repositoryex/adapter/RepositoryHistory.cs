/*
 * Adds time-based history calls: changing a version's comment or datetime, reading an item as of a
 * datetime, listing history by datetime, and setting a check-in time. Datetimes are long values.
 */
using System.IO;
using oz.framework.repositoryex.info;
using oz.framework.repository;
using oz.framework.errorcode;

namespace oz.framework.repositoryex.adapter {
  public interface RepositoryHistory : IRepositoryHistory {
    bool ModifyHistoryItemComment(object session, string itemID, int version, string comment);
    bool ModifyHistoryItemDatetime(object session, string itemID, int version, long datetime);
    Stream GetHistoryItemByDatetime(object session, string itemID, long datetime);
    IHistoryInfo[] GetHistoryInfosByDatetime(object session, string itemID);
    void SetCheckInTime(object session, string itemID, IItemInfo itemInfo, long datetime);
  }
}
