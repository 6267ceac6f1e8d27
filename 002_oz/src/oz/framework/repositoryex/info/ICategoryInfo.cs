/*
 * Read-only category snapshot: string IDs with parent link, comment, description, creator, update
 * time as a long, and an Authority.
 */
using oz.framework.repository;

namespace oz.framework.repositoryex.info {
  public interface ICategoryInfo {
    string ID {get;}
    string Name {get;}
    string ParentID {get;}
    string ParentName {get;}
    string Comment {get;}
    string Description {get;}
    long UpdateTime { get;}
    string CreatedUserID {get;}
    string CreatedUserName {get;}
    Authority Permission {get;}
  }
}
