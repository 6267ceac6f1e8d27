/*
 * Answers queries that return group information. These are: the direct subgroups of a group, a
 * group together with all its descendants, groups holding a given authority on an item or
 * category, one group's details, and the subgroups of the root path. ReadInternal decodes the
 * parameters for the message code. FetchMessage looks the groups up through the repository
 * provider's Repository2 and converts the results with RepositoryIDRegistry.Convert into the
 * response's GroupInfos or GroupInfo.
 */
using System;
using System.Collections;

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

namespace oz.framework.cp.message.repository {
	public sealed class OZRepositoryRequestGroupList : OZCPRequest {
		int m_itemID;
		int m_categoryID;
		int m_userID;

		String m_groupName;
		String m_description;
		int m_upperGroupID;
		int m_groupID;
		Authority m_permission;
		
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
		
		internal String GroupName {
			set { m_groupName = value; }
		}
		
		internal String Description {
			set { m_description = value; }
		}
		
		internal int UpperGroupID {
			set { m_upperGroupID = value; }
		}
		
		internal int GroupID {
			set { m_groupID = value; }
		}
		
		internal Authority Permission {
			set { m_permission = value; }
		}
		
		/// <summary>
		/// Appends every direct subgroup of baseGroupInfo, then recurses into each one, so the list
		/// ends with all descendants below the base group. Recursion depth equals the depth of the
		/// tree.
		/// </summary>
		private void getGroupInfos(object session, IGroupInfo baseGroupInfo, ArrayList groupInfos) {
			IGroupInfo[] igi = OZRepositoryProvider.Repository2.Group.GetSubGroupInfos(session, baseGroupInfo.ID);
			groupInfos.AddRange(igi);
			foreach (IGroupInfo gi in igi)
				getGroupInfos(session, gi, groupInfos);
		}
		
		internal override OZCPReceiveMessage FetchMessage(OZDataStream @out, System.Web.HttpContext current, object session){
			OZRepositoryResponseGroupList responseMessage = new OZRepositoryResponseGroupList();
			responseMessage.MessageCode = MessageCode;
			this.Environment.CopyTo(responseMessage.Environment);

			switch((OZRepositoryMessage)MessageCode){
				// Under this class, the GET_GROUP_ID code returns the direct subgroups of
				// m_groupID's group. OZRepositoryRequestGroup handles the same code by registering
				// a path instead.
				case OZRepositoryMessage.GET_GROUP_ID:
					responseMessage.GroupInfos = IDServer.Convert(session, OZRepositoryProvider.Repository2.Group.GetSubGroupInfos(session, IDServer.GetGroupID(m_groupID)));
					break;
				case OZRepositoryMessage.GET_GROUP_LIST_GROUP:
					// The base group is placed first, followed by all its descendants gathered by
					// getGroupInfos. ToArray with typeof(IGroupInfo) yields the typed array that
					// Convert takes.
					IGroupInfo baseGroupInfo = OZRepositoryProvider.Repository2.Group.GetGroupInfo(session, IDServer.GetGroupID(m_groupID));
					ArrayList groupInfos = new ArrayList();
					groupInfos.Add(baseGroupInfo);
					
					getGroupInfos(session, baseGroupInfo, groupInfos);
					
					responseMessage.GroupInfos = IDServer.Convert(session, (IGroupInfo[]) groupInfos.ToArray(typeof(IGroupInfo)));
					break;
				case OZRepositoryMessage.GET_GROUP_LIST_AUTH_ITEM:
					// The item ID is mapped through the registry, and m_permission is passed on to
					// the repository call, which selects the groups.
					responseMessage.GroupInfos = IDServer.Convert(session, OZRepositoryProvider.Repository2.GroupAuthorityToItem.GetGroupInfos(session, IDServer.GetItemID(m_itemID), m_permission));
					break;
				case OZRepositoryMessage.GET_GROUPLISTAUTH_CATEGORY:
					// This mirrors the item case above, using the category ID mapped through the
					// registry instead.
					responseMessage.GroupInfos = IDServer.Convert(session, OZRepositoryProvider.Repository2.GroupAuthorityToCategory.GetGroupInfos(session, IDServer.GetCategoryID(m_categoryID), m_permission));
					break;
				case OZRepositoryMessage.GET_GROUPINFO:
					responseMessage.GroupInfo = IDServer.Convert(session, OZRepositoryProvider.Repository2.Group.GetGroupInfo(session, IDServer.GetGroupID(m_groupID)));
					break;
				case OZRepositoryMessage.NR_GET_GROUPLIST_UNDER_ADMIN_USER:
					// Lists the direct subgroups of the root path "/".
					responseMessage.GroupInfos = IDServer.Convert(session, OZRepositoryProvider.Repository2.Group.GetSubGroupInfos(session, "/"));
					break;
			}
			
			return responseMessage;
		}
		
		internal override Type MessageCodeType {
			get { return typeof(OZRepositoryMessage); }
		}

		/// <summary>
		/// Field order for each code must match WriteInternal. The permission travels as a single
		/// byte cast to Authority, and unknown codes throw.
		/// </summary>
		internal override void ReadInternal(OZDataStream @in){
			switch((OZRepositoryMessage)MessageCode){
				case OZRepositoryMessage.GET_GROUP_LIST_GROUP:
				case OZRepositoryMessage.GET_GROUPINFO:
				case OZRepositoryMessage.GET_GROUP_ID:
					m_groupID = @in.ReadInt();
					m_svcParams.AppendFormat("group id;{0}", m_groupID);
					break;
				case OZRepositoryMessage.GET_GROUP_LIST_AUTH_ITEM:
					m_itemID = @in.ReadInt();
					m_permission = (Authority) @in.ReadByte();
					m_svcParams.AppendFormat("item id;{0},permission;{1}", m_itemID, m_permission);
					break;
				case OZRepositoryMessage.GET_GROUPLISTAUTH_CATEGORY:
					m_categoryID = @in.ReadInt();
					m_permission = (Authority) @in.ReadByte();
					m_svcParams.AppendFormat("category id;{0},permission;{1}", m_categoryID, m_permission);
					break;
				case OZRepositoryMessage.NR_GET_GROUPLIST_UNDER_ADMIN_USER:
					m_userID = @in.ReadInt();
					m_svcParams.AppendFormat("user id;{0}", m_userID);
					break;
				default:
					throw OZCPExceptionTable.UnknownServiceException;
			}
		}
		
		/// <summary>
		/// Writes the same fields ReadInternal expects; the permission is written as one byte.
		/// </summary>
		internal override void WriteInternal(OZDataStream @out){
			switch((OZRepositoryMessage)MessageCode){
				case OZRepositoryMessage.GET_GROUP_LIST_GROUP:
				case OZRepositoryMessage.GET_GROUPINFO:
				case OZRepositoryMessage.GET_GROUP_ID:
					@out.WriteInt(m_groupID);
					break;
				case OZRepositoryMessage.GET_GROUP_LIST_AUTH_ITEM:
					@out.WriteInt(m_itemID);
					@out.WriteByte(m_permission);
					break;
				case OZRepositoryMessage.GET_GROUPLISTAUTH_CATEGORY:
					@out.WriteInt(m_categoryID);
					@out.WriteByte(m_permission);
					break;
				case OZRepositoryMessage.NR_GET_GROUPLIST_UNDER_ADMIN_USER:
					@out.WriteInt(m_userID);
					break;
				default:
					throw OZCPExceptionTable.UnknownServiceException;
			}
		}
	}
}
