using oz.framework.log;

namespace oz.external.login
{
	/// <summary>
	/// Both methods report failure by returning null, so callers must check for null before using
	/// the returned ID.
	/// </summary>
	public interface OZRepositoryExternalLogin
	{
		/// <summary>
		/// 외부의 ID/PWD정보로 인증을 요청한다.
        /// 로그인 성공시 OZ Repository 사용자 목록에 있는 ID를 리턴해준다.
        /// 인증되면 리턴 성공을 위한 ID를 리턴하면 되고 인증 실패시 null을 리턴하면 된다.
		/// </summary>
		string Login(OZLog log, string id, string pwd);

        /// <summary>
        /// 사용자를 생성한다.
        /// 성공시 OZ Repository에 생성될 ID를 리턴해준다.
        /// 생성된 ID를 리턴하면 되고 인증 실패시 null을 리턴하면 된다.
        /// </summary>
        string CreateUser (OZLog log, string id, string pwd);
	}
}
