using System;
using System.Collections;
using oz.framework.repository;
using oz.framework.repositoryex.info;

namespace oz.framework.repositoryex.adapter.impl {
	/// <summary>
	/// 사용자 정보 객체
	/// 사용자 정보를 저장하는 속성 집합
	///	</summary>
	
	public class OZUserInfo : IUserInfo {

		/// <summary>
		/// 사용자 정보 객체 생성자
		/// </summary>
		public OZUserInfo() {
		}

		/// <summary>
		/// 사용자 정보 객체 생성자
		/// </summary>
		/// <param name="id">아이디</param>
		/// <param name="name">명칭</param>
		internal OZUserInfo( String id, String name ) {
			// Sets only the ID and name; every other field keeps its default.
			_userID = id;
			_userName = name;
		}

		#region IUserInfo Members
		/// <summary>
		/// 아이디
		/// </summary>
		public String ID {
			get { return _userID; }
			set { _userID = value; }
		}
		
		/// <summary>
		/// 명칭
		/// </summary>
		public String Name {
			get { return _userName; }
			set { _userName = value; }
		}

		/// <summary>
		/// 소속 그룹 아이디
		/// </summary>
		public String GroupID {
			get { return _groupID; }
			set { _groupID = value; }
		}

		/// <summary>
		/// 소속 그룹 명칭
		/// </summary>
		public String GroupName {
			get { return _groupName; }
			set { _groupName = value; }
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
		/// 로그인 여부
		/// </summary>
		public bool IsLoggedIn {
			get { return _isLoggedIn; }
			set { _isLoggedIn = value; }
		}

		/// <summary>
		/// 조회가능한 세션 아이디
		/// </summary>
		public String SessionID {
			get { return _sessionID; }
			set { _sessionID = value; }
		}

		/// <summary>
		/// 로그인 가능 유무
		/// </summary>
		public bool IsLoginEnabled {
			get { return _isLoginEnabled; }
			set { _isLoginEnabled = value; }
		}

		/// <summary>
		/// 로그인시 사용한 아이피
		/// </summary>
		public String LoginIP {
			get { return _loginIP; }
			set { _loginIP = value; }
		}

		/// <summary>
		/// 마지막으로 로그인한 시각
		/// </summary>
		public long LastLoginTime {
			get { return _lastLoginTime; }
			set { _lastLoginTime = value; }
		}

		/// <summary>
		/// 사용자 권한
		/// </summary>
		public Authority Permission {
			get { return _permission; }
			set { _permission = value; }
		}

		/// <summary>
		/// 비밀번호
		/// </summary>
		public String Password {
			get { return _password; }
			set { _password = value; }
		}

		/// <summary>
		/// 허용 IP
		/// </summary>
		public String Allowip {
			// Kept as a single string; this class does not parse or check its format.
			get { return _allowip; }
			set { _allowip = value; }
		}
		#endregion

		#region Innter members
		long _updateTime = 0L;
		long _lastLoginTime = 0L;
		bool _isLoggedIn = false;
		/// <summary>
		/// A new user starts not logged in and with login disabled until these flags are set.
		/// </summary>
		bool _isLoginEnabled = false;

		String _userID = null;
		String _userName = null;
		String _groupID = null;
		String _groupName = null;
		String _description = null;
		String _sessionID = null;
		String _loginIP = null;
		String _password = null;
		Authority _permission = Authority.None;

		String _allowip = null;

		/// <summary>
		/// A null collection gives an empty array. CopyTo throws if any element is not an
		/// OZUserInfo.
		/// </summary>
		internal static OZUserInfo[] ToArray( ICollection col ) {
			if ( col == null ) {
				return new OZUserInfo[0];
			}

			OZUserInfo[] arr = new OZUserInfo[col.Count];
			col.CopyTo( arr, 0 );
			return arr;
		}
		#endregion

	}
}
