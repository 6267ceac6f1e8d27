/*
 * Handles group maintenance requests on the server: creating, deleting, moving and renaming a
 * group, and registering a group path to obtain its numeric ID. ReadInternal decodes the fields
 * that belong to the message code. FetchMessage performs the operation through the repository
 * provider's Repository2.Group, using those fields and ClientIP, and returns an
 * OZRepositoryResponseGroup. Numeric group IDs on the wire are turned into repository group paths
 * through RepositoryIDRegistry (aliased IDServer), which FetchMessage also updates when a path
 * changes. The response's WriteInternal sends a group ID back only for the create and ID-lookup
 * codes.
 */
using System;
using System.Collections;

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
	/// <summary>
	/// Fields are filled either by ReadInternal from the stream or through the write-only
	/// properties before WriteInternal sends the request.
	/// </summary>
	public sealed class OZRepositoryRequestGroup : OZCPRequest {
		string m_groupName;
		string m_description;
		int m_upperGroupID;
		int m_groupID;
		
		internal string GroupName {
			set { m_groupName = value; }
		}
		
		internal string Description {
			set { m_description = value; }
		}
		
		internal int UpperGroupID {
			set { m_upperGroupID = value; }
		}
		
		internal int GroupID {
			set { m_groupID = value; }
		}
		
		/// <summary>
		/// Walks the tree below groupID. At each group it adds that group's users to userInfoPool
		/// and that level's subgroups to groupInfoPool, then descends into each subgroup. Because
		/// of this order, every group's parent appears in groupInfoPool before the group itself.
		/// </summary>
		private void extractUsers(object session, string groupID, ArrayList groupInfoPool, ArrayList userInfoPool) {
			IUserInfo[] infos = OZRepositoryProvider.Repository2.Group.GetUserInfos(session, groupID);
			
			userInfoPool.AddRange(infos);
			
			IGroupInfo[] subGroupInfo = OZRepositoryProvider.Repository2.Group.GetSubGroupInfos(session, groupID);
			groupInfoPool.AddRange(subGroupInfo);
			
			foreach (IGroupInfo gi in subGroupInfo) {
				extractUsers(session, gi.ID, groupInfoPool, userInfoPool);
			}
		}
		
		
		
		internal override OZCPReceiveMessage FetchMessage(OZDataStream @out, System.Web.HttpContext current, object session){
			OZRepositoryResponseGroup responseMessage = new OZRepositoryResponseGroup();
			responseMessage.MessageCode = MessageCode;
			// The response copies the request's message code and environment so its WriteInternal
			// picks the matching case.
			this.Environment.CopyTo(responseMessage.Environment);

			string groupID;
			switch((OZRepositoryMessage)MessageCode){
				case OZRepositoryMessage.NR_CREATE_GROUP:
				case OZRepositoryMessage.CREATE_GROUP:
					// The new group is created under the path registered for m_upperGroupID. The
					// path returned by CreateGroup is then registered to get the numeric ID sent
					// back.
					responseMessage.GroupID = IDServer.RegisterGroupID(OZRepositoryProvider.Repository2.Group.CreateGroup(session,
						m_groupName, IDServer.GetGroupID(m_upperGroupID), m_description, ClientIP));
					break;
				case OZRepositoryMessage.DELETE_GROUP:
					OZRepositoryProvider.Repository2.Group.DeleteGroup(session, IDServer.GetGroupID(m_groupID), ClientIP);
					break;
				// Moving a group rebuilds its whole subtree under the new parent: each group is
				// recreated, the users are transferred, and then the old groups are deleted.
				case OZRepositoryMessage.UPDATE_UPPER_GROUPID:
					string groupPath = IDServer.GetGroupID(m_groupID);
					string newUpperGroupPath = IDServer.GetGroupID(m_upperGroupID);

					// In each old parent path, this prefix is cut off and the rest is appended to
					// newUpperGroupPath below.
					string descendantGroupPathPrefix = OZString.GetParentCategory(groupPath);					
					
					ArrayList affectedGroupInfos = new System.Collections.ArrayList();
					ArrayList allUsersInRange = new System.Collections.ArrayList();
					
					// The moved group is added first so it is recreated before any of its
					// descendants.
					affectedGroupInfos.Add(OZRepositoryProvider.Repository2.Group.GetGroupInfo(session, groupPath));
					
					extractUsers(session, groupPath, affectedGroupInfos, allUsersInRange);
					
					//create new groups
					IDictionary oldNewGroupMap = new Hashtable();
					
					foreach (IGroupInfo gi in affectedGroupInfos) {
						// Example: groupPath is /a/b and its parent category is /a. The moved
						// group's ParentID /a leaves an empty remainder, so it is created directly
						// under newUpperGroupPath. A child whose ParentID is /a/b keeps /b and is
						// created under newUpperGroupPath joined with /b. Parents come before
						// children in the list, so each new parent path is created before its
						// children.
						oldNewGroupMap[gi.ID] = OZRepositoryProvider.Repository2.Group.CreateGroup(session, gi.Name, 
							OZString.MakeCategoryPath(new String[] {newUpperGroupPath, gi.ParentID.Substring(descendantGroupPathPrefix.Length)}), 
							gi.Description, ClientIP);
						// Moves the registry entry from the old group path to the newly created
						// one.
						IDServer.UpdateGroupID(gi.ID, oldNewGroupMap[gi.ID] as string);
					}
					
					//we also have to reassign users
					foreach (IUserInfo ui in allUsersInRange) {
						// Each user is looked up by its old GroupID. Every collected user came
						// from a group in affectedGroupInfos, so the map holds an entry for that
						// group.
						OZRepositoryProvider.Repository2.Group.TransferUser(session, ui.ID, oldNewGroupMap[ui.GroupID] as string, ClientIP);
					}
					
					//remove old groups
					foreach (IGroupInfo gi in affectedGroupInfos) {
						// Deletion comes last, after all users have been moved off the old groups.
						OZRepositoryProvider.Repository2.Group.DeleteGroup(session, gi.ID, ClientIP);
					}
					break;
				case OZRepositoryMessage.UPDATE_GROUPNAME:
					groupID = IDServer.GetGroupID(m_groupID);
					OZRepositoryProvider.Repository2.Group.ModifyGroupName(session, groupID, m_groupName, ClientIP);
					// After the rename, the registry entry moves from the old path to the parent
					// path joined with the new name.
					IDServer.UpdateGroupID(groupID, OZString.MakeCategoryPath(new String[] {OZString.GetParentCategory(groupID), m_groupName}));
					break;
				case OZRepositoryMessage.GET_GROUP_ID:
					// Under this class the group name is taken as a path and registered to obtain
					// its numeric ID.
					responseMessage.GroupID = IDServer.RegisterGroupID(m_groupName);
					break;
			}
			
			return responseMessage;
		}
				
		internal override Type MessageCodeType {
			get { return typeof(OZRepositoryMessage); }
		}

		/// <summary>
		/// For each code, fields must be read in exactly the order WriteInternal writes them. An
		/// unknown code throws the unknown-service exception. The decoded values are also appended
		/// as text to m_svcParams.
		/// </summary>
		internal override void ReadInternal(OZDataStream @in){
			switch((OZRepositoryMessage)MessageCode){
				case OZRepositoryMessage.NR_CREATE_GROUP:
					m_groupName = @in.ReadString();
					m_upperGroupID = @in.ReadInt();
					// The upper group ID is also copied into m_groupID.
					m_groupID = m_upperGroupID;
					m_description = @in.ReadString();
					m_svcParams.AppendFormat("group name;{0},upper group id;{1};description;{2}", m_groupName, m_upperGroupID, m_description);
					break;
				// CREATE_GROUP carries no description, unlike NR_CREATE_GROUP.
				case OZRepositoryMessage.CREATE_GROUP:
					m_groupName = @in.ReadString();
					m_upperGroupID = @in.ReadInt();
					m_groupID = m_upperGroupID;
					m_svcParams.AppendFormat("group name;{0},upper group id;{1}", m_groupName, m_upperGroupID);
					break;
				case OZRepositoryMessage.DELETE_GROUP:
					m_groupID = @in.ReadInt();
					m_svcParams.AppendFormat("group id;{0}", m_groupID);
					break;
				case OZRepositoryMessage.UPDATE_UPPER_GROUPID:
					m_groupID = @in.ReadInt();
					m_upperGroupID = @in.ReadInt();
					m_svcParams.AppendFormat("group id;{0},upper Group id;{1}", m_groupID, m_upperGroupID);
					break;
				case OZRepositoryMessage.UPDATE_GROUPNAME:
					m_groupID = @in.ReadInt();
					m_groupName = @in.ReadString();
					m_svcParams.AppendFormat("group id;{0},group name;{1}", m_groupID, m_groupName);
					break;
				case OZRepositoryMessage.GET_GROUP_ID:
					m_groupName = @in.ReadString();
					m_svcParams.AppendFormat("group name;{0}", m_groupName);
					break;
				default:
					throw OZCPExceptionTable.UnknownServiceException;
			}
		}
		
		internal override void WriteInternal(OZDataStream @out){
			switch((OZRepositoryMessage)MessageCode){
				case OZRepositoryMessage.NR_CREATE_GROUP:
					@out.WriteString(m_groupName);
					@out.WriteInt(m_upperGroupID);
					@out.WriteString(m_description);
					break;
				case OZRepositoryMessage.CREATE_GROUP:
					@out.WriteString(m_groupName);
					@out.WriteInt(m_upperGroupID);
					break;
				case OZRepositoryMessage.DELETE_GROUP:
					@out.WriteInt(m_groupID);
					break;
				case OZRepositoryMessage.UPDATE_UPPER_GROUPID:
					@out.WriteInt(m_groupID);
					@out.WriteInt(m_upperGroupID);
					break;
				case OZRepositoryMessage.UPDATE_GROUPNAME:
					@out.WriteInt(m_groupID);
					@out.WriteString(m_groupName);
					break;
				case OZRepositoryMessage.GET_GROUP_ID:
					@out.WriteString(m_groupName);
					break;
				default:
					throw OZCPExceptionTable.UnknownServiceException;
			}
		}
	}
#region OZRepositoryResponseGroup
	[DenyObfuscation]
	sealed class OZRepositoryResponseGroup : OZCPReceiveMessage {
		private int m_groupID;
		
		internal int GroupID {
			get { return m_groupID; }
			set { m_groupID = value; }
		}
		
		/// <summary>
		/// Only the create and ID-lookup codes carry a payload, the group ID; the other listed
		/// codes send an empty body. ReadInternal reads the ID back for the same three codes.
		/// </summary>
		internal override void WriteInternal(OZDataStream @out)
		{
			switch ((OZRepositoryMessage) MessageCode) {
				case OZRepositoryMessage.CREATE_GROUP:
				case OZRepositoryMessage.NR_CREATE_GROUP:
				case OZRepositoryMessage.GET_GROUP_ID:
					@out.WriteInt(m_groupID);
					break;
				case OZRepositoryMessage.DELETE_GROUP:
				case OZRepositoryMessage.IS_USER_GROUPADMIN:
				case OZRepositoryMessage.UPDATE_USER_GROUPADMIN:
				case OZRepositoryMessage.UPDATE_UPPER_GROUPID:
				case OZRepositoryMessage.UPDATE_GROUPNAME:
					break;
			}
		}
		
		internal override void ReadInternal(OZDataStream @in)
		{
			switch ((OZRepositoryMessage)MessageCode) {
				case OZRepositoryMessage.CREATE_GROUP:
				case OZRepositoryMessage.NR_CREATE_GROUP:
				case OZRepositoryMessage.GET_GROUP_ID:
					m_groupID = @in.ReadInt();
					break;
			}
		}
	}
#endregion
}
