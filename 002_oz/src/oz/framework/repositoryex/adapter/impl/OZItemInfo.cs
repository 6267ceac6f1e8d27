using System;
using System.Collections;
using System.IO;
using oz.framework.repository;
using oz.framework.repositoryex.info;

namespace oz.framework.repositoryex.adapter.impl {
	/// <summary>
	/// 항목 정보 객체
	/// 항목 정보를 저장하는 속성 집합
	///	</summary>
	public class OZItemInfo : IItemInfo {

		/// <summary>
		/// 항목 정보 객체 생성자
		/// </summary>
		public OZItemInfo() {
		}

		/// <summary>
		/// 항목의 버젼 번호
		/// </summary>
		internal int Version {
			// Version and NumericCategoryID are internal extras that IItemInfo does not expose.
			get { return _version; }
			set { _version = value; }
		}
		
		/// <summary>
		/// 카테고리의 숫자 아이디
		/// </summary>
		internal int NumericCategoryID {
			get { return _numericCategoryID; }
			set { _numericCategoryID = value; }
		}

		#region IItemInfo Members

		/// <summary>
		///  체크아웃 여부
		/// </summary>
		public bool IsCheckedOut {
			get { return _isCheckedOut; }
			set { _isCheckedOut = value; }
		}

		/// <summary>
		/// 삭제 가능 여부
		/// </summary>
		public bool IsDeletable {
			get { return _isDeletable; }
			set { _isDeletable = value; }
		}

		/// <summary>
		/// 항목 아이디
		/// </summary>
		public String ID {
			get { return _itemID; }
			set { _itemID = value; }
		}

		/// <summary>
		/// 항목 명칭
		/// </summary>
		public String Name {
			get { return _itemName; }
			set { _itemName = value; }
		}

		/// <summary>
		/// 상위 카테고리 아이디
		/// </summary>
		public String CategoryID {
			get { return _categoryID; }
			set { _categoryID = value; }
		}

		/// <summary>
		/// 상위 카테고리 명칭
		/// </summary>
		public String CategoryName {
			get { return _categoryName; }
			set { _categoryName = value; }
		}

		/// <summary>
		/// 수정시간
		/// </summary>
		public long UpdateTime {
			// The viewer builds its ETag from IItemInfo.UpdateTime and Size. If neither changes
			// when the file content does, a browser keeps serving its cached copy.
			get { return _updateTime; }
			set { _updateTime = value; }
		}

		/// <summary>
		/// 설명
		/// </summary>
		public String Description {
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// 비고
		/// </summary>
		public String Comment {
			get { return _comment; }
			set { _comment = value; }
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
		/// 체크아웃 사용자 아이디
		/// </summary>
		public String CheckOutUser {
			get { return _checkOutUser; }
			set { _checkOutUser = value; }
		}

		/// <summary>
		/// 항목의 체크아웃시 작업할 로컬파일패스
		/// </summary>
		public String CheckOutLocalPath {
			get { return _checkOutLocalPath; }
			set { _checkOutLocalPath = value; }
		}

		/// <summary>
		/// 사용자 권한
		/// </summary>
		public Authority Permission {
			get { return _permission; }
			set { _permission = value; }
		}

		/// <summary>
		/// 문서파일 크기(Byte)
		/// </summary>
		public long Size {
			// Byte count of the stored file, compared with the size part of the browser's tag.
			get { return _size; }
			set { _size = value; }
		}
		#endregion

		#region Inner members
		/// <summary>
		/// A new item starts not checked out, not deletable, with zero time and size and
		/// Authority.None.
		/// </summary>
		bool _isCheckedOut = false;
		bool _isDeletable = false;
		long _updateTime = 0L;
		long _size = 0L;
		Authority _permission = Authority.None;
		
		String _itemID = null;
		String _itemName = null;
		String _categoryID = null;
		String _categoryName = null;
		String _description = null;
		String _comment = null;
		String _createdUserID = null;
		String _createdUserName = null;
		String _checkOutUser = null;
		String _checkOutLocalPath = null;

		int _version = 0;
		int _numericCategoryID = 0;

		/// <summary>
		/// Lists only the ID, category and checkout state; the other fields are left out.
		/// </summary>
		public override string ToString() {
			StringWriter buf = new StringWriter();
			buf.WriteLine( "Item ID : " + _itemID );
			buf.WriteLine( "Category ID : " + _categoryID );
			buf.WriteLine( "Is Checked out : " + _isCheckedOut );
			buf.WriteLine( "Checkout User : " + _checkOutUser );
			return buf.ToString();
		}

		/// <summary>
		/// A null collection gives an empty array. CopyTo throws if any element is not an
		/// OZItemInfo.
		/// </summary>
		internal static OZItemInfo[] ToArray( ICollection col ) {
			if ( col == null ) {
				return new OZItemInfo[0];
			}

			OZItemInfo[] arr = new OZItemInfo[col.Count];
			col.CopyTo( arr, 0 );
			return arr;
		}
		#endregion

	}
}
