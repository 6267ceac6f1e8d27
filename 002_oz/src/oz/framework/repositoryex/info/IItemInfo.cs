/*
 * Read-only item snapshot: check-out state and user, category link, creator, size, update time and
 * Authority. Times and sizes are longs and IDs are strings, as in the other info types.
 */
using oz.framework.repository;

namespace oz.framework.repositoryex.info {
  public interface IItemInfo {
    bool IsCheckedOut { get; }
    bool IsDeletable { get; }
    string ID { get; }
    string Name { get; }
    string CategoryID { get; }
    string CategoryName { get; }
    long UpdateTime { get; }
    string Description { get; }
    string Comment { get; }
    string CreatedUserID { get; }
    string CreatedUserName { get; }
    string CheckOutUser { get; }
    string CheckOutLocalPath { get; }
    Authority Permission { get; }
    long Size { get; }
  }
}
