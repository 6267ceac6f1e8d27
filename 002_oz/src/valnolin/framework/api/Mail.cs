using valnolin.util;
using oz.util;
using valnolin.framework.cp.message;
using valnolin.framework.cp.io;
using oz.framework.cp.io;
using valnolin.framework.mail ;
using oz.framework.mail ;
using oz.framework.cp.message;
using OZMailSender = MailSender;
using StringDictionary = oz.util.HashStringDictionary;
using _OZFrameworkAPI = ServerConnector;

namespace valnolin.framework.api
{
	using System.Collections.Specialized ;
	using System.IO ;

	/// <summary>
	/// Public facade for mail profiles ("aliases") and sending mail. Profile edits are server
	/// requests; sending builds a local OZMailSender from the profile the server holds.
	/// </summary>
	public class Mail
	{
		#region == PRIVATE MEMBER FIELDS ==
		private _Mail_ api ;
		#endregion

		public Mail( string url, string id, string password, bool autoLogin, bool useUSL )
		{
			api = new _Mail_( url, id, password, autoLogin, useUSL ) ;
		}

		public Mail( string ip, int port, string id, string password, bool autoLogin, bool useUSL )
		{
			api = new _Mail_( ip, port, id, password, autoLogin, useUSL ) ;
		}

		#region == Mail Configuration ==
		/// <summary>
		/// 메일 설정명들을 획득함
		/// </summary>
		public string[] GetMailAliasNames()
		{
			return api.GetMailAliasNames() ;
		}

		/// <summary>
		/// 메일 설정이름과 관련된 설정값들을 반환함
		/// </summary>
		public NameValueCollection GetAliasConfig( string aliasName )
		{
			return api.GetAliasConfig( aliasName ) ;
		}

		/// <summary>
		/// 메일 설정을 추가함
		/// </summary>
		/// <param name="aliasName">메일 설정명</param>
		/// <param name="properties">설정값들</param>
		public void AddAlias( string aliasName, NameValueCollection properties )
		{
			api.AddAlias( aliasName, properties ) ;
		}

		/// <summary>
		/// 메일 설정을 삭제함
		/// </summary>
		/// <param name="aliasName">메일 설정명</param>
		public void RemoveAlias( string aliasName )
		{
			api.RemoveAlias( aliasName ) ;
		}

		/// <summary>
		/// 메일 설정을 수정함
		/// </summary>
		/// <param name="aliasName">메일 설정명</param>
		/// <param name="modifiedAliasName">수정된 메일 설정명</param>
		/// <param name="properties">수정된 메일 설정값들</param>
		public void ModifyAlias( string aliasName, string modifiedAliasName, NameValueCollection properties )
		{
			api.ModifyAlias( aliasName, modifiedAliasName, properties ) ;
		}
		#endregion

		#region == Mail Service ==
		/// <summary>
		/// 메일을 동기적으로 전송한다.
		/// </summary>
		/// <param name="aliasName">설정에 사용될 alias</param>
		/// <param name="from">송신자 메일</param>
		/// <param name="fromRealName">송신자 이름</param>
		/// <param name="to">수신자들([이름] &lt;메일&gt; [,[이름2] &lt;메일2&gt;])</param>
		/// <param name="cc">참조수신자들([이름] &lt;메일&gt; [,[이름2] &lt;메일2&gt;])</param>
		/// <param name="bcc">숨은 참조수신자들([이름] &lt;메일&gt; [,[이름2] &lt;메일2&gt;])</param>
		/// <param name="subject">메일 제목</param>
		/// <param name="text">메일 본문</param>
		/// <param name="isHTML">메일 HTML 여부</param>
		/// <param name="localFileFullPath">첨부파일 경로</param>
		/// <param name="fileName">첨부파일</param>
		public bool SendSync( string aliasName, string from, string fromRealName, string to, string cc, string bcc, string subject, string text, bool isHTML, string localFileFullPath, string fileName )
		{
			// Returns the result of the send. Send below returns nothing.
			return api.SendSync(
				aliasName,
				from, 
				fromRealName,
				to, 
				cc, 
				bcc, 
				subject, 
				text, 
				isHTML, 
				localFileFullPath, 
				fileName ) ;
		}

		/// <summary>
		/// 메일을 비동기적으로 전송한다.
		/// </summary>
		/// <param name="aliasName">설정에 사용될 alias</param>
		/// <param name="from">송신자 메일</param>
		/// <param name="fromRealName">송신자 이름</param>
		/// <param name="to">수신자들([이름] &lt;메일&gt; [,[이름2] &lt;메일2&gt;])</param>
		/// <param name="cc">참조수신자들([이름] &lt;메일&gt; [,[이름2] &lt;메일2&gt;])</param>
		/// <param name="bcc">숨은 참조수신자들([이름] &lt;메일&gt; [,[이름2] &lt;메일2&gt;])</param>
		/// <param name="subject">메일 제목</param>
		/// <param name="text">메일 본문</param>
		/// <param name="isHTML">메일 HTML 여부</param>
		/// <param name="localFileFullPath">첨부파일 경로</param>
		/// <param name="fileName">첨부파일</param>
		public void Send( string aliasName, string from, string fromRealName, string to, string cc, string bcc, string subject, string text, bool isHTML, string localFileFullPath, string fileName )
		{
			api.Send( aliasName, from, fromRealName, to, cc, bcc, subject, text, isHTML, localFileFullPath, fileName ) ;
		}
		#endregion
	}
}

#region == Inherited for Mail ==
/// <summary>
/// Internal use only!
/// </summary>
class _Mail_ : _OZFrameworkAPI
{
	#region Constructor
	public _Mail_( string url, string id, string password, bool autoLogin, bool useUSL ) : base( url, id, password, autoLogin, useUSL )
	{
	}

	internal _Mail_( string ip, int port, string id, string password, bool autoLogin, bool useUSL ) : base( ip, port, id, password, autoLogin, useUSL )
	{
	}
	#endregion

	#region == Public Service ==
	#region == Mail Configuration ==
	/// <summary>
	/// A null input gives an empty dictionary. A key added several times to a NameValueCollection
	/// arrives as one comma-joined value, e.g. "a" and "b" become "a,b".
	/// </summary>
	private oz.util.IStringDictionary convert( System.Collections.Specialized.NameValueCollection properties )
	{
		StringDictionary dictionary = new StringDictionary() ;
		if( properties != null )
		{
			foreach( string key in properties.AllKeys )
			{
				dictionary[key]	= properties[key] ;
			}
		}
		return dictionary ;
	}

	/// <summary>
	/// A null input gives an empty collection rather than null.
	/// </summary>
	private System.Collections.Specialized.NameValueCollection convert( IStringDictionary properties )
	{
		System.Collections.Specialized.NameValueCollection nvc	 = new System.Collections.Specialized.NameValueCollection() ;
		if( properties != null )
		{
			foreach( string key in properties.Keys )
			{
				nvc[key]	= properties[key] ;
			}
		}
		return nvc ;
	}

	public string[] GetMailAliasNames()
	{
		FrameworkRequestProperties req = new FrameworkRequestProperties() ;
		fillEssentialInformation( req, OZFrameworkConst.GET_MAIL_ALIAS_LIST ) ;

		FrameworkResponseProperties rsp = (FrameworkResponseProperties) Process( req ) ;
		// The alias names are the keys of the returned dictionary. Their values hold each
		// profile's settings.
		return OZCollection.ToStringArray( rsp.Dictionary.Keys ) ;
	}

	public System.Collections.Specialized.NameValueCollection GetAliasConfig( string aliasName )
	{
		FrameworkRequestProperties req = new FrameworkRequestProperties() ;
		// Downloads the whole alias list and picks out one entry. There is no single-alias
		// request.
		fillEssentialInformation( req, OZFrameworkConst.GET_MAIL_ALIAS_LIST ) ;

		FrameworkResponseProperties rsp = (FrameworkResponseProperties) Process( req ) ;
		// If the entry is null or not an IStringDictionary, "as" yields null and the caller gets
		// an empty collection.
		return convert( rsp.Dictionary[aliasName] as IStringDictionary ) ;
	}

	/// <summary>
	/// 메일 설정을 추가한다.
	/// </summary>
	/// <param name="aliasName">추가할 설정명</param>
	/// <param name="properties">설정값들</param>
	public void AddAlias( string aliasName, System.Collections.Specialized.NameValueCollection properties )
	{
		FrameworkRequestProperties req = new FrameworkRequestProperties() ;
		fillEssentialInformation( req, OZFrameworkConst.ADD_MAIL ) ;

		req.MailConfigName			= aliasName ;
		req.Properties				= convert( properties ) ;
		Process( req ) ;
	}

	/// <summary>
	/// 메일 설정을 삭제한다.
	/// </summary>
	/// <param name="aliasName">삭제할 설정명</param>
	public void RemoveAlias( string aliasName )
	{
		FrameworkRequestProperties req = new FrameworkRequestProperties() ;
		fillEssentialInformation( req, OZFrameworkConst.REMOVE_MAIL ) ;

		req.MailConfigName			= aliasName ;
		Process( req ) ;
	}

	/// <summary>
	/// 메일 설정을 수정한다.
	/// </summary>
	/// <param name="aliasName">수정할 설정명</param>
	/// <param name="modifiedAliasName">수정된 설정명</param>
	/// <param name="properties">수정된 설정값들</param>
	public void ModifyAlias( string aliasName, string modifiedAliasName, System.Collections.Specialized.NameValueCollection properties ) 
	{
		FrameworkRequestProperties req = new FrameworkRequestProperties() ;
		fillEssentialInformation( req, OZFrameworkConst.MODIFY_MAIL ) ;

		req.MailConfigName			= aliasName ;
		req.ModifiedMailConfigName	= modifiedAliasName ;
		req.Properties				= convert( properties ) ;

		Process( req ) ;
	}
	#endregion

	#region == Mail Service ==

	public bool SendSync( string aliasName, string from, string fromRealName, string to, string cc, string bcc, string subject, string text, bool isHTML, string localFileFullPath, string fileName )
	{
		OZMailSender sender = constructMailSender( aliasName, from, fromRealName, to, cc,  bcc, subject, text, isHTML, localFileFullPath, fileName ) ;
		// false selects the synchronous path, and the send result is returned.
		return sender.SendMail( false ) ;
	}

	public void Send( string aliasName, string from, string fromRealName, string to, string cc, string bcc, string subject, string text, bool isHTML, string localFileFullPath, string fileName )
	{
		OZMailSender sender = constructMailSender( aliasName, from, fromRealName, to, cc,  bcc, subject, text, isHTML, localFileFullPath, fileName ) ;
		// true selects the asynchronous path. The return value of SendMail is ignored.
		sender.SendMail( true ) ;
	}
	#endregion

	#region Support
	/// <summary>
	/// Fetches the profile from the server on every send, so profile changes apply at once, at the
	/// cost of one round trip per mail.
	/// </summary>
	private OZMailSender constructMailSender( string aliasName, string from, string fromRealName, string to, string cc, string bcc, string subject, string text, bool isHTML, string localFileFullPath, string fileName )
	{
		OZMailSender sender = OZMailSender.Create( aliasName, convert( GetAliasConfig( aliasName ) ) ) ;
		sender.Subject		= subject ;
		// Builds the header as "\"Name\" <addr>", e.g. "\"Kim\" <kim@host>".
		sender.From			= "\"" + fromRealName + "\" <" + from + ">" ;
		sender.SetRecipients( RecipientType.To, to ) ;
		sender.SetRecipients( RecipientType.CarbonCopy, cc ) ;
		sender.SetRecipients( RecipientType.BlindCarbonCopy, bcc ) ;

		sender.Body		= text ;
		sender.IsHTML	= isHTML ;

		// 첨부파일 추가
		if( ! OZString.IsNullOrEmpty( localFileFullPath ) && ! OZString.IsNullOrEmpty( fileName ) )
			sender.AddAttachment( fileName, new System.IO.FileStream( localFileFullPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite ) ) ;

		return sender ;
	}
	#endregion
	#endregion
}
#endregion
