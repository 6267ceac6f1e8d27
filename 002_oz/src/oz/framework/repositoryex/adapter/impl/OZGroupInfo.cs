using System;
using System.Collections;
using oz.framework.repository;
using oz.framework.repositoryex.info;

namespace oz.framework.repositoryex.adapter.impl {
	/// <summary>
	/// 그룹 정보 객체
	/// 그룹 정보를 저장하는 속성 집합
	///	</summary>
	public class OZGroupInfo : IGroupInfo {

		/// <summary>
		/// 그룹 정보 객체 생성자
		/// </summary>
		public OZGroupInfo() {
			// Administrators starts as an empty Hashtable, so entries can be added without a null
			// check. The setter can still replace it with null.
			_groupAdmins = new Hashtable();
		}

		#region IGroupInfo Members
		/// <summary>
		/// 그룹 관리자들
		/// </summary>
		public IDictionary Administrators {
			get { return _groupAdmins; }
			set { _groupAdmins = value; }
		}

		/// <summary>
		/// 그룹 아이디
		/// </summary>
		public String ID {
			get { return _groupID; }
			set { _groupID = value; }
		}

		/// <summary>
		/// 그룹 명칭
		/// </summary>
		public String Name {
			get { return _groupName; }
			set { _groupName = value; }
		}

		/// <summary>
		/// 상위 그룹 아이디
		/// </summary>
		public String ParentID {
			get { return _parentGroupID; }
			set { _parentGroupID = value; }
		}

		/// <summary>
		/// 상위 그룹 명칭
		/// </summary>
		public String ParentName {
			get { return _parentGroupName; }
			set { _parentGroupName = value; }
		}

		/// <summary>
		/// 설명
		/// </summary>
		public String Description {
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// 수정시간
		/// </summary>
		public long UpdateTime {
			get { return _updateTime; }
			set { _updateTime = value; }
		}

		/// <summary>
		/// 사용자 권한
		/// </summary>
		public Authority Permission {
			get { return _permission; }
			set { _permission = value; }
		}
		#endregion

		#region Inner members
		IDictionary _groupAdmins = null;
		long _updateTime = 0L;
		String _groupID = null;
		String _groupName = null;
		String _parentGroupID = null;
		String _parentGroupName = null;
		String _description = null;
		Authority _permission = Authority.None;

		/// <summary>
		/// A null collection gives an empty array. CopyTo throws if any element is not an
		/// OZGroupInfo.
		/// </summary>
		internal static OZGroupInfo[] ToArray( ICollection col ) {
			if ( col == null ) {
				return new OZGroupInfo[0];
			}

			OZGroupInfo[] arr = new OZGroupInfo[col.Count];
			col.CopyTo( arr, 0 );
			return arr;
		}
		#endregion

	}
}
