/*
 * Sends category requests from client to server and their replies back. The client fills
 * write-only properties, and WriteInternal sends all 18 request values in a fixed order whatever
 * the code. On the server, ReadInternal checks availability, then reads the same order.
 * FetchMessage then dispatches on CategoryAccess to Repository.Repository2 or its Category
 * service. Error code and message arrays are created before the switch and passed in, so anything
 * the called method stores in them reaches the client. The reply sends all 11 values whatever the
 * code.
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
using System.Web;
using OZCPResponse = OZMessage;

namespace oz.framework.cp.message.repositoryex
{
    /// <summary>
    /// Ex category request (CategoryAccess codes): create, rename, describe, delete, undelete and
    /// move categories, move items, list and count a category's items and sub-categories, and
    /// search. Every field travels whatever the code.
    /// </summary>
    [global::oz.util.DenyObfuscation]
    public class OZRepositoryRequestCategory : OZRepositoryRequestEx
    {
        #region -- Fields ----------------------------------------------------
        /// <summary>
        /// Each field below is used only by some codes and is sent with its default otherwise.
        /// </summary>
        private String[] _itemIDs;
        private String[] _categoryIDs;
        /// <summary>
        /// The names go to CreateCategories together with _parentCategoryIDs.
        /// </summary>
        private String[] _categoryNames;
        private String[] _parentCategoryIDs;
        private bool[] _toBeDestroyed;
        private String _targetCategoryID;
        private String _newCategoryName;
        private String _description;
        private String _comment;
        private bool _isRecursive;
        private SearchOptions _searchOption;
        private String _criteria;
        private String _checkoutUser;
        private String _fileFilter;
        private String _startDate;
        private String _endDate;
        #endregion

        #region -- Internal Properties ---------------------------------------
        internal String[] ItemIDs { set { _itemIDs = value; } }
        internal String[] CategoryIDs { set { _categoryIDs = value; } }
        internal String[] CategoryNames { set { _categoryNames = value; } }
        internal String[] ParentCategoryIDs { set { _parentCategoryIDs = value; } }
        internal bool[] ToBeDestroyed { set { _toBeDestroyed = value; } }
        internal String TargetCategoryID { set { _targetCategoryID = value; } }
        internal String NewCategoryName { set { _newCategoryName = value; } }
        internal String Description { set { _description = value; } }
        internal String Comment { set { _comment = value; } }
        internal bool IsRecursive { set { _isRecursive = value; } }
        internal SearchOptions SearchOption { set { _searchOption = value; } }
        internal String Criteria { set { _criteria = value; } }
        internal String CheckoutUser { set { _checkoutUser = value; } }
        internal String FileFilter { set { _fileFilter = value; } }
        internal String StartDate { set { _startDate = value; } }
        internal String EndDate { set { _endDate = value; } }
        #endregion

        #region -- Abstract Overriding Implements ----------------------------
        internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, Object session)
        {
            OZRepositoryAdapter adapter = Repository.Repository2;
            OZRepositoryResponseCategory response = new OZRepositoryResponseCategory();
            response.MessageCode = MessageCode;
            this.Environment.CopyTo(response.Environment);

            // The error arrays are sized by category IDs, or by names when IDs are null, which is
            // the create case. For example, three names and null IDs give three slots each. Codes
            // without lists get zero-length arrays, so the client receives empty arrays, not null.
            String[] pivot = _categoryIDs ?? _categoryNames;
            int n = pivot == null ? 0 : pivot.Length;
            OZErrorCode[] errCodes = new OZErrorCode[n];
            String[] errMsgs = new String[n];

            switch ((CategoryAccess)MessageCode)
            {
                case CategoryAccess.CreateCategories:
                    // errCodes and errMsgs are passed in, so the method can fill them per
                    // category.
                    response.CategoryIDs = adapter.Category.CreateCategories(session, _categoryNames, _parentCategoryIDs, _comment, errCodes, errMsgs, ClientIP);
                    break;
                case CategoryAccess.ModifyCategoryName:
                    response.CategoryID = adapter.Category.ModifyCategoryName(session, _categoryID, _newCategoryName, _comment, ClientIP);
                    break;
                case CategoryAccess.ModifyCategoryDescription:
                    {
                        // Editing the description needs the concrete RepositoryCategory type. Any
                        // other category implementation makes this code throw
                        // NotSupportedRepositoryServiceException.
                        RepositoryCategory category = adapter.Category as RepositoryCategory;
                        if (category == null) throw ServiceError.NotSupportedRepositoryServiceException;
                        response.IsSuccessful = category.ModifyCategoryDesc(session, _categoryID, _description);
                    }
                    break;
                case CategoryAccess.DeleteCategories:
                    // Deletion goes through the adapter itself, not adapter.Category, with one
                    // _toBeDestroyed flag passed alongside the IDs.
                    response.AreSuccessful = adapter.DeleteCategories(session, _categoryIDs, _toBeDestroyed, _comment, errCodes, errMsgs, ClientIP);
                    break;
                case CategoryAccess.UndeleteCategories:
                    response.AreSuccessful = adapter.Category.UndeleteCategories(session, _categoryIDs, _comment, errCodes, errMsgs);
                    break;
                case CategoryAccess.GetItemCount:
                    response.ItemCount = adapter.Category.GetItemCount(session, _categoryID);
                    break;
                case CategoryAccess.GetItemInfos:
                    response.ItemInfos = adapter.Category.GetItemInfos(session, _categoryID);
                    break;
                case CategoryAccess.GetDeletedItemInfos:
                    response.ItemInfos = adapter.Category.GetDeletedItemInfos(session, _categoryID);
                    break;
                case CategoryAccess.GetCategoryID:
                    // Only this code uses the single _itemID, which is read first from the stream.
                    response.CategoryID = adapter.Category.GetCategoryID(session, _itemID);
                    break;
                case CategoryAccess.GetCategoryInfo:
                    response.CategoryInfo = adapter.Category.GetCategoryInfo(session, _categoryID);
                    break;
                case CategoryAccess.GetCategoryInfos:
                    response.CategoryInfos = adapter.Category.GetCategoryInfos(session, _categoryID, _isRecursive);
                    break;
                case CategoryAccess.TransferItems:
                    response.IsSuccessful = adapter.Category.TransferItems(session, _itemIDs, _targetCategoryID, ClientIP);
                    break;
                case CategoryAccess.TransferCategory:
                    response.IsSuccessful = adapter.Category.TransferCategory(session, _categoryID, _targetCategoryID, ClientIP);
                    break;
                case CategoryAccess.SearchItem:
                    // The searching user's name comes from the session, not from the request
                    // fields.
                    response.SearchResults = adapter.SearchItem(session, adapter.Repository.GetUserName(session), _categoryID, _checkoutUser, _startDate, _endDate, _searchOption, _fileFilter, _criteria);
                    break;
                default:
                    throw ServiceError.UnknownServiceException;
            }

            // The error arrays are attached after every successful case, even when the called
            // method never received them.
            response.ErrorCodes = errCodes;
            response.ErrorMessages = errMsgs;
            return response;
        }

        internal override Type MessageCodeType { get { return typeof(CategoryAccess); } }

        internal override void ReadInternal(OZDataStream @in)
        {
            // The availability check runs before any field is read.
            checkAvailability(Repository.Repository2.Category.AccessType);

            _itemID = InfoSerializer.ReadString(@in);
            _categoryID = InfoSerializer.ReadString(@in);
            _itemIDs = InfoSerializer.ReadStrings(@in);
            _categoryIDs = InfoSerializer.ReadStrings(@in);
            _categoryNames = InfoSerializer.ReadStrings(@in);
            _parentCategoryIDs = InfoSerializer.ReadStrings(@in);
            _toBeDestroyed = InfoSerializer.ReadBooleans(@in);
            _targetCategoryID = InfoSerializer.ReadString(@in);
            _newCategoryName = InfoSerializer.ReadString(@in);
            _description = InfoSerializer.ReadString(@in);
            _comment = InfoSerializer.ReadString(@in);
            _isRecursive = @in.ReadBoolean();
            // The option travels as an int and is cast back without a range check.
            _searchOption = (SearchOptions)@in.ReadInt();
            _criteria = InfoSerializer.ReadString(@in);
            _checkoutUser = InfoSerializer.ReadString(@in);
            _fileFilter = InfoSerializer.ReadString(@in);
            _startDate = InfoSerializer.ReadString(@in);
            _endDate = InfoSerializer.ReadString(@in);

            // Null values format as empty text, and category IDs are joined with "|".
            m_svcParams.AppendFormat("category id;{0},category ids;{1},item id;{2},target category id;{3}", _categoryID,
                _categoryIDs == null ? null : String.Join("|", _categoryIDs), _itemID, _targetCategoryID);
        }

        internal override void WriteInternal(OZDataStream @out)
        {
            // The order must stay identical to ReadInternal, one entry per field, or every later
            // field shifts.
            InfoSerializer.WriteString(@out, _itemID);
            InfoSerializer.WriteString(@out, _categoryID);
            InfoSerializer.Write(@out, _itemIDs);
            InfoSerializer.Write(@out, _categoryIDs);
            InfoSerializer.Write(@out, _categoryNames);
            InfoSerializer.Write(@out, _parentCategoryIDs);
            InfoSerializer.Write(@out, _toBeDestroyed);
            InfoSerializer.WriteString(@out, _targetCategoryID);
            InfoSerializer.WriteString(@out, _newCategoryName);
            InfoSerializer.WriteString(@out, _description);
            InfoSerializer.WriteString(@out, _comment);
            @out.WriteBoolean(_isRecursive);
            @out.WriteInt((int)_searchOption);
            InfoSerializer.WriteString(@out, _criteria);
            InfoSerializer.WriteString(@out, _checkoutUser);
            InfoSerializer.WriteString(@out, _fileFilter);
            InfoSerializer.WriteString(@out, _startDate);
            InfoSerializer.WriteString(@out, _endDate);
        }
        #endregion
    }

    /// <summary>
    /// Reply to OZRepositoryRequestCategory, with per-entry error codes and messages.
    /// </summary>
    [global::oz.util.DenyObfuscation]
    internal class OZRepositoryResponseCategory : OZCPResponse
    {
        #region -- Fields ----------------------------------------------------
        /// <summary>
        /// Each code fills only one or two of these fields, besides the error arrays. The rest keep
        /// their defaults (null, false or 0) and are still sent.
        /// </summary>
        private String[] _categoryIDs;
        private String _categoryID;
        private bool _isSuccessful;
        /// <summary>
        /// One flag per category for delete and undelete. IsSuccessful covers single-result codes.
        /// </summary>
        private bool[] _areSuccessful;
        private int _itemCount;
        private IItemInfo[] _itemInfos;
        private ICategoryInfo _categoryInfo;
        private ICategoryInfo[] _categoryInfos;
        private ISearchResult[] _searchResults;
        private OZErrorCode[] _errorCodes;
        private String[] _errorMessages;
        #endregion

        #region -- Properties ------------------------------------------------
        internal String[] CategoryIDs { get { return _categoryIDs; } set { _categoryIDs = value; } }
        internal String CategoryID { get { return _categoryID; } set { _categoryID = value; } }
        internal bool IsSuccessful { get { return _isSuccessful; } set { _isSuccessful = value; } }
        internal bool[] AreSuccessful { get { return _areSuccessful; } set { _areSuccessful = value; } }
        internal int ItemCount { get { return _itemCount; } set { _itemCount = value; } }
        internal IItemInfo[] ItemInfos { get { return _itemInfos; } set { _itemInfos = value; } }
        internal ICategoryInfo CategoryInfo { get { return _categoryInfo; } set { _categoryInfo = value; } }
        internal ICategoryInfo[] CategoryInfos { get { return _categoryInfos; } set { _categoryInfos = value; } }
        internal ISearchResult[] SearchResults { get { return _searchResults; } set { _searchResults = value; } }
        internal OZErrorCode[] ErrorCodes { get { return _errorCodes; } set { _errorCodes = value; } }
        internal String[] ErrorMessages { get { return _errorMessages; } set { _errorMessages = value; } }
        #endregion

        #region -- Abstract Overriding Implements ----------------------------
        internal override void ReadInternal(OZDataStream @in)
        {
            // The read order must mirror WriteInternal.
            _categoryIDs = InfoSerializer.ReadStrings(@in);
            _categoryID = InfoSerializer.ReadString(@in);
            _isSuccessful = @in.ReadBoolean();
            _areSuccessful = InfoSerializer.ReadBooleans(@in);
            _itemCount = @in.ReadInt();
            _itemInfos = InfoSerializer.ReadItemInfos(@in);
            _categoryInfo = InfoSerializer.ReadCategoryInfo(@in);
            _categoryInfos = InfoSerializer.ReadCategoryInfos(@in);
            _searchResults = InfoSerializer.ReadSearchResults(@in);
            _errorCodes = InfoSerializer.ReadErrorCodes(@in);
            _errorMessages = InfoSerializer.ReadStrings(@in);
        }

        internal override void WriteInternal(OZDataStream @out)
        {
            InfoSerializer.Write(@out, _categoryIDs);
            InfoSerializer.WriteString(@out, _categoryID);
            @out.WriteBoolean(_isSuccessful);
            InfoSerializer.Write(@out, _areSuccessful);
            @out.WriteInt(_itemCount);
            InfoSerializer.Write(@out, _itemInfos);
            InfoSerializer.Write(@out, _categoryInfo);
            InfoSerializer.Write(@out, _categoryInfos);
            // Search results use the nested flag encoding of InfoSerializer, so mixed item and
            // history hits survive.
            InfoSerializer.Write(@out, _searchResults);
            InfoSerializer.Write(@out, _errorCodes);
            // Error messages go last, after the codes.
            InfoSerializer.Write(@out, _errorMessages);
        }
        #endregion
    }
}
