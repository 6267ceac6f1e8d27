/*
 * Extends IRepositoryCategory with a CreateItems overload that takes one creation time per item
 * and no client IP, and a call that sets a category's description.
 */
using System.IO;
using oz.framework.repositoryex.info;
using oz.framework.repository;
using oz.framework.errorcode;

namespace oz.framework.repositoryex.adapter {
  public interface RepositoryCategory : IRepositoryCategory {
    string[] CreateItems(object session, string[] itemNames, string[] descriptions, string[] categoryIDs, Stream[] items,string comment, long[] createdTimes, OZErrorCode[] errCodes, string[] errMsgs);
    bool ModifyCategoryDesc(object session, string categoryID, string description);
  }
}
