/*
 * Carries the result of a category request back: a category ID for the create and lookup codes, or
 * an item count for the count query. WriteInternal and ReadInternal use the same layout for each
 * code (one int, or nothing), so the two must stay in step. Unlisted codes write and read nothing.
 */
using oz.framework.cp.message.repository;
using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.framework.repository;
using oz.framework.repositoryex.info;
using OZCPResponse = OZMessage;

namespace oz.framework.cp.message.repository {
	/** Context 서버가 리포지토리 서버에게 보낸 메시지를 처리함.
	 */
	[oz.util.DenyObfuscation]
	internal sealed class OZRepositoryResponseCategory : OZCPResponse {

		/// <summary>
		/// m_itemID and m_userID are reachable through properties but never go onto the stream.
		/// </summary>
		private int m_itemID, m_categoryID, m_userID, m_itemCount;

		/** 유니크 유저 아이디
		 */
		internal int IntUserID {
			set { m_userID = value; }
			get { return m_userID; }
		}

		internal int IntItemID {
			set { m_itemID = value; }
			get { return m_itemID; }
		}

		internal int IntCategoryID {
			set { m_categoryID = value; }
			get { return  m_categoryID; }
		}

		internal int ItemCount {
			set { m_itemCount = value; }
			get { return  m_itemCount; }
		}

		/** 클라이언트에게 메시지 전송.
		 */
		internal override void WriteInternal(OZDataStream @out) {
			// Unlike the request, an unknown code does not throw here; it just adds no payload.
			switch((OZRepositoryMessage)this.MessageCode) {
				case OZRepositoryMessage.CREATE_CATEGORY :
				case OZRepositoryMessage.GET_CATEGORYID :
				case OZRepositoryMessage.CREATE_CATEGORY_WITH_PATH :
				case OZRepositoryMessage.CREATE_FULL_CATEGORY :
					@out.WriteInt(m_categoryID);
					break;
				case OZRepositoryMessage.GET_ITEMCOUNT_IN_CATEGORY :
					@out.WriteInt(m_itemCount);
					break;
				case OZRepositoryMessage.NR_ADD_CATEGORY_ADMIN:
				case OZRepositoryMessage.NR_REMOVE_CATEGORY_ADMIN:
					// Nothing to do!!
					break;
				default :
					break;
			}
		}

		/** context 개별 서버로부터 app 서버가 받은 메시지를 처리.
		 */
		internal override void ReadInternal(OZDataStream @in) {
			switch((OZRepositoryMessage)this.MessageCode) {
				case OZRepositoryMessage.CREATE_CATEGORY :
				case OZRepositoryMessage.GET_CATEGORYID :
				case OZRepositoryMessage.CREATE_CATEGORY_WITH_PATH :
				case OZRepositoryMessage.CREATE_FULL_CATEGORY :
					m_categoryID = @in.ReadInt();
					break;
				case OZRepositoryMessage.GET_ITEMCOUNT_IN_CATEGORY :
					m_itemCount = @in.ReadInt();
					break;
				default :
					break;
			}
		}
	}
}
