/*
 * Carries a client request for check-out, check-in, check-out status and version history
 * operations on one item, chosen by message code. ReadInternal and WriteInternal serialize only
 * the fields each code needs, and FetchMessage performs the operation against Repository2 and
 * fills an OZRepositoryResponseItemCheck. Repository calls take parallel single-element arrays,
 * one slot per item. They report failure through one-element errorCode and errorProcName arrays,
 * which FetchMessage turns into an OZCPException. Check-in data travels as a stream, compressed or
 * plain depending on the peer version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;

using oz.framework.errorcode;
using oz.framework.cp.io;
using oz.util;
using oz.framework.repository;
using oz.framework.repositoryex;
using OZCPResponse = OZMessage;
using OZStream = IOUtil;
using Converter = oz.framework.cp.RepositoryIDRegistry;
using OZException = OZServiceExceptions;
using static zWjZ;

namespace oz.framework.cp.message.repository
{
	/// <summary>
	/// Class OZRepositoryRequestItemCheck
	/// </summary>
	public sealed class OZRepositoryRequestItemCheck : OZCPRequest
	{
		private int m_itemID;
		private int m_categoryID;
		private int m_userID;
		private int m_itemVersion;
		private bool m_keepCheckOut;
		/// <summary>
		/// Check-in content; ReadInternal sets it for CHECK_IN_ITEM, or the ItemData setter does
		/// before writing.
		/// </summary>
		private Stream m_inputStream;
		private string m_checkoutFolder;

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

		internal int ItemVersion {
			set { m_itemVersion = value; }
		}

		internal bool KeepCheckout {
			set { m_keepCheckOut = value; }
		}

		internal string CheckoutFolder {
			set { m_checkoutFolder = value; }
		}

		internal Stream ItemData {
			set { m_inputStream = value; }
		}

		internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, object session)
		{
			OZRepositoryResponseItemCheck res = new OZRepositoryResponseItemCheck();
			res.MessageCode = MessageCode;
			this.Environment.CopyTo(res.Environment);

			Stream streamItem = null;
			// One-slot out arrays that the repository calls fill for the single item. Index 0
			// holds the code and procedure name used in any thrown OZCPException.
			OZErrorCode[] errorCode = new OZErrorCode[1];
			string[] errorProcName = new string[1];

			OZRepositoryMessage code = (OZRepositoryMessage)MessageCode;
			switch (code) {
				case OZRepositoryMessage.CHECK_OUT_ITEM:
					// Exactly one item is passed, so only element 0 of the result is used; the
					// remaining per-item arrays are created with one slot to match.
					streamItem = Repository2.CheckOut(
						session,
						new string[] { Converter.GetItemID(m_itemID) },
						new string[] { m_checkoutFolder },
						new long[1],
						new bool[1],
						new string[] { "" },
						errorCode,
						errorProcName)[0];

					// The returned stream is finalized right away and is not placed in the
					// response; a null result is what signals failure.
					OZStream.Finalize(streamItem);
					if (streamItem == null) {
						throw new OZCPException(errorCode[0], errorProcName[0]);
					}
					break;

				case OZRepositoryMessage.CHECK_IN_ITEM:
					// CheckIn returns one flag per item, and false for the single item raises the
					// recorded error. The client IP is passed along with the call.
					if (!Repository2.Item.CheckIn(
						session,
						new string[] { Converter.GetItemID(m_itemID) },
						new Stream[] { m_inputStream },
						string.Empty,
						new bool[] { m_keepCheckOut },
						errorCode,
						errorProcName,
						this.ClientIP)[0]) {
						throw new OZCPException(errorCode[0], errorProcName[0]);
					}
					// After a successful check-in, the item's check-out state is queried again so
					// the client learns whether it is still checked out.
					res.CheckOutUser = Repository2.Item.IsCheckOutUser(session, new string[] { Converter.GetItemID(m_itemID) })[0];
					break;

				case OZRepositoryMessage.CHECK_OUT_USER:
					res.CheckOutUser = Repository2.Item.IsCheckOutUser(session, new string[] { Converter.GetItemID(m_itemID) })[0];
					break;

				case OZRepositoryMessage.UNDO_CHECK_OUT_ITEM:
					Repository2.UndoCheckOut(
						session,
						new string[] { Converter.GetItemID(m_itemID) },
						new bool[1],
						new bool[1],
						errorCode,
						errorProcName);

					// The return value of UndoCheckOut is ignored; success is judged only by
					// errorCode[0] being OZErrorCode.None.
					if (errorCode[0] != OZErrorCode.None) {
						throw new OZCPException(errorCode[0], errorProcName[0]);
					}
					res.CheckOutUser = Repository2.Item.IsCheckOutUser(session, new string[] { Converter.GetItemID(m_itemID) })[0];
					break;

				case OZRepositoryMessage.ROLLBACK_ITEM:
					Repository2.History.RollBack(session, Converter.GetItemID(m_itemID), m_itemVersion, string.Empty);
					break;

				case OZRepositoryMessage.GET_ITEM_BYVERSION:
					// The content of the stored version comes back as a stream, which the response
					// serializes and later finalizes in Release.
					res.ItemData = Repository2.History.GetItem(session, Converter.GetItemID(m_itemID), m_itemVersion);
					break;

				case OZRepositoryMessage.GET_HISTORY_LIST:
					res.HistoryInfos = Converter.Convert(Repository2.History.GetHistoryInfos(session, Converter.GetItemID(m_itemID)));
					break;

				case OZRepositoryMessage.CLEAR_HISTORY:
					Repository2.History.RemoveHistory(session, Converter.GetItemID(m_itemID), m_itemVersion);
					break;
			}

			return res;
		}

		internal override Type MessageCodeType 
		{ get { return typeof(OZRepositoryMessage); } }

		internal override void ReadInternal(OZDataStream @in)
		{
			OZRepositoryMessage messageCode = (OZRepositoryMessage)MessageCode;

			// Each case reads the fields that WriteInternal writes for that code, in the same
			// order.
			switch (messageCode) {
				case OZRepositoryMessage.CHECK_OUT_ITEM:
					m_itemID = @in.ReadInt();
					m_userID = @in.ReadInt();
					m_checkoutFolder = @in.ReadString();
					m_svcParams.AppendFormat("item id;{0},user id;{1},checkout folder;{2}", m_itemID, m_userID, m_checkoutFolder);
					break;

				case OZRepositoryMessage.CHECK_IN_ITEM:
					m_keepCheckOut = @in.ReadBoolean();
					m_itemID = @in.ReadInt();
					m_userID = @in.ReadInt();

					// Peers whose CPYourVersion is at or above this threshold send the item
					// gzip-compressed; older peers send it as a plain stream.
					if (Environment.CPYourVersion >= 20060526) {
						m_inputStream = OZStream.ReadGZip(@in);
					}
					else {
						m_inputStream = OZStream.Read(@in);
					}
					m_svcParams.AppendFormat("keep checkout;{0},item id;{1},user id;{2}", m_keepCheckOut, m_itemID, m_userID);
					break;

				// Undo and status requests share one layout: item ID, then user ID.
				case OZRepositoryMessage.UNDO_CHECK_OUT_ITEM:
				case OZRepositoryMessage.CHECK_OUT_USER:
					m_itemID = @in.ReadInt();
					m_userID = @in.ReadInt();
					m_svcParams.AppendFormat("item id;{0},user id;{1}", m_itemID, m_userID);
					break;

				// These three codes share one layout: item ID, then version.
				case OZRepositoryMessage.ROLLBACK_ITEM:
				case OZRepositoryMessage.GET_ITEM_BYVERSION:
				case OZRepositoryMessage.CLEAR_HISTORY:
					m_itemID = @in.ReadInt();
					m_itemVersion = @in.ReadInt();
					m_svcParams.AppendFormat("item id;{0},item version;{1}", m_itemID, m_itemVersion);
					break;

				case OZRepositoryMessage.GET_HISTORY_LIST:
					m_itemID = @in.ReadInt();
					m_svcParams.AppendFormat("item id;{0}", m_itemID);
					break;

				default:
					throw OZException.UnknownServiceException;
			}
		}

		internal override void WriteInternal(OZDataStream @out)
		{
			OZRepositoryMessage messageCode = (OZRepositoryMessage)MessageCode;

			switch (messageCode) {
				case OZRepositoryMessage.CHECK_OUT_ITEM:
					@out.WriteInt(m_itemID);
					@out.WriteInt(m_userID);
					@out.WriteString(m_checkoutFolder);
					break;

				case OZRepositoryMessage.CHECK_IN_ITEM:
					@out.WriteBoolean(m_keepCheckOut);
					@out.WriteInt(m_itemID);
					@out.WriteInt(m_userID);
					// Writing always uses the gzip form, whatever the peer version.
					OZStream.WriteGZip(m_inputStream, @out);
					break;

				case OZRepositoryMessage.UNDO_CHECK_OUT_ITEM:
				case OZRepositoryMessage.CHECK_OUT_USER:
					@out.WriteInt(m_itemID);
					@out.WriteInt(m_userID);
					break;

				case OZRepositoryMessage.ROLLBACK_ITEM:
				case OZRepositoryMessage.GET_ITEM_BYVERSION:
				case OZRepositoryMessage.CLEAR_HISTORY:
					@out.WriteInt(m_itemID);
					@out.WriteInt(m_itemVersion);
					break;

				case OZRepositoryMessage.GET_HISTORY_LIST:
					@out.WriteInt(m_itemID);
					break;
				default:
					throw OZException.UnknownServiceException;
			}
		}
	}
}
