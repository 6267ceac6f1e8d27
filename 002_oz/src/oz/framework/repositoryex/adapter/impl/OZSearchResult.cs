using oz.framework.repositoryex.info;

namespace oz.framework.repositoryex.adapter.impl {
	/// <summary>
	/// 검색 결과 객체
	/// 항목정보와 이력정보를 ISerachResult를 상속받아 캡슐하
	///	</summary>
	public class OZSearchResult : ISearchResult{

		/// <summary>
		/// 검색 결과 객체 생성자
		/// </summary>
		/// <param name="itemInfo">검색할 객체</param>
		public OZSearchResult( IItemInfo itemInfo ) {
			_source = itemInfo;
		}

		/// <summary>
		/// 검색 결과 객체 생성자
		/// </summary>
		/// <param name="historyInfo">검색할 객체</param>
		public OZSearchResult( IHistoryInfo historyInfo ) {
			_source = historyInfo;
		}

		/// <summary>
		/// 항목정보 객체인지 반환
		/// </summary>
		public bool IsItemInfo {
			get {
				return _source is IItemInfo;
			}
		}
		
		/// <summary>
		/// 이력정보 객체인지 반환
		/// </summary>
		public bool IsHistoryInfo {
			get {
				return _source is IHistoryInfo;
			}
		}

		/// <summary>
		/// 항목정보를 반환
		/// </summary>
		public IItemInfo ItemInfo {
			get {
				// Returns null when the result holds a history record; check IsItemInfo first.
				return _source as IItemInfo;
			}
		}

		/// <summary>
		/// 이력정보를 반환
		/// </summary>
		public IHistoryInfo HistoryInfo {
			get {
				return _source as IHistoryInfo;
			}
		}

		/// <summary>
		/// A constructor sets this to either an item or a history record. The kind is found at run
		/// time by type tests.
		/// </summary>
		object _source = null;

	}
}
