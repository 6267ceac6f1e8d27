/*
 * Reads a report viewer's item download request and streams the named repository item back over
 * HTTP. Read must run before FetchMessage: it resolves credentials into the shared Environment,
 * removes the "[encryptedforserver]." or "[encryptedforinternal]." prefixes and decrypts what
 * follows, builds _itemID, and keeps the update time and size that the browser sent back in
 * If-None-Match. FetchMessage rejects blocked extensions and unknown items. It answers 304 when
 * the browser's copy is still current. Otherwise it fetches the stream, gzips an unencrypted .ozr,
 * and sets the headers before transferring the bytes.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using oz.framework.cp.message;
using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.framework.repository;
using oz.framework.repositoryex;
using oz.framework.repositoryex.info;
using oz.util;
using RepositoryManager = zWjZ;
using ResponseMessage = OZMessage;
using ServerEncoder = ServerCrypto;
using ExceptionServer = IOUtil;
using OzrRevisioner = oz.framework.data.item.ItemFileHeader;

internal class ReportViewerItemRequest : oz.framework.cp.message.repositoryex.OZRepositoryRequestEx {
	internal override Type MessageCodeType { get { return typeof(ItemAccess); } }

	internal void Read( NameValueCollection query, HttpContext context ) {
		String userId = query[ "id" ];                              // 요청정보로부터 아이디 추출
		String password = query[ "password" ];                      // 요청정보로부터 비밀번호 추출

		// 아이디가 입력되어있지 않은 경우
		if ( OZString.IsNullOrEmpty( userId ) ) {
			// A missing id falls back to "guest"; the password below gets the same fallback.
			userId = "guest";
		} else {
			userId = HttpUtility.UrlDecode( userId );
		}
		// 비밀번호가 입력되어있지 않은 경우
		if ( OZString.IsNullOrEmpty( password ) ) {
			password = "guest";
		} else {
			password = HttpUtility.UrlDecode( password );
		}

		// 암호화된 아이디 혹은 암호식별자가 존재하는 경우
		if ( OZString.StartsWith( userId, "[encryptedforserver].", true ) ) {
			// 암호식별자가 존재하는 경우
			if ( OZString.StartsWith( userId, "[encryptedforserver].[utf-8].", true ) ) {
				// The "[utf-8]." and "[oz1]." sub-prefixes are tested before the bare prefix,
				// which every one of them also matches. The whole prefix is cut off by its length,
				// so "[encryptedforserver].[oz1].XYZ" hands "XYZ" to DecryptAES256.
				userId = ServerEncoder.Decrypt( userId.Substring( "[encryptedforserver].[utf-8].".Length ), true );
			} else if ( OZString.StartsWith( userId, "[encryptedforserver].[oz1].", true ) ) {
				userId = ServerEncoder.DecryptAES256( userId.Substring( "[encryptedforserver].[oz1].".Length ) );
			} else {                                                // 암호식별자가 없는 경우
				userId = ServerEncoder.Decrypt( userId.Substring( "[encryptedforserver].".Length ) );
			}
		}
		//암호화된 비밀번호 혹은 암호식별자가 존재하는 경우
		if ( OZString.StartsWith( password, "[encryptedforserver].", true ) ) {
			//암호식별자가 존재하는 경우
			if ( OZString.StartsWith( password, "[encryptedforserver].[utf-8].", true ) ) {
				password = ServerEncoder.Decrypt( password.Substring( "[encryptedforserver].[utf-8].".Length ), true );
			} else if ( OZString.StartsWith( password, "[encryptedforserver].[oz1].", true ) ) {
				password = ServerEncoder.DecryptAES256( password.Substring( "[encryptedforserver].[oz1].".Length ) );
			} else {    //암호식별자가 없는 경우
				password = ServerEncoder.Decrypt( password.Substring( "[encryptedforserver].".Length ) );
			}
		}

		// These Environment values are read again in FetchMessage, where IsApplicationViewer or
		// IsReportViewer is passed to GetItems.
		Environment.UserName = userId;
		Environment.Password = password;
		Environment.CurrentClientType = ClientType.ReportViewer;

		// This request always maps to GetItems, and CheckMessageType checks that code against
		// MessageCodeType.
		this.MessageCode = (int) ItemAccess.GetItems;
		CheckMessageType( this.MessageCodeType, MessageCode );

		// Unlike id and password, category_id and item_name also accept the
		// "[encryptedforinternal]." prefix, which goes to Decrypt with the true flag.
		string temp_categoryID = HttpUtility.UrlDecode( query[ "category_id" ] );
		ttItemID = HttpUtility.UrlDecode( query[ "item_name" ] );

		if ( OZString.IsNullOrEmpty( ttItemID ) ) {
			ExceptionServer.SendMessage( context.Response, System.Net.HttpStatusCode.BadRequest, "Item name is not specified; null or empty. " );
		}

		if ( OZString.StartsWith( temp_categoryID, "[encryptedforserver].", true ) ) {
			if ( OZString.StartsWith( temp_categoryID, "[encryptedforserver].[utf-8].", true ) ) {
				temp_categoryID = ServerEncoder.Decrypt( temp_categoryID.Substring( "[encryptedforserver].[utf-8].".Length ), true );
			} else if ( OZString.StartsWith( temp_categoryID, "[encryptedforserver].[oz1].", true ) ) {
				temp_categoryID = ServerEncoder.DecryptAES256( temp_categoryID.Substring( "[encryptedforserver].[oz1].".Length ) );
			} else {
				temp_categoryID = ServerEncoder.Decrypt( temp_categoryID.Substring( "[encryptedforserver].".Length ) );
			}
		} else if ( OZString.StartsWith( temp_categoryID, "[encryptedforinternal].", true ) ) {
			temp_categoryID = ServerEncoder.Decrypt( temp_categoryID.Substring( "[encryptedforinternal].".Length ), true );
		}
		if ( OZString.StartsWith( ttItemID, "[encryptedforserver].", true ) ) {
			if ( OZString.StartsWith( ttItemID, "[encryptedforserver].[utf-8].", true ) ) {
				ttItemID = ServerEncoder.Decrypt( ttItemID.Substring( "[encryptedforserver].[utf-8].".Length ), true );
			} else if ( OZString.StartsWith( ttItemID, "[encryptedforserver].[oz1].", true ) ) {
				ttItemID = ServerEncoder.DecryptAES256( ttItemID.Substring( "[encryptedforserver].[oz1].".Length ) );
			} else {
				ttItemID = ServerEncoder.Decrypt( ttItemID.Substring( "[encryptedforserver].".Length ) );
			}
		} else if ( OZString.StartsWith( ttItemID, "[encryptedforinternal].", true ) ) {
			ttItemID = ServerEncoder.Decrypt( ttItemID.Substring( "[encryptedforinternal].".Length ), true );
		}

		_itemID = OZString.MakeCategoryPath( temp_categoryID, ttItemID );

		// An id ending in "a.odi.obj_stream.zip" is trimmed to end in "a.odi" with bIsObjStream
		// set. That flag lets .odi pass the extension check in FetchMessage and is handed to
		// GetItems.
		if ( OZString.EndsWith( _itemID, ".obj_stream.zip", true ) ) {
			bIsObjStream = true;
			_itemID = OZString.TrimRight( _itemID, ".obj_stream.zip" );
		}

		// The tag is parsed as "updateTime-size", the same shape FetchMessage writes as ETag.
		// "500-2048" yields 500 and 2048, while any other count of dash-separated parts leaves
		// both at 0, which turns off the 304 check.
		string temp_if_none_match = context.Request.Headers.Get( "If-None-Match" );
		if ( false == OZString.IsNullOrEmpty( temp_if_none_match ) ) {
			String[] updateTime_size = temp_if_none_match.Split( new char[] { '-' } );
			if ( 2 == updateTime_size.Length ) {
				ttItemUpdateTime = OZString.ParseLong( updateTime_size[ 0 ] );
				ttItemSize = OZString.ParseLong( updateTime_size[ 1 ] );
			}
		}
		// force_refresh makes FetchMessage skip the cached-copy comparison.
		bIsForceRefresh = OZString.ParseBool( query[ "force_refresh" ] );

		m_svcParams.AppendFormat( "item id;{0},is objstream;{1},last modified time;{2}", _itemID, bIsObjStream, ttItemUpdateTime );
		if ( log.IsDebugEnabled ) {
			log.Debug( "Requested item is " + _itemID );
		}
	}

	internal override ResponseMessage FetchMessage( OZDataStream @out, HttpContext context, object session ) {
		HttpResponse response = context.Response;

		// These extensions are refused outright, and .odi is refused unless the object-stream form
		// was requested.
		if ( OZString.EndsWith( _itemID, ".oza", true ) ||
			OZString.EndsWith( _itemID, ".ozs", true ) ||
			OZString.EndsWith( _itemID, ".ozc", true ) ||
			( OZString.EndsWith( _itemID, ".odi", true ) && false == bIsObjStream ) ||
			OZString.EndsWith( _itemID, ".ozf", true )  ) {
			log.Error( "Requested item is not available; Not allowed extension. " );
			ExceptionServer.SendMessage( response, System.Net.HttpStatusCode.BadRequest, "Requested item is not available. " );
		}

		if ( false == RepositoryManager.Repository2.Item.HasItem( session, _itemID ) ) {
			log.Error( "Item does not exist; " + _itemID );
			ExceptionServer.SendMessage( response, System.Net.HttpStatusCode.BadRequest, "Cannot find specified item; " + _itemID );
		}

		IItemInfo itemInfo = RepositoryManager.Repository2.Item.GetItemInfo( session, _itemID );

		// Example: with a tag of "500-2048" and a repository item whose UpdateTime is 480 and Size
		// is 2048, the reply is 304 with no body. A size of 0 in the tag means only the time is
		// compared.
		if ( false == bIsForceRefresh && ttItemUpdateTime != 0 ) {
			if ( itemInfo.UpdateTime <= ttItemUpdateTime ) {
				if ( ttItemSize == 0 || ttItemSize == itemInfo.Size ) {
					log.Info( "Browser's cached item is valid; " + _itemID );
					response.StatusCode = (int) HttpStatusCode.NotModified;
					return ResponseMessage.Null;
				}
			}
		}

		// GetItems works on parallel one-slot arrays; on failure it returns null at index 0 and
		// fills errorCode[0] and errorMessage[0] for the log.
		OZErrorCode[] errorCode = new OZErrorCode[1];
		string[] errorMessage = new string[1];
		Stream item = RepositoryManager.Repository2.GetItems( session, new string[] { _itemID }, new bool[1], new bool[] { bIsObjStream }, new long[1], errorCode, errorMessage, Environment.IsApplicationViewer || Environment.IsReportViewer )[ 0 ];
		if ( item == null ) {
			log.Error( "Failed to get item; " + _itemID + " - Error code : " + errorCode[ 0 ] + ", Error message : " + errorMessage[ 0 ] );
			ExceptionServer.SendMessage( response, System.Net.HttpStatusCode.InternalServerError, errorMessage[ 0 ] );
		}

		try {
			// The extension is built from the enum member's name, prefixed with a dot.
			string extensionOfOzr = (char) '.' + OZItemType.OZR.ToString();
			if ( OZString.EndsWith( _itemID, extensionOfOzr, true ) ) {
				OzrRevisioner ozrVersion = new OzrRevisioner( extensionOfOzr );
				if ( false == ozrVersion.IsEncrypted( item ) ) {
					if ( log.IsDebugEnabled ) {
						log.Debug( "Compressing non-encrypted ozr. " );
					}

					// The using block disposes the original stream once it has been compressed.
					// From here on, item refers to the gzip stream, and that stream is the one the
					// finally block releases.
					using ( Stream nozzipOzr = item ) {
						item = ExceptionServer.CompressGZip( nozzipOzr );
					}
				}
			}

			// When a filename is given, it is URL-decoded and then UTF-8 URL-encoded again into
			// Content-Disposition, with the disposition type defaulting to "attachment". "MSIE
			// 5.5" is checked before "MSIE" because it contains that text too; that branch omits
			// the type.
			String sEncFilename = context.Request[ "filename" ];
			if ( false == OZString.IsNullOrEmpty( sEncFilename ) ) {
				log.Debug( "file name is " + sEncFilename );
				String filename = HttpUtility.UrlDecode( sEncFilename );
				String ozContentDispositionType = context.Request[ "VALNOLIN-Content-Disposition-Type" ];

				if ( OZString.IsNullOrEmpty( ozContentDispositionType ) ) {
					ozContentDispositionType = "attachment";
				}

				string userAgent = context.Request.Headers[ "user-agent" ] ?? string.Empty;
				if ( -1 < userAgent.IndexOf( "MSIE 5.5" ) ) {
					response.AddHeader( "Content-Disposition", "filename=" + HttpUtility.UrlEncode( filename, Encoding.UTF8 ) + ";" );
				} else if ( -1 < userAgent.IndexOf( "MSIE" ) ) {
					response.AddHeader( "Content-Disposition", ozContentDispositionType + "; filename=" + HttpUtility.UrlEncode( filename, Encoding.UTF8 ) + ";" );
				} else {
					response.AddHeader( "Content-Disposition", ozContentDispositionType + "; filename=" + HttpUtility.UrlEncode( filename, Encoding.UTF8 ) + ";" );
				}
			} else {
				// The octet-stream content type is set only when no filename is given.
				response.ContentType = "application/octet-stream";
			}

			// This ETag is what comes back as If-None-Match and is split on the dash in Read.
			response.AppendHeader( "ETag", itemInfo.UpdateTime + '-'.ToString() + itemInfo.Size );
			// Content-Length reads item.Length after any gzip step, so for a compressed .ozr it is
			// the compressed size.
			response.AppendHeader( "Content-Length", string.Empty + item.Length );
			ExceptionServer.Transfer( item, @out );
			log.Info( "Success to send item; " + _itemID );
		} finally {
			// Finalize runs on the item stream even when a header write or the transfer throws.
			ExceptionServer.Finalize( item );
		}

		return ResponseMessage.Null;
	}

	const char CHAR_NSTEP_SEPARATOR = '-';
	bool bIsObjStream = false;
	bool bIsForceRefresh = false;
	/// <summary>
	/// Zero means the request carried no usable cache tag.
	/// </summary>
	long ttItemUpdateTime = 0;
	long ttItemSize = 0;
	string ttItemID;
}
