/*
 * Serializes request and response messages for repository item access, login, error reporting and
 * the USL lookup, plus a certificate check for client connections. Each message class picks its
 * wire layout in WriteInternal and ReadInternal by switching on MessageCode, and many branches
 * also depend on the peer's Environment.CPYourVersion. The two request classes do their work in
 * FetchMessage: each builds the matching response object, copies MessageCode and Environment into
 * it, fills in results from zWjZ services, and returns it for writing. In several layouts a
 * modified time of zero stands for "no content", and both sides then stop after writing or reading
 * that time.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.Services;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlClient;
using System.Data.OracleClient;
using System.Windows.Forms;
using System.ServiceProcess;
using Microsoft.JScript;
using Oracle.DataAccess.Client;
using System.Xml.Serialization;
using System.Numerics;
using System.Xml.XPath;
using System.Drawing.Printing;
using System.Data.Common;
using zseZ = OZMessage;
using zmkZ = OZServiceExceptions;
using zueZ = oz.framework.cp.RepositoryIDRegistry;
using zefZ = oz.framework.data.item.ItemFileHeader;
using zdfZ = oz.client.api.ODIInfo;
using zskZ = IOUtil;
using zSfZ = IOZServerSessionFactory;
using zJjZ = LicenseHandler;
using zdkZ = ViewerLicenseChecker;
using zsgZ = OZUSLConfigurator;

namespace oz.framework.cp.message.repository{
/// <summary>
/// Carries the results of repository item requests: IDs, a path, presence flags, and one or many
/// item streams with their modified times, compression flags and local cache keys and lengths. Only
/// the fields the current MessageCode needs are filled in. Several of them are set-only, because
/// only WriteInternal reads them back.
/// </summary>
[oz.util.DenyObfuscation()]
internal sealed class OZRepositoryResponseItem : zseZ
{
	internal int IntUserID
	{
		get
		{
			return m_userID;
		}
		set
		{
			m_userID = value;
		}
	}
	internal int IntItemID
	{
		get
		{
			return m_itemID;
		}
		set
		{
			m_itemID = value;
		}
	}
	internal int IntCategoryID
	{
		get
		{
			return m_categoryID;
		}
		set
		{
			m_categoryID = value;
		}
	}
	internal long ModifiedTime
	{
		set
		{
			m_modifiedTime = value;
		}
	}
	internal long[] ModifiedTimes
	{
		set
		{
			m_modifiedTimes = value;
		}
	}
	/// <summary>
	/// Writes the same backing field as ItemStream, so setting either one replaces the stream the
	/// other returns.
	/// </summary>
	internal System.IO.Stream ObjStream
	{
		set
		{
			m_stream = value;
		}
	}
	internal System.IO.Stream ItemStream
	{
		get
		{
			return m_stream;
		}
		set
		{
			m_stream = value;
		}
	}
	internal System.IO.Stream[] ItemStreams
	{
		set
		{
			m_streams = value;
		}
	}
	internal bool Compressed
	{
		set
		{
			m_compressed = value;
		}
	}
	internal bool HasItem
	{
		get
		{
			return m_hasItem;
		}
		set
		{
			m_hasItem = value;
		}
	}
	internal string ItemPath
	{
		get
		{
			return m_itemPath;
		}
		set
		{
			m_itemPath = value;
		}
	}
	internal zdfZ[] ODIs
	{
		set
		{
			m_odis = value;
		}
	}
	internal string LocalCacheKey
	{
		set
		{
			m_localCacheKey = value;
		}
	}
	internal int LocalCacheLength
	{
		set
		{
			m_localCacheLength = value;
		}
	}
	internal string[] LocalCacheKeys
	{
		set
		{
			m_localCacheKeys = value;
		}
	}
	internal int[] LocalCacheLengths
	{
		set
		{
			m_localCacheLengths = value;
		}
	}
	internal bool[] CompressedItems
	{
		set
		{
			m_compressedItems = value;
		}
	}
	/// <summary>
	/// The wire layout depends on MessageCode and often on the peer's CPYourVersion. The branches
	/// here and in ReadInternal must write and read fields in the same order, or the peer reads the
	/// wrong bytes.
	/// </summary>
	internal override void WriteInternal(oz.framework.cp.io.OZDataStream @out)
	{
		switch ((OZRepositoryMessage)MessageCode) {
		case OZRepositoryMessage.CREATE_ITEM:
		case OZRepositoryMessage.GET_ITEMID:
		case OZRepositoryMessage.GET_ITEMID_WITH_PATH:
		case OZRepositoryMessage.CREATE_ITEM_WITH_NAME:
			@out.WriteInt(m_itemID);
			break;
		
		case OZRepositoryMessage.GET_ITEM:
			// Below this version the peer gets the bare stream with no modified time ahead of it.
			if (Environment.CPYourVersion >= 20040715) {
				@out.WriteLong(m_modifiedTime);
				// A zero modified time is written alone with no stream after it. ReadInternal
				// makes the same check and leaves m_stream unset.
				if (0L == m_modifiedTime) {
					break;
				}
				if (Environment.CPYourVersion >= 20060526) {
					// At the newer threshold the stream is GZip-compressed before writing. The
					// GET_ITEM branch of ReadInternal reads it with ReadGZip.
					zskZ.Write((System.IO.Stream)zskZ.CompressGZip(m_stream), @out);
					break;
				}
				zskZ.Write(m_stream, @out);
				break;
			}
			zskZ.Write(m_stream, @out);
			break;
		
		case OZRepositoryMessage.GET_DIRECTITEM:
			if (Environment.CPYourVersion >= 20040715) {
				@out.WriteLong(m_modifiedTime);
				if (0L == m_modifiedTime) {
					break;
				}
			}
			zskZ.Write(m_stream, @out);
			break;
			
		case OZRepositoryMessage.GET_ITEM_DATAINFO:
			// This branch uses its own version threshold, so a peer can get the modified-time
			// prefix here but not in GET_ITEM, or the reverse.
			if (Environment.CPYourVersion >= 20040909) {
				@out.WriteLong(m_modifiedTime);
				if (0L == m_modifiedTime) {
					break;
				}
			}
			zskZ.Write(m_stream, @out);
			break;
		
		case OZRepositoryMessage.HAS_SPECIFIC_ITEM:
			@out.WriteBoolean(m_hasItem);
			break;
		
		case OZRepositoryMessage.GET_DIRECT_ITEM_COMPRESSED:
			@out.WriteBoolean(m_compressed);
			if (Environment.CPYourVersion >= 20040715) {
				@out.WriteLong(m_modifiedTime);
				if (0L == m_modifiedTime) {
					break;
				}
			}
			zskZ.Write(m_stream, @out);
			break;
		
		case OZRepositoryMessage.GET_ITEMPATH:
			@out.WriteString(m_itemPath);
			break;
		
		case OZRepositoryMessage.GET_ITEM_DATAINFOS:
			// A peer below this version gets nothing at all for this message, not even a count.
			if (Environment.CPYourVersion >= 20041026) {
				int num;
				// m_modifiedTimes must be at least as long as m_streams. For each entry the time
				// is always written, but the stream only when it is non-null, and no presence flag
				// marks which case applies.
				@out.WriteInt(num = m_streams.Length);
				int i = 0;
				for (; i < num; i++) {
					@out.WriteLong(m_modifiedTimes[i]);
					if (m_streams[i] != null) {
						zskZ.Write(m_streams[i], @out);
					}
				}
				break;
			}
			break;
		
		case OZRepositoryMessage.GET_ODI_LIST:
			zskZ.Write(m_odis, @out);
			break;
		
		case OZRepositoryMessage.GET_DIRECT_ITEMS:
			int num2;
			// Each entry carries a compressed flag, then (for newer peers) its modified time, then
			// a presence flag. The body follows only when the time is nonzero and the stream
			// exists. Example: time 0 with a non-null stream writes the flag true but no body.
			// m_compressedItems and m_modifiedTimes must match m_streams in length.
			@out.WriteInt(num2 = m_streams.Length);
			for (int j = 0; j < num2; j++)
			{
				@out.WriteBoolean(m_compressedItems[j]);
				if (Environment.CPYourVersion >= 20040715) {
					@out.WriteLong(m_modifiedTimes[j]);
					@out.WriteBoolean(!(null == m_streams[j]));
					if (0L != m_modifiedTimes[j] && m_streams[j] != null) {
						zskZ.Write(m_streams[j], @out);
					}
				} else {
					@out.WriteBoolean(!(null == m_streams[j]));
					if (m_streams[j] != null) {
						zskZ.Write(m_streams[j], @out);
					}
				}
			}
			break;
		
		case OZRepositoryMessage.GET_DIRECTITEM2:
		case OZRepositoryMessage.GET_ITEM_DATAINFO2:
			// The "2" variants have no version gating. After a nonzero time they write the cache
			// key and length, then pass that length to zskZ.Write along with the stream.
			@out.WriteLong(m_modifiedTime);
			if (0L == m_modifiedTime) {
				break;
			}
			@out.WriteString(m_localCacheKey);
			@out.WriteInt(m_localCacheLength);
			zskZ.Write(m_stream, @out, m_localCacheLength);
			break;
		
		case OZRepositoryMessage.GET_DIRECT_ITEM_COMPRESSED2:
			// Same layout as GET_DIRECTITEM2, with the compressed flag written first.
			@out.WriteBoolean(m_compressed);
			@out.WriteLong(m_modifiedTime);
			if (0L == m_modifiedTime) {
				break;
			}
			@out.WriteString(m_localCacheKey);
			@out.WriteInt(m_localCacheLength);
			zskZ.Write(m_stream, @out, m_localCacheLength);
			break;
		
		case OZRepositoryMessage.GET_ITEM_DATAINFOS2:
			int num3;
			// The count is m_streams.Length, but a null entry writes no bytes at all. Key and
			// length are written only for non-null streams.
			@out.WriteInt(num3 = m_streams.Length);
			for (int k = 0; k < num3; k++) {
				if (m_streams[k] != null) {
					@out.WriteString(m_localCacheKeys[k]);
					@out.WriteInt(m_localCacheLengths[k]);
					zskZ.Write(m_streams[k], @out, m_localCacheLengths[k]);
				}
			}
			break;
		
		case OZRepositoryMessage.GET_DIRECT_ITEMS2:
			int num4;
			@out.WriteInt(num4 = m_streams.Length);
			for (int l = 0; l < num4; l++)
			{
				// Per entry: compressed flag, modified time and presence flag. Key, length and
				// body follow only when the time is nonzero and the stream is present, as in
				// GET_DIRECT_ITEMS.
				@out.WriteBoolean(m_compressedItems[l]);
				@out.WriteLong(m_modifiedTimes[l]);
				@out.WriteBoolean(!(null == m_streams[l]));
				if (0L != m_modifiedTimes[l] && m_streams[l] != null)
				{
					@out.WriteString(m_localCacheKeys[l]);
					@out.WriteInt(m_localCacheLengths[l]);
					zskZ.Write(m_streams[l], @out, m_localCacheLengths[l]);
				}
			}
			break;
		}
	}
	/// <summary>
	/// Reads only some of the codes that WriteInternal handles. For any other code the fields keep
	/// whatever they held before.
	/// </summary>
	internal override void ReadInternal(oz.framework.cp.io.OZDataStream @in)
	{
		switch ((OZRepositoryMessage)MessageCode) {
			case OZRepositoryMessage.GET_ITEM:
				m_modifiedTime = @in.ReadLong();
				if (0L == m_modifiedTime) {
					break;
				}
				// Reads GZip data to match the compressed form the writer uses for newer peers. No
				// version is checked on this side.
				m_stream = zskZ.ReadGZip(@in);
				break;
			case OZRepositoryMessage.GET_DIRECT_ITEM_COMPRESSED:
				// Reads the compressed flag before the modified time, the order WriteInternal
				// uses.
				m_compressed = @in.ReadBoolean();
				m_modifiedTime = @in.ReadLong();
				if (0L == m_modifiedTime) {
					break;
				}
				m_stream = zskZ.Read(@in);
				break;
			
			case OZRepositoryMessage.CREATE_ITEM:
			case OZRepositoryMessage.GET_ITEMID:
			case OZRepositoryMessage.GET_ITEMID_WITH_PATH:
			case OZRepositoryMessage.CREATE_ITEM_WITH_NAME:
				m_itemID = @in.ReadInt();
				break;
			
			case OZRepositoryMessage.GET_ITEM_DATAINFO:
			case OZRepositoryMessage.GET_DIRECTITEM:
				m_modifiedTime = @in.ReadLong();
				if (0L == m_modifiedTime) {
					break;
				}
				m_stream = zskZ.Read(@in);
				break;
			
			case OZRepositoryMessage.HAS_SPECIFIC_ITEM:
				m_hasItem = @in.ReadBoolean();
				break;
			
			case OZRepositoryMessage.GET_ITEMPATH:
				m_itemPath = @in.ReadString();
				break;
			
			case OZRepositoryMessage.GET_ODI_LIST:
				// Reads a typed array of zdfZ, the counterpart of zskZ.Write(m_odis, ...) in
				// WriteInternal.
				m_odis = (zdfZ[])zskZ.Read(typeof(zdfZ), @in);
				break;
		}
	}
	/// <summary>
	/// Passes m_stream and every element of m_streams to zskZ.Finalize. The array loop is skipped
	/// when m_streams is null.
	/// </summary>
	internal override void Release()
	{
		zskZ.Finalize(m_stream);
		if (m_streams != null)
		{
			IEnumerable<System.IO.Stream> arrStm = m_streams;
			foreach (System.IO.Stream eachStm in arrStm) {
				zskZ.Finalize(eachStm);
			}
		}
	}
	 private int m_itemID;
	 private int m_categoryID;
	 private int m_userID;
	 private System.IO.Stream m_stream;
	 private System.IO.Stream[] m_streams;
	 private long m_modifiedTime;
	 private long[] m_modifiedTimes;
	 private bool m_compressed;
	 private bool m_hasItem;
	 private zdfZ[] m_odis;
	 private string m_localCacheKey;
	 private int m_localCacheLength;
	 private string[] m_localCacheKeys;
	 private int[] m_localCacheLengths;
	 private bool[] m_compressedItems;
	 private string m_itemPath;
}




}

namespace oz.framework.cp.message{
/// <summary>
/// Carries an error code and a text message. The constructors store the code both in m_code and,
/// cast to int, in MessageCode.
/// </summary>
internal class OZCPExceptionMessage : zseZ
{
	public string Message
	{
		get
		{
			return m_message;
		}
	}
	public oz.framework.errorcode.OZErrorCode Code
	{
		get
		{
			return m_code;
		}
	}
	/// <summary>
	/// With no arguments the code defaults to MNGR_REPOSITORY_XXX and the message to an empty
	/// string.
	/// </summary>
	public OZCPExceptionMessage() : this(oz.framework.errorcode.OZErrorCode.MNGR_REPOSITORY_XXX, string.Empty)
	{
	}
	public OZCPExceptionMessage(string message) : this(oz.framework.errorcode.OZErrorCode.MNGR_REPOSITORY_XXX, message)
	{
	}
	public OZCPExceptionMessage(oz.framework.errorcode.OZErrorCode code, string message)
	{
		m_code = code;
		m_message = message;
		MessageCode = (int)m_code;
	}
	/// <summary>
	/// Reads the error code as an int from the stream itself, then the message. ReadInternal reads
	/// only the message, and WriteInternal writes only the message.
	/// </summary>
	internal override void Read(oz.framework.cp.io.OZDataStream @in)
	{
		m_code = (oz.framework.errorcode.OZErrorCode)@in.ReadInt();
		m_message = @in.ReadString();
	}
	internal override void ReadInternal(oz.framework.cp.io.OZDataStream @in)
	{
		m_message = @in.ReadString();
	}
	internal override void WriteInternal(oz.framework.cp.io.OZDataStream @out)
	{
		@out.WriteString(m_message);
	}
	private oz.framework.errorcode.OZErrorCode m_code = oz.framework.errorcode.OZErrorCode.UNDEFINED;
	private string m_message;
}

/// <summary>
/// Request for the USL protocol.
/// </summary>
public sealed class FrameworkRequestUSL : OZCPRequest
{
	/// <summary>
	/// Builds a FrameworkResponseUSL carrying the request's code, a copy of Environment and the
	/// configurator's USL version. Any code other than GET_USL and USE_USL returns a response with
	/// only those filled in.
	/// </summary>
	internal override zseZ FetchMessage(oz.framework.cp.io.OZDataStream @out, System.Web.HttpContext current, object session)
	{
		zsgZ uSLManager = zWjZ.USLManager;
		FrameworkResponseUSL frameworkResponseUSL = new FrameworkResponseUSL();
		frameworkResponseUSL.MessageCode = MessageCode;
		Environment.CopyTo(frameworkResponseUSL.Environment);
		frameworkResponseUSL.USLVersion = uSLManager.USLVersion;
		switch ((OZFrameworkConst)MessageCode) {
		case OZFrameworkConst.GET_USL:
			// When USL is not in use, both names are set to empty strings. Leaving them null could
			// break the string writes in the response.
			if (uSLManager.UsingUSL) {
				frameworkResponseUSL.ServerName = uSLManager.GetServerUSL(m_itemName, m_categoryName);
				frameworkResponseUSL.ClientName = uSLManager.GetClientUSL(m_itemName, m_categoryName);
			} else {
				frameworkResponseUSL.ClientName = string.Empty;
				frameworkResponseUSL.ServerName = string.Empty;
			}
			break;
		case OZFrameworkConst.USE_USL:
			// For USE_USL the response carries only whether USL is active.
			frameworkResponseUSL.USLCheck = uSLManager.UsingUSL;
			break;
		}
		return frameworkResponseUSL;
	}
	internal override System.Type MessageCodeType
	{
		get
		{
			return typeof(OZFrameworkConst);
		}
	}
	internal override void ReadInternal(oz.framework.cp.io.OZDataStream @in)
	{
		switch ((OZFrameworkConst)MessageCode) {
		case OZFrameworkConst.GET_USL:
			m_itemName = @in.ReadString();
			m_categoryName = @in.ReadString();
			// Records the item and category names in m_svcParams. This happens only for GET_USL,
			// because USE_USL carries no body.
			m_svcParams.AppendFormat("item name;{0},category name;{1}", (object)m_itemName, (object)m_categoryName);
			break;
		case OZFrameworkConst.USE_USL:
			break;
		default:
			// Any code other than GET_USL or USE_USL fails here, and in WriteInternal, with
			// zmkZ.UnknownServiceException.
			throw zmkZ.UnknownServiceException;
		}
	}
	internal override void WriteInternal(oz.framework.cp.io.OZDataStream @out)
	{
		switch ((OZFrameworkConst)MessageCode) {
		case OZFrameworkConst.GET_USL:
			@out.WriteString(m_itemName);
			@out.WriteString(m_categoryName);
			break;
		case OZFrameworkConst.USE_USL:
			break;
		default:
			throw zmkZ.UnknownServiceException;
		}
	}
}

/// <summary>
/// Returns the USL lookup results. For GET_USL the wire layout is client name, a fixed marker
/// string, then server name.
/// </summary>
[oz.util.DenyObfuscation()]
internal sealed class FrameworkResponseUSL : zseZ
{
	private string m_clientName;
	private string m_serverName;
	private bool m_uslCheck;
	public string ClientName
	{
		get
		{
			return m_clientName;
		}
		set
		{
			m_clientName = value;
		}
	}
	public string ServerName
	{
		get
		{
			return m_serverName;
		}
		set
		{
			m_serverName = value;
		}
	}
	public bool USLCheck
	{
		get
		{
			return m_uslCheck;
		}
		set
		{
			m_uslCheck = value;
		}
	}
	public int USLVersion
	{
		get
		{
			return m_uslVersion;
		}
		set
		{
			m_uslVersion = value;
		}
	}
	internal override void ReadInternal(oz.framework.cp.io.OZDataStream @in)
	{
		switch ((OZFrameworkConst)MessageCode) {
		case OZFrameworkConst.GET_USL:
			m_clientName = @in.ReadString();
			m_serverName = @in.ReadString();
			// The second string must be exactly the marker. Otherwise reading throws
			// "unsupported", and when it matches, the real server name is the third string.
			// Example: strings "c", marker, "s" give ClientName "c" and ServerName "s".
			if (string.Equals("~OZ#USL30", m_serverName)) {
				m_serverName = @in.ReadString();
			} else {
				throw new OZCPException("unsupported");
			}
			break;
		case OZFrameworkConst.USE_USL:
			m_uslCheck = @in.ReadBoolean();
			break;
		}
	}
	internal override void WriteInternal(oz.framework.cp.io.OZDataStream @out)
	{
		switch ((OZFrameworkConst)MessageCode) {
		case OZFrameworkConst.GET_USL:
			@out.WriteString(m_clientName);
			@out.WriteString("~OZ#USL30");
			@out.WriteString(m_serverName);
			break;
		case OZFrameworkConst.USE_USL:
			@out.WriteBoolean(m_uslCheck);
			break;
		}
	}
	 /// <summary>
	 /// Starts at 30, but FetchMessage overwrites it from the configurator. Neither ReadInternal
	 /// nor WriteInternal puts it on the wire.
	 /// </summary>
	 private int m_uslVersion = 30;
}
	
}//namespace

namespace oz.framework.cp.message.repository{
#pragma warning disable 639, 626, 169, 219, 618, 168, 414
/// <summary>
/// Handles user login, logout and login-state requests. FetchMessage runs the action against
/// zWjZ.Repository2 and SecurityManager and returns an OZRepositoryResponseUserLogin. Codes not
/// listed in the switch throw UnknownServiceException.
/// </summary>
public sealed class OZRepositoryRequestUserLogin : OZCPRequest
{
	private int m_itemID;
	private int m_categoryID;
	private int m_userID;
	private string m_userName;
	private int m_defaultLoginValue;
	#region properties
	internal int IntUserID
	{
		get
		{
			return m_userID;
		}
		set
		{
			m_userID = value;
		}
	}
	internal int IntItemID
	{
		get
		{
			return m_itemID;
		}
		set
		{
			m_itemID = value;
		}
	}
	internal int IntCategoryID
	{
		get
		{
			return m_categoryID;
		}
		set
		{
			m_categoryID = value;
		}
	}
	#endregion
	private string m_clientIP = string.Empty;
	/// <summary>
	/// The response copies Environment at the start. LOGIN_TO_SERVER copies it again later so the
	/// response picks up the SessionID, UserID and ClientIP set during login.
	/// </summary>
	internal override zseZ FetchMessage(oz.framework.cp.io.OZDataStream @out, System.Web.HttpContext current, object session)
	{
		OZRepositoryResponseUserLogin lresponse = new OZRepositoryResponseUserLogin();
		lresponse.MessageCode = MessageCode;
		Environment.CopyTo(lresponse.Environment);
		switch ((OZRepositoryMessage)MessageCode) {
		case OZRepositoryMessage.DISABLE_USER_LOGIN:
			zWjZ.Repository2.MultiLoginUser.DisableLogin(session, m_userName);
			break;
		case OZRepositoryMessage.ENABLE_USER_LOGIN:
			zWjZ.Repository2.MultiLoginUser.EnableLogin(session, m_userName);
			break;
		
		case OZRepositoryMessage.LOGIN_TO_SERVER:
			// Application-viewer and report-viewer clients must be known to ClientInfoManager.
			// Unknown ones are rejected with MNGR_CIM_ADDRESS_GENERAL before any license or
			// password check.
			if (Environment.IsApplicationViewer || Environment.IsReportViewer) {
				bool flag = zWjZ.ClientInfoManager.IsValidClient(Environment);
				if (!flag) {
					throw new OZCPException(oz.framework.errorcode.OZErrorCode.MNGR_CIM_ADDRESS_GENERAL, "Not registered client");
				}
			}
			zJjZ.allowViewerTypeLicenseCheck(Environment);
			zdkZ clientInfo = zJjZ.ClientInfo;
			clientInfo.check(Environment);
			// The session ID is the current time in seconds cast to int. The same value is used to
			// register with SecurityManager after a successful password check.
			int currentTimeInSec = (int)oz.util.OZSystem.CurrentTimeInSec;
			Environment.SessionID = currentTimeInSec;
			oz.framework.repositoryex.IRepositoryUser repositoryUser;
			bool returnSession = false;
			try
			{
				Environment.ClientIP = ClientIP;
				// Registration, user ID assignment and login history run only when the password
				// check succeeds. A failed check still returns a response with CheckLogin false.
				lresponse.CheckLogin = zWjZ.Repository2.User.CheckPassword(session, Environment.UserName, Environment.Password);
				if (lresponse.CheckLogin) {
					zWjZ.SecurityManager.Register(currentTimeInSec, Environment);
					Environment.UserID = zueZ.RegisterUserID(session, Environment.UserName);
					// Login history is recorded only when the user store is the RepositoryUser
					// adapter type.
					if ((repositoryUser = zWjZ.Repository2.User) is oz.framework.repositoryex.adapter.RepositoryUser) {
						((oz.framework.repositoryex.adapter.RepositoryUser)repositoryUser).AddUserLoginHistory(Environment.UserName, ClientIP);
					}
				}
				Environment.CopyTo(lresponse.Environment);
			}catch (System.Exception e){
				returnSession = true;
				log.Error("Failed to log in to repository. ", e);
				zWjZ.Repository2.Repository.Logout(session, Environment.UserName, new oz.framework.repositoryex.adapter.impl.OZLoginInfo(Environment), current, ClientIP);
				throw;
			}finally{
				if (zWjZ.Repository2.Repository is zSfZ) {
					((zSfZ)zWjZ.Repository2.Repository).DestroySession(ref session, returnSession);
				}
			} break;
		// The scheduler path skips the client, license and SecurityManager steps. It writes the
		// registered user ID straight into the response's Environment.
		case OZRepositoryMessage.LOGIN_TO_SERVER_FROM_SCHEDULER:
			lresponse.CheckLogin = zWjZ.Repository2.User.CheckPassword(session, Environment.UserName, Environment.Password);
			if (lresponse.CheckLogin) {
				lresponse.Environment.UserID = zueZ.RegisterUserID(session, Environment.UserName);
			}
			break;
		case OZRepositoryMessage.LOGOUT_USER:
			// The user is unregistered from SecurityManager before the repository logout.
			zWjZ.SecurityManager.Unregister(Environment);
			zWjZ.Repository2.Repository.Logout(session, Environment.UserName, new oz.framework.repositoryex.adapter.impl.OZLoginInfo(Environment), current, ClientIP);
			break;
			
		case OZRepositoryMessage.ISLOGIN_USER:
			// m_userID is the wire ID read in ReadInternal. zueZ.GetUserID maps it back before the
			// lookup.
			lresponse.CheckLogin = zWjZ.Repository2.User.GetUserInfo(session, zueZ.GetUserID(m_userID)).IsLoggedIn;
			break;
		// These codes return an empty response with no side effects in this method.
		case OZRepositoryMessage.PING:
		case OZRepositoryMessage.ISENABLE_USER_LOGIN:
		case OZRepositoryMessage.UPDATE_LOGINDEFAULT:
		case OZRepositoryMessage.LOGIN_USER:
			break;
		
		default:
			throw zmkZ.UnknownServiceException;
		}
		return lresponse;
	}
	internal override System.Type MessageCodeType
	{
		get
		{
			return typeof(OZRepositoryMessage);
		}
	}
	/// <summary>
	/// LOGIN_TO_SERVER and its scheduler variant read no body, because FetchMessage takes the name
	/// and password from Environment. PING also reads nothing.
	/// </summary>
	internal override void ReadInternal(oz.framework.cp.io.OZDataStream @in)
	{
		switch ((OZRepositoryMessage)MessageCode) {
		case OZRepositoryMessage.PING:
			break;
		case OZRepositoryMessage.DISABLE_USER_LOGIN:
		case OZRepositoryMessage.ENABLE_USER_LOGIN:
			m_userName = @in.ReadString();
			m_svcParams.AppendFormat("user name;{0}", (object)m_userName);
			break;
		
		case OZRepositoryMessage.ISENABLE_USER_LOGIN:
		case OZRepositoryMessage.LOGIN_USER:
		case OZRepositoryMessage.LOGOUT_USER:
		case OZRepositoryMessage.ISLOGIN_USER:
			m_userID = @in.ReadInt();
			m_svcParams.AppendFormat("user id;{0}", (object)m_userID);
			break;
		case OZRepositoryMessage.UPDATE_LOGINDEFAULT:
			m_defaultLoginValue = @in.ReadInt();
			m_svcParams.AppendFormat("default login;{0}", (object)m_defaultLoginValue);
			break;
			
		case OZRepositoryMessage.LOGIN_TO_SERVER:
		case OZRepositoryMessage.LOGIN_TO_SERVER_FROM_SCHEDULER:
			break;
		
		default:
			throw zmkZ.UnknownServiceException;
		}
	}
	
	internal string UserName
	{
		set
		{
			m_userName = value;
		}
	}
	internal int DefaultLoginValue
	{
		set
		{
			m_defaultLoginValue = value;
		}
	}
	/// <summary>
	/// Mirrors ReadInternal field for field, so a request written here reads back through the same
	/// branches.
	/// </summary>
	internal override void WriteInternal(oz.framework.cp.io.OZDataStream @out)
	{
		switch ((OZRepositoryMessage)MessageCode) {
		case OZRepositoryMessage.PING:
			break;
		case OZRepositoryMessage.DISABLE_USER_LOGIN:
		case OZRepositoryMessage.ENABLE_USER_LOGIN:
			@out.WriteString(m_userName);
			break;
		
		case OZRepositoryMessage.ISENABLE_USER_LOGIN:
		case OZRepositoryMessage.LOGIN_USER:
		case OZRepositoryMessage.LOGOUT_USER:
		case OZRepositoryMessage.ISLOGIN_USER:
			@out.WriteInt(m_userID);
			break;
		case OZRepositoryMessage.UPDATE_LOGINDEFAULT:
			@out.WriteInt(m_defaultLoginValue);
			break;
			
		
		case OZRepositoryMessage.LOGIN_TO_SERVER:
		case OZRepositoryMessage.LOGIN_TO_SERVER_FROM_SCHEDULER:
			break;
		
		default:
			throw zmkZ.UnknownServiceException;
		}
	}
}

/// <summary>
/// Returns the login result. For newer peers, a LOGIN_TO_SERVER response also carries the key list
/// from zefZ.userPassKeys.
/// </summary>
[oz.util.DenyObfuscation()]
internal sealed class OZRepositoryResponseUserLogin : zseZ
{
	internal bool CheckLogin
	{
		get
		{
			return m_checkLogin;
		}
		set
		{
			m_checkLogin = value;
		}
	}
	internal override void WriteInternal(oz.framework.cp.io.OZDataStream @out)
	{
		switch ((OZRepositoryMessage)MessageCode) {
		case OZRepositoryMessage.LOGIN_TO_SERVER:
			@out.WriteBoolean(m_checkLogin);
			if (Environment.CPYourVersion >= 20070103) {
				// If any of the upper 16 bits of CurrentClientType are set, a count of zero is
				// sent. Otherwise the count and every key of the shared dictionary follow.
				if (0 != ((int)Environment.CurrentClientType & unchecked((int)0xFFFF0000))) {
					@out.WriteInt(0);
				} else {
					IDictionary applicationScheduleReferencedItems;
					@out.WriteInt((applicationScheduleReferencedItems = zefZ.userPassKeys).Count);
					foreach (string key in applicationScheduleReferencedItems.Keys) {
						@out.WriteString(key);
					}
				}
			}
			break;
		case OZRepositoryMessage.LOGIN_TO_SERVER_FROM_SCHEDULER:
		case OZRepositoryMessage.ISLOGIN_USER:
			@out.WriteBoolean(m_checkLogin);
			break;
		}
	}
	internal override void ReadInternal(oz.framework.cp.io.OZDataStream @in)
	{
		switch ((OZRepositoryMessage)MessageCode) {
		case OZRepositoryMessage.LOGIN_TO_SERVER:
			m_checkLogin = @in.ReadBoolean();
			// Each received key is stored in the shared zefZ.userPassKeys with an empty value.
			// Keys already present stay, and a repeated key just overwrites its entry.
			if (Environment.CPYourVersion >= 20070103) {
				int num = @in.ReadInt();
				int num2 = 0;
				for (; num2 < num; num2++)
				{
					string text;
					zefZ.userPassKeys[text = @in.ReadString()] = string.Empty;
				}
			}
			break;
		case OZRepositoryMessage.LOGIN_TO_SERVER_FROM_SCHEDULER:
		case OZRepositoryMessage.ISLOGIN_USER:
			m_checkLogin = @in.ReadBoolean();
			break;
		}
	}
	private bool m_checkLogin = false;
}
#pragma warning restore 639, 626, 169, 219, 618, 168, 414
}//namespace

namespace oz.framework.cp.client{
/// <summary>
/// Accepts a certificate only when certProb is zero. Every nonzero problem code makes
/// CheckValidationResult return false.
/// </summary>
public class TrustAllCertificatePolicy : System.Net.ICertificatePolicy 
{
    public TrustAllCertificatePolicy() {}
    public bool CheckValidationResult(ServicePoint sPoint, 
        X509Certificate cert, WebRequest wRequest, int certProb) 
    {
        return certProb == 0;
    }

}
}//namespace
