/*
 * Declares the repository calls that scripts make, in groups: session and errors, categories and
 * items, item history, groups and users, permissions, and search. Implementations see only these
 * signatures, so any member added here must be added to each implementation as well.
 */
using System.IO;

using oz.framework.errorcode;
using oz.framework.repository;
using oz.framework.repositoryex;
using oz.framework.repositoryex.info;

/// <summary>
/// Repository operations offered to scripts (the "OZRepository" builtin). Implemented remotely by
/// RepositoryExAdapter and in-process by OZSEEpServer. Batch calls keep per-index errors for
/// GetLastErrorCode / GetLastErrorMessage.
/// </summary>
internal interface OZRepositoryInterface
{
	void Dispose(bool errorOccurred);
	OZErrorCode GetLastErrorCode(int index);
	string GetLastErrorMessage(int index);
	bool Login();
	bool Logout();

	string GetAccessibleCategory();
	ICategoryInfo[] GetCategoryInfos(string categoryID);
	IItemInfo[] GetItemInfos(string categoryID);
	bool HasItem(string itemID);
	/// <summary>
	/// Download is overloaded. This form takes many item IDs and returns an array of streams. The
	/// form that takes a version returns one stream for one item.
	/// </summary>
	Stream[] Download(string[] itemIDs);
	/// <summary>
	/// Upload and CheckIn take the same four kinds of argument in different orders. Upload puts
	/// items first, and CheckIn puts keepCheckOut first, so a call site must follow each signature
	/// and not be copied from the other.
	/// </summary>
	bool[] Upload(Stream[] items, string[] itemIDs, bool[] keepCheckOut, string comment);
	bool[] CheckIn(bool[] keepCheckOut, string[] itemIDs, Stream[] items, string comment);
	Stream[] CheckOut(string[] itemIDs, string[] checkOutFolders, bool[] download, string[] checkOutCmts);
	Stream[] UndoCheckOut(string[] itemIDs, bool[] download);
	string GetCheckOutFolder(string itemID);
	string GetCheckOutUserName(string itemID);
	bool AddCategory(string name, string parent, string comment);
	bool DeleteCategory(string categoryID, string comment);
	bool RenameCategory(string categoryID, string newCategoryName, string comment);
	bool DeleteItems(string[] itemIDs, string comment);
	bool RenameItem(string itemID, string newName, string comment);

	IHistoryInfo[] GetHistoryInfos(string itemID);
	bool RollBack(string itemID, int version, string comment);
	bool ClearHistory(string itemID, int version);
	/// <summary>
	/// This overload takes the same item ID and version pair as RollBack and ClearHistory above it.
	/// </summary>
	Stream Download(string itemID, int version);

	string GetGroupPath(string userID);
	IGroupInfo[] GetChildGroupInfos(string groupID);
	IGroupInfo GetGroupInfo(string groupID);
	IUserInfo[] GetUserInfos(string groupID);
	bool CreateGroup(string parent, string name, string description);
	bool DeleteGroup(string groupID);
	bool UpdateGroupName(string groupID, string newName);
	bool CreateUser(string groupID, string name, string password, string description);
	bool UpdateUserName(string userID, string newName);
	bool CheckPassword(string userID, string password);
	bool UpdatePassword(string userID, string previousPassword, string newPassword);
	bool UpdateUserDescription(string userID, string description);
	bool DeleteUser(string userID);
	bool AddGroupAdmin(string groupID, string userID);
	bool RemoveGroupAdmin(string groupID, string userID);

	IGroupInfo[] GetGroupInfosOfItem(string itemID, Authority permission);
	IUserInfo[] GetUserInfosOfItem(string itemID, Authority permission);
	IGroupInfo[] GetGroupInfosOfCategory(string categoryID, Authority permission);
	IUserInfo[] GetUserInfosOfCategory(string categoryID, Authority permission);
	/// <summary>
	/// GetAuthority and UpdateAuthority name both sides by a path string. OwnerType tells whether
	/// ownerPath names a group or a user.
	/// </summary>
	Authority GetAuthority(OwnerType owner, TargetType target, string ownerPath, string targetPath);
	bool UpdateAuthority(OwnerType owner, TargetType target, string ownerPath, string targetPath, Authority permission);

	/// <summary>
	/// The search dates are passed as plain strings, so nothing in this signature fixes their
	/// format.
	/// </summary>
	ISearchResult[] SearchItem(string categoryID, SearchOptions options, string searchText, string checkOutUser, string startDate, string endDate, string fileFilter);
}
