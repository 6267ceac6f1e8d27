/*
 * Carries the result of an OZRepositoryRequestItemCheck back to the client. Depending on the
 * message code, that result is a check-out flag, an item stream or a history list. WriteInternal
 * adapts its output to the peer's CPYourVersion, leaving out or compressing data by version, while
 * ReadInternal always reads the newer layout. Release finalizes the item stream.
 */
using System;
using System.IO;

using oz.framework.cp.io;
using OZCPResponse = OZMessage;
using OZStream = IOUtil;
using OZArray = IOUtil;

namespace oz.framework.cp.message.repository
{
	/// <summary>
	/// Class OZRepositoryResponseItemCheck
	/// </summary>
	[oz.util.DenyObfuscation]
	internal sealed class OZRepositoryResponseItemCheck : OZCPResponse
	{
		private bool m_checkOutUser;
		private Stream m_item;
		private CHistoryInfo[] m_historyInfos;
		
		internal bool CheckOutUser {
			get { return m_checkOutUser; }
			set { m_checkOutUser = value; }
		}

		internal Stream ItemData {
			get { return m_item; }
			set { m_item = value; }
		}
		
		internal CHistoryInfo[] HistoryInfos {
			get { return m_historyInfos; }
			set { m_historyInfos = value; }
		}

		internal override void WriteInternal(OZDataStream @out)
		{
			OZRepositoryMessage messageCode = (OZRepositoryMessage)MessageCode;

			switch (messageCode) {
				case OZRepositoryMessage.CHECK_IN_ITEM:
				case OZRepositoryMessage.UNDO_CHECK_OUT_ITEM:
					// Peers below this version threshold get no check-out flag for these codes, so
					// nothing is written for them.
					if (Environment.CPYourVersion >= 20050330) {
						@out.WriteBoolean(m_checkOutUser);
					}
					break;

				case OZRepositoryMessage.CHECK_OUT_USER:
					@out.WriteBoolean(m_checkOutUser);	
					break;

				// Peers at or above this threshold receive the item gzip-compressed, which is the
				// form ReadInternal expects; older peers get the raw stream.
				case OZRepositoryMessage.GET_ITEM_BYVERSION:
					if (Environment.CPYourVersion >= 20060526) {
						OZStream.Write(OZStream.CompressGZip(m_item), @out);
					}
					else {
						OZStream.Write(m_item, @out);
					}
					break;

				case OZRepositoryMessage.GET_HISTORY_LIST:
					OZArray.Write(m_historyInfos, @out);
					break;
			}
		}

		internal override void ReadInternal(OZDataStream @in)
		{
			OZRepositoryMessage messageCode = (OZRepositoryMessage)MessageCode;

			switch (messageCode) {
				case OZRepositoryMessage.CHECK_IN_ITEM:
				case OZRepositoryMessage.UNDO_CHECK_OUT_ITEM:
				case OZRepositoryMessage.CHECK_OUT_USER:
					// ReadInternal always reads the flag, which matches what WriteInternal sends
					// to peers at or above the threshold.
					m_checkOutUser = @in.ReadBoolean();
					break;

				case OZRepositoryMessage.GET_ITEM_BYVERSION:
					m_item = OZStream.ReadGZip(@in);
					break;

				case OZRepositoryMessage.GET_HISTORY_LIST:
					m_historyInfos = (CHistoryInfo[])OZArray.Read(typeof(CHistoryInfo), @in);
					break;
			}
		}

		/// <summary>
		/// Finalizes the item stream held for GET_ITEM_BYVERSION.
		/// </summary>
		internal override void Release() {
			OZStream.Finalize(m_item);
		}
	}
}
