/*
 * Read-only group snapshot. Here IDs are strings and Administrators is an IDictionary, not the
 * IList of the older group view.
 */
using oz.framework.repository;

namespace oz.framework.repositoryex.info {
  public interface IGroupInfo {
    System.Collections.IDictionary Administrators
    {
      get;
    }
    string ID { get; }
    string Name { get; }
    string ParentID { get; }
    string ParentName { get; }
    string Description { get; }
    long UpdateTime { get; }
    Authority Permission { get; }
  }
}
