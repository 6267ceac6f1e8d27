/*
 * Serves the old integer-ID item protocol on top of a string-ID repository. ReadInternal decodes
 * the fields each message code carries. FetchMessage turns integer IDs into string item IDs
 * through the ID registry, calls the repository and fills an item response. WriteInternal encodes
 * the same fields for the sending side. Items that are created or looked up are registered to get
 * an integer ID for the client, a rename updates that mapping, and a delete removes it, while
 * requests that name an item directly build its string ID from category path, name and type with
 * no registry lookup.
 */
using System;
using System.IO;
using System.Web;

using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.framework.repository;
using oz.framework.repositoryex.info;
using oz.util;
using OZCPResponse = OZMessage;
using OZRepositoryIDConverter = oz.framework.cp.RepositoryIDRegistry;

namespace oz.framework.cp.message.repository {

	/// <summary>
	/// Old-protocol item request (int IDs, OZRepositoryMessage codes): create, fetch, update,
	/// rename, describe and delete items, and PING. An item addressed "directly" is given by
	/// name, OZItemType and category path; the type becomes the file extension when the name has
	/// none. The reply is OZRepositoryResponseItem, whose wire format per code is in net7k.cs.
	/// </summary>
	public sealed class OZRepositoryRequestItem : OZCPRequest {
		/// <summary>
		/// Each message code reads only some of these fields, so the others keep their defaults (0,
		/// null, false, NONE) for the life of the request.
		/// </summary>
		private int m_itemID, m_categoryID, m_userID;
		private string m_itemName;
		private string m_categoryPath;
		private string m_description;
		private OZItemType m_itemType = OZItemType.NONE;
		private Stream m_itemData;
		private long m_modifiedTime;
		private bool m_compressed;

		internal int IntItemID {
			get { return m_itemID; }
			set { m_itemID = value; }
		}

		internal int IntCategoryID {
			get { return m_categoryID; }
			set { m_categoryID = value; }
		}

		internal int IntUserID {
			get { return m_userID; }
			set { m_userID = value; }
		}

		internal string ItemName {
			get { return m_itemName; }
			set { m_itemName = value; }
		}

		internal OZItemType ItemType {
			get { return m_itemType; }
			set { m_itemType = value; }
		}

		internal string CategoryName {
			get { return m_categoryPath; }
			set { m_categoryPath = value; }
		}

		internal string Description {
			get { return m_description; }
			set { m_description = value; }
		}

		internal Stream ItemData {
			get { return m_itemData; }
			set { m_itemData = value; }
		}

		/// <summary>
		/// Modified time of the caller's copy (file time); 0 asks for the content in any case.
		/// </summary>
		internal long ModifiedTime {
			get { return m_modifiedTime; }
			set { m_modifiedTime = value; }
		}

		internal bool Compressed {
			get { return m_compressed; }
			set { m_compressed = value; }
		}

		/// <summary>
		/// Names the enum that message codes are checked against; the user and password requests
		/// use the same enum.
		/// </summary>
		internal override Type MessageCodeType {
			get { return typeof(OZRepositoryMessage); }
		}

		#region Helpers

		/// <summary>
		/// File extension of an item type; types sharing a value use the first extension.
		/// </summary>
		private static string extensionOf(OZItemType type) {
			// Switches on the int value of the type. Any value not listed returns null, and
			// fileName then leaves the name as given.
			switch((int)type) {
				case 10000: return "odi";
				case 20000: return "oza";
				case 20001: return "ozr";
				case 20002: return "ozc";
				case 20003: return "ozf";
				case 20004: return "ozd";
				case 30001: return "img";
				case 30002: return "bmp";
				default: return null;
			}
		}

		private static string fileName(string name, OZItemType type) {
			string ext = extensionOf(type);
			// A name that already holds a dot is kept whole: "sales.ozr" stays as it is, while
			// "sales" with the type valued 20001 becomes "sales.ozr". An unmapped type adds
			// nothing and returns the name, even when it is null, but a mapped type with a null
			// name throws at IndexOf.
			if(ext == null || name.IndexOf('.') >= 0) return name;
			return name + "." + ext;
		}

		private static string categoryPath(string path) {
			// Normalises a client path. Null or empty becomes the root "/", backslashes become
			// slashes, a leading slash is added and trailing ones are dropped, so "reports\sales\"
			// becomes "/reports/sales".
			if(string.IsNullOrEmpty(path)) return "/";
			path = path.Replace('\\', '/');
			if(!path.StartsWith("/")) path = "/" + path;
			// The length test keeps the root "/" from being trimmed to an empty string.
			if(path.Length > 1) path = path.TrimEnd('/');
			return path;
		}

		private string directItemID {
			get {
				string cat = categoryPath(m_categoryPath);
				// The root category adds nothing before the slash, so category "/" with name "a"
				// gives "/a" rather than "//a". Category "reports" with name "sales" and the type
				// mapped to "ozr" gives "/reports/sales.ozr".
				return (cat == "/" ? "" : cat) + "/" + fileName(m_itemName, m_itemType);
			}
		}

		private static void check(bool ok, OZErrorCode[] codes, string[] msgs) {
			// Each repository call is given one-element arrays that it fills per item, and only
			// slot 0 is read here. If the repository leaves no message, a generic text is used
			// instead.
			if(!ok) throw new OZCPException(codes[0], msgs[0] ?? "Repository operation failed. ");
		}

		/// <summary>
		/// Reads one item; with the caller's modified time equal to the item's, no content is sent
		/// (modified time 0 in the reply).
		/// </summary>
		private void fetch(object session, string itemID, bool objStream, bool compressed, OZRepositoryResponseItem response) {
			IItemInfo info = zWjZ.Repository2.Item.GetItemInfo(session, itemID);
			// A stored time of 0 is reported as 1, so 0 in the reply keeps meaning "unchanged, no
			// content". For such an item, a caller that sends 1 gets no content back.
			long time = info.UpdateTime == 0 ? 1 : info.UpdateTime;
			// A caller time of 0 skips the comparison, so the content is fetched. Any other caller
			// time that equals the item's time returns at once with no stream.
			if(m_modifiedTime != 0 && m_modifiedTime == time) {
				response.ModifiedTime = 0L;
				return;
			}
			OZErrorCode[] codes = new OZErrorCode[1];
			string[] msgs = new string[1];
			// The last argument is true only for report and application viewers. Element 0 of the
			// result is the item's stream, or null when the read failed.
			Stream s = zWjZ.Repository2.GetItems(session, new string[] { itemID }, new bool[] { compressed }, new bool[] { objStream },
				new long[1], codes, msgs, Environment.IsApplicationViewer || Environment.IsReportViewer)[0];
			check(s != null, codes, msgs);
			// The response is filled only after the stream check passes. A failed fetch throws
			// with the repository's code and leaves the response untouched.
			response.ModifiedTime = time;
			response.ItemStream = s;
		}

		private string create(object session, string categoryID) {
			OZErrorCode[] codes = new OZErrorCode[1];
			string[] msgs = new string[1];
			// A null description is sent as empty. The new string ID comes back at index 0, and a
			// null or empty ID makes check throw with the repository's code and message.
			string id = zWjZ.Repository2.CreateItems(session, new string[] { fileName(m_itemName, m_itemType) },
				new string[] { m_description ?? string.Empty }, new string[] { categoryID }, new Stream[] { m_itemData },
				string.Empty, codes, msgs, ClientIP)[0];
			check(!string.IsNullOrEmpty(id), codes, msgs);
			return id;
		}

		private void update(object session, string itemID) {
			OZErrorCode[] codes = new OZErrorCode[1];
			string[] msgs = new string[1];
			// CheckIn returns one boolean per item, and the one at index 0 decides success.
			check(zWjZ.Repository2.Item.CheckIn(session, new string[] { itemID }, new Stream[] { m_itemData }, string.Empty,
				new bool[1], codes, msgs, ClientIP)[0], codes, msgs);
		}

		private void delete(object session, string itemID) {
			OZErrorCode[] codes = new OZErrorCode[1];
			string[] msgs = new string[1];
			check(zWjZ.Repository2.DeleteItems(session, new string[] { itemID }, new bool[1], string.Empty, codes, msgs, ClientIP)[0], codes, msgs);
		}

		#endregion

		internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, object session) {
			OZRepositoryResponseItem response = new OZRepositoryResponseItem();
			// The response takes this request's code and identity before the switch, so even PING
			// echoes them back to the client.
			response.MessageCode = this.MessageCode;
			this.Environment.CopyTo(response.Environment);

			switch((OZRepositoryMessage)this.MessageCode) {
				case OZRepositoryMessage.PING:
					break;

				case OZRepositoryMessage.CREATE_ITEM:
					// The integer category is turned into its string ID and the item is created
					// there. The new string ID is then registered to obtain the integer ID sent
					// back to the client.
					response.IntItemID = OZRepositoryIDConverter.RegisterItemID(create(session, OZRepositoryIDConverter.GetCategoryID(m_categoryID)));
					break;

				case OZRepositoryMessage.CREATE_ITEM_WITH_NAME:
					// Here the category arrives as a path and is normalised by categoryPath before
					// the item is created.
					response.IntItemID = OZRepositoryIDConverter.RegisterItemID(create(session, categoryPath(m_categoryPath)));
					break;

				case OZRepositoryMessage.GET_ITEMID: {
					string cat = OZRepositoryIDConverter.GetCategoryID(m_categoryID);
					// Unlike directItemID, this uses the registry's category ID without
					// categoryPath normalisation. Only the root is special-cased, to avoid a
					// double slash.
					string id = (cat == "/" ? "" : cat) + "/" + fileName(m_itemName, m_itemType);
					if(!zWjZ.Repository2.Item.HasItem(session, id))
						throw new OZCPException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item does not exist; " + id);
					response.IntItemID = OZRepositoryIDConverter.RegisterItemID(id);
					break;
				}

				case OZRepositoryMessage.GET_ITEMID_WITH_PATH:
					// directItemID is rebuilt on every use from unchanged fields, so the check,
					// the message and the registration all see the same string.
					if(!zWjZ.Repository2.Item.HasItem(session, directItemID))
						throw new OZCPException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item does not exist; " + directItemID);
					response.IntItemID = OZRepositoryIDConverter.RegisterItemID(directItemID);
					break;

				case OZRepositoryMessage.DELETE_ITEM:
				case OZRepositoryMessage.NR_REMOVE_ITEM_FROM_CATEGORY:
					// The registry entry is dropped only after the repository delete succeeds. A
					// failed delete throws first, so the integer ID stays mapped.
					delete(session, OZRepositoryIDConverter.GetItemID(m_itemID));
					OZRepositoryIDConverter.RemoveItemID(m_itemID);
					break;

				case OZRepositoryMessage.GET_ITEM:
					fetch(session, OZRepositoryIDConverter.GetItemID(m_itemID), false, false, response);
					break;

				case OZRepositoryMessage.UPDATE_ITEMNAME: {
					string id = OZRepositoryIDConverter.GetItemID(m_itemID);
					// A name given without extension keeps the item's type.
					string name = m_itemName != null && m_itemName.IndexOf('.') < 0 ? m_itemName + System.IO.Path.GetExtension(id) : m_itemName;
					// For an item "/reports/sales.ozr" renamed to "q1", the name sent is "q1.ozr".
					// The registry then maps the old integer ID to the returned string ID, so the
					// client keeps using the same number.
					string newID = zWjZ.Repository2.Item.ModifyItemName(session, id, name, string.Empty, ClientIP);
					if(string.IsNullOrEmpty(newID))
						throw new OZCPException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Failed to rename item; " + id);
					OZRepositoryIDConverter.UpdateItemID(id, newID);
					break;
				}

				case OZRepositoryMessage.GET_ITEMPATH:
					// Only the registry is consulted here; the repository is not asked whether the
					// item still exists.
					response.ItemPath = OZRepositoryIDConverter.GetItemID(m_itemID);
					break;

				case OZRepositoryMessage.GET_DIRECTITEM:
					fetch(session, directItemID, false, false, response);
					break;

				case OZRepositoryMessage.GET_ITEM_DATAINFO:
					// Same as GET_DIRECTITEM, except that objStream is passed as true to the
					// repository read.
					fetch(session, directItemID, true, false, response);
					break;

				case OZRepositoryMessage.GET_DIRECT_ITEM_COMPRESSED:
					// The compression choice comes from the request and is echoed in the response.
					// ReadInternal does not read a time for this code, so the caller's time stays
					// 0 and the content is always sent.
					fetch(session, directItemID, false, m_compressed, response);
					response.Compressed = m_compressed;
					break;

				case OZRepositoryMessage.UPDATE_ITEM_FILE:
					update(session, OZRepositoryIDConverter.GetItemID(m_itemID));
					break;

				case OZRepositoryMessage.UPDATE_DIRECT_ITEM_FILE:
					update(session, directItemID);
					break;

				case OZRepositoryMessage.HAS_SPECIFIC_ITEM:
					// This answers yes or no rather than throwing when the item is missing.
					response.HasItem = zWjZ.Repository2.Item.HasItem(session, directItemID);
					break;

				case OZRepositoryMessage.UPDATE_ITEM_DESCRIPTION:
					if(!zWjZ.Repository2.Item.ModifyItemDescription(session, OZRepositoryIDConverter.GetItemID(m_itemID), m_description))
						throw new OZCPException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Failed to update item description. ");
					break;

				default:
					// Any code with no case here ends the request with the shared unknown-service
					// exception.
					throw OZServiceExceptions.UnknownServiceException;
			}
			return response;
		}

		/// <summary>
		/// Each case reads its fields in exactly the order WriteInternal writes them for the same
		/// code, because a mismatch shifts every later read. Each case also appends name;value
		/// pairs for the monitor log, and the path-based cases copy the path into m_categoryName.
		/// </summary>
		internal override void ReadInternal(OZDataStream @in) {
			switch((OZRepositoryMessage)this.MessageCode) {
				case OZRepositoryMessage.PING:
					break;

				case OZRepositoryMessage.CREATE_ITEM:
					m_itemName = @in.ReadString();
					m_itemType = (OZItemType)@in.ReadInt();
					m_categoryID = @in.ReadInt();
					m_description = @in.ReadString();
					// The content is read through IOUtil as the last field, after all the ints and
					// strings.
					m_itemData = IOUtil.Read(@in);
					m_svcParams.AppendFormat("item name;{0},category id;{1}", m_itemName, m_categoryID);
					break;

				case OZRepositoryMessage.CREATE_ITEM_WITH_NAME:
					m_itemName = @in.ReadString();
					m_itemType = (OZItemType)@in.ReadInt();
					m_categoryPath = @in.ReadString();
					m_description = @in.ReadString();
					m_itemData = IOUtil.Read(@in);
					m_categoryName = m_categoryPath;
					m_svcParams.AppendFormat("item name;{0},category name;{1}", m_itemName, m_categoryPath);
					break;

				case OZRepositoryMessage.GET_ITEMID:
					m_itemName = @in.ReadString();
					m_itemType = (OZItemType)@in.ReadInt();
					m_categoryID = @in.ReadInt();
					m_svcParams.AppendFormat("item name;{0},category id;{1}", m_itemName, m_categoryID);
					break;

				case OZRepositoryMessage.GET_ITEMID_WITH_PATH:
				case OZRepositoryMessage.HAS_SPECIFIC_ITEM:
					m_itemName = @in.ReadString();
					m_itemType = (OZItemType)@in.ReadInt();
					m_categoryPath = @in.ReadString();
					m_categoryName = m_categoryPath;
					m_svcParams.AppendFormat("item name;{0},category name;{1}", m_itemName, m_categoryPath);
					break;

				case OZRepositoryMessage.DELETE_ITEM:
				case OZRepositoryMessage.GET_ITEMPATH:
					m_itemID = @in.ReadInt();
					m_svcParams.AppendFormat("item id;{0}", m_itemID);
					break;

				case OZRepositoryMessage.GET_ITEM:
					m_itemID = @in.ReadInt();
					m_categoryID = @in.ReadInt();
					m_svcParams.AppendFormat("item id;{0},category id;{1}", m_itemID, m_categoryID);
					break;

				case OZRepositoryMessage.UPDATE_ITEMNAME:
					m_itemID = @in.ReadInt();
					m_itemName = @in.ReadString();
					m_svcParams.AppendFormat("item id;{0},item name;{1}", m_itemID, m_itemName);
					break;

				case OZRepositoryMessage.GET_DIRECTITEM:
				case OZRepositoryMessage.GET_ITEM_DATAINFO:
					m_itemName = @in.ReadString();
					m_itemType = (OZItemType)@in.ReadInt();
					m_categoryPath = @in.ReadString();
					// Only these two codes carry the caller's modified time used by fetch; every
					// other code leaves it at 0.
					m_modifiedTime = @in.ReadLong();
					m_categoryName = m_categoryPath;
					m_svcParams.AppendFormat("item name;{0},category name;{1}", m_itemName, m_categoryPath);
					break;

				case OZRepositoryMessage.GET_DIRECT_ITEM_COMPRESSED:
					m_itemName = @in.ReadString();
					m_itemType = (OZItemType)@in.ReadInt();
					m_categoryPath = @in.ReadString();
					m_compressed = @in.ReadBoolean();
					m_categoryName = m_categoryPath;
					m_svcParams.AppendFormat("item name;{0},category name;{1},compressed;{2}", m_itemName, m_categoryPath, m_compressed);
					break;

				case OZRepositoryMessage.UPDATE_ITEM_FILE:
					m_itemID = @in.ReadInt();
					m_itemData = IOUtil.Read(@in);
					m_svcParams.AppendFormat("item id;{0}", m_itemID);
					break;

				case OZRepositoryMessage.UPDATE_DIRECT_ITEM_FILE:
					m_itemName = @in.ReadString();
					m_itemType = (OZItemType)@in.ReadInt();
					m_categoryPath = @in.ReadString();
					m_itemData = IOUtil.Read(@in);
					m_categoryName = m_categoryPath;
					m_svcParams.AppendFormat("item name;{0},category name;{1}", m_itemName, m_categoryPath);
					break;

				// This code sends the category ID before the item ID, the reverse of GET_ITEM's
				// order.
				case OZRepositoryMessage.NR_REMOVE_ITEM_FROM_CATEGORY:
					m_categoryID = @in.ReadInt();
					m_itemID = @in.ReadInt();
					m_svcParams.AppendFormat("category id;{0},item id;{1}", m_categoryID, m_itemID);
					break;

				case OZRepositoryMessage.NR_ADD_ITEM_ADMIN:
				case OZRepositoryMessage.NR_REMOVE_ITEM_ADMIN:
					m_userID = @in.ReadInt();
					m_itemID = @in.ReadInt();
					m_svcParams.AppendFormat("user id;{0},item id;{1}", m_userID, m_itemID);
					break;

				case OZRepositoryMessage.UPDATE_ITEM_DESCRIPTION:
					m_itemID = @in.ReadInt();
					m_description = @in.ReadString();
					m_svcParams.AppendFormat("item id;{0},description;{1}", m_itemID, m_description);
					break;

				default:
					throw OZServiceExceptions.UnknownServiceException;
			}
		}

		/// <summary>
		/// Encodes the request on the sending side. Null descriptions are written as empty strings,
		/// while names and paths are written as they are.
		/// </summary>
		internal override void WriteInternal(OZDataStream @out) {
			switch((OZRepositoryMessage)this.MessageCode) {
				case OZRepositoryMessage.PING:
					break;

				case OZRepositoryMessage.CREATE_ITEM:
					@out.WriteString(m_itemName);
					@out.WriteInt((int)m_itemType);
					@out.WriteInt(m_categoryID);
					@out.WriteString(m_description ?? string.Empty);
					IOUtil.Write(m_itemData, @out);
					break;

				case OZRepositoryMessage.CREATE_ITEM_WITH_NAME:
					@out.WriteString(m_itemName);
					@out.WriteInt((int)m_itemType);
					@out.WriteString(m_categoryPath);
					@out.WriteString(m_description ?? string.Empty);
					IOUtil.Write(m_itemData, @out);
					break;

				case OZRepositoryMessage.GET_ITEMID:
					@out.WriteString(m_itemName);
					@out.WriteInt((int)m_itemType);
					@out.WriteInt(m_categoryID);
					break;

				case OZRepositoryMessage.GET_ITEMID_WITH_PATH:
				case OZRepositoryMessage.HAS_SPECIFIC_ITEM:
					@out.WriteString(m_itemName);
					@out.WriteInt((int)m_itemType);
					@out.WriteString(m_categoryPath);
					break;

				case OZRepositoryMessage.DELETE_ITEM:
				case OZRepositoryMessage.GET_ITEMPATH:
					@out.WriteInt(m_itemID);
					break;

				case OZRepositoryMessage.GET_ITEM:
					@out.WriteInt(m_itemID);
					@out.WriteInt(m_categoryID);
					break;

				case OZRepositoryMessage.UPDATE_ITEMNAME:
					@out.WriteInt(m_itemID);
					@out.WriteString(m_itemName);
					break;

				case OZRepositoryMessage.GET_DIRECTITEM:
				case OZRepositoryMessage.GET_ITEM_DATAINFO:
					@out.WriteString(m_itemName);
					@out.WriteInt((int)m_itemType);
					@out.WriteString(m_categoryPath);
					@out.WriteLong(m_modifiedTime);
					break;

				case OZRepositoryMessage.GET_DIRECT_ITEM_COMPRESSED:
					@out.WriteString(m_itemName);
					@out.WriteInt((int)m_itemType);
					@out.WriteString(m_categoryPath);
					@out.WriteBoolean(m_compressed);
					break;

				case OZRepositoryMessage.UPDATE_ITEM_FILE:
					@out.WriteInt(m_itemID);
					IOUtil.Write(m_itemData, @out);
					break;

				case OZRepositoryMessage.UPDATE_DIRECT_ITEM_FILE:
					@out.WriteString(m_itemName);
					@out.WriteInt((int)m_itemType);
					@out.WriteString(m_categoryPath);
					IOUtil.Write(m_itemData, @out);
					break;

				case OZRepositoryMessage.NR_REMOVE_ITEM_FROM_CATEGORY:
					@out.WriteInt(m_categoryID);
					@out.WriteInt(m_itemID);
					break;

				case OZRepositoryMessage.NR_ADD_ITEM_ADMIN:
				case OZRepositoryMessage.NR_REMOVE_ITEM_ADMIN:
					@out.WriteInt(m_userID);
					@out.WriteInt(m_itemID);
					break;

				case OZRepositoryMessage.UPDATE_ITEM_DESCRIPTION:
					@out.WriteInt(m_itemID);
					@out.WriteString(m_description ?? string.Empty);
					break;

				default:
					throw OZServiceExceptions.UnknownServiceException;
			}
		}
	}
}
