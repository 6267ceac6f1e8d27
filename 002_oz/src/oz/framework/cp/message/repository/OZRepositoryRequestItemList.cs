/*
 * Serves requests that list repository items: everything under the root "/", a category given by
 * int id or by full path, the items a user or group holds a given permission on, or the info for
 * one item. FetchMessage first demands administrator rights for every code except GET_ITEMINFO. It
 * then calls the repository and converts the result through the RepositoryIDRegistry alias before
 * storing it in an OZRepositoryResponseItemList. ReadInternal and WriteInternal move the same
 * fields in the same order for each code. Both reject the category-list and compressed-item codes,
 * while FetchMessage answers those codes with an empty response.
 */
using System;
using System.Web;
using oz.util;
using oz.framework.cp.io;
using oz.framework.repository;
using oz.framework.repositoryex.info;
using oz.framework.repositoryex.adapter;
using oz.framework.errorcode;
using OZCPResponse = OZMessage;
using OZRepositoryManager = zWjZ;
using OZRepositoryIDConverter = oz.framework.cp.RepositoryIDRegistry;

namespace oz.framework.cp.message.repository {
	public sealed class OZRepositoryRequestItemList : OZCPRequest {
	
		private int		m_itemID;
		private int 	m_categoryID;
		private int		m_userID;
		/// <summary>
		/// Permission filter passed to the repository together with a user or group id; it travels
		/// as a single byte.
		/// </summary>
		private Authority m_permission;
		private int		m_groupID;
		/// <summary>
		/// Names a category by its path string instead of an int id; only the CATEGORY_NAME and
		/// CNAME codes use it.
		/// </summary>
		private string  m_categoryFullPath;
		
		
		internal int IntUserID {
		
			get {
				return m_userID;
			}
			
			set {
				m_userID = value;
			}
		}
		
		
		internal int IntItemID {
		
			get {
				return m_itemID;
			}
			
			set {
				m_itemID = value;
			}
		}
		
		
		internal int IntCategoryID {
		
			get {
				return m_categoryID;
			}
			
			set {
				m_categoryID = value;
			}
		}
		
		
		override internal OZCPResponse FetchMessage (OZDataStream @out, HttpContext current, Object session) {
		
			// The permission check runs before any response is built, so a refused request ends
			// with an exception and no response.
			switch((OZRepositoryMessage) MessageCode) {
			
				// GET_ITEMINFO is the only code open to non-administrators; every other code,
				// including those the second switch ignores, goes through the check.
				case OZRepositoryMessage.GET_ITEMINFO:
					break;
					
				default:
					// Any exception from IsAdministrator, including the one thrown just inside
					// this block, is turned into NotPermissionException, so a failed lookup is
					// treated as a denial.
					try {
						if(!OZRepositoryManager.Repository2.User.IsAdministrator(session, Environment.UserName))
							throw OZServiceExceptions.NotPermissionException;
					}
					catch (Exception) {
						throw OZServiceExceptions.NotPermissionException;
					}
					
					break;
						
			}
		
			OZRepositoryResponseItemList response = new OZRepositoryResponseItemList();
			response.MessageCode = MessageCode;
			Environment.CopyTo(response.Environment);
			
			switch((OZRepositoryMessage) MessageCode) {
			
				case OZRepositoryMessage.GET_ITEM_LIST :
					// GET_ITEM_LIST takes no parameters and always lists from the root path "/".
					response.ItemInfos = OZRepositoryIDConverter.Convert(session, OZRepositoryManager.Repository2.Category.GetItemInfos(session, "/"));
					break;
					
				case OZRepositoryMessage.GET_ITEM_LIST_CATEGORY :
					// The int category id is turned into the repository's category id before the
					// lookup.
					response.ItemInfos = OZRepositoryIDConverter.Convert(session, OZRepositoryManager.Repository2.Category.GetItemInfos(session, OZRepositoryIDConverter.GetCategoryID(m_categoryID)));
					break;
					
				case OZRepositoryMessage.GET_ITEM_LIST_CATEGORY_NAME :
					// The full path read from the stream is passed to the repository unchanged.
					response.ItemInfos = OZRepositoryIDConverter.Convert(session, OZRepositoryManager.Repository2.Category.GetItemInfos(session, m_categoryFullPath));
					break;

				case OZRepositoryMessage.GET_ITEM_LIST_AUTH_USER :
					// Searches from the root "/" for items the user holds m_permission on; the
					// WITH_PERMISSION variants below start from a given category instead.
					response.ItemInfos = OZRepositoryIDConverter.Convert(session, OZRepositoryManager.Repository2.GetUserItemInfos(session, OZRepositoryIDConverter.GetUserID(m_userID), "/", m_permission));
					break;
					
				case OZRepositoryMessage.GET_ITEM_LIST_AUTH_GROUP :
					response.ItemInfos = OZRepositoryIDConverter.Convert(session, OZRepositoryManager.Repository2.GetGroupItemInfos(session, OZRepositoryIDConverter.GetGroupID(m_groupID), "/", m_permission));
					break;

				case OZRepositoryMessage.GET_ITEMINFO :
					// Fills the single ItemInfo rather than ItemInfos, and the response sends it
					// with the record's own Write.
					response.ItemInfo = OZRepositoryIDConverter.Convert(session, OZRepositoryManager.Repository2.Item.GetItemInfo(session, OZRepositoryIDConverter.GetItemID(m_itemID)));
					break;
					
				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_USER :
					response.ItemInfos = OZRepositoryIDConverter.Convert(session, OZRepositoryManager.Repository2.GetUserItemInfos(session,
							OZRepositoryIDConverter.GetUserID(m_userID),
							OZRepositoryIDConverter.GetCategoryID(m_categoryID),
							m_permission));
					break;

				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_GROUP :
					response.ItemInfos = OZRepositoryIDConverter.Convert(
						session,
						OZRepositoryManager.Repository2.GetGroupItemInfos(session, OZRepositoryIDConverter.GetGroupID(m_groupID), OZRepositoryIDConverter.GetCategoryID(m_categoryID), m_permission)
					);
					break;
					
				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_USER_CNAME :
					response.ItemInfos = OZRepositoryIDConverter.Convert(session, OZRepositoryManager.Repository2.GetUserItemInfos(session, OZRepositoryIDConverter.GetUserID(m_userID), m_categoryFullPath, m_permission));
					break;

				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_GROUP_CNAME :
					response.ItemInfos = OZRepositoryIDConverter.Convert(session, OZRepositoryManager.Repository2.GetGroupItemInfos(session, OZRepositoryIDConverter.GetGroupID(m_groupID), m_categoryFullPath, m_permission));
					break;
					
				// These codes leave both response fields unset, and the response sends no body for
				// them.
				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_USER :
				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_GROUP :
				case OZRepositoryMessage.GET_CATEGORYLIST_OVER_VIEW_IN_ROOT :
				case OZRepositoryMessage.GET_DIRECT_ITEM_COMPRESSED:
					break;
			}
		
			return response;
		}
		
		
		override internal Type MessageCodeType {
			get {
				return typeof(OZRepositoryMessage);
			}
		}
		
		
		/// <summary>
		/// Each case must read exactly what the matching WriteInternal case writes, in the same
		/// order, or every later field is misread.
		/// </summary>
		override internal void ReadInternal (OZDataStream @in) {
			switch((OZRepositoryMessage) MessageCode) {
			
				case OZRepositoryMessage.GET_ITEM_LIST :
					break;
					
				case OZRepositoryMessage.GET_ITEM_LIST_CATEGORY :
					m_categoryID = @in.ReadInt();
					m_svcParams.AppendFormat("category id;{0}", m_categoryID);
					break;
					
				case OZRepositoryMessage.GET_ITEM_LIST_CATEGORY_NAME :
					m_categoryFullPath = @in.ReadString();
					m_svcParams.AppendFormat("category full path;{0}", m_categoryFullPath);
					break;
					
				case OZRepositoryMessage.GET_ITEM_LIST_AUTH_USER :
					m_userID = @in.ReadInt();
					// The permission is read as one byte and cast to Authority; this case logs
					// only the user id.
					m_permission = (Authority) @in.ReadByte();
					m_svcParams.AppendFormat("user id;{0}", m_userID);
					break;
					
				case OZRepositoryMessage.GET_ITEM_LIST_AUTH_GROUP :
					m_groupID = @in.ReadInt();
					m_permission = (Authority) @in.ReadByte();
					m_svcParams.AppendFormat("group id;{0},permission;{1}", m_groupID, m_permission);
					break;
					
				case OZRepositoryMessage.GET_ITEMINFO :
					m_itemID = @in.ReadInt();
					m_svcParams.AppendFormat("item id;{0}", m_itemID);
					break;
					
				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_USER :
					// The order is category id, user id, permission, as written by WriteInternal.
					m_categoryID = @in.ReadInt();
					m_userID = @in.ReadInt();
					m_permission = (Authority) @in.ReadByte();
					m_svcParams.AppendFormat("category id;{0},user id;{1},permission;{2}", m_categoryID, m_userID, m_permission);
					break;
					
				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_GROUP :
					m_categoryID = @in.ReadInt();
					m_groupID = @in.ReadInt();
					m_permission = (Authority) @in.ReadByte();
					m_svcParams.AppendFormat("category id;{0},group id;{1},permission;{2}", m_categoryID, m_groupID, m_permission);
					break;

				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_USER_CNAME :
					// The path string comes first, ahead of the user id and the permission.
					m_categoryFullPath = @in.ReadString();
					m_userID = @in.ReadInt();
					m_permission = (Authority) @in.ReadByte();
					m_svcParams.AppendFormat("category full path;{0},user id;{1},permission;{2}", m_categoryFullPath, m_userID, m_permission);
					break;
					
				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_GROUP_CNAME :
					m_categoryFullPath = @in.ReadString();
					m_groupID = @in.ReadInt();
					m_permission = (Authority) @in.ReadByte();
					m_svcParams.AppendFormat("category full path;{0},group id;{1},permission;{2}", m_categoryFullPath, m_groupID, m_permission);
					break;
					
				// These codes fall through to default and are rejected here, just as they are in
				// WriteInternal.
				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_USER :
				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_GROUP :
				case OZRepositoryMessage.GET_CATEGORYLIST_OVER_VIEW_IN_ROOT :
				case OZRepositoryMessage.GET_DIRECT_ITEM_COMPRESSED:
				default :
					throw OZServiceExceptions.UnknownServiceException;
			}
		}


		/// <summary>
		/// Permission, GroupID and CategoryFullPath are write-only and fill the fields that
		/// WriteInternal sends.
		/// </summary>
		internal Authority Permission {
		
			set {
				m_permission = value;
			}
		}
		
		internal int GroupID {
			set {
				m_groupID = value;
			}
		}


		internal string CategoryFullPath {
			set {
				m_categoryFullPath = @value;
			}
		}


		/// <summary>
		/// Mirrors ReadInternal, with the same codes, the same field order and the same rejected
		/// codes.
		/// </summary>
		override internal void WriteInternal (OZDataStream @out) {
			switch((OZRepositoryMessage) MessageCode) {
			
				case OZRepositoryMessage.GET_ITEM_LIST :
					break;
					
				case OZRepositoryMessage.GET_ITEM_LIST_CATEGORY :
					@out.WriteInt(m_categoryID);
					break;

				case OZRepositoryMessage.GET_ITEM_LIST_CATEGORY_NAME :
					@out.WriteString(m_categoryFullPath);
					break;
					
				case OZRepositoryMessage.GET_ITEM_LIST_AUTH_USER :
					@out.WriteInt(m_userID);
					// m_permission goes out as a single byte, which matches ReadByte on the
					// reading side.
					@out.WriteByte(m_permission);
					break;
					
				case OZRepositoryMessage.GET_ITEM_LIST_AUTH_GROUP :
					@out.WriteInt(m_groupID);
					@out.WriteByte(m_permission);
					break;

				case OZRepositoryMessage.GET_ITEMINFO :
					@out.WriteInt(m_itemID);
					break;
					
				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_USER :
					@out.WriteInt(m_categoryID);
					@out.WriteInt(m_userID);
					@out.WriteByte(m_permission);
					break;

				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_GROUP :
					@out.WriteInt(m_categoryID);
					@out.WriteInt(m_groupID);
					@out.WriteByte(m_permission);
					break;

				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_USER_CNAME :
					@out.WriteString(m_categoryFullPath);
					@out.WriteInt(m_userID);
					@out.WriteByte(m_permission);
					break;
					
				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_GROUP_CNAME :
					@out.WriteString(m_categoryFullPath);
					@out.WriteInt(m_groupID);
					@out.WriteByte(m_permission);
					break;
				
				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_USER :
				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_GROUP :
				case OZRepositoryMessage.GET_CATEGORYLIST_OVER_VIEW_IN_ROOT :
				case OZRepositoryMessage.GET_DIRECT_ITEM_COMPRESSED:
				default :
					throw OZServiceExceptions.UnknownServiceException;
			}
		}
	}
}
