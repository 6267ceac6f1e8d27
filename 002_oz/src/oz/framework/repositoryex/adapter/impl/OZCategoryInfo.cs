using System;
using System.Collections;
using oz.framework.repository;
using oz.framework.repositoryex.info;

namespace oz.framework.repositoryex.adapter.impl {
	/// <summary>
	/// 카테고리 정보 객체
	/// 카테고리 정보를 저장하는 속성 집합
	///	</summary>
	public class OZCategoryInfo : ICategoryInfo {

		/// <summary>
		/// 카테고리 정보 객체 생성자
		/// </summary>
		public OZCategoryInfo() {
		}

		#region ICategoryInfo Members

		/// <summary>
		/// 카테고리 아이디
		/// </summary>
		public String ID {
			get { return _categoryID; }
			set { _categoryID = value; }
		}

		/// <summary>
		/// 카테고리 명칭
		/// </summary>
		public String Name {
			get { return _categoryName; }
			set { _categoryName = value; }
		}

		/// <summary>
		/// 상위 카테고리 아이디
		/// </summary>
		public String ParentID {
			get { return _parentCategoryID; }
			set { _parentCategoryID = value; }
		}

		/// <summary>
		/// 상위 카테고리 명칭
		/// </summary>
		public String ParentName {
			get { return _parentCategoryName; }
			set { _parentCategoryName = value; }
		}
			
		/// <summary>
		/// 비고
		/// </summary>
		public String Comment {
			get { return _comment; }
			set { _comment = value; }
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
		/// 생성 사용자 아이디
		/// </summary>
		public String CreatedUserID {
			get { return _createdUserID; }
			set { _createdUserID = value; }
		}

		/// <summary>
		/// 생성 사용자 명칭
		/// </summary>
		public String CreatedUserName {
			get { return _createdUserName; }
			set { _createdUserName = value; }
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
		/// <summary>
		/// Fields start as null, 0 and Authority.None. The setters store any value without checking
		/// it.
		/// </summary>
		String _categoryID = null;
		String _categoryName = null;
		String _parentCategoryID = null;
		String _parentCategoryName = null;
		String _comment = null;
		String _description = null;
		String _createdUserID = null;
		String _createdUserName = null;
		long _updateTime = 0L;
		Authority _permission = Authority.None;

		/// <summary>
		/// Copies the collection into a new array, and a null collection gives an empty array.
		/// Every element must be an OZCategoryInfo, or CopyTo throws.
		/// </summary>
		internal static OZCategoryInfo[] ToArray( ICollection col ) {
			if ( col == null ) {
				return new OZCategoryInfo[0];
			}

			OZCategoryInfo[] arr = new OZCategoryInfo[col.Count];
			col.CopyTo( arr, 0 );
			return arr;
		}
		#endregion

	}
}
