/*
 * Carries group records back for group queries: an array for the list-style codes and one record
 * for GET_GROUPINFO. Arrays go through the OZTransportableList alias with OZRepositoryGroupInfo as
 * the element type, and the single record uses its own Write and Read. Any other code writes and
 * reads nothing.
 */
using oz.util;
using oz.framework.cp.io;
using oz.framework.repository;
using oz.framework.errorcode;
using oz.framework.repositoryex.adapter;
using OZCPResponse = OZMessage;
using OZTransportableList = IOUtil;

namespace oz.framework.cp.message.repository {
	[ DenyObfuscation ]
	sealed class OZRepositoryResponseGroupList : OZCPResponse {
	
		private OZRepositoryGroupInfo[] m_groupInfos;
		private OZRepositoryGroupInfo m_groupInfo;


		internal OZRepositoryGroupInfo[] GroupInfos {
		
			get {
				return m_groupInfos;
			}
			
			set {
				m_groupInfos = value;
			}
		}
		
		
		internal OZRepositoryGroupInfo GroupInfo {
		
			get {
				return m_groupInfo;
			}
			
			set {
				m_groupInfo = value;
			}
		}
		
		
		override internal void WriteInternal (OZDataStream @out) {
		
			switch((OZRepositoryMessage) MessageCode) {
				
				case OZRepositoryMessage.GET_GROUP_LIST_GROUP :
				case OZRepositoryMessage.GET_GROUP_LIST_AUTH_ITEM :
				case OZRepositoryMessage.GET_GROUPLISTAUTH_CATEGORY :
				case OZRepositoryMessage.NR_GET_GROUPLIST_UNDER_ADMIN_USER :
				case OZRepositoryMessage.GET_GROUP_ID :
					OZTransportableList.Write(m_groupInfos, @out);
					break;
					
				case OZRepositoryMessage.GET_GROUPINFO :
					// Write is called on m_groupInfo directly, so it must be set for this code.
					m_groupInfo.Write(@out);
					break;
			}
		}


		override internal void ReadInternal (OZDataStream @in) {
		
			switch((OZRepositoryMessage) MessageCode) {
				
				case OZRepositoryMessage.GET_GROUP_LIST_GROUP :
				case OZRepositoryMessage.GET_GROUP_LIST_AUTH_ITEM :
				case OZRepositoryMessage.GET_GROUPLISTAUTH_CATEGORY :
				case OZRepositoryMessage.NR_GET_GROUPLIST_UNDER_ADMIN_USER :
				case OZRepositoryMessage.GET_GROUP_ID :
					m_groupInfos = (OZRepositoryGroupInfo[]) OZTransportableList.Read(typeof(OZRepositoryGroupInfo), @in);
					break;
					
				case OZRepositoryMessage.GET_GROUPINFO :
					// A new instance is made each time because OZRepositoryGroupInfo.Read adds
					// administrators to its existing list.
					m_groupInfo = new OZRepositoryGroupInfo();
					m_groupInfo.Read(@in);
					break;
			}
		}
	}
}
