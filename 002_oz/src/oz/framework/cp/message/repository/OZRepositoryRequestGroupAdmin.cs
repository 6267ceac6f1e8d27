/*
 * Handles requests that add, remove or query a user's administrator role over a group. Every
 * supported code sends the same two ints, user ID then group ID. FetchMessage maps them to
 * repository user and group identifiers through RepositoryIDRegistry, then calls the repository
 * provider's Repository2.Group. The response carries a boolean only for IS_USER_GROUPADMIN; the
 * other codes are answered with an empty body.
 */
using System;

using oz.util;
using oz.framework.repositoryex;
using oz.framework.repositoryex.info;

using oz.framework.cp.io;
using oz.framework.cp.message;
using OZCPReceiveMessage = OZMessage;
using OZCPExceptionTable = OZServiceExceptions;
using OZRepositoryProvider = zWjZ;
using IDServer = oz.framework.cp.RepositoryIDRegistry;

namespace oz.framework.cp.message.repository {
	public sealed class OZRepositoryRequestGroupAdmin : OZCPRequest {
		int m_itemID;
		int m_categoryID;
		int m_userID;
		int m_groupID;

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
		
		internal int GroupID {
			set { m_groupID = value; }
		}
		
		internal override OZCPReceiveMessage FetchMessage(OZDataStream @out, System.Web.HttpContext current, object session){
			OZRepositoryResponseGroupAdmin responseMessage = new OZRepositoryResponseGroupAdmin();
			responseMessage.MessageCode = MessageCode;
			// The response copies the request's code and environment so its WriteInternal branches
			// the same way.
			this.Environment.CopyTo(responseMessage.Environment);

			switch((OZRepositoryMessage)MessageCode){
				// UPDATE_USER_GROUPADMIN and NR_ADD_GROUP_ADMIN are handled identically: both only
				// add the user as administrator of the group.
				case OZRepositoryMessage.UPDATE_USER_GROUPADMIN:
				case OZRepositoryMessage.NR_ADD_GROUP_ADMIN:
					OZRepositoryProvider.Repository2.Group.AddGroupAdministrator(session, IDServer.GetUserID(m_userID), IDServer.GetGroupID(m_groupID), ClientIP);
					break;
				case OZRepositoryMessage.IS_USER_GROUPADMIN:
					// The result is stored on the response and written back as a single boolean.
					responseMessage.IsAdministrator = OZRepositoryProvider.Repository2.Group.IsGroupAdministrator(session, IDServer.GetUserID(m_userID), IDServer.GetGroupID(m_groupID));
					break;
				case OZRepositoryMessage.NR_REMOVE_GROUP_ADMIN:
					OZRepositoryProvider.Repository2.Group.RemoveGroupAdministrator(session, IDServer.GetUserID(m_userID), IDServer.GetGroupID(m_groupID), ClientIP);
					break;
			}

			return responseMessage;
		}
		
		internal override Type MessageCodeType {
			get { return typeof(OZRepositoryMessage); }
		}
				
		/// <summary>
		/// All four codes share one layout, user ID then group ID, and WriteInternal writes them in
		/// that order. Any other code throws.
		/// </summary>
		internal override void ReadInternal(OZDataStream @in){
			switch((OZRepositoryMessage)MessageCode){
				case OZRepositoryMessage.UPDATE_USER_GROUPADMIN:
				case OZRepositoryMessage.IS_USER_GROUPADMIN:
				case OZRepositoryMessage.NR_ADD_GROUP_ADMIN:
				case OZRepositoryMessage.NR_REMOVE_GROUP_ADMIN:
					m_userID = @in.ReadInt();
					m_groupID = @in.ReadInt();
					m_svcParams.AppendFormat("user id;{0},group id;{1}", m_userID, m_groupID);
					break;
				default:
					throw OZCPExceptionTable.UnknownServiceException;
			}
		}
		
		internal override void WriteInternal(OZDataStream @out){
			switch((OZRepositoryMessage)MessageCode){
				case OZRepositoryMessage.UPDATE_USER_GROUPADMIN:
				case OZRepositoryMessage.IS_USER_GROUPADMIN:
				case OZRepositoryMessage.NR_ADD_GROUP_ADMIN:
				case OZRepositoryMessage.NR_REMOVE_GROUP_ADMIN:
					@out.WriteInt(m_userID);
					@out.WriteInt(m_groupID);
					break;
				default:
					throw OZCPExceptionTable.UnknownServiceException;
			}
		}
	}
#region OZRepositoryResponseGroupAdmin
	[DenyObfuscation]
	class OZRepositoryResponseGroupAdmin : OZCPReceiveMessage {
		bool m_isAdministrator;
		int m_groupID;

		internal bool IsAdministrator{
			get { return m_isAdministrator; }
			set { m_isAdministrator = value; }
		}

		internal int GroupID {
			set { m_groupID = value; }
		}

		/// <summary>
		/// Codes outside the listed ones write nothing. On the receiving side, ReadInternal reads
		/// the boolean only for IS_USER_GROUPADMIN, matching this branch.
		/// </summary>
		internal override void WriteInternal(OZDataStream @out)
		{
			switch ((OZRepositoryMessage) MessageCode) {
				case OZRepositoryMessage.IS_USER_GROUPADMIN:
					@out.WriteBoolean(m_isAdministrator);
					break;
				case OZRepositoryMessage.UPDATE_USER_GROUPADMIN:
				case OZRepositoryMessage.NR_ADD_GROUP_ADMIN:
				case OZRepositoryMessage.NR_REMOVE_GROUP_ADMIN:
					break;
			}
		}
		
		internal override void ReadInternal(OZDataStream @in)
		{
			switch ((OZRepositoryMessage) MessageCode) {
				case OZRepositoryMessage.IS_USER_GROUPADMIN:
					m_isAdministrator = @in.ReadBoolean();
					break;
			}
		}
	}
#endregion
}
