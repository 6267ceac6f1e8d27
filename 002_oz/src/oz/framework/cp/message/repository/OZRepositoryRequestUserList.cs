/*
 * Answers queries that return user records: all users, the users of a group, users holding a given
 * authority on an item or category, and one user's details. ReadInternal decodes the parameters
 * for the code. FetchMessage queries the repository provider's Repository2 and converts the
 * results with RepositoryIDRegistry.Convert into OZRepositoryUserImpl objects, which
 * OZRepositoryResponseUserList then serializes. List codes send an array through IOUtil (aliased
 * OZDataStreamEx), while GET_USERINFO sends one user through OZRepositoryUserImpl.Write, so reader
 * and writer must branch on the same message code.
 */
using System;

using oz.util;
using oz.framework.repositoryex;
using oz.framework.repositoryex.info;
using oz.framework.repository;

using oz.framework.cp.io;
using oz.framework.cp.message;
using OZCPReceiveMessage = OZMessage;
using OZCPExceptionTable = OZServiceExceptions;
using OZRepositoryProvider = zWjZ;
using IDServer = oz.framework.cp.RepositoryIDRegistry;
using OZDataStreamEx = IOUtil;

namespace oz.framework.cp.message.repository {
	public sealed class OZRepositoryRequestUserList : OZCPRequest {
		int m_itemID;
		int m_categoryID;
		int m_userID;
		
		Authority m_permission;
		int m_groupID;
		
		internal int GroupID {
			set { m_groupID = value; }
		}
		
		internal int IntUserID {
			get { return m_userID; }
			set { m_userID = value; }
		}
		
		internal int IntItemID {
			get { return m_itemID; }
			set { m_itemID = value; }
		}
		
		internal int IntCategoryID {
			get { return m_categoryID; }
			set { m_categoryID = value; }
		}
		
		internal Authority Permission {
			set { m_permission = value; }
		}
		
		internal override OZCPReceiveMessage FetchMessage(OZDataStream @out, System.Web.HttpContext current, object session){
			OZRepositoryResponseUserList responseMessage = new OZRepositoryResponseUserList();
			responseMessage.MessageCode = MessageCode;
			// The response copies the request's code and environment so its serializer takes the
			// matching branch.
			this.Environment.CopyTo(responseMessage.Environment);
			
			switch((OZRepositoryMessage)MessageCode){
				case OZRepositoryMessage.GET_USER_LIST:
					// GET_USER_LIST has no parameters. It returns the converted result of
					// User.GetUserInfos for the session, with no filtering here.
					responseMessage.UserInfos = IDServer.Convert(session, OZRepositoryProvider.Repository2.User.GetUserInfos(session));
					break;
				case OZRepositoryMessage.GET_USER_LIST_GROUP:
					// The numeric group ID is first mapped to the repository group path through
					// the registry.
					responseMessage.UserInfos = IDServer.Convert(session, OZRepositoryProvider.Repository2.Group.GetUserInfos(session, IDServer.GetGroupID(m_groupID)));
					break;
				case OZRepositoryMessage.GET_USER_LIST_AUTH_ITEM:
					// The item ID is mapped through the registry, and the permission byte read
					// from the request selects which users the repository returns.
					responseMessage.UserInfos = IDServer.Convert(session, OZRepositoryProvider.Repository2.UserAuthorityToItem.GetUserInfos(session, IDServer.GetItemID(m_itemID), m_permission));
					break;
				case OZRepositoryMessage.GET_USERLISTAUTH_CATEGORY:
					responseMessage.UserInfos= IDServer.Convert(session, OZRepositoryProvider.Repository2.UserAuthorityToCategory.GetUserInfos(session, IDServer.GetCategoryID(m_categoryID), m_permission));
					break;
				case OZRepositoryMessage.GET_USERINFO:
					// A single user goes into UserInfo rather than UserInfos, and the response
					// branches on the code to pick the right one.
					responseMessage.UserInfo = IDServer.Convert(session, OZRepositoryProvider.Repository2.User.GetUserInfo(session, IDServer.GetUserID(m_userID)));
					break;
			}

			return responseMessage;
		}
		
		internal override Type MessageCodeType {
			get { return typeof(OZRepositoryMessage); }
		}
				
		/// <summary>
		/// GET_USER_LIST carries no fields but is listed so it does not fall into the throwing
		/// default. Layouts must match WriteInternal case by case.
		/// </summary>
		internal override void ReadInternal(OZDataStream @in){
			switch((OZRepositoryMessage)MessageCode){
				case OZRepositoryMessage.GET_USER_LIST_GROUP:
					m_groupID = @in.ReadInt();
					m_svcParams.AppendFormat("group id;{0}", m_groupID);
					break;
				case OZRepositoryMessage.GET_USER_LIST_AUTH_ITEM:
					m_itemID = @in.ReadInt();
					m_permission = (Authority) @in.ReadByte();
					m_svcParams.AppendFormat("item id;{0},permission;{1}", m_itemID, m_permission);
					break;
				case OZRepositoryMessage.GET_USERLISTAUTH_CATEGORY:
					m_categoryID = @in.ReadInt();
					m_permission = (Authority) @in.ReadByte();
					m_svcParams.AppendFormat("category id;{0},permission;{1}", m_categoryID, m_permission);
					break;
				case OZRepositoryMessage.GET_USERINFO:
					m_userID = @in.ReadInt();
					m_svcParams.AppendFormat("user id;{0}", m_userID);
					break;
				case OZRepositoryMessage.GET_USER_LIST:
					break;
				default:
					throw OZCPExceptionTable.UnknownServiceException;
			}
		}
		
		/// <summary>
		/// Writes each code's fields in the order ReadInternal reads them; unknown codes throw.
		/// </summary>
		internal override void WriteInternal(OZDataStream @out){
			switch((OZRepositoryMessage)MessageCode){
				case OZRepositoryMessage.GET_USER_LIST_GROUP:
					@out.WriteInt(m_groupID);
					break;
				case OZRepositoryMessage.GET_USER_LIST_AUTH_ITEM:
					@out.WriteInt(m_itemID);
					@out.WriteByte(m_permission);
					break;
				case OZRepositoryMessage.GET_USERLISTAUTH_CATEGORY:
					@out.WriteInt(m_categoryID);
					@out.WriteByte(m_permission);
					break;
				case OZRepositoryMessage.GET_USERINFO:
					@out.WriteInt(m_userID);
					break;
				case OZRepositoryMessage.GET_USER_LIST:
					break;
				default:
					throw OZCPExceptionTable.UnknownServiceException;
			}
		}
	}	
#region OZRepositoryResponseUserList
	[DenyObfuscation]
	sealed class OZRepositoryResponseUserList : OZCPReceiveMessage {
		/// <summary>
		/// Filled for the four list codes and written as one array.
		/// </summary>
		OZRepositoryUserImpl[] m_userInfos;
		/// <summary>
		/// Filled only for GET_USERINFO.
		/// </summary>
		OZRepositoryUserImpl m_userInfo;
		
		internal OZRepositoryUserImpl[] UserInfos {
			get { return m_userInfos; }
			set { m_userInfos = value; }
		}
		
		internal OZRepositoryUserImpl UserInfo {
			get { return m_userInfo; }
			set { m_userInfo = value; }
		}
		
		/// <summary>
		/// A code outside both groups writes nothing. For GET_USERINFO, m_userInfo must have been
		/// set, since Write is called on it directly.
		/// </summary>
		internal override void WriteInternal(OZDataStream @out)
		{
			switch ((OZRepositoryMessage) MessageCode) {
				case OZRepositoryMessage.GET_USER_LIST:
				case OZRepositoryMessage.GET_USER_LIST_GROUP:
				case OZRepositoryMessage.GET_USER_LIST_AUTH_ITEM:
				case OZRepositoryMessage.GET_USERLISTAUTH_CATEGORY:
					OZDataStreamEx.Write(m_userInfos, @out);
					break;
				case OZRepositoryMessage.GET_USERINFO:
					m_userInfo.Write(@out);
					break;
			}
		}
		
		internal override void ReadInternal(OZDataStream @in)
		{
			switch ((OZRepositoryMessage) MessageCode) {
				case OZRepositoryMessage.GET_USER_LIST:
				case OZRepositoryMessage.GET_USER_LIST_GROUP:
				case OZRepositoryMessage.GET_USER_LIST_AUTH_ITEM:
				case OZRepositoryMessage.GET_USERLISTAUTH_CATEGORY:
					// Read is given the element type so it can build OZRepositoryUserImpl entries;
					// the returned array is cast to the typed array here.
					m_userInfos = (OZRepositoryUserImpl[]) OZDataStreamEx.Read(typeof(OZRepositoryUserImpl), @in);
					break;
				case OZRepositoryMessage.GET_USERINFO:
					// A fresh object is used because OZRepositoryUserImpl.Read appends groups to
					// the list it already holds.
					m_userInfo = new OZRepositoryUserImpl();
					m_userInfo.Read(@in);
					break;
			}
		}
	}
#endregion 
}
