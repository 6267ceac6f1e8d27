/*
 * Sends an archive request from client to server and brings back either an archive stream or an
 * upload result. The client fills write-only properties, and WriteInternal sends every field in a
 * fixed order. On the server, ReadInternal first calls checkAvailability, then reads the same
 * order. FetchMessage then dispatches on ArchiveAccess to Repository.Repository2.Archive. The
 * reply writes its stream, closes it, then writes the success flag.
 */
using oz.framework.cp.io;
using Repository = zWjZ;
using ServiceError = OZServiceExceptions;
using oz.framework.repositoryex;
using System;
using System.IO;
using System.Web;
using OZCPResponse = OZMessage;

namespace oz.framework.cp.message.repositoryex
{
    /// <summary>
    /// Ex archive request (ArchiveAccess codes): a category, a group's users or listed items as
    /// one archive stream, and upload of an archive into a category. Every field travels whatever
    /// the code.
    /// </summary>
    [global::oz.util.DenyObfuscation]
    public class OZRepositoryRequestArchive : OZRepositoryRequestEx
    {
        #region -- Fields ----------------------------------------------------
        /// <summary>
        /// The fields are set only through the write-only properties below and are read on the
        /// server side.
        /// </summary>
        private String _groupID;
        private String[] _itemIDs;
        private bool _isRecursive;
        private Stream _stream;
        #endregion

        #region -- Internal Properties ---------------------------------------
        internal String GroupID { set { _groupID = value; } }
        internal String[] ItemIDs { set { _itemIDs = value; } }
        internal bool IsRecursive { set { _isRecursive = value; } }
        internal Stream Stream { set { _stream = value; } }
        #endregion

        #region -- Abstract Overriding Implements ----------------------------
        internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, Object session)
        {
            IRepositoryArchive archive = Repository.Repository2.Archive;
            OZRepositoryResponseArchive response = new OZRepositoryResponseArchive();
            // The message code and environment are copied so the reply is decoded under the same
            // code.
            response.MessageCode = MessageCode;
            this.Environment.CopyTo(response.Environment);

            switch ((ArchiveAccess)MessageCode)
            {
                // Each case fills either Stream or IsSuccessful. The other keeps its default (null
                // or false) and is still sent.
                case ArchiveAccess.Distribute:
                    response.Stream = archive.Distribute(session, _categoryID, _isRecursive);
                    break;
                case ArchiveAccess.Upload:
                    response.IsSuccessful = archive.Upload(session, _categoryID, _stream);
                    break;
                case ArchiveAccess.DistributeGroupUser:
                    response.Stream = archive.DistributeGroupUser(session, _groupID, _isRecursive);
                    break;
                case ArchiveAccess.DistributeItems:
                    response.Stream = archive.Distribute(session, _itemIDs);
                    break;
                case ArchiveAccess.DistributeItemsTime:
                    response.Stream = archive.DistributeTime(session, _itemIDs);
                    break;
                default:
                    // An unlisted code throws, and no response is returned.
                    throw ServiceError.UnknownServiceException;
            }

            return response;
        }

        internal override Type MessageCodeType { get { return typeof(ArchiveAccess); } }

        internal override void ReadInternal(OZDataStream @in)
        {
            // The availability check runs before any field is read from the stream.
            checkAvailability(Repository.Repository2.Archive.AccessType);

            _categoryID = InfoSerializer.ReadString(@in);
            _groupID = InfoSerializer.ReadString(@in);
            _itemIDs = InfoSerializer.ReadStrings(@in);
            _isRecursive = @in.ReadBoolean();
            _stream = InfoSerializer.ReadStream(@in);

            // Null values format as empty text, and item IDs are joined with "|". For example,
            // ["a","b"] logs as "a|b".
            m_svcParams.AppendFormat("category id;{0},group id;{1},item ids;{2}", _categoryID, _groupID,
                _itemIDs == null ? null : String.Join("|", _itemIDs));
        }

        internal override void WriteInternal(OZDataStream @out)
        {
            InfoSerializer.WriteString(@out, _categoryID);
            InfoSerializer.WriteString(@out, _groupID);
            InfoSerializer.Write(@out, _itemIDs);
            @out.WriteBoolean(_isRecursive);
            // The stream goes last, buffered whole in memory.
            InfoSerializer.Write(@out, _stream);
        }
        #endregion
    }

    /// <summary>
    /// Reply to OZRepositoryRequestArchive.
    /// </summary>
    [global::oz.util.DenyObfuscation]
    internal class OZRepositoryResponseArchive : OZCPResponse
    {
        #region -- Fields ----------------------------------------------------
        private Stream _stream;
        private bool _isSuccessful;
        #endregion

        #region -- Properties ------------------------------------------------
        internal Stream Stream { get { return _stream; } set { _stream = value; } }
        internal bool IsSuccessful { get { return _isSuccessful; } set { _isSuccessful = value; } }
        #endregion

        #region -- Abstract Overriding Implements ----------------------------
        internal override void ReadInternal(OZDataStream @in)
        {
            // The stream comes first, matching WriteInternal.
            _stream = InfoSerializer.ReadStream(@in);
            _isSuccessful = @in.ReadBoolean();
        }

        internal override void WriteInternal(OZDataStream @out)
        {
            InfoSerializer.Write(@out, _stream);
            // The stream is closed right after its bytes are written. The reader holds its own
            // MemoryStream copy, so nothing depends on the server stream afterwards.
            InfoSerializer.Close(_stream);
            @out.WriteBoolean(_isSuccessful);
        }
        #endregion
    }
}
