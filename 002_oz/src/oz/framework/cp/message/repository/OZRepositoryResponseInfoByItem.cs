/*
 * Answers item-level requests. Only GET_CATEGORYID_ITEM carries data, the single int category id
 * that the request's FetchMessage sets; the item and user id fields are never sent.
 */
using oz.util;
using oz.framework.cp.io;
using OZCPResponse = OZMessage;

namespace oz.framework.cp.message.repository {
	[ DenyObfuscation ]
	sealed class OZRepositoryResponseInfoByItem : OZCPResponse {
	
		private int m_itemID;
		private int m_categoryID;
		private int m_userID;
		
		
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
		
		
		override internal void WriteInternal (OZDataStream @out) {
			switch((OZRepositoryMessage) MessageCode) {
			
				case OZRepositoryMessage.GET_CATEGORYID_ITEM :
					@out.WriteInt(m_categoryID);
					break;
					
				// These codes send no body, and ReadInternal has no case for them, so the writing
				// and reading sides agree.
				case OZRepositoryMessage.GET_GROUPID_ITEM :
				case OZRepositoryMessage.UPDATE_CATEGORYID_ITEM :
					break;
			}
		}
		
		
		override internal void ReadInternal (OZDataStream @in) {
		
			switch((OZRepositoryMessage) MessageCode) {
			
				case OZRepositoryMessage.GET_CATEGORYID_ITEM :
					m_categoryID = @in.ReadInt();
					break;
			}
		}
	}
}
