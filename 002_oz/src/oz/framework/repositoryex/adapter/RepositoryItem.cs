/*
 * Extends IRepositoryItem with variants that carry explicit times. Creation and check-in take one
 * long timestamp per item, while the new GetItems overloads take a single datetime for every
 * requested ID. Items can also be listed per category, optionally recursively.
 */
using System.IO;
using oz.framework.repositoryex.info;
using oz.framework.errorcode;
using oz.framework.repository;

namespace oz.framework.repositoryex.adapter {
  public interface RepositoryItem : IRepositoryItem {
    /// <summary>
    /// Despite the singular name, this creates a batch, like the base CreateItems; it adds
    /// createdTimes parallel to itemNames and takes no client IP.
    /// </summary>
    string[] CreateItem(object session, string[] itemNames, string[] descriptions, Stream[] items,string comment, long[] createdTimes, OZErrorCode[] errCodes,string[] errMsgs);
    bool ModifyItemTime(object session, string itemID, long datetime);
    bool[] CheckIn(object session, string[] itemIDs, Stream[] items, string comment, bool[] keepCheckOut, long[] datetimes, OZErrorCode[] errCodes,string[] errMsgs);
    IItemInfo[] GetItemInfoListInCategory(object session, string categoryID, bool isRecursive);
    int GetItemVersionByDatetime(object session, string itemID);
    Stream[] GetItems(object session, string[] itemIDs, OZErrorCode[] errCodes, string[] errMsgs, long datetime);
    Stream[] GetItems(object session, string[] itemIDs, long[] modifiedTimes, ItemOptions[] options, OZErrorCode[] errCodes, string[] errMsgs, long datetime);
  }
}
