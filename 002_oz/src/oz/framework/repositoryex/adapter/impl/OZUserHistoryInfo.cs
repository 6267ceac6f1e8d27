using System;
using System.Collections;
using oz.framework.repositoryex.info;

namespace oz.framework.repositoryex.adapter.impl {
	/// <summary>
	/// 사용자 이력 정보 객체
	/// 사용자 이력 정보를 저장하는 속성 집합
	///	</summary>
	public class OZUserHistoryInfo : IUserHistoryInfo {

		/// <summary>
		/// 사용자 이력 정보 객체 생성자
		/// </summary>
		public OZUserHistoryInfo() {

		}

		#region IUserHistoryInfo Members

		/// <summary>
		/// 이력 생성 시간
		/// </summary>
		public long CreateDate {
			get { return _createDate; }
			set { _createDate = value; }
		}

		/// <summary>
		/// 이력 업무 구분
		/// </summary>
		public String TaskCategory {
			get { return _taskCategory; }
			set { _taskCategory = value; }
		}

		/// <summary>
		/// 이력 업무 수행 내용
		/// </summary>
		public String TaskContent {
			get { return _taskContent; }
			set { _taskContent = value; }
		}

		/// <summary>
		/// 사용자 접속 아이피
		/// </summary>
		public String IP {
			get { return _ip; }
			set { _ip = value; }
		}

		/// <summary>
		/// 사용자 이력을 소유하는 사용자 정보의 아이디
		/// </summary>
		public String UserID {
			// UserID reads and writes the _ID field.
			get { return _ID; }
			set { _ID = value; }
		}
		#endregion

		#region Inner members
		/// <summary>
		/// All fields start as 0 or null. The setters store values without checking them.
		/// </summary>
		long _createDate		= 0;
		String _taskCategory	= null;
		String _taskContent		= null;
		String _ip				= null;
		String _ID				= null;

		/// <summary>
		/// A null collection gives an empty array. CopyTo throws if any element is not an
		/// OZUserHistoryInfo.
		/// </summary>
		internal static OZUserHistoryInfo[] ToArray( ICollection col ) {
			if ( col == null ) {
				return new OZUserHistoryInfo[0];
			}

			OZUserHistoryInfo[] arr = new OZUserHistoryInfo[col.Count];
			col.CopyTo( arr, 0 );
			return arr;
		}
		#endregion

	}
}
