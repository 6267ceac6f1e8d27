/*
 * Carries the category results of an OZRepositoryRequestCategoryList back to the client.
 * WriteInternal and ReadInternal switch on the message code. The six list codes move a
 * CCategoryInfo array through IOUtil, and GET_CATEGORYINFO moves a single CCategoryInfo through
 * its own Read and Write. Codes outside these cases write and read nothing, so both ends must
 * agree on the code.
 */
using oz.framework.cp.io;
using OZCPResponse = OZMessage;
using OZArray = IOUtil;

namespace oz.framework.cp.message.repository
{
	/// <summary>
	/// Class OZRepositoryResponseCategoryList
	/// </summary>
	[oz.util.DenyObfuscation]
	internal sealed class OZRepositoryResponseCategoryList : OZCPResponse
	{
		private CCategoryInfo[] m_infos;
		private CCategoryInfo m_info;

		internal CCategoryInfo[] CategoryInfos {
			get { return m_infos; }
			set { m_infos = value; }
		}

		internal CCategoryInfo CategoryInfo {
			get { return m_info; }
			set { m_info = value; }
		}

		internal override void WriteInternal(OZDataStream @out)
		{
			OZRepositoryMessage messageCode = (OZRepositoryMessage)MessageCode;

			switch (messageCode) {
				case OZRepositoryMessage.GET_CATEGORY_LIST_CATEGORY:
				case OZRepositoryMessage.GET_CATEGORYLIST_USERAUTH:
				case OZRepositoryMessage.GET_CATEGORYLIST_GROUPAUTH:
				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_USER:
				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_GROUP:
				case OZRepositoryMessage.GET_CATEGORYLIST_OVER_VIEW_IN_ROOT:
					OZArray.Write(m_infos, @out);
					break;

				case OZRepositoryMessage.GET_CATEGORYINFO:
					// Relies on FetchMessage having set CategoryInfo for this code; the list cases
					// leave it unset.
					m_info.Write(@out);
					break;
			}
		}
		
		internal override void ReadInternal(OZDataStream @in)
		{
			OZRepositoryMessage messageCode = (OZRepositoryMessage)MessageCode;

			switch (messageCode) {
				case OZRepositoryMessage.GET_CATEGORY_LIST_CATEGORY:
				case OZRepositoryMessage.GET_CATEGORYLIST_USERAUTH:
				case OZRepositoryMessage.GET_CATEGORYLIST_GROUPAUTH:
				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_USER:
				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_GROUP:
				case OZRepositoryMessage.GET_CATEGORYLIST_OVER_VIEW_IN_ROOT:
					// The element type is passed to IOUtil, and the returned array is cast to
					// CCategoryInfo[].
					m_infos = (CCategoryInfo[])OZArray.Read(typeof(CCategoryInfo), @in);
					break;

				case OZRepositoryMessage.GET_CATEGORYINFO:
					m_info = new CCategoryInfo();
					m_info.Read(@in);
					break;
			}
		}
	}
}
