using System;
using valnolin.util;
using oz.util;
using valnolin.framework.db;
using Auth = oz.framework.db.Auth;

namespace valnolin.framework.api
{
	/// <summary>
	/// 암호화가 된 패스워드를 갖고 있는 속성을 위해 암호화를 돕는 유틸리티
	/// </summary>
	public class Encryption
	{
		private Encryption()
		{
		}

		/// <summary>
		/// 소스 스트링의 값을 암호화하여 결과를 반환한다. 
		/// </summary>
		/// <remarks>"namespace.key=value" 형태의 스트링을 "namespace.key_encryped=암호화된 value" 형태로 변환한다.</remarks>
		/// <param name="src">ex) "contents.owner_domain.OZ_PASSWORD=password"</param>
		/// <param name="result">"contents.owner_domain.OZ_PASSWORD_encrypted=m239308bi0b214m2"</param>
		public static bool Encrypt( string src, out string result )
		{
			// On failure, result holds an error message instead of the encrypted text.
			if( OZString.IsNullOrEmpty( src ) )
			{
				result	= "Source string is null or empty." ;
				return false ;
			}

			// Only the first '.' splits off the namespace. The key may contain more dots.
			int nsIndex	= src.IndexOf( '.' );
			int equalIndex	= src.IndexOf( '=', nsIndex + 1 );

			if( nsIndex == -1 || equalIndex == -1 )
			{
				result	= "Format must be like string.string=string" ;
				return false ;
			}

			string nameSpace	= src.Substring( 0, nsIndex ) ;
			// For "contents.owner_domain.OZ_PASSWORD=pw", the namespace is "contents" and the key
			// is "owner_domain.OZ_PASSWORD". The namespace is also passed to Auth.Encode.
			result				= string.Format( "{0}.{1}_encrypted={2}", 
				nameSpace, src.Substring( nsIndex+1, equalIndex - nsIndex - 1 ), Auth.Encode( nameSpace, src.Substring( equalIndex+1 ) ) ) ;
			
			return true ;
		}
	}
}
