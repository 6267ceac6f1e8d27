using System;
using System.Collections;
using System.IO;
using oz.framework.repositoryex.info;

namespace oz.framework.repositoryex.adapter.impl {
	/// <summary>
	/// 항목 이력 정보 객체
	/// 항목 이력 정보를 저장하는 속성 집합
	///	</summary>
	public class OZHistoryInfo : IHistoryInfo {

		/// <summary>
		/// 항목 이력 정보 객체 생성자
		/// </summary>
		public OZHistoryInfo() {
		}

		#region IHistoryInfo Members
		/// <summary>
		/// 이력 정보를 소유하는 항목 정보의 아이디
		/// </summary>
		public String ItemID {
			get { return _itemID; }
			set { _itemID = value; }
		}

		/// <summary>
		/// 이력 정보를 소유하는 항목 정보의 명칭
		/// </summary>
		public String ItemName {
			get { return _itemName; }
			set { _itemName = value; }
		}

		/// <summary>
		/// 항목의 변경된 버젼 번호
		/// </summary>
		public int Version {
			get { return _version; }
			set { _version = value; }
		}

		/// <summary>
		/// 변경된 시간
		/// </summary>
		public long CheckInTime {
			get { return _checkInTime; }
			set { _checkInTime = value; }
		}

		/// <summary>
		/// 변경된 사용자 아이디
		/// </summary>
		public String CheckInUser {
			get { return _checkInUser; }
			set { _checkInUser = value; }
		}

		/// <summary>
		/// 항목 편집시 기록한 변경사항
		/// </summary>
		public String CheckInComment {
			get { return _checkInComment; }
			set { _checkInComment = value; }
		}
		#endregion

		#region Inner memebers
		String _itemID = null;
		String _itemName = null;
		String _checkInUser = null;
		String _checkInComment = null;
		String _itemFilePath = null;
		String _commentFilePath = null;
		int _version = 0;
		long _checkInTime = 0L;

		/// <summary>
		/// Both file paths are internal and outside IHistoryInfo, so only this assembly sees or
		/// sets them.
		/// </summary>
		internal string ItemFilePath {
			get { return _itemFilePath; }
			set { _itemFilePath = value; }
		}

		internal string CommentFilePath {
			get { return _commentFilePath; }
			set { _commentFilePath = value; }
		}

		/// <summary>
		/// File.Delete ignores a missing file but throws on a null or empty path, so both paths
		/// must be set. If the first delete throws, the second file is left in place.
		/// </summary>
		internal void DeleteFiles() {
			File.Delete( _itemFilePath );
			File.Delete( _commentFilePath );
		}

		/// <summary>
		/// A null collection gives an empty array. CopyTo throws if any element is not an
		/// OZHistoryInfo.
		/// </summary>
		internal static OZHistoryInfo[] ToArray( ICollection col ) {
			if ( col == null ) {
				return new OZHistoryInfo[0];
			}

			OZHistoryInfo[] arr = new OZHistoryInfo[col.Count];
			col.CopyTo( arr, 0 );
			return arr;
		}
		#endregion

	}
}
