/*
 * Read-only record of one check-in: item path, date, user and item version.
 */
namespace oz.framework.repository {

  public interface OZRepositoryHistory {

    string ItemPath
    {
      get;
    }

    string Date
    {
      get;
    }

    string CheckInUser
    {
      get;
    }

    int ItemVersion
    {
      get;
    }

  }

}
