/*
 * Sends one item-history operation from client to server and returns its result. On the client,
 * the setters fill the fields and WriteInternal writes all six in a fixed order. On the server,
 * ReadInternal checks availability and reads them back in the same order. FetchMessage then
 * dispatches on MessageCode, read as a HistoryAccess value. Most codes go to the plain
 * IRepositoryHistory; the time-based ones need the RepositoryHistory subtype. The reply always
 * serializes its flag, stream and info array, whichever one the code filled.
 */
using oz.framework.cp.io;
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
    /// Ex history request (HistoryAccess codes): list an item's versions, fetch one by version or
    /// by time, roll back, remove, and change a version's comment or time. Every field travels
    /// whatever the code.
    /// </summary>
    [global::oz.util.DenyObfuscation]
    public class OZRepositoryRequestItemHistory : OZRepositoryRequestEx
    {
        #region -- Fields ----------------------------------------------------
        /// <summary>
        /// Version number used by RollBack, GetItem, RemoveHistory and the two Modify codes; other
        /// codes ignore it.
        /// </summary>
        private int _version;
        private String _comment;
        private bool _isCompressed;
        private bool _isObjStream;
        /// <summary>
        /// Point in time used by GetHistoryItemByTime and ModifyHistoryItemTime, passed on to the
        /// repository unchanged.
        /// </summary>
        private long _dateTime;
        #endregion

        #region -- Internal Properties ---------------------------------------
        /// <summary>
        /// The properties only have setters, so only the sender fills them; the server gets its
        /// values through ReadInternal.
        /// </summary>
        internal int Version { set { _version = value; } }
        internal String Comment { set { _comment = value; } }
        internal bool IsCompressed { set { _isCompressed = value; } }
        internal bool IsObjStream { set { _isObjStream = value; } }
        internal long DateTime { set { _dateTime = value; } }
        #endregion

        /// <summary>
        /// Runs its cast on every use. The four codes that use it fail with
        /// NotSupportedRepositoryServiceException when the configured history is not a
        /// RepositoryHistory.
        /// </summary>
        private static RepositoryHistory historyEx
        {
            get
            {
                RepositoryHistory history = Repository.Repository2.History as RepositoryHistory;
                if (history == null) throw ServiceError.NotSupportedRepositoryServiceException;
                return history;
            }
        }

        /// <summary>
        /// With a null stream or no compression asked, returns the argument itself. Otherwise it
        /// closes the argument and returns a gzip copy rewound to 0, so the caller must not touch
        /// the stream it passed in.
        /// </summary>
        private Stream compress(Stream item)
        {
            if (item == null || !_isCompressed) return item;
            Stream packed = IOUtil.CompressGZip(item);
            item.Close();
            packed.Position = 0;
            return packed;
        }

        #region -- Abstract Overriding Implements ----------------------------
        internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, Object session)
        {
            // Used without a null check; ReadInternal has already dereferenced this object's
            // AccessType for the same request.
            IRepositoryHistory history = Repository.Repository2.History;
            OZRepositoryResponseItemHistory response = new OZRepositoryResponseItemHistory();
            // The reply echoes the request's code and environment, so the client can match it to
            // its request.
            response.MessageCode = MessageCode;
            this.Environment.CopyTo(response.Environment);

            switch ((HistoryAccess)MessageCode)
            {
                case HistoryAccess.RollBack:
                    response.IsSuccessful = history.RollBack(session, _itemID, _version, _comment);
                    break;
                case HistoryAccess.GetItem:
                    // The version's content is gzipped only when _isCompressed was sent true.
                    response.Item = compress(history.GetItem(session, _itemID, _version));
                    break;
                case HistoryAccess.GetHistoryInfos:
                    response.HistoryInfos = history.GetHistoryInfos(session, _itemID);
                    break;
                case HistoryAccess.GetDeletedItemHistoryInfos:
                    response.HistoryInfos = history.GetDeletedItemHistoryInfos(session, _itemID);
                    break;
                case HistoryAccess.RemoveHistory:
                    response.IsSuccessful = history.RemoveHistory(session, _itemID, _version);
                    break;
                case HistoryAccess.GetHistoryItemByTime:
                    // The manager's by-time fetch needs RepositoryHistory; historyEx refuses otherwise.
                    if (historyEx != null)
                        response.Item = compress(Repository.AdapterManager.getHistoryItemByDatetime(session, _itemID, _dateTime, _isCompressed, _isObjStream));
                    break;
                case HistoryAccess.ModifyHistoryItemTime:
                    response.IsSuccessful = historyEx.ModifyHistoryItemDatetime(session, _itemID, _version, _dateTime);
                    break;
                case HistoryAccess.ModifyHistoryItemComment:
                    response.IsSuccessful = historyEx.ModifyHistoryItemComment(session, _itemID, _version, _comment);
                    break;
                case HistoryAccess.GetHistoryInfosTime:
                    response.HistoryInfos = historyEx.GetHistoryInfosByDatetime(session, _itemID);
                    break;
                default:
                    // Any code outside these cases ends the request with UnknownServiceException.
                    throw ServiceError.UnknownServiceException;
            }

            return response;
        }

        /// <summary>
        /// Tells the base class which enum MessageCode belongs to.
        /// </summary>
        internal override Type MessageCodeType { get { return typeof(HistoryAccess); } }

        internal override void ReadInternal(OZDataStream @in)
        {
            // Availability is checked before any field is consumed, so a refused request reads
            // nothing.
            checkAvailability(Repository.Repository2.History.AccessType);

            // The read order must match WriteInternal exactly; the stream carries no field names.
            _itemID = InfoSerializer.ReadString(@in);
            _version = @in.ReadInt();
            _comment = InfoSerializer.ReadString(@in);
            _isCompressed = @in.ReadBoolean();
            _isObjStream = @in.ReadBoolean();
            _dateTime = @in.ReadLong();

            // Only the item ID, version and time are recorded in the service parameters; the
            // comment and the flags are not.
            m_svcParams.AppendFormat("item id;{0},version;{1},datetime;{2}", _itemID, _version, _dateTime);
        }

        internal override void WriteInternal(OZDataStream @out)
        {
            InfoSerializer.WriteString(@out, _itemID);
            @out.WriteInt(_version);
            InfoSerializer.WriteString(@out, _comment);
            @out.WriteBoolean(_isCompressed);
            @out.WriteBoolean(_isObjStream);
            @out.WriteLong(_dateTime);
        }
        #endregion
    }

    /// <summary>
    /// Reply to OZRepositoryRequestItemHistory.
    /// </summary>
    [global::oz.util.DenyObfuscation]
    internal class OZRepositoryResponseItemHistory : OZCPResponse
    {
        #region -- Fields ----------------------------------------------------
        /// <summary>
        /// Only the member that matches the code is filled; the others keep their defaults and are
        /// still written.
        /// </summary>
        private bool _isSuccessful;
        private Stream _item;
        private IHistoryInfo[] _historyInfos;
        #endregion

        #region -- Properties ------------------------------------------------
        internal bool IsSuccessful { get { return _isSuccessful; } set { _isSuccessful = value; } }
        internal Stream Item { get { return _item; } set { _item = value; } }
        internal IHistoryInfo[] HistoryInfos { get { return _historyInfos; } set { _historyInfos = value; } }
        #endregion

        #region -- Abstract Overriding Implements ----------------------------
        internal override void ReadInternal(OZDataStream @in)
        {
            _isSuccessful = @in.ReadBoolean();
            // Read order is flag, stream, infos, the same order WriteInternal uses.
            _item = InfoSerializer.ReadStream(@in);
            _historyInfos = InfoSerializer.ReadHistoryInfos(@in);
        }

        internal override void WriteInternal(OZDataStream @out)
        {
            @out.WriteBoolean(_isSuccessful);
            InfoSerializer.Write(@out, _item);
            // The item stream is closed as soon as it has been written, so a reply cannot be
            // serialized a second time with its content.
            InfoSerializer.Close(_item);
            InfoSerializer.Write(@out, _historyInfos);
        }
        #endregion
    }
}
