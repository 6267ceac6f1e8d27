/*
 * Adapts a RepositoryExClient to the OZRepositoryInterface contract by forwarding each interface
 * call to a single client call. Along the way it reorders arguments and fills client parameters
 * the interface does not carry with null or false. Client calls that answer with a new or changed
 * identifier string become booleans, true only when that string is neither null nor empty.
 * Single-target category operations wrap their argument in a one-element array for the batch
 * client call and read back element zero. Every forwarding method goes through the one client
 * field, which Dispose clears.
 */
using System.IO;
using oz.framework.errorcode;
using oz.framework.exUtil;
using oz.framework.log;
using oz.framework.repository;
using oz.framework.repositoryex;
using oz.framework.repositoryex.info;
using oz.util;

class RepositoryExAdapter : OZRepositoryInterface
{
    /// <summary>
    /// Built by either constructor and read by every forwarding method. After Dispose sets it to
    /// null, any further call dereferences null and throws NullReferenceException.
    /// </summary>
    private RepositoryExClient client;
    private string userName;
    private string password;

    /// <summary>
    /// Passes a fixed false ahead of useUSL, the same value the ip/port constructor passes, so the
    /// two constructors differ only in how the server address is given.
    /// </summary>
    public RepositoryExAdapter(string url, string userName, string password, bool useUSL)
    {
        this.client = new RepositoryExClient(url, userName, password, false, useUSL);
        this.userName = userName;
        this.password = password;
    }

    public RepositoryExAdapter(string ip, int port, string userName, string password, bool useUSL)
    {
        this.client = new RepositoryExClient(ip, port, userName, password, false, useUSL);
        this.userName = userName;
        this.password = password;
    }

    #region implement OZRepositoryInterface
    /// <summary>
    /// errorOccurred is ignored, and the client is released by dropping the reference alone, so the
    /// same path runs whether or not an error happened.
    /// </summary>
    public void Dispose(bool errorOccurred)
    {
        this.client = null;
    }

    /// <summary>
    /// Returns one fixed code for every index. Together with the null from GetLastErrorMessage,
    /// callers get no per-call error detail from this adapter.
    /// </summary>
    public OZErrorCode GetLastErrorCode(int index)
    {
        return OZErrorCode.MNGR_REPOSITORY_XXX;
    }

    public string GetLastErrorMessage(int index)
    {
        return null;
    }

    public bool Login()
    {
        return this.client.Login();
    }

    /// <summary>
    /// Reports true whatever happens during the client's Logout, because its outcome is not used.
    /// </summary>
    public bool Logout()
    {
        this.client.Logout();
        return true;
    }

    /// <summary>
    /// The root "/" is returned for every caller without asking the client.
    /// </summary>
    public string GetAccessibleCategory()
    {
        return "/";
    }

    public ICategoryInfo[] GetCategoryInfos(string categoryID)
    {
        return this.client.GetCategoryInfos(categoryID, false);
    }

    public IItemInfo[] GetItemInfos(string categoryID)
    {
        return this.client.GetItemInfos(categoryID);
    }

    public bool HasItem(string itemID)
    {
        return this.client.HasItem(itemID);
    }

    /// <summary>
    /// Passes null for both flag arrays of the batch GetItems call.
    /// </summary>
    public System.IO.Stream[] Download(string[] itemIDs)
    {
        return this.client.GetItems(itemIDs, (bool[])null, (bool[])null);
    }

    /// <summary>
    /// An upload is a check-in. The arguments are reordered to CheckIn's signature, with
    /// keepCheckOut first.
    /// </summary>
    public bool[] Upload(System.IO.Stream[] items, string[] itemIDs, bool[] keepCheckOut, string comment)
    {
        return this.CheckIn(keepCheckOut, itemIDs, items, comment);
    }

    public bool[] CheckIn(bool[] keepCheckOut, string[] itemIDs, System.IO.Stream[] items, string comment)
    {
        // The second client argument is null, and keepCheckOut moves to the last position.
        return this.client.CheckIn(itemIDs, (bool[])null, items, comment, keepCheckOut);
    }

    public System.IO.Stream[] CheckOut(string[] itemIDs, string[] checkoutFolders, bool[] download, string[] checkOutCmts)
    {
        return this.client.CheckOut(itemIDs, checkoutFolders, null, null, checkOutCmts);
    }

    public System.IO.Stream[] UndoCheckOut(string[] itemIDs, bool[] download)
    {
        return this.client.UndoCheckOut(itemIDs, download, null);
    }

    public string GetCheckOutFolder(string itemID)
    {
        return this.client.GetItemInfo(itemID).CheckOutLocalPath;
    }

    public string GetCheckOutUserName(string itemID)
    {
        return this.client.GetItemInfo(itemID).CheckOutUser;
    }

    /// <summary>
    /// Uses the batch create with one name and one parent. The result is true when the first
    /// returned ID is a non-empty string, and false when it is null or "".
    /// </summary>
    public bool AddCategory(string name, string parent, string comment)
    {
        return !OZString.IsNullOrEmpty(this.client.CreateCategories(new string[] { name }, new string[] { parent }, comment)[0]);
    }

    public bool DeleteCategory(string categoryID, string comment)
    {
        // Wraps the single categoryID in an array and returns the client's result for that one
        // entry.
        return this.client.DeleteCategories(new string[] { categoryID }, null, comment)[0];
    }

    public bool RenameCategory(string categoryID, string newCategoryName, string comment)
    {
        // Success is judged by the returned string, the same test AddCategory uses.
        return !OZString.IsNullOrEmpty(this.client.ModifyCategoryName(categoryID, newCategoryName, comment));
    }

    public bool DeleteItems(string[] itemIDs, string comment)
    {
        return this.client.DeleteItems(itemIDs, null, comment)[0];
    }

    public bool RenameItem(string itemID, string newName, string comment)
    {
        return !OZString.IsNullOrEmpty(this.client.ModifyItemName(itemID, newName, comment));
    }

    public IHistoryInfo[] GetHistoryInfos(string itemID)
    {
        return this.client.GetHistoryInfos(itemID);
    }

    public bool RollBack(string itemID, int version, string comment)
    {
        return this.client.RollBack(itemID, version, null);
    }

    public bool ClearHistory(string itemID, int version)
    {
        return this.client.RemoveHistory(itemID, version);
    }

    /// <summary>
    /// Fetches one stored version of an item. The third client argument is fixed to false.
    /// </summary>
    public System.IO.Stream Download(string itemID, int version)
    {
        return this.client.GetItem(itemID, version, false);
    }

    public string GetGroupPath(string userID)
    {
        return this.client.GetGroupID(userID);
    }

    public IGroupInfo[] GetChildGroupInfos(string groupID)
    {
        return this.client.GetSubGroupInfos(groupID);
    }

    public IGroupInfo GetGroupInfo(string groupID)
    {
        return this.client.GetGroupInfo(groupID);
    }

    public IUserInfo[] GetUserInfos(string groupID)
    {
        return this.client.GetUserInfos(groupID);
    }

    /// <summary>
    /// The client takes name before parent, the reverse of this interface, so the arguments are
    /// swapped here.
    /// </summary>
    public bool CreateGroup(string parent, string name, string description)
    {
        return !OZString.IsNullOrEmpty(this.client.CreateGroup(name, parent, description));
    }

    public bool DeleteGroup(string groupID)
    {
        return this.client.DeleteGroup(groupID);
    }

    public bool UpdateGroupName(string groupID, string newName)
    {
        return !OZString.IsNullOrEmpty(this.client.ModifyGroupName(groupID, newName));
    }

    /// <summary>
    /// The interface's groupID, name, password order becomes name, password, groupID for the
    /// client.
    /// </summary>
    public bool CreateUser(string groupID, string name, string password, string description)
    {
        return !OZString.IsNullOrEmpty(this.client.CreateUser(name, password, groupID, description));
    }

    public bool UpdateUserName(string userID, string newName)
    {
        return !OZString.IsNullOrEmpty(this.client.ModifyUserName(userID, newName));
    }

    public bool CheckPassword(string userID, string password)
    {
        return this.client.CheckPassword(userID, password);
    }

    public bool UpdatePassword(string userID, string previousPassword, string newPassword)
    {
        return this.client.ModifyUserPassword(userID, previousPassword, newPassword);
    }

    public bool UpdateUserDescription(string userID, string description)
    {
        return this.client.ModifyUserDescription(userID, description);
    }

    public bool DeleteUser(string userID)
    {
        return this.client.DeleteUser(userID);
    }

    /// <summary>
    /// The client expects userID before groupID, so both admin methods swap the pair.
    /// </summary>
    public bool AddGroupAdmin(string groupID, string userID)
    {
        return this.client.AddGroupAdministrator(userID, groupID);
    }

    public bool RemoveGroupAdmin(string groupID, string userID)
    {
        return this.client.RemoveGroupAdministrator(userID, groupID);
    }

    /// <summary>
    /// The four item and category lookups share two client calls and differ only in the TargetType
    /// passed.
    /// </summary>
    public IGroupInfo[] GetGroupInfosOfItem(string itemID, Authority permission)
    {
        return this.client.GetGroupInfos(TargetType.Item, itemID, permission);
    }

    public IUserInfo[] GetUserInfosOfItem(string itemID, Authority permission)
    {
        return this.client.GetUserInfos(TargetType.Item, itemID, permission);
    }

    public IGroupInfo[] GetGroupInfosOfCategory(string categoryID, Authority permission)
    {
        return this.client.GetGroupInfos(TargetType.Category, categoryID, permission);
    }

    public IUserInfo[] GetUserInfosOfCategory(string categoryID, Authority permission)
    {
        return this.client.GetUserInfos(TargetType.Category, categoryID, permission);
    }

    public Authority GetAuthority(OwnerType owner, TargetType target, string ownerPath, string targetPath)
    {
        return this.client.GetAuthority(owner, target, ownerPath, targetPath);
    }

    public bool UpdateAuthority(OwnerType owner, TargetType target, string ownerPath, string targetPath, Authority permission)
    {
        return this.client.ModifyAuthority(owner, target, ownerPath, targetPath, permission);
    }

    /// <summary>
    /// The client's order is categoryID, checkOutUser, startDate, endDate, options, fileFilter,
    /// searchText, so options and searchText move toward the end.
    /// </summary>
    public ISearchResult[] SearchItem(string categoryID, SearchOptions options, string searchText, string checkOutUser, string startDate, string endDate, string fileFilter)
    {
        return this.client.SearchItem(categoryID, checkOutUser, startDate, endDate, options, fileFilter, searchText);
    }
    #endregion

}
