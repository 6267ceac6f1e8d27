/*
 * A search hit that holds either an item or a history entry; the Is flags tell which of the two
 * properties applies.
 */
namespace oz.framework.repositoryex.info {
  public interface ISearchResult {

    bool IsItemInfo {
      get;
    }

    bool IsHistoryInfo {
      get;
    }

    IItemInfo ItemInfo {
      get;
    }

    IHistoryInfo HistoryInfo {
      get;
    }

 }
}
