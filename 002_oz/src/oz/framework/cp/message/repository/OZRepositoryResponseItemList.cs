/*
 * Carries item records back for item queries: an array for the list-style codes and one record for
 * GET_ITEMINFO, both typed through the WebFolder alias. Arrays go through the OZTransportableList
 * alias, and the single record uses its own Write and Read. The category-list and compressed-item
 * codes send no body. WriteInternal and ReadInternal list the same codes in each group, so writer
 * and reader agree on what the body holds.
 */
using oz.util;
using oz.framework.cp.io;
using OZCPResponse = OZMessage;
using OZRepositoryItemInfo = WebFolder;
using OZTransportableList = IOUtil;

namespace oz.framework.cp.message.repository {
	[ DenyObfuscation ]
	sealed class OZRepositoryResponseItemList : OZCPResponse {
	
		private OZRepositoryItemInfo 	m_info;
		private OZRepositoryItemInfo[] 	m_infos;
		
		internal OZRepositoryItemInfo ItemInfo {
		
			get {
				return m_info;
			}
			
			set {
				m_info = value;
			}
		}
		
		
		internal OZRepositoryItemInfo[] ItemInfos {
		
			get {
				return m_infos;
			}
			
			set {
				m_infos = value;
			}
		}
		
		
		override internal void WriteInternal (OZDataStream @out) {
		
			switch((OZRepositoryMessage) MessageCode) {
				
				// These nine codes match the list-producing cases in
				// OZRepositoryRequestItemList.FetchMessage.
				case OZRepositoryMessage.GET_ITEM_LIST :
				case OZRepositoryMessage.GET_ITEM_LIST_CATEGORY :
				case OZRepositoryMessage.GET_ITEM_LIST_AUTH_USER :
				case OZRepositoryMessage.GET_ITEM_LIST_AUTH_GROUP :
				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_USER :
				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_GROUP :
				case OZRepositoryMessage.GET_ITEM_LIST_CATEGORY_NAME:
				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_USER_CNAME :
				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_GROUP_CNAME :
					OZTransportableList.Write(m_infos, @out);
					break;
					
				case OZRepositoryMessage.GET_ITEMINFO :
					// Write is called on m_info directly, so it must be set for this code.
					m_info.Write(@out);
					break;
					
				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_USER :
				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_GROUP :
				case OZRepositoryMessage.GET_CATEGORYLIST_OVER_VIEW_IN_ROOT :
				case OZRepositoryMessage.GET_DIRECT_ITEM_COMPRESSED:
					break;
			}
		}


		override internal void ReadInternal (OZDataStream @in) {
		
			switch((OZRepositoryMessage) MessageCode) {
				
				case OZRepositoryMessage.GET_ITEM_LIST :
				case OZRepositoryMessage.GET_ITEM_LIST_CATEGORY :
				case OZRepositoryMessage.GET_ITEM_LIST_AUTH_USER :
				case OZRepositoryMessage.GET_ITEM_LIST_AUTH_GROUP :
				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_USER :
				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_GROUP :
				case OZRepositoryMessage.GET_ITEM_LIST_CATEGORY_NAME :
				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_USER_CNAME :
				case OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_GROUP_CNAME :
					m_infos = (OZRepositoryItemInfo[]) OZTransportableList.Read(typeof(OZRepositoryItemInfo), @in);
					break;
					
				case OZRepositoryMessage.GET_ITEMINFO :
					// The record is created here and then reads its own fields from the stream.
					m_info = new OZRepositoryItemInfo();
					m_info.Read(@in);
					break;
					
				// Matches WriteInternal, which writes nothing for these codes.
				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_USER :
				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_GROUP :
				case OZRepositoryMessage.GET_CATEGORYLIST_OVER_VIEW_IN_ROOT :
				case OZRepositoryMessage.GET_DIRECT_ITEM_COMPRESSED:
					break;
			}
		}
	}
}
