#region

using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using OZSERVERLib;
using oz.framework.cp.message;
using oz.framework.cp.message.repositoryex;
using oz.framework.errorcode;
using oz.framework.repository;
using oz.framework.repositoryex;
using oz.framework.repositoryex.info;
using oz.util;
using zddZ = ServerConnector;
using OwnerTYPE = OwnerType;
using TargetTYPE = TargetType;
using OZCPResponse = OZMessage;

#endregion

/// <summary>
/// Every public operation builds one request, tags it with an access code through
/// fillEssentialInformation, sends it through Process and casts the answer to the response type
/// that matches the request. If Process returns another type, the cast throws InvalidCastException.
/// Per-entry errors of item and category operations are kept for GetLastErrorCode and
/// GetLastErrorMessage until the next request.
/// </summary>
internal class RepositoryExClient : zddZ
{
    #region Private Member Variables

    private OZErrorCode[] errorCodes;
    private string[] errorMessages;

    #endregion

    internal RepositoryExClient(string url, string id, string password, bool autoLogin, bool useUSL)
        : base(url, id, password, autoLogin, useUSL)
    {
    }

    internal RepositoryExClient(string ip, int port, string id, string password, bool autoLogin, bool useUSL)
        : base(ip, port, id, password, autoLogin, useUSL)
    {
    }

    #region auxillary

    /// <summary>
    /// This only replaces a null array with one of the pivot's length holding default values (null,
    /// false or 0). A non-null array is kept as it is, even when its length differs from the pivot.
    /// Because array is passed by ref, the new array replaces the caller's parameter, so the
    /// request carries it. For example, three item IDs and a null toBeDestroyed give { false,
    /// false, false }.
    /// </summary>
    private void adjustLength(ICollection pivot, ref string[] array)
    {
        if (array == null)
            array = new string[OZCollection.GetLength(pivot)];
    }

    private void adjustLength(ICollection pivot, ref bool[] array)
    {
        if (array == null)
            array = new bool[OZCollection.GetLength(pivot)];
    }

    private void adjustLength(ICollection pivot, ref long[] array)
    {
        if (array == null)
            array = new long[OZCollection.GetLength(pivot)];
    }

    /// <summary>
    /// get the last error code.
    /// </summary>
    internal OZErrorCode GetLastErrorCode(int index)
    {
        // index must lie within the array saved from the last item or category response. Outside
        // it, the call throws IndexOutOfRangeException.
        return errorCodes[index];
    }

    /// <summary>
    /// get the last error message.
    /// </summary>
    internal String GetLastErrorMessage(int index)
    {
        // The same bounds and null rules apply as for GetLastErrorCode. Codes and messages come
        // from the same response, so one index reads a matching pair.
        return errorMessages[index];
    }

    /// <summary>
    /// prepare for error message.
    /// </summary>
    protected override void preprocess(OZCPRequest request)
    {
        // Clearing both arrays keeps codes from an earlier request from being read as errors of
        // this one.
        errorCodes = null;
        errorMessages = null;
    }

    /// <summary>
    /// analiyze and save error code and message.
    /// </summary>
    /// <param name="response">the response from OZCP.</param>
    protected override void postprocess(OZCPResponse response)
    {
        // Only item and category responses carry per-entry error codes and messages. After any
        // other response both arrays stay null from preprocess, so GetLastErrorCode and
        // GetLastErrorMessage throw NullReferenceException.
        if (response is OZRepositoryResponseItem)
        {
            errorCodes = ((OZRepositoryResponseItem) response).ErrorCodes;
            errorMessages = ((OZRepositoryResponseItem) response).ErrorMessages;
        }
        else if (response is OZRepositoryResponseCategory)
        {
            errorCodes = ((OZRepositoryResponseCategory) response).ErrorCodes;
            errorMessages = ((OZRepositoryResponseCategory) response).ErrorMessages;
        }
    }

    #endregion

    #region framework.repository

    /// <summary>
    /// Reload all the information about repository from database.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public void ReloadRepository()
    {
        FrameworkRequestRepository request = new FrameworkRequestRepository();
        fillEssentialInformation(request, OZFrameworkConst.RELOAD_REPOSITORY);

        Process(request);
    }

    /// <summary>
    /// set the configuration.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public void SetConfiguration(NameValueCollection conf)
    {
        OZAttributeList attrList = new OZAttributeList();
        // For a key with several values, the NameValueCollection indexer returns them joined by
        // commas, so each key becomes a single attribute. An empty conf still sends a request,
        // with an empty attribute list.
        foreach (string key in conf.Keys)
        {
            attrList[key] = conf[key];
        }
        
        {
            FrameworkRequestRepository request = new FrameworkRequestRepository();
            fillEssentialInformation(request, OZFrameworkConst.SET_REPOSITORY_CONFIG);
            request.Attributes = attrList;

            Process(request);
        }
    }

    /// <summary>
    /// Get the configuration of repository.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public NameValueCollection GetConfiguration()
    {
        FrameworkRequestRepository request = new FrameworkRequestRepository();
        fillEssentialInformation(request, OZFrameworkConst.GET_REPOSITORY_CONFIG);

        FrameworkResponseRepository response = (FrameworkResponseRepository) Process(request);

        NameValueCollection result = new NameValueCollection();
        // A NameValueCollection built with the default constructor compares keys
        // case-insensitively, and the indexer setter replaces the value. Entries whose keys differ
        // only in case therefore collapse into the last one read.
        foreach (StringDictionaryEntry ent in response.Configuration)
        {
            result[ent.Key] = ent.Value;
        }

        return result;
    }
    #endregion

    #region framework.repositoryex

    /// <summary>
    /// Create items with streams.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public String[] CreateItems(String[] itemNames, String[] descriptions, String[] categoryIDs, bool[] areCompressed, Stream[] items, String comment)
    {
        // Only descriptions and categoryIDs are filled in when null. areCompressed and items are
        // sent as given, so they must already match itemNames in length.
        adjustLength(itemNames, ref descriptions);
        adjustLength(itemNames, ref categoryIDs);

        OZRepositoryRequestItem request = new OZRepositoryRequestItem();
        fillEssentialInformation(request, ItemAccess.CreateItems);
        request.ItemNames = itemNames;
        request.Descriptions = descriptions;
        request.CategoryIDs = categoryIDs;
        request.AreCompressed = areCompressed;
        request.Items = items;
        request.Comment = comment;
        return ((OZRepositoryResponseItem)Process(request)).ItemIDs;
    }

    /// <summary>
    /// Modify the name of an item.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public String ModifyItemName(String itemID, String newItemName, String comment)
    {
        OZRepositoryRequestItem request = new OZRepositoryRequestItem();
        fillEssentialInformation(request, ItemAccess.ModifyItemName);
        request.ItemID = itemID;
        request.NewItemName = newItemName;
        request.Comment = comment;
        // The method returns the ItemID field of the response, not the itemID argument.
        return ((OZRepositoryResponseItem)Process(request)).ItemID;
    }

    /// <summary>
    /// Delete an array of items.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool[] DeleteItems(String[] itemIDs, bool[] toBeDestroyed, String comment)
    {
        // A null toBeDestroyed becomes all false, one entry per item ID.
        adjustLength(itemIDs, ref toBeDestroyed);

        OZRepositoryRequestItem request = new OZRepositoryRequestItem();
        fillEssentialInformation(request, ItemAccess.DeleteItems);
        request.ItemIDs = itemIDs;
        request.ToBeDestroyed = toBeDestroyed;
        request.Comment = comment;
        return ((OZRepositoryResponseItem)Process(request)).AreSuccessful;
    }

    /// <summary>
    /// Undelete an array of items.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool[] UndeleteItems(String[] itemIDs, String comment)
    {
        OZRepositoryRequestItem request = new OZRepositoryRequestItem();
        fillEssentialInformation(request, ItemAccess.UndeleteItems);
        request.ItemIDs = itemIDs;
        request.Comment = comment;
        return ((OZRepositoryResponseItem)Process(request)).AreSuccessful;
    }

    /// <summary>
    /// Modify the description of a given item.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool ModifyItemDescription(String itemID, String description)
    {
        OZRepositoryRequestItem request = new OZRepositoryRequestItem();
        fillEssentialInformation(request, ItemAccess.ModifyItemDescription);
        request.ItemID = itemID;
        request.Description = description;
        return ((OZRepositoryResponseItem)Process(request)).IsSuccessful;
    }

    /// <summary>
    /// Return the information concerning an item.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public IItemInfo GetItemInfo(String itemID)
    {
        OZRepositoryRequestItem request = new OZRepositoryRequestItem();
        fillEssentialInformation(request, ItemAccess.GetItemInfo);
        request.ItemID = itemID;
        return ((OZRepositoryResponseItem)Process(request)).ItemInfo;
    }

    /// <summary>
    /// Check whether the system has the item.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool HasItem(String itemID)
    {
        OZRepositoryRequestItem request = new OZRepositoryRequestItem();
        fillEssentialInformation(request, ItemAccess.HasItem);
        request.ItemID = itemID;
        return ((OZRepositoryResponseItem)Process(request)).HasItem;
    }

    /// <summary>
    /// Get an array of items.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public Stream[] GetItems(String[] itemIDs, bool[] areCompressed, bool[] needObjStreams)
    {
        // This overload uses GetItemsUnconditionally and sends no modified times. The overload
        // below sends them with the GetItems code.
        adjustLength(itemIDs, ref areCompressed);
        adjustLength(itemIDs, ref needObjStreams);

        OZRepositoryRequestItem request = new OZRepositoryRequestItem();
        fillEssentialInformation(request, ItemAccess.GetItemsUnconditionally);
        request.ItemIDs = itemIDs;
        request.AreCompressed = areCompressed;
        request.AreObjStreams = needObjStreams;
        return ((OZRepositoryResponseItem)Process(request)).Items;
    }

    /// <summary>
    /// Get an array of items.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public Stream[] GetItems(String[] itemIDs, long[] modifiedTimes, bool[] areCompressed, bool[] needObjStreams)
    {
        // A null modifiedTimes becomes all zeros, one per item ID, as do the two flag arrays when
        // null.
        adjustLength(itemIDs, ref modifiedTimes);
        adjustLength(itemIDs, ref areCompressed);
        adjustLength(itemIDs, ref needObjStreams);

        OZRepositoryRequestItem request = new OZRepositoryRequestItem();
        fillEssentialInformation(request, ItemAccess.GetItems);
        request.ItemIDs = itemIDs;
        request.ModifiedTimes = modifiedTimes;
        request.AreCompressed = areCompressed;
        request.AreObjStreams = needObjStreams;
        return ((OZRepositoryResponseItem)Process(request)).Items;
    }

    /// <summary>
    /// CheckOut an array of items.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public Stream[] CheckOut(String[] itemIDs, String[] checkOutFolders, long[] localFileTimes, bool[] areCompressed, String[] checkOutCmts)
    {
        // Any of the four per-item arrays may be null and is filled in to the itemIDs length.
        // Folders and comments become null entries, local file times become 0, and compression
        // flags become false.
        adjustLength(itemIDs, ref checkOutFolders);
        adjustLength(itemIDs, ref localFileTimes);
        adjustLength(itemIDs, ref areCompressed);
        adjustLength(itemIDs, ref checkOutCmts);

        OZRepositoryRequestItem request = new OZRepositoryRequestItem();
        fillEssentialInformation(request, ItemAccess.CheckOut);
        request.ItemIDs = itemIDs;
        request.CheckOutFolders = checkOutFolders;
        request.LocalFileTimes = localFileTimes;
        request.AreCompressed = areCompressed;
        request.CheckOutCmts = checkOutCmts;
        return ((OZRepositoryResponseItem)Process(request)).Items;
    }

    /// <summary>
    /// CheckIn an array of items.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool[] CheckIn(String[] itemIDs, bool[] areCompressed, Stream[] items, String comment, bool[] keepCheckOut)
    {
        // Only the two flag arrays are filled in. items is sent as given and is never padded.
        adjustLength(itemIDs, ref areCompressed);
        adjustLength(itemIDs, ref keepCheckOut);

        OZRepositoryRequestItem request = new OZRepositoryRequestItem();
        fillEssentialInformation(request, ItemAccess.CheckIn);
        request.ItemIDs = itemIDs;
        request.AreCompressed = areCompressed;
        request.Items = items;
        request.Comment = comment;
        request.KeepCheckOut = keepCheckOut;
        
        return ((OZRepositoryResponseItem)Process(request)).AreSuccessful;
    }

    /// <summary>
    /// Undo CheckOut operation of an array of items.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public Stream[] UndoCheckOut(String[] itemIDs, bool[] replaceItems, bool[] areCompressed)
    {
        // Null replaceItems or areCompressed become all false, one per item ID.
        adjustLength(itemIDs, ref replaceItems);
        adjustLength(itemIDs, ref areCompressed);

        OZRepositoryRequestItem request = new OZRepositoryRequestItem();
        fillEssentialInformation(request, ItemAccess.UndoCheckOut);
        request.ItemIDs = itemIDs;
        request.ReplaceItems = replaceItems;
        request.AreCompressed = areCompressed;
        return ((OZRepositoryResponseItem)Process(request)).Items;
    }

    /// <summary>
    /// Check whether the current user is the current CheckOut user for each item.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool[] IsCheckOutUser(String[] itemIDs)
    {
        OZRepositoryRequestItem request = new OZRepositoryRequestItem();
        fillEssentialInformation(request, ItemAccess.IsCheckOutUser);
        request.ItemIDs = itemIDs;
        return ((OZRepositoryResponseItem)Process(request)).IsCheckOutUser;
    }

    /// <summary>
    /// Perform the rollback operation of a historical item.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool RollBack(String itemID, int version, String comment)
    {
        OZRepositoryRequestItemHistory request = new OZRepositoryRequestItemHistory();
        fillEssentialInformation(request, HistoryAccess.RollBack);
        request.ItemID = itemID;
        request.Version = version;
        request.Comment = comment;
        return ((OZRepositoryResponseItemHistory)Process(request)).IsSuccessful;
    }

    /// <summary>
    /// Get a historical item with its item ID and version.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public Stream GetItem(String itemID, int version, bool isCompressed)
    {
        OZRepositoryRequestItemHistory request = new OZRepositoryRequestItemHistory();
        fillEssentialInformation(request, HistoryAccess.GetItem);
        request.ItemID = itemID;
        request.Version = version;
        request.IsCompressed = isCompressed;
        return ((OZRepositoryResponseItemHistory)Process(request)).Item;
    }

    /// <summary>
    /// Return the historical information of all the undeleted historical items belonging to a given item.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public IHistoryInfo[] GetHistoryInfos(String itemID)
    {
        OZRepositoryRequestItemHistory request = new OZRepositoryRequestItemHistory();
        fillEssentialInformation(request, HistoryAccess.GetHistoryInfos);
        request.ItemID = itemID;
        return ((OZRepositoryResponseItemHistory)Process(request)).HistoryInfos;
    }

    /// <summary>
    /// Return the historical information of all the deleted historical items belonging to a given item.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public IHistoryInfo[] GetDeletedItemHistoryInfos(String itemID)
    {
        OZRepositoryRequestItemHistory request = new OZRepositoryRequestItemHistory();
        fillEssentialInformation(request, HistoryAccess.GetDeletedItemHistoryInfos);
        request.ItemID = itemID;
        // This reads the same HistoryInfos field as GetHistoryInfos. Only the access code selects
        // deleted history.
        return ((OZRepositoryResponseItemHistory)Process(request)).HistoryInfos;
    }

    /// <summary>
    /// Remove the history of an item.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool RemoveHistory(String itemID, int version)
    {
        OZRepositoryRequestItemHistory request = new OZRepositoryRequestItemHistory();
        fillEssentialInformation(request, HistoryAccess.RemoveHistory);
        request.ItemID = itemID;
        request.Version = version;
        return ((OZRepositoryResponseItemHistory)Process(request)).IsSuccessful;
    }

    /// <summary>
    /// Transfer a group of items from a category to another category.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool TransferItems(String[] itemIDs, String targetCategoryID)
    {
        OZRepositoryRequestCategory request = new OZRepositoryRequestCategory();
        fillEssentialInformation(request, CategoryAccess.TransferItems);
        request.ItemIDs = itemIDs;
        request.TargetCategoryID = targetCategoryID;
        return ((OZRepositoryResponseCategory)Process(request)).IsSuccessful;
    }

    /// <summary>
    /// Transfer a category to another category.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool TransferCategory(String categoryID, String targetCategoryID)
    {
        OZRepositoryRequestCategory request = new OZRepositoryRequestCategory();
        fillEssentialInformation(request, CategoryAccess.TransferCategory);
        request.CategoryID = categoryID;
        request.TargetCategoryID = targetCategoryID;
        return ((OZRepositoryResponseCategory)Process(request)).IsSuccessful;
    }

    /// <summary>
    /// Create categories.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public String[] CreateCategories(String[] categoryNames, String[] parentCategoryIDs, String comment)
    {
        OZRepositoryRequestCategory request = new OZRepositoryRequestCategory();
        fillEssentialInformation(request, CategoryAccess.CreateCategories);
        request.CategoryNames = categoryNames;
        request.ParentCategoryIDs = parentCategoryIDs;
        request.Comment = comment;
        return ((OZRepositoryResponseCategory)Process(request)).CategoryIDs;
    }

    /// <summary>
    /// Modify the category name.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public String ModifyCategoryName(String categoryID, String newCategoryName, String comment)
    {
        OZRepositoryRequestCategory request = new OZRepositoryRequestCategory();
        fillEssentialInformation(request, CategoryAccess.ModifyCategoryName);
        request.CategoryID = categoryID;
        request.NewCategoryName = newCategoryName;
        request.Comment = comment;
        // The method returns the CategoryID field of the response, not the categoryID argument.
        return ((OZRepositoryResponseCategory)Process(request)).CategoryID;
    }

    /// <summary>
    /// Delete a group of categories.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool[] DeleteCategories(String[] categoryIDs, bool[] toBeDestroyed, String comment)
    {
        // A null toBeDestroyed becomes all false, one entry per category ID.
        adjustLength(categoryIDs, ref toBeDestroyed);

        OZRepositoryRequestCategory request = new OZRepositoryRequestCategory();
        fillEssentialInformation(request, CategoryAccess.DeleteCategories);
        request.CategoryIDs = categoryIDs;
        request.ToBeDestroyed = toBeDestroyed;
        request.Comment = comment;
        return ((OZRepositoryResponseCategory)Process(request)).AreSuccessful;
    }

    /// <summary>
    /// Undelete a group of categories.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool[] UndeleteCategories(String[] categoryIDs, String comment)
    {
        OZRepositoryRequestCategory request = new OZRepositoryRequestCategory();
        fillEssentialInformation(request, CategoryAccess.UndeleteCategories);
        request.CategoryIDs = categoryIDs;
        request.Comment = comment;
        return ((OZRepositoryResponseCategory)Process(request)).AreSuccessful;
    }

    /// <summary>
    /// Get the count of items in a given category.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public int GetItemCount(String categoryID)
    {
        OZRepositoryRequestCategory request = new OZRepositoryRequestCategory();
        fillEssentialInformation(request, CategoryAccess.GetItemCount);
        request.CategoryID = categoryID;
        return ((OZRepositoryResponseCategory)Process(request)).ItemCount;
    }

    /// <summary>
    /// Get the item information list in a given category.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public IItemInfo[] GetItemInfos(String categoryID)
    {
        OZRepositoryRequestCategory request = new OZRepositoryRequestCategory();
        fillEssentialInformation(request, CategoryAccess.GetItemInfos);
        request.CategoryID = categoryID;
        return ((OZRepositoryResponseCategory)Process(request)).ItemInfos;
    }

    /// <summary>
    /// Get the subcategory information list in a given category.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public ICategoryInfo[] GetCategoryInfos(String categoryID, bool isRecursive)
    {
        OZRepositoryRequestCategory request = new OZRepositoryRequestCategory();
        fillEssentialInformation(request, CategoryAccess.GetCategoryInfos);
        request.CategoryID = categoryID;
        // The recursion flag is sent with the category ID, and the result comes back in
        // CategoryInfos.
        request.IsRecursive = isRecursive;
        return ((OZRepositoryResponseCategory)Process(request)).CategoryInfos;
    }

    /// <summary>
    /// Return the category ID of an item.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public String GetCategoryID(String itemID)
    {
        OZRepositoryRequestCategory request = new OZRepositoryRequestCategory();
        fillEssentialInformation(request, CategoryAccess.GetCategoryID);
        request.ItemID = itemID;
        return ((OZRepositoryResponseCategory)Process(request)).CategoryID;
    }

    /// <summary>
    /// Return the information of a given category.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public ICategoryInfo GetCategoryInfo(String categoryID)
    {
        OZRepositoryRequestCategory request = new OZRepositoryRequestCategory();
        fillEssentialInformation(request, CategoryAccess.GetCategoryInfo);
        request.CategoryID = categoryID;
        return ((OZRepositoryResponseCategory)Process(request)).CategoryInfo;
    }

    /// <summary>
    /// Return the information of the deleted items belonging to a given category.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public IItemInfo[] GetDeletedItemInfos(String categoryID)
    {
        OZRepositoryRequestCategory request = new OZRepositoryRequestCategory();
        fillEssentialInformation(request, CategoryAccess.GetDeletedItemInfos);
        request.CategoryID = categoryID;
        // This reads the same ItemInfos field as GetItemInfos. Only the access code selects
        // deleted items.
        return ((OZRepositoryResponseCategory)Process(request)).ItemInfos;
    }

    /// <summary>
    /// Search for OZ items.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public ISearchResult[] SearchItem(String categoryID, String checkOutUser, String startDate, String endDate, SearchOptions options, String fileFilter, String criteria)
    {
        OZRepositoryRequestCategory request = new OZRepositoryRequestCategory();
        fillEssentialInformation(request, CategoryAccess.SearchItem);
        request.CategoryID = categoryID;
        // Every filter is copied onto the request as given. Null or empty values are not removed
        // here.
        request.SearchOption = options;
        request.Criteria = criteria;
        request.CheckoutUser = checkOutUser;
        request.FileFilter = fileFilter;
        request.StartDate = startDate;
        request.EndDate = endDate;
        return ((OZRepositoryResponseCategory) Process(request)).SearchResults;
    }

    /// <summary>
    /// Create a user.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public String CreateUser(String userName, String password, String description)
    {
        OZRepositoryRequestUser request = new OZRepositoryRequestUser();
        fillEssentialInformation(request, UserAccess.CreateUser);
        request.UserName = userName;
        request.Password = password;
        request.Description = description;
        return ((OZRepositoryResponseUser)Process(request)).UserID;
    }

    /// <summary>
    /// Modify the user name.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public String ModifyUserName(String userID, String userName)
    {
        OZRepositoryRequestUser request = new OZRepositoryRequestUser();
        fillEssentialInformation(request, UserAccess.ModifyName);
        request.UserID = userID;
        request.UserName = userName;
        // The method returns the UserID field of the response, not the userID argument.
        return ((OZRepositoryResponseUser)Process(request)).UserID;
    }

    /// <summary>
    /// Modify the user password.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool ModifyUserPassword(String userID, String oldPwd, String newPwd)
    {
        OZRepositoryRequestUser request = new OZRepositoryRequestUser();
        fillEssentialInformation(request, UserAccess.ModifyPassword);
        request.UserID = userID;
        request.OldPassword = oldPwd;
        request.NewPassword = newPwd;
        return ((OZRepositoryResponseUser)Process(request)).IsSuccessful;
    }

    /// <summary>
    /// Modify the user description.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool ModifyUserDescription(String userID, String description)
    {
        OZRepositoryRequestUser request = new OZRepositoryRequestUser();
        fillEssentialInformation(request, UserAccess.ModifyDescription);
        request.UserID = userID;
        request.Description = description;
        return ((OZRepositoryResponseUser)Process(request)).IsSuccessful;
    }

    /// <summary>
    /// Delete a user.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool DeleteUser(String userID)
    {
        OZRepositoryRequestUser request = new OZRepositoryRequestUser();
        fillEssentialInformation(request, UserAccess.DeleteUser);
        request.UserID = userID;
        return ((OZRepositoryResponseUser)Process(request)).IsSuccessful;
    }

    /// <summary>
    /// Get the user information.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public IUserInfo GetUserInfo(String userID)
    {
        OZRepositoryRequestUser request = new OZRepositoryRequestUser();
        fillEssentialInformation(request, UserAccess.GetUserInfo);
        request.UserID = userID;
        return ((OZRepositoryResponseUser)Process(request)).UserInfo;
    }

    /// <summary>
    /// Check the password.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool CheckPassword(String userID, String password)
    {
        OZRepositoryRequestUser request = new OZRepositoryRequestUser();
        fillEssentialInformation(request, UserAccess.CheckPassword);
        request.UserID = userID;
        request.Password = password;
        // The check result is read from IsSuccessful.
        return ((OZRepositoryResponseUser)Process(request)).IsSuccessful;
    }

    /// <summary>
    /// Get the information of all the users.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public IUserInfo[] GetUserInfos()
    {
        OZRepositoryRequestUser request = new OZRepositoryRequestUser();
        fillEssentialInformation(request, UserAccess.GetUserInfos);

        return ((OZRepositoryResponseUser)Process(request)).UserInfos;
    }

    /// <summary>
    /// Whether the user is an admin.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool IsAdministrator(String userID)
    {
        OZRepositoryRequestUser request = new OZRepositoryRequestUser();
        fillEssentialInformation(request, UserAccess.IsAdministrator);
        request.UserID = userID;

        // The answer to the query comes back in IsSuccessful. This response has no field named for
        // the admin check.
        return ((OZRepositoryResponseUser)Process(request)).IsSuccessful;
    }

    /// <summary>
    /// Disable Login for a user.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public void DisableLogin(String userID)
    {
        OZRepositoryRequestMultiLoginUser request = new OZRepositoryRequestMultiLoginUser();
        fillEssentialInformation(request, MultiLoginAccess.DisableLogin);
        request.UserID = userID;
        // The response is discarded. Only an exception from Process reports a failure.
        Process(request);
    }

    /// <summary>
    /// Enable Login for a user.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public void EnableLogin(String userID)
    {
        OZRepositoryRequestMultiLoginUser request = new OZRepositoryRequestMultiLoginUser();
        fillEssentialInformation(request, MultiLoginAccess.EnableLogin);
        request.UserID = userID;
        // As in DisableLogin, the response is discarded.
        Process(request);
    }

    /// <summary>
    /// Find whether Login is enabled for a user.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool IsLoginEnabled(String userID)
    {
        OZRepositoryRequestMultiLoginUser request = new OZRepositoryRequestMultiLoginUser();
        fillEssentialInformation(request, MultiLoginAccess.IsLoginEnabled);
        request.UserID = userID;

        return ((OZRepositoryResponseMultiLoginUser)Process(request)).IsLoginEnabled;
    }

    /// <summary>
    /// Create a group.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public String CreateGroup(String groupName, String parentGroupID, String description)
    {
        OZRepositoryRequestGroup request = new OZRepositoryRequestGroup();
        fillEssentialInformation(request, GroupAccess.CreateGroup);
        request.GroupName = groupName;
        request.ParentGroupID = parentGroupID;
        request.Description = description;
        return ((OZRepositoryResponseGroup)Process(request)).GroupID;
    }

    /// <summary>
    /// Modify the group name.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public String ModifyGroupName(String groupID, String groupName)
    {
        OZRepositoryRequestGroup request = new OZRepositoryRequestGroup();
        fillEssentialInformation(request, GroupAccess.ModifyGroupName);
        request.GroupID = groupID;
        request.GroupName = groupName;
        // The method returns the GroupID field of the response, not the groupID argument.
        return ((OZRepositoryResponseGroup)Process(request)).GroupID;
    }

    /// <summary>
    /// Modify the group description.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool ModifyGroupDescription(String groupID, String description)
    {
        OZRepositoryRequestGroup request = new OZRepositoryRequestGroup();
        fillEssentialInformation(request, GroupAccess.ModifyGroupDescription);
        request.GroupID = groupID;
        request.Description = description;
        return ((OZRepositoryResponseGroup)Process(request)).IsSuccessful;
    }

    /// <summary>
    /// Delete a group.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool DeleteGroup(String groupID)
    {
        OZRepositoryRequestGroup request = new OZRepositoryRequestGroup();
        fillEssentialInformation(request, GroupAccess.DeleteGroup);
        request.GroupID = groupID;
        return ((OZRepositoryResponseGroup)Process(request)).IsSuccessful;
    }

    /// <summary>
    /// Create a user in a group.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public String CreateUser(String userName, String password, String groupID, String description)
    {
        // This is sent as a group request, unlike CreateUser(userName, password, description),
        // which uses a user request without a group.
        OZRepositoryRequestGroup request = new OZRepositoryRequestGroup();
        fillEssentialInformation(request, GroupAccess.CreateUser);
        request.UserName = userName;
        request.Password = password;
        request.GroupID = groupID;
        request.Description = description;
        return ((OZRepositoryResponseGroup)Process(request)).UserID;
    }

    /// <summary>
    /// Transfer a user to another group.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool TransferUser(String userID, String newGroupID)
    {
        OZRepositoryRequestGroup request = new OZRepositoryRequestGroup();
        fillEssentialInformation(request, GroupAccess.TransferUser);
        request.UserID = userID;
        request.NewGroupID = newGroupID;
        return ((OZRepositoryResponseGroup)Process(request)).IsSuccessful;
    }

    /// <summary>
    /// Transfer a group to another group.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool TransferGroup(String groupID, String targetGroupID)
    {
        OZRepositoryRequestGroup request = new OZRepositoryRequestGroup();
        fillEssentialInformation(request, GroupAccess.TransferGroup);
        request.GroupID = groupID;
        // The target group goes in NewGroupID, the field TransferUser also uses for its
        // destination.
        request.NewGroupID = targetGroupID;
        return ((OZRepositoryResponseGroup)Process(request)).IsSuccessful;
    }

    /// <summary>
    /// Get an array of the user informations in a group.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public IUserInfo[] GetUserInfos(String groupID)
    {
        OZRepositoryRequestGroup request = new OZRepositoryRequestGroup();
        fillEssentialInformation(request, GroupAccess.GetUserInfos);
        request.GroupID = groupID;
        return ((OZRepositoryResponseGroup)Process(request)).UserInfos;
    }

    /// <summary>
    /// Get the information of a group.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public IGroupInfo GetGroupInfo(String groupID)
    {
        OZRepositoryRequestGroup request = new OZRepositoryRequestGroup();
        fillEssentialInformation(request, GroupAccess.GetGroupInfo);
        request.GroupID = groupID;
        return ((OZRepositoryResponseGroup)Process(request)).GroupInfo;
    }

    /// <summary>
    /// Get an array of the subgroup informations in a group.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public IGroupInfo[] GetSubGroupInfos(String groupID)
    {
        OZRepositoryRequestGroup request = new OZRepositoryRequestGroup();
        fillEssentialInformation(request, GroupAccess.GetSubGroupInfos);
        request.GroupID = groupID;
        return ((OZRepositoryResponseGroup)Process(request)).GroupInfos;
    }

    /// <summary>
    /// Return the parent group information of a given group.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public IGroupInfo GetParentGroupInfo(String groupID)
    {
        OZRepositoryRequestGroup request = new OZRepositoryRequestGroup();
        fillEssentialInformation(request, GroupAccess.GetParentGroupInfo);
        request.GroupID = groupID;
        // This reads the same GroupInfo field as GetGroupInfo. Only the access code decides
        // whether the group itself or its parent is returned.
        return ((OZRepositoryResponseGroup)Process(request)).GroupInfo;
    }

    /// <summary>
    /// Return the group id of a user.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public String GetGroupID(String userID)
    {
        OZRepositoryRequestGroup request = new OZRepositoryRequestGroup();
        fillEssentialInformation(request, GroupAccess.GetGroupID);
        request.UserID = userID;
        return ((OZRepositoryResponseGroup)Process(request)).GroupID;
    }

    /// <summary>
    /// Add an administrator to act as the administrator of the group.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool AddGroupAdministrator(String userID, String groupID)
    {
        OZRepositoryRequestGroup request = new OZRepositoryRequestGroup();
        fillEssentialInformation(request, GroupAccess.AddGroupAdministrator);
        request.UserID = userID;
        request.GroupID = groupID;
        return ((OZRepositoryResponseGroup)Process(request)).IsSuccessful;
    }

    /// <summary>
    /// Remove an administrator from the administrators of the group.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool RemoveGroupAdministrator(String userID, String groupID)
    {
        OZRepositoryRequestGroup request = new OZRepositoryRequestGroup();
        fillEssentialInformation(request, GroupAccess.RemoveGroupAdministrator);
        request.UserID = userID;
        request.GroupID = groupID;
        return ((OZRepositoryResponseGroup)Process(request)).IsSuccessful;
    }

    /// <summary>
    /// Whether the user is the administrator of the group.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool IsGroupAdministrator(String userID, String groupID)
    {
        OZRepositoryRequestGroup request = new OZRepositoryRequestGroup();
        fillEssentialInformation(request, GroupAccess.IsGroupAdministrator);
        request.UserID = userID;
        request.GroupID = groupID;
        return ((OZRepositoryResponseGroup)Process(request)).IsGroupAdministrator;
    }

    /// <summary>
    /// Get an array of the administrators of a group.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public IUserInfo[] GetAdministrators(String groupID)
    {
        OZRepositoryRequestGroup request = new OZRepositoryRequestGroup();
        fillEssentialInformation(request, GroupAccess.GetAdministrators);
        request.GroupID = groupID;
        // Administrators come back in the UserInfos field, the same field GetUserInfos(groupID)
        // reads.
        return ((OZRepositoryResponseGroup)Process(request)).UserInfos;
    }

    /// <summary>
    /// For the sake of distribution.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public Stream Distribute(String categoryID, bool isRecursive)
    {
        OZRepositoryRequestArchive request = new OZRepositoryRequestArchive();
        fillEssentialInformation(request, ArchiveAccess.Distribute);
        request.CategoryID = categoryID;
        // isRecursive is passed through to the request with the category ID.
        request.IsRecursive = isRecursive;
        // The archive stream from the response is returned unread.
        return ((OZRepositoryResponseArchive)Process(request)).Stream;
    }

    /// <summary>
    /// For the sake of upload.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool Upload(String categoryID, Stream @in)
    {
        OZRepositoryRequestArchive request = new OZRepositoryRequestArchive();
        fillEssentialInformation(request, ArchiveAccess.Upload);
        request.CategoryID = categoryID;
        // The stream is only attached to the request. This method neither reads nor closes it.
        request.Stream = @in;
        return ((OZRepositoryResponseArchive)Process(request)).IsSuccessful;
    }

    /// <summary>
    /// For the sake of distribution.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public Stream DistributeGroupUser(String groupID, bool isRecursive)
    {
        OZRepositoryRequestArchive request = new OZRepositoryRequestArchive();
        fillEssentialInformation(request, ArchiveAccess.DistributeGroupUser);
        request.GroupID = groupID;
        request.IsRecursive = isRecursive;
        // This uses the same request type as Distribute, with GroupID set in place of CategoryID.
        return ((OZRepositoryResponseArchive)Process(request)).Stream;
    }

    private void setupAuthorityInformation(OZRepositoryRequestAuth request, AuthorityAccess @base,
                                           OwnerTYPE owner, TargetTYPE target,
                                           String ownerID, String targetID)
    {
        // The message code is the base code (a ...ToCategory code of a group) shifted 8 bits left
        // for a user owner and 4 more for an item target, as AuthorityAccess lays them out. With a
        // base b, a group owner on a category sends b, a group owner on an item b << 4, a user
        // owner on a category b << 8 and a user owner on an item b << 12.
        int msgCode = (int)@base;
        if (OwnerTYPE.User == owner) msgCode <<= 8;
        if (TargetTYPE.Item == target) msgCode <<= 4;

        request.MessageCode = msgCode;
        // Both owner fields get ownerID and both target fields get targetID. Only the message code
        // tells which of each pair applies, so the pairs must be filled together.
        request.UserID = ownerID;
        request.GroupID = ownerID;
        request.CategoryID = targetID;
        request.ItemID = targetID;
    }

    /// <summary>
    /// Modify a user's privilege to access a folder.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public bool ModifyAuthority(OwnerTYPE owner, TargetTYPE target, String ownerID, String targetID,
                                Authority permission)
    {
        OZRepositoryRequestAuth request = new OZRepositoryRequestAuth();
        fillEssentialInformation(request, AuthorityAccess.None);
        request.Permission = permission;
        // setupAuthorityInformation runs after fillEssentialInformation, so its computed
        // MessageCode replaces the code derived from AuthorityAccess.None. Swapping the two calls
        // would leave that code on the request.
        setupAuthorityInformation(request, AuthorityAccess.ModifyGroupAuthToCategory, owner, target,
                                  ownerID, targetID);
        return ((OZRepositoryResponseAuth)Process(request)).IsSuccessful;
    }

    /// <summary>
    /// Get a user's privilege to access a folder.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public Authority GetAuthority(OwnerTYPE owner, TargetTYPE target, String ownerID, String targetID)
    {
        OZRepositoryRequestAuth request = new OZRepositoryRequestAuth();
        fillEssentialInformation(request, AuthorityAccess.None);
        // As in ModifyAuthority, the computed code replaces the one from AuthorityAccess.None, so
        // this call must stay after fillEssentialInformation.
        setupAuthorityInformation(request, AuthorityAccess.GetGroupAuthToCategory, owner, target,
                                  ownerID, targetID);
        return ((OZRepositoryResponseAuth)Process(request)).Permission;
    }

    /// <summary>
    /// Get the list of the groups which has the permission to access a category.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public IGroupInfo[] GetGroupInfos(TargetTYPE target, String targetID, Authority permission)
    {
        OZRepositoryRequestAuth request = new OZRepositoryRequestAuth();
        fillEssentialInformation(request, AuthorityAccess.None);
        request.Permission = permission;
        // ownerID is null, so UserID and GroupID are sent as null and only targetID and the
        // permission describe the query.
        setupAuthorityInformation(request, AuthorityAccess.GetGroupInfosOfCategory, OwnerTYPE.Group, target,
                                  null, targetID);
        return ((OZRepositoryResponseAuth)Process(request)).GroupInfos;
    }

    /// <summary>
    /// Get the user information list which has the permission to access a category.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public IUserInfo[] GetUserInfos(TargetTYPE target, String targetID, Authority permission)
    {
        OZRepositoryRequestAuth request = new OZRepositoryRequestAuth();
        fillEssentialInformation(request, AuthorityAccess.None);
        request.Permission = permission;
        // This reuses the group base code GetGroupInfosOfCategory. Passing OwnerTYPE.User shifts
        // it 8 bits left, so the request differs from GetGroupInfos only by that shift. ownerID is
        // null, so UserID and GroupID are sent as null.
        setupAuthorityInformation(request, AuthorityAccess.GetGroupInfosOfCategory, OwnerTYPE.User, target,
                                  null, targetID);
        return ((OZRepositoryResponseAuth)Process(request)).UserInfos;
    }

    /// <summary>
    /// Get an array of information of folders which has the privilege specified to access a given folder.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public ICategoryInfo[] GetCategoryInfos(OwnerTYPE owner, String ownerID, String categoryID, Authority permission)
    {
        OZRepositoryRequestAuth request = new OZRepositoryRequestAuth();
        fillEssentialInformation(request, AuthorityAccess.None);
        // CategoryID and Permission are set before the owner branch, so they are sent for every
        // owner value.
        request.CategoryID = categoryID;
        request.Permission = permission;
        if (OwnerTYPE.Group == owner)
        {
            // These codes are fixed instead of being built by setupAuthorityInformation. The user
            // code is twice the group code (0x00020000 = 2 × 0x00010000), not the 8-bit shift used
            // elsewhere. For an owner that is neither Group nor User, no code and no owner ID are
            // set, so the request keeps what fillEssentialInformation gave for
            // AuthorityAccess.None.
            request.MessageCode = 0x00010000;
            request.GroupID = ownerID;
        }
        else if (OwnerTYPE.User == owner)
        {
            request.MessageCode = 0x00020000;
            request.UserID = ownerID;
        }
        return ((OZRepositoryResponseAuth)Process(request)).CategoryInfos;
    }

    /// <summary>
    /// Get an array of information of items which has the privilege specified to access a given folder.
    /// </summary>
    /// <remarks>
    /// ApplicationException will be thrown when encountering an error in the OZ system.
    /// </remarks>
    public IItemInfo[] GetItemInfos(OwnerTYPE owner, String ownerID, String categoryID, Authority permission)
    {
        OZRepositoryRequestAuth request = new OZRepositoryRequestAuth();
        fillEssentialInformation(request, AuthorityAccess.None);
        // As in GetCategoryInfos, CategoryID and Permission are sent for every owner value.
        request.CategoryID = categoryID;
        request.Permission = permission;

        // These are two separate checks rather than else-if. owner holds one value, so at most one
        // branch runs. Any other owner value sends neither an owner ID nor a code of its own.
        if (OwnerTYPE.Group == owner)
        {
            request.GroupID = ownerID;
            request.MessageCode = 8;
        }

        if (OwnerTYPE.User == owner)
        {
            request.UserID = ownerID;
            // This user code is the group code above shifted 8 bits left (8 << 8 = 2048 = 0x800),
            // the same rule setupAuthorityInformation applies for a user owner.
            request.MessageCode = 0x00000800;
        }
        
        return ((OZRepositoryResponseAuth)Process(request)).ItemInfos;
    }

    /// <summary>
    /// errorMsg is an output array that the caller allocates. The return value is the response
    /// code.
    /// </summary>
    public int SetUserDefinedResourceSync(String alias, String[] iIDs, String comment, String[] errorMsg)
    {
        FrameworkRequestRepository request = new FrameworkRequestRepository();
        fillEssentialInformation(request, OZFrameworkConst.SET_RESOURCES_SYNC);
        request.ResourcesSyncAlias = alias;
        request.ResourcesSyncItemIDs = iIDs;
        request.ResourcesSyncComments = comment;

        FrameworkResponseRepository response = (FrameworkResponseRepository) Process(request);
        // The caller's errorMsg length, not the response's, decides how many messages are copied.
        // For example, a 3-slot array takes entries 0 to 2 and ignores any further ones. A null
        // errorMsg throws NullReferenceException. An array longer than ResourcesSyncErrorMsg
        // throws IndexOutOfRangeException, but only after the server has already handled the
        // request.
        for (int i = 0; i < errorMsg.Length; i++)
            errorMsg[i] = response.ResourcesSyncErrorMsg[i];

        return response.ResourcesSyncResponseCode;
    }

    public Stream DistributeRepository(String[] iIDs)
    {
        OZRepositoryRequestArchive request = new OZRepositoryRequestArchive();
        fillEssentialInformation(request, ArchiveAccess.DistributeItems);
        request.ItemIDs = iIDs;
        // Only the listed item IDs are sent. No category or recursion flag is set.
        return ((OZRepositoryResponseArchive)Process(request)).Stream;
    }
    
    public bool ModifyHistoryItemComment(String itemID, int itemVersion, String comment)
    {
        OZRepositoryRequestItemHistory request = new OZRepositoryRequestItemHistory();
        fillEssentialInformation(request, HistoryAccess.ModifyHistoryItemComment);
        request.ItemID = itemID;
        // The version number and the comment together identify the history entry to update.
        request.Version = itemVersion;
        request.Comment = comment;
        return ((OZRepositoryResponseItemHistory)Process(request)).IsSuccessful;
    }

    public String[] CreateItem(String[] itemNames, String[] descriptions, String[] categoryIDs, bool[] isCompressed, Stream[] items, String comment, long[] createdTimes)
    {
        // As in CreateItems, only descriptions and categoryIDs are filled in. isCompressed, items
        // and createdTimes are sent as given.
        adjustLength(itemNames, ref descriptions);
        adjustLength(itemNames, ref categoryIDs);

        OZRepositoryRequestItem request = new OZRepositoryRequestItem();
        // CreateItemTime is a separate access code from CreateItems. It is the one that carries
        // CreatedTimes.
        fillEssentialInformation(request, ItemAccess.CreateItemTime);
        request.ItemNames = itemNames;
        request.Descriptions = descriptions;
        request.CategoryIDs = categoryIDs;
        request.AreCompressed = isCompressed;
        request.Items = items;
        request.Comment = comment;
        request.CreatedTimes = createdTimes;
        return ((OZRepositoryResponseItem)Process(request)).ItemIDs;
    }

    public bool ModifyItemDatetime(String itemID, long datetime)
    {
        OZRepositoryRequestItem request = new OZRepositoryRequestItem();
        fillEssentialInformation(request, ItemAccess.ModifyItemTime);
        request.ItemID = itemID;
        // The time is sent as a long in DateTime. This method adds no conversion.
        request.DateTime = datetime;
        return ((OZRepositoryResponseItem)Process(request)).IsSuccessful;
    }

    public bool[] CheckIn(String[] itemIDs, bool[] isCompressed, Stream[] items, String comment, bool[] keepCheckOut, long[] datetimes)
    {
        adjustLength(itemIDs, ref isCompressed);
        adjustLength(itemIDs, ref keepCheckOut);
        // A null datetimes becomes all zeros, one per item ID. The array is sent in CreatedTimes,
        // the same field CreateItem uses.
        adjustLength(itemIDs, ref datetimes);

        OZRepositoryRequestItem request = new OZRepositoryRequestItem();
        // CheckInItemTime is a separate access code from the CheckIn overload without times.
        fillEssentialInformation(request, ItemAccess.CheckInItemTime);
        request.ItemIDs = itemIDs;
        request.AreCompressed = isCompressed;
        request.Items = items;
        request.Comment = comment;
        request.KeepCheckOut = keepCheckOut;
        request.CreatedTimes = datetimes;
        
        return ((OZRepositoryResponseItem)Process(request)).AreSuccessful;
    }

    public Stream GetHistoryItemByDatetime(String itemID, long datetime, bool isCompressed, bool isObjStream)
    {
        OZRepositoryRequestItemHistory request = new OZRepositoryRequestItemHistory();
        // The history entry is selected by DateTime instead of Version, and this overload also
        // carries IsObjStream.
        fillEssentialInformation(request, HistoryAccess.GetHistoryItemByTime);
        request.ItemID = itemID;
        request.DateTime = datetime;
        request.IsCompressed = isCompressed;
        request.IsObjStream = isObjStream;
        return ((OZRepositoryResponseItemHistory)Process(request)).Item;
    }

    public bool ModifyHistoryItemDatetime(String itemID, int itemVersion, long datetime)
    {
        OZRepositoryRequestItemHistory request = new OZRepositoryRequestItemHistory();
        fillEssentialInformation(request, HistoryAccess.ModifyHistoryItemTime);
        request.ItemID = itemID;
        request.Version = itemVersion;
        // The entry is selected by version, and the new time goes in DateTime.
        request.DateTime = datetime;
        return ((OZRepositoryResponseItemHistory)Process(request)).IsSuccessful;
    }

    public OZAttributeList EncryptFile(String[] itemIDs)
    {
        FrameworkRequestRepository request = new FrameworkRequestRepository();
        fillEssentialInformation(request, OZFrameworkConst.ENCRYPT_FIlE_ITEM);
        request.ItemIDS = itemIDs;

        FrameworkResponseRepository response = (FrameworkResponseRepository) Process(request);
        // The response's attribute list is returned as it is, not turned into a
        // NameValueCollection as GetConfiguration does.
        return response.Configuration;
    }

    public OZAttributeList EncryptFile(String categoryID, bool isRecursive)
    {
        FrameworkRequestRepository request = new FrameworkRequestRepository();
        fillEssentialInformation(request, OZFrameworkConst.ENCRYPT_FIlE_CATEGORY);
        request.CategoryID = categoryID;
        request.IsRecursive = isRecursive;

        FrameworkResponseRepository response = (FrameworkResponseRepository)Process(request);
        // The result is the response's Configuration list, the same as in the item-based overload.
        return response.Configuration;
    }

    public OZAttributeList DecryptFile(String[] itemIDs)
    {
        FrameworkRequestRepository request = new FrameworkRequestRepository();
        fillEssentialInformation(request, OZFrameworkConst.DECRYPT_FILE_ITEM);
        request.ItemIDS = itemIDs;

        FrameworkResponseRepository response = (FrameworkResponseRepository)Process(request);
        return response.Configuration;
    }

    public OZAttributeList DecryptFile(String categoryID, bool isRecursive)
    {
        FrameworkRequestRepository request = new FrameworkRequestRepository();
        fillEssentialInformation(request, OZFrameworkConst.DECRYPT_FILE_CATEGORY);
        request.CategoryID = categoryID;
        request.IsRecursive = isRecursive;

        FrameworkResponseRepository response = (FrameworkResponseRepository)Process(request);
        return response.Configuration;
    }

    public IUserInfo[] GetUserInfoListInGroup(String groupID, bool isRecursive)
    {
        OZRepositoryRequestUser request = new OZRepositoryRequestUser();
        fillEssentialInformation(request, UserAccess.GetUserInfoListInGroup);
        // This is a user request that carries GroupID and a recursion flag.
        request.GroupID = groupID;
        request.IsRecursive = isRecursive;
        // Users come back in UserInfos, as in the other user listings.
        return ((OZRepositoryResponseUser)Process(request)).UserInfos;
    }

    public IGroupInfo[] GetGroupInfoListInGroup(String groupID, bool isRecursive)
    {
        OZRepositoryRequestGroup request = new OZRepositoryRequestGroup();
        fillEssentialInformation(request, GroupAccess.GetGroupInfoListInGroup);
        request.GroupID = groupID;
        request.IsRecursive = isRecursive;
        return ((OZRepositoryResponseGroup)Process(request)).GroupInfos;
    }

    public IItemInfo[] GetItemInfoListInCategory(String categoryID, bool isRecursive)
    {
        OZRepositoryRequestItem request = new OZRepositoryRequestItem();
        fillEssentialInformation(request, ItemAccess.GetItemInfoListInCategory);
        // This is an item request keyed by category, unlike GetItemInfos, which sends a category
        // request.
        request.CategoryID = categoryID;
        request.IsRecursive = isRecursive;
        return ((OZRepositoryResponseItem)Process(request)).ItemInfos;
    }

    public bool ModifyCategoryDesc(String categoryID, String description)
    {
        OZRepositoryRequestCategory request = new OZRepositoryRequestCategory();
        fillEssentialInformation(request, CategoryAccess.ModifyCategoryDescription);
        request.CategoryID = categoryID;
        request.Description = description;
        // This is a category request with CategoryID and Description, under the
        // ModifyCategoryDescription code.
        return ((OZRepositoryResponseCategory)Process(request)).IsSuccessful;
    }

    public IGroupInfo[] GetAuthGroupInfoList(String groupID)
    {
        OZRepositoryRequestGroup request = new OZRepositoryRequestGroup();
        fillEssentialInformation(request, GroupAccess.GetAuthGroupInfoList);
        request.GroupID = groupID;
        // The groups come back in GroupInfos, the same field as GetSubGroupInfos.
        return ((OZRepositoryResponseGroup)Process(request)).GroupInfos;
    }

    public IHistoryInfo[] GetHistoryItemListByDatetime(String itemID)
    {
        OZRepositoryRequestItemHistory request = new OZRepositoryRequestItemHistory();
        fillEssentialInformation(request, HistoryAccess.GetHistoryInfosTime);
        request.ItemID = itemID;
        return ((OZRepositoryResponseItemHistory)Process(request)).HistoryInfos;
    }

    public Stream DistributeRepositoryByDatetime(String[] iIDs)
    {
        OZRepositoryRequestArchive request = new OZRepositoryRequestArchive();
        // DistributeItemsTime is a separate access code from DistributeItems, sent with the same
        // ItemIDs field.
        fillEssentialInformation(request, ArchiveAccess.DistributeItemsTime);
        request.ItemIDs = iIDs;
        return ((OZRepositoryResponseArchive)Process(request)).Stream;
    }

    public bool AddAdministrator(String userID)
    {
        OZRepositoryRequestUser request = new OZRepositoryRequestUser();
        // AddAdmin goes through the user request type. The outcome is read from IsSuccessful.
        fillEssentialInformation(request, UserAccess.AddAdmin);
        request.UserID = userID;

        return ((OZRepositoryResponseUser)Process(request)).IsSuccessful;
    }

    public bool RemoveAdministrator(String userID)
    {
        OZRepositoryRequestUser request = new OZRepositoryRequestUser();
        // RemoveAdmin goes through the user request type. The outcome is read from IsSuccessful.
        fillEssentialInformation(request, UserAccess.RemoveAdmin);
        request.UserID = userID;

        return ((OZRepositoryResponseUser)Process(request)).IsSuccessful;
    }

    #endregion
}
