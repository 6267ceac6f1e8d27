/*
 * Carries an item request and its ItemAccess-coded reply: item IDs or names, parallel per-entry
 * arrays, single values and content streams. On the server, ReadInternal checks the code against
 * the item part's AccessType and reads every field. FetchMessage then sizes per-entry error arrays
 * from the entry count, unpacks incoming content or packs outgoing content as the request's flags
 * say, calls one adapter method and attaches the error arrays to the reply. The reply writes every
 * field for every code and then passes its streams to InfoSerializer.Close. Reads and writes on
 * both sides must keep one field order.
 */
using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.framework.repository;
using Repository = zWjZ;
using ServiceError = OZServiceExceptions;
using oz.framework.repositoryex;
using oz.framework.repositoryex.adapter;
using oz.framework.repositoryex.info;
using System;
using System.IO;
using System.Web;
using OZCPResponse = OZMessage;

namespace oz.framework.cp.message.repositoryex
{
    /// <summary>
    /// Ex item request (string IDs, ItemAccess codes): create, rename, describe, delete and
    /// undelete items, fetch them, check them out and in. Every field travels whatever the code
    /// (see InfoSerializer for the format); the server uses the ones its code needs. A stream
    /// flagged in AreCompressed is gzipped: on the way in the server unpacks it, on the way out it
    /// packs it.
    /// </summary>
    [global::oz.util.DenyObfuscation]
    public class OZRepositoryRequestItem : OZRepositoryRequestEx
    {
        #region -- Fields ----------------------------------------------------
        /// <summary>
        /// The per-entry arrays below are indexed like _itemIDs, or like _itemNames for creation
        /// codes. The flag helper treats a null or too short flag array as all false.
        /// </summary>
        private String[] _itemIDs;
        private String[] _itemNames;
        private String[] _descriptions;
        private String[] _categoryIDs;
        private String[] _checkOutFolders;
        private String[] _checkOutCmts;
        private bool[] _areCompressed;
        private bool[] _areObjStreams;
        private bool[] _toBeDestroyed;
        private bool[] _keepCheckOut;
        private bool[] _replaceItems;
        private long[] _modifiedTimes;
        private long[] _localFileTimes;
        private long[] _createdTimes;
        /// <summary>
        /// Contents as received or as set by the client; entries whose AreCompressed flag is set
        /// are still gzipped at this point.
        /// </summary>
        private Stream[] _items;
        private String _newItemName;
        private String _description;
        private String _comment;
        /// <summary>
        /// Used only by ModifyItemTime.
        /// </summary>
        private long _dateTime;
        private bool _isRecursive;
        #endregion

        #region -- Internal Properties ---------------------------------------
        internal String[] ItemIDs { set { _itemIDs = value; } }
        internal String[] ItemNames { set { _itemNames = value; } }
        internal String[] Descriptions { set { _descriptions = value; } }
        internal String[] CategoryIDs { set { _categoryIDs = value; } }
        internal String[] CheckOutFolders { set { _checkOutFolders = value; } }
        internal String[] CheckOutCmts { set { _checkOutCmts = value; } }
        internal bool[] AreCompressed { set { _areCompressed = value; } }
        internal bool[] AreObjStreams { set { _areObjStreams = value; } }
        internal bool[] ToBeDestroyed { set { _toBeDestroyed = value; } }
        internal bool[] KeepCheckOut { set { _keepCheckOut = value; } }
        internal bool[] ReplaceItems { set { _replaceItems = value; } }
        internal long[] ModifiedTimes { set { _modifiedTimes = value; } }
        internal long[] LocalFileTimes { set { _localFileTimes = value; } }
        internal long[] CreatedTimes { set { _createdTimes = value; } }
        internal Stream[] Items { set { _items = value; } }
        internal String NewItemName { set { _newItemName = value; } }
        internal String Description { set { _description = value; } }
        internal String Comment { set { _comment = value; } }
        internal long DateTime { set { _dateTime = value; } }
        /// <summary>
        /// Read only by GetItemInfoListInCategory.
        /// </summary>
        internal bool IsRecursive { set { _isRecursive = value; } }
        #endregion

        #region -- Helpers ---------------------------------------------------
        /// <summary>
        /// Entry count: the length of _itemIDs, or, when no IDs are sent (as for creation), the
        /// length of _itemNames, else 0. For example, CreateItems with three names and no IDs gives
        /// 3, which sizes the error arrays.
        /// </summary>
        private int count
        {
            get { return _itemIDs != null ? _itemIDs.Length : (_itemNames != null ? _itemNames.Length : 0); }
        }

        /// <summary>
        /// A missing flag counts as false. With flags {true, false}, index 0 gives true, index 1
        /// false, and index 3 false because it lies past the end.
        /// </summary>
        private static bool flag(bool[] flags, int i)
        {
            return flags != null && i < flags.Length && flags[i];
        }

        /// <summary>
        /// Incoming contents with their compressed flag set are unpacked.
        /// </summary>
        private Stream[] plainItems()
        {
            // Returns null when no contents were sent, so the adapter receives null and not an
            // empty array.
            if (_items == null) return null;
            Stream[] result = new Stream[_items.Length];
            for (int i = 0; i < _items.Length; i++)
            {
                // Builds a new array and leaves _items unchanged. Unflagged and null entries are
                // passed through as the same stream objects.
                result[i] = _items[i] != null && flag(_areCompressed, i) ? IOUtil.DecompressGZip(_items[i]) : _items[i];
                // Rewinds seekable streams so the adapter reads each one from its start; a stream
                // that cannot seek is passed on wherever it stands.
                if (result[i] != null && result[i].CanSeek) result[i].Position = 0;
            }
            return result;
        }

        /// <summary>
        /// Packs, in place in the adapter's returned array, each non-null entry flagged in the
        /// request's AreCompressed. The array must therefore line up with _itemIDs. Each plain
        /// stream is closed once packed, and the packed one is rewound so it is written from the
        /// start.
        /// </summary>
        private Stream[] compress(Stream[] items)
        {
            for (int i = 0; items != null && i < items.Length; i++)
            {
                if (items[i] == null || !flag(_areCompressed, i)) continue;
                Stream plain = items[i];
                items[i] = IOUtil.CompressGZip(plain);
                plain.Close();
                items[i].Position = 0;
            }
            return items;
        }

        /// <summary>
        /// Throws MNGR_SECURITY_PERM naming the first name whose extension the manager rejects.
        /// Null names pass, and the whole check is skipped when no manager is set.
        /// </summary>
        private void checkExtensions(String[] names)
        {
            zKfZ manager = Repository.AdapterManager;
            for (int i = 0; manager != null && names != null && i < names.Length; i++)
            {
                if (names[i] != null && !manager.IsAllowedExtension(names[i]))
                {
                    throw new OZCPException(OZErrorCode.MNGR_SECURITY_PERM, "File extension is not allowed; " + names[i]);
                }
            }
        }

        /// <summary>
        /// Gives access to operations found only on the RepositoryItem type. With any other item
        /// adapter, the codes that use it fail with NotSupportedRepositoryServiceException.
        /// </summary>
        private static RepositoryItem itemEx
        {
            get
            {
                RepositoryItem item = Repository.Repository2.Item as RepositoryItem;
                if (item == null) throw ServiceError.NotSupportedRepositoryServiceException;
                return item;
            }
        }
        #endregion

        #region -- Abstract Overriding Implements ----------------------------
        internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, Object session)
        {
            OZRepositoryAdapter adapter = Repository.Repository2;
            OZRepositoryResponseItem response = new OZRepositoryResponseItem();
            response.MessageCode = MessageCode;
            this.Environment.CopyTo(response.Environment);

            // One error code and message slot per entry, filled by the adapters that take them.
            // Codes that act on a single item also send these arrays, sized from whatever IDs or
            // names came along, often 0.
            int n = count;
            OZErrorCode[] errCodes = new OZErrorCode[n];
            String[] errMsgs = new String[n];

            switch ((ItemAccess)MessageCode)
            {
                case ItemAccess.CreateItems:
                    // Contents are unpacked before creation, so the adapter always receives plain
                    // streams.
                    response.ItemIDs = adapter.CreateItems(session, _itemNames, _descriptions, _categoryIDs, plainItems(), _comment, errCodes, errMsgs, ClientIP);
                    break;
                case ItemAccess.CreateItemTime:
                    {
                        // Every new name's extension is checked before the category call. The
                        // category part must be a RepositoryCategory, because only that type takes
                        // per-item creation times.
                        checkExtensions(_itemNames);
                        RepositoryCategory category = adapter.Category as RepositoryCategory;
                        if (category == null) throw ServiceError.NotSupportedRepositoryServiceException;
                        response.ItemIDs = category.CreateItems(session, _itemNames, _descriptions, _categoryIDs, plainItems(), _comment, _createdTimes, errCodes, errMsgs);
                    }
                    break;
                case ItemAccess.ModifyItemName:
                    // The single new name is wrapped in a one-element array so the same extension
                    // check applies.
                    checkExtensions(new String[] { _newItemName });
                    response.ItemID = adapter.Item.ModifyItemName(session, _itemID, _newItemName, _comment, ClientIP);
                    break;
                case ItemAccess.DeleteItems:
                    response.AreSuccessful = adapter.DeleteItems(session, _itemIDs, _toBeDestroyed, _comment, errCodes, errMsgs, ClientIP);
                    break;
                case ItemAccess.UndeleteItems:
                    response.AreSuccessful = adapter.Item.UndeleteItems(session, _itemIDs, _comment, errCodes, errMsgs);
                    break;
                case ItemAccess.ModifyItemDescription:
                    response.IsSuccessful = adapter.Item.ModifyItemDescription(session, _itemID, _description);
                    break;
                case ItemAccess.GetItemInfo:
                    response.ItemInfo = adapter.Item.GetItemInfo(session, _itemID);
                    break;
                case ItemAccess.HasItem:
                    response.HasItem = adapter.Item.HasItem(session, _itemID);
                    break;
                case ItemAccess.GetItemsUnconditionally:
                    // Passing null instead of _modifiedTimes is the only difference from GetItems
                    // below.
                    response.Items = adapter.GetItems(session, _itemIDs, _areCompressed, _areObjStreams, null, errCodes, errMsgs, false);
                    break;
                case ItemAccess.GetItems:
                    response.Items = adapter.GetItems(session, _itemIDs, _areCompressed, _areObjStreams, _modifiedTimes, errCodes, errMsgs, false);
                    break;
                case ItemAccess.CheckOut:
                    {
                        // Asks the adapter for the content of every entry; the request has no
                        // per-entry download choice.
                        bool[] download = new bool[n];
                        for (int i = 0; i < n; i++) download[i] = true;
                        // Check-out contents come back from the adapter plain and are packed here
                        // per entry before the reply is built.
                        response.Items = compress(adapter.CheckOut(session, _itemIDs, _checkOutFolders, _localFileTimes, download, _checkOutCmts, errCodes, errMsgs));
                    }
                    break;
                case ItemAccess.CheckIn:
                    // A missing KeepCheckOut array is replaced by n false values. For 3 entries
                    // that is {false, false, false}.
                    response.AreSuccessful = adapter.Item.CheckIn(session, _itemIDs, plainItems(), _comment, _keepCheckOut ?? new bool[n], errCodes, errMsgs, ClientIP);
                    break;
                case ItemAccess.CheckInItemTime:
                    // Missing creation times likewise become n zeros.
                    response.AreSuccessful = itemEx.CheckIn(session, _itemIDs, plainItems(), _comment, _keepCheckOut ?? new bool[n], _createdTimes ?? new long[n], errCodes, errMsgs);
                    break;
                case ItemAccess.UndoCheckOut:
                    // Unlike CheckOut, the AreCompressed flags go straight to the adapter, and
                    // compress is not applied to the result.
                    response.Items = adapter.UndoCheckOut(session, _itemIDs, _replaceItems, _areCompressed, errCodes, errMsgs);
                    break;
                case ItemAccess.IsCheckOutUser:
                    response.IsCheckOutUser = adapter.Item.IsCheckOutUser(session, _itemIDs);
                    break;
                case ItemAccess.ModifyItemTime:
                    response.IsSuccessful = itemEx.ModifyItemTime(session, _itemID, _dateTime);
                    break;
                case ItemAccess.GetItemInfoListInCategory:
                    response.ItemInfos = itemEx.GetItemInfoListInCategory(session, _categoryID, _isRecursive);
                    break;
                default:
                    throw ServiceError.UnknownServiceException;
            }

            // Attached only when the switch completes; an exception from any case leaves these
            // arrays unsent.
            response.ErrorCodes = errCodes;
            response.ErrorMessages = errMsgs;
            return response;
        }

        internal override Type MessageCodeType { get { return typeof(ItemAccess); } }

        internal override void ReadInternal(OZDataStream @in)
        {
            // Like the group request, it checks availability before reading anything from the
            // stream.
            checkAvailability(Repository.Repository2.Item.AccessType);

            // The order here must match WriteInternal exactly, including the trailing long and
            // boolean.
            _itemID = InfoSerializer.ReadString(@in);
            _categoryID = InfoSerializer.ReadString(@in);
            _itemIDs = InfoSerializer.ReadStrings(@in);
            _itemNames = InfoSerializer.ReadStrings(@in);
            _descriptions = InfoSerializer.ReadStrings(@in);
            _categoryIDs = InfoSerializer.ReadStrings(@in);
            _checkOutFolders = InfoSerializer.ReadStrings(@in);
            _checkOutCmts = InfoSerializer.ReadStrings(@in);
            _areCompressed = InfoSerializer.ReadBooleans(@in);
            _areObjStreams = InfoSerializer.ReadBooleans(@in);
            _toBeDestroyed = InfoSerializer.ReadBooleans(@in);
            _keepCheckOut = InfoSerializer.ReadBooleans(@in);
            _replaceItems = InfoSerializer.ReadBooleans(@in);
            _modifiedTimes = InfoSerializer.ReadLongs(@in);
            _localFileTimes = InfoSerializer.ReadLongs(@in);
            _createdTimes = InfoSerializer.ReadLongs(@in);
            // Contents are read as received; any unpacking waits for plainItems in FetchMessage.
            _items = InfoSerializer.ReadStreams(@in);
            _newItemName = InfoSerializer.ReadString(@in);
            _description = InfoSerializer.ReadString(@in);
            _comment = InfoSerializer.ReadString(@in);
            _dateTime = @in.ReadLong();
            _isRecursive = @in.ReadBoolean();

            // IDs and names are joined with "|" for the service log. A null array is logged as
            // null, and contents, comments and times are not logged.
            m_svcParams.AppendFormat("item id;{0},item ids;{1},item names;{2},category id;{3}", _itemID,
                _itemIDs == null ? null : String.Join("|", _itemIDs), _itemNames == null ? null : String.Join("|", _itemNames), _categoryID);
        }

        /// <summary>
        /// Every field is written whatever the message code, in the order ReadInternal reads it.
        /// </summary>
        internal override void WriteInternal(OZDataStream @out)
        {
            InfoSerializer.WriteString(@out, _itemID);
            InfoSerializer.WriteString(@out, _categoryID);
            InfoSerializer.Write(@out, _itemIDs);
            InfoSerializer.Write(@out, _itemNames);
            InfoSerializer.Write(@out, _descriptions);
            InfoSerializer.Write(@out, _categoryIDs);
            InfoSerializer.Write(@out, _checkOutFolders);
            InfoSerializer.Write(@out, _checkOutCmts);
            InfoSerializer.Write(@out, _areCompressed);
            InfoSerializer.Write(@out, _areObjStreams);
            InfoSerializer.Write(@out, _toBeDestroyed);
            InfoSerializer.Write(@out, _keepCheckOut);
            InfoSerializer.Write(@out, _replaceItems);
            InfoSerializer.Write(@out, _modifiedTimes);
            InfoSerializer.Write(@out, _localFileTimes);
            InfoSerializer.Write(@out, _createdTimes);
            InfoSerializer.Write(@out, _items);
            InfoSerializer.WriteString(@out, _newItemName);
            InfoSerializer.WriteString(@out, _description);
            InfoSerializer.WriteString(@out, _comment);
            @out.WriteLong(_dateTime);
            @out.WriteBoolean(_isRecursive);
        }
        #endregion
    }

    /// <summary>
    /// Reply to OZRepositoryRequestItem; the per-entry error codes and messages come with every
    /// code (RepositoryExClient keeps them for GetLastErrorCode).
    /// </summary>
    [global::oz.util.DenyObfuscation]
    internal class OZRepositoryResponseItem : OZCPResponse
    {
        #region -- Fields ----------------------------------------------------
        private String[] _itemIDs;
        private String _itemID;
        /// <summary>
        /// AreSuccessful holds the per-entry results of DeleteItems, UndeleteItems, CheckIn and
        /// CheckInItemTime.
        /// </summary>
        private bool[] _areSuccessful;
        private bool _isSuccessful;
        private IItemInfo _itemInfo;
        private IItemInfo[] _itemInfos;
        private bool _hasItem;
        /// <summary>
        /// Items carries contents for GetItems, GetItemsUnconditionally, CheckOut and UndoCheckOut.
        /// </summary>
        private Stream[] _items;
        private bool[] _isCheckOutUser;
        private OZErrorCode[] _errorCodes;
        private String[] _errorMessages;
        #endregion

        #region -- Properties ------------------------------------------------
        internal String[] ItemIDs { get { return _itemIDs; } set { _itemIDs = value; } }
        internal String ItemID { get { return _itemID; } set { _itemID = value; } }
        internal bool[] AreSuccessful { get { return _areSuccessful; } set { _areSuccessful = value; } }
        internal bool IsSuccessful { get { return _isSuccessful; } set { _isSuccessful = value; } }
        internal IItemInfo ItemInfo { get { return _itemInfo; } set { _itemInfo = value; } }
        internal IItemInfo[] ItemInfos { get { return _itemInfos; } set { _itemInfos = value; } }
        internal bool HasItem { get { return _hasItem; } set { _hasItem = value; } }
        internal Stream[] Items { get { return _items; } set { _items = value; } }
        internal bool[] IsCheckOutUser { get { return _isCheckOutUser; } set { _isCheckOutUser = value; } }
        internal OZErrorCode[] ErrorCodes { get { return _errorCodes; } set { _errorCodes = value; } }
        internal String[] ErrorMessages { get { return _errorMessages; } set { _errorMessages = value; } }
        #endregion

        #region -- Abstract Overriding Implements ----------------------------
        /// <summary>
        /// Reads the eleven values in the order WriteInternal writes them.
        /// </summary>
        internal override void ReadInternal(OZDataStream @in)
        {
            _itemIDs = InfoSerializer.ReadStrings(@in);
            _itemID = InfoSerializer.ReadString(@in);
            _areSuccessful = InfoSerializer.ReadBooleans(@in);
            _isSuccessful = @in.ReadBoolean();
            _itemInfo = InfoSerializer.ReadItemInfo(@in);
            _itemInfos = InfoSerializer.ReadItemInfos(@in);
            _hasItem = @in.ReadBoolean();
            _items = InfoSerializer.ReadStreams(@in);
            _isCheckOutUser = InfoSerializer.ReadBooleans(@in);
            _errorCodes = InfoSerializer.ReadErrorCodes(@in);
            _errorMessages = InfoSerializer.ReadStrings(@in);
        }

        internal override void WriteInternal(OZDataStream @out)
        {
            InfoSerializer.Write(@out, _itemIDs);
            InfoSerializer.WriteString(@out, _itemID);
            InfoSerializer.Write(@out, _areSuccessful);
            @out.WriteBoolean(_isSuccessful);
            InfoSerializer.Write(@out, _itemInfo);
            InfoSerializer.Write(@out, _itemInfos);
            @out.WriteBoolean(_hasItem);
            InfoSerializer.Write(@out, _items);
            // The item streams are passed to InfoSerializer.Close as soon as they have been
            // written, before the remaining fields.
            InfoSerializer.Close(_items);
            InfoSerializer.Write(@out, _isCheckOutUser);
            InfoSerializer.Write(@out, _errorCodes);
            InfoSerializer.Write(@out, _errorMessages);
        }
        #endregion
    }
}
