/*
 * Wraps a RepositoryExClient session in a disposable object and forwards each repository operation
 * on items, categories, users, groups, authorities and distribution to it, mostly one call per
 * method with the arguments unchanged. Both constructors open the client with the same fixed true
 * flag, and Dispose calls Logout, so a using block ends the session. The authority methods turn
 * the owner kind (user or group) and the target kind (item or category) into OwnerType and
 * TargetType arguments of one shared client call. DeleteCategories is the one method with its own
 * logic. It walks each category tree and deletes the items level by level before asking the client
 * to delete the categories.
 */
using System;
using RepositoryApi = RepositoryExClient;

namespace oz.framework.api
{
	public class RepositoryEx : System.IDisposable
	{
		/// <summary>
		/// Set only in the constructors and never replaced, so every call goes to the same client
		/// session, including Logout in Dispose.
		/// </summary>
		private RepositoryApi _api;

		/// <summary>
		/// Connects by URL. The fourth client argument is always true, and useUSL is passed through
		/// unchanged.
		/// </summary>
		public RepositoryEx(string url, string id, string password, bool useUSL)
		{
			_api = new RepositoryApi(url, id, password, true, useUSL);
		}

		/// <summary>
		/// Same as the URL form, but addressed by ip and port, with the same fixed true flag before
		/// useUSL.
		/// </summary>
		public RepositoryEx(string ip, int port, string id, string password, bool useUSL)
		{
			_api = new RepositoryApi(ip, port, id, password, true, useUSL);
		}

		/// <summary>
		/// Ends the session by calling Logout. Nothing guards against a second Dispose, so each
		/// call reaches Logout again.
		/// </summary>
		public void Dispose()
		{
			_api.Logout();
		}

		/// <summary>
		/// The index goes straight to the client, and the client decides which stored error it
		/// selects. GetLastErrorMessage below takes the same index.
		/// </summary>
		public oz.framework.errorcode.OZErrorCode GetLastErrorCode(int index)
		{
			return _api.GetLastErrorCode(index);
		}

		public System.String GetLastErrorMessage(int index)
		{
			return _api.GetLastErrorMessage(index);
		}

		public void Reload()
		{
			_api.ReloadRepository();
		}

		public void SetConfiguration(System.Collections.Specialized.NameValueCollection conf)
		{
			_api.SetConfiguration(conf);
		}

		public System.Collections.Specialized.NameValueCollection GetConfiguration()
		{
			return _api.GetConfiguration();
		}

		/// <summary>
		/// The parallel arrays are forwarded as they are, and their lengths are not checked here.
		/// One comment covers the whole batch.
		/// </summary>
		public string[] CreateItems(string[] itemNames, string[] descriptions, string[] categoryIDs, bool[] areCompressed, System.IO.Stream[] items, string comment)
		{
			return _api.CreateItems(itemNames, descriptions, categoryIDs, areCompressed, items, comment);
		}

		public string ModifyItemName(string itemID, string newItemName, string comment)
		{
			return _api.ModifyItemName(itemID, newItemName, comment);
		}

		/// <summary>
		/// Public batch delete by ID. The private overload further down builds path IDs and ends
		/// here with every toBeDestroyed flag set to true.
		/// </summary>
		public bool[] DeleteItems(string[] itemIDs, bool[] toBeDestroyed, string comment)
		{
			return _api.DeleteItems(itemIDs, toBeDestroyed, comment);
		}

		public bool[] UndeleteItems(string[] itemIDs, string comment)
		{
			return _api.UndeleteItems(itemIDs, comment);
		}

		public bool ModifyItemDescription(string itemID, System.String description)
		{
			return _api.ModifyItemDescription(itemID, description);
		}

		public oz.framework.repositoryex.info.IItemInfo GetItemInfo(string itemID)
		{
			return _api.GetItemInfo(itemID);
		}


		#region Common Item APIs
		public bool HasItem(string itemID)
		{
			return _api.HasItem(itemID);
		}

		public System.IO.Stream[] GetItems(string[] itemIDs, bool[] areCompressed, bool[] needObjStreams)
		{
			return _api.GetItems(itemIDs, areCompressed, needObjStreams);
		}

		/// <summary>
		/// Same as the three-array form, with modifiedTimes added and forwarded to the client's
		/// matching overload.
		/// </summary>
		public System.IO.Stream[] GetItems(string[] itemIDs, long[] modifiedTimes, bool[] areCompressed, bool[] needObjStreams)
		{
			return _api.GetItems(itemIDs, modifiedTimes, areCompressed, needObjStreams);
		}

		public System.IO.Stream[] CheckOut(string[] itemIDs, System.String[] checkOutFolders, long[] localFileTimes, bool[] areCompressed, System.String[] checkOutCmts)
		{
			return _api.CheckOut(itemIDs, checkOutFolders, localFileTimes, areCompressed, checkOutCmts);
		}

		/// <summary>
		/// This overload carries no timestamps. The CheckIn in the application region adds a
		/// datetimes array after keepCheckOut.
		/// </summary>
		public bool[] CheckIn(string[] itemIDs, bool[] areCompressed, System.IO.Stream[] items, System.String comment, bool[] keepCheckOut)
		{
			return _api.CheckIn(itemIDs, areCompressed, items, comment, keepCheckOut);
		}

		public System.IO.Stream[] UndoCheckOut(string[] itemIDs, bool[] replaceItems, bool[] areCompressed)
		{
			return _api.UndoCheckOut(itemIDs, replaceItems, areCompressed);
		}

		public bool[] IsCheckOutUser(string[] itemIDs)
		{
			return _api.IsCheckOutUser(itemIDs);
		}

		#region APIs for Item History
		/// <summary>
		/// The version number is forwarded unchanged. GetItem and RemoveHistory below take a
		/// version in the same way.
		/// </summary>
		public bool RollBack(string itemID, int version, System.String comment)
		{
			return _api.RollBack(itemID, version, comment);
		}

		public System.IO.Stream GetItem(string itemID, int version, bool isCompressed)
		{
			return _api.GetItem(itemID, version, isCompressed);
		}

		public oz.framework.repositoryex.info.IHistoryInfo[] GetHistoryInfos(string itemID)
		{
			return _api.GetHistoryInfos(itemID);
		}

		public oz.framework.repositoryex.info.IHistoryInfo[] GetDeletedItemHistoryInfos(string itemID)
		{
			return _api.GetDeletedItemHistoryInfos(itemID);
		}

		public bool RemoveHistory(string itemID, int version)
		{
			return _api.RemoveHistory(itemID, version);
		}
		#endregion
		#endregion


		#region Common Category API
		public bool TransferItems(string[] itemIDs, string targetCategoryID)
		{
			return _api.TransferItems(itemIDs, targetCategoryID);
		}

		public bool TransferCategory(string categoryID, string targetCategoryID)
		{
			return _api.TransferCategory(categoryID, targetCategoryID);
		}
		
		public string[] CreateCategories(string[] categoryNames, string[] parentCategoryIDs, string comment)
		{
			return _api.CreateCategories(categoryNames, parentCategoryIDs, comment);
		}

		public string ModifyCategoryName(string categoryID, string newCategoryName, string comment)
		{
			return _api.ModifyCategoryName(categoryID, newCategoryName, comment);
		}

		/// <summary>
		/// For each ID in order, this first deletes the items directly inside the category and then
		/// walks its subcategories through GetCategoryList. Only after every tree is handled does
		/// it ask the client to delete the categories, using the caller's toBeDestroyed and
		/// comment. The item deletions always use toBeDestroyed true and the fixed comment
		/// "comment", whatever the caller passed. Their result arrays are discarded, so the
		/// returned array reflects only the category call. A null categoryIDs throws at Length
		/// before anything is deleted.
		/// </summary>
		public bool[] DeleteCategories(string[] categoryIDs, bool[] toBeDestroyed, string comment)
		{
		// Example: for IDs {"/a","/b"}, the items of /a and of its whole subtree are deleted
		// first, then those of /b, and only then are both categories deleted in one client call.
		for(int i = 0; i < categoryIDs.Length; i++)
			{
				// The items directly in the category are removed here, because GetCategoryList
				// only handles the children at index 1 and above.
				DeleteItems(GetItemInfos(categoryIDs[i]), categoryIDs[i]);
				GetCategoryList(categoryIDs[i]);
			}

			return _api.DeleteCategories(categoryIDs, toBeDestroyed, comment);

		}
		/// <summary>
		/// Deletes rather than lists. It fetches only the direct subcategories of categoryName
		/// (isRecursive false), then for each one deletes its items and recurses into it, so the
		/// walk is depth first. After the first level, the argument is a path built from category
		/// names and used as a category ID.
		/// </summary>
		private void GetCategoryList(String categoryName)
		{
			// A null result throws at Length. An array with only the entry at index 0 skips the
			// loop, which ends the recursion at a leaf.
			oz.framework.repositoryex.info.ICategoryInfo[] iList = GetCategoryInfos(categoryName,false);
			String path;
           
			//index = 0 이 자기자신이므로 제외
			for (int j = 1; j < iList.Length; j++)
			{
				// Example: categoryName "/a" with a child named "b" gives MakeFilePath("/a/b").
				// That value is the category ID for both the item lookup and the next level of
				// recursion.
				path = oz.util.OZString.MakeFilePath(categoryName +"/"+ iList[j].Name);
				DeleteItems(GetItemInfos(path),path);
			
				// This check also stops a child whose built path equals its parent's, ignoring
				// case, from recursing into itself without end.
				if (!oz.util.OZString.EqualsIgnoreCase(categoryName,path)) // 자기자신이 아니면 다음하위를 진행
					GetCategoryList(path);
			}
		}

		/// <summary>
		/// Turns item infos into IDs by joining path and each item's Name through MakeFilePath. It
		/// marks every item for destruction and sends them as one batch through the public
		/// DeleteItems. An empty itemInfo still makes one call with empty arrays, and a null one
		/// throws at Length.
		/// </summary>
		private void DeleteItems(oz.framework.repositoryex.info.IItemInfo[] itemInfo,String path)
		{
			bool[] flag = new bool[itemInfo.Length];
			String[] iIDs = new String[itemInfo.Length];
			
			for (int i = 0; i < itemInfo.Length; i++)
			{
				// Example: path "/a/b" and an item named "r.ozr" give MakeFilePath("/a/b/r.ozr")
				// as that item's ID.
				iIDs[i] = oz.util.OZString.MakeFilePath(path+"/"+itemInfo[i].Name);
				flag[i] = true;
			}
			DeleteItems(iIDs, flag, "comment");
		}

		public bool[] UndeleteCategories(string[] categoryIDs, string comment)
		{
			return _api.UndeleteCategories(categoryIDs, comment);
		}

		// Category Lister
		public int GetItemCount(string categoryID)
		{
			return _api.GetItemCount(categoryID);
		}

		public oz.framework.repositoryex.info.IItemInfo[] GetItemInfos(string categoryID)
		{
			return _api.GetItemInfos(categoryID);
		}

		/// <summary>
		/// Non-recursive shortcut, equal to calling the two-argument form with isRecursive false.
		/// </summary>
		public oz.framework.repositoryex.info.ICategoryInfo[] GetCategoryInfos(string categoryID)
		{
			return _api.GetCategoryInfos(categoryID, false);
		}

		//  PathUtility.MakePath 로 category ID를 구성할 때 사용하시면 좋습니다.
		public oz.framework.repositoryex.info.ICategoryInfo[] GetCategoryInfos(string categoryID, bool isRecursive)
		{
			return _api.GetCategoryInfos(categoryID, isRecursive);
		}

		public string GetCategoryID(string itemID)
		{
			return _api.GetCategoryID(itemID);
		}

		public oz.framework.repositoryex.info.ICategoryInfo GetCategoryInfo(string categoryID)
		{
			return _api.GetCategoryInfo(categoryID);
		}

		public oz.framework.repositoryex.info.IItemInfo[] GetDeletedItemInfos(string categoryID)
		{
			return _api.GetDeletedItemInfos(categoryID);
		}

		/// <summary>
		/// The dates are passed as strings without any parsing here. The options, fileFilter and
		/// criteria also go to the client unchanged.
		/// </summary>
		public oz.framework.repositoryex.info.ISearchResult[] SearchItem(string categoryID, string checkOutUser, string startDate, string endDate, oz.framework.repositoryex.SearchOptions options, string fileFilter, string criteria)
		{
			return _api.SearchItem(categoryID, checkOutUser, startDate, endDate, options, fileFilter, criteria);
		}
		#endregion


		#region Common User API
		/// <summary>
		/// Creates a user without a group argument. The four-argument CreateUser in the group
		/// region adds groupID.
		/// </summary>
		public System.String CreateUser(System.String userName, System.String password, System.String description)
		{
			return _api.CreateUser(userName, password, description);
		}

		public System.String ModifyUserName(System.String userID, System.String userName)
		{
			return _api.ModifyUserName(userID, userName);
		}

		/// <summary>
		/// The old and new passwords are forwarded as given. Whether the old one must match is
		/// decided by the client.
		/// </summary>
		public bool ModifyUserPassword(System.String userID, System.String oldPwd, System.String newPwd)
		{
			return _api.ModifyUserPassword(userID, oldPwd, newPwd);
		}

		public bool ModifyUserDescription(System.String userID, System.String description)
		{
			return _api.ModifyUserDescription(userID, description);
		}

		public bool DeleteUser(System.String userID)
		{
			return _api.DeleteUser(userID);
		}

		public oz.framework.repositoryex.info.IUserInfo GetUserInfo(System.String userID) //Admin
		{
			return _api.GetUserInfo(userID);
		}


		public bool CheckPassword(System.String userID, System.String password)
		{
			return _api.CheckPassword(userID, password);
		}

		public oz.framework.repositoryex.info.IUserInfo[] GetUserInfos()
		{
			return _api.GetUserInfos();
		}

		/// <summary>
		/// Returns nothing. Unlike most methods here, there is no success flag to check.
		/// EnableLogin below is the same.
		/// </summary>
		public void DisableLogin(System.String userID)
		{
			_api.DisableLogin(userID);
		}

		public void EnableLogin(System.String userID)
		{
			_api.EnableLogin(userID);
		}

		public bool IsLoginEnabled(System.String userID)
		{
			return _api.IsLoginEnabled(userID);
		}
		#endregion


		#region Common Group & User
		public string CreateGroup(string groupName, string parentGroupID, string description)
		{
			return _api.CreateGroup(groupName, parentGroupID, description);
		}

		public string ModifyGroupName(string groupID, string groupName)
		{
			return _api.ModifyGroupName(groupID, groupName);
		}

		public bool ModifyGroupDescription(string groupID, string description)
		{
			//Admin
			return _api.ModifyGroupDescription(groupID, description);
		}

		public bool DeleteGroup(string groupID)
		{
			return _api.DeleteGroup(groupID);
		}

		public string CreateUser(string userName, string password, string groupID, string description)
		{
			return _api.CreateUser(userName, password, groupID, description);
		}

		/// <summary>
		/// Moves a user to newGroupID. TransferGroup below moves a whole group under targetGroupID
		/// in the same way.
		/// </summary>
		public bool TransferUser(string userID, string newGroupID)
		{
			return _api.TransferUser(userID, newGroupID);
		}

		public bool TransferGroup(string groupID, string targetGroupID)
		{
			return _api.TransferGroup(groupID, targetGroupID);
		}

		public oz.framework.repositoryex.info.IUserInfo[] GetUserInfos(string groupID)
		{
			return _api.GetUserInfos(groupID);
		}

		public oz.framework.repositoryex.info.IGroupInfo GetGroupInfo(string groupID)
		{
			//Admin
			return _api.GetGroupInfo(groupID);
		}

		public oz.framework.repositoryex.info.IGroupInfo[] GetSubGroupInfos(string groupID)
		{
			return _api.GetSubGroupInfos(groupID);
		}

		public oz.framework.repositoryex.info.IGroupInfo GetParentGroupInfo(string groupID)
		{
			return _api.GetParentGroupInfo(groupID);
		}

		public string GetGroupID(string userID)
		{
			return _api.GetGroupID(userID);
		}
		#endregion


		#region Common Administration
		public bool AddGroupAdministrator(string userID, string groupID)
		{
			return _api.AddGroupAdministrator(userID, groupID);
		}

		public bool RemoveGroupAdministrator(string userID, string groupID)
		{
			return _api.RemoveGroupAdministrator(userID, groupID);
		}

		public bool IsGroupAdministrator(string userID, string groupID)
		{
			return _api.IsGroupAdministrator(userID, groupID);
		}

		/// <summary>
		/// Forwards to the client's GetAdministrators. The method name differs, but groupID is
		/// passed unchanged.
		/// </summary>
		public oz.framework.repositoryex.info.IUserInfo[] GetGroupAdministrators(string groupID)
		{
			return _api.GetAdministrators(groupID);
		}

		/// <summary>
		/// Checks without a group argument, unlike IsGroupAdministrator above.
		/// </summary>
		public bool IsAdministrator(string userID)
		{
			return _api.IsAdministrator(userID);
		}
		#endregion


		#region Common Directery Service
		/// <summary>
		/// Returns the client's stream for the category. isRecursive is forwarded to say whether
		/// subcategories are included.
		/// </summary>
		public System.IO.Stream Distribute(string categoryID, bool isRecursive)
		{
			return _api.Distribute(categoryID, isRecursive);
		}

		public bool Upload(string categoryID, System.IO.Stream @in)
		{
			return _api.Upload(categoryID, @in);
		}
		#endregion


		#region Common Authority API
		/// <summary>
		/// Each of the four Modify methods calls one client method. They differ only in the fixed
		/// OwnerType (User or Group) and TargetType (Item or Category). The first ID is the owner
		/// and the second is the target.
		/// </summary>
		public bool ModifyUserAuthorityToItem(string userID, string itemID, oz.framework.repository.Authority permission)
		{
			return _api.ModifyAuthority(OwnerType.User, TargetType.Item, userID, itemID, permission);
		}

		public bool ModifyUserAuthorityToCategory(string userID, string categoryID, oz.framework.repository.Authority permission)
		{
			return _api.ModifyAuthority(OwnerType.User, TargetType.Category, userID, categoryID, permission);
		}

		public bool ModifyGroupAuthorityToItem(string groupID, string itemID, oz.framework.repository.Authority permission)
		{
			return _api.ModifyAuthority(OwnerType.Group, TargetType.Item, groupID, itemID, permission);
		}

		public bool ModifyGroupAuthorityToCategory(string groupID, string categoryID, oz.framework.repository.Authority permission)
		{
			return _api.ModifyAuthority(OwnerType.Group, TargetType.Category, groupID, categoryID, permission);
		}

		/// <summary>
		/// The Get counterparts of the four Modify methods, using the same fixed OwnerType and
		/// TargetType pairing and the same owner-then-target order of IDs.
		/// </summary>
		public oz.framework.repository.Authority GetUserAuthorityToItem(string userID, string itemID)
		{
			return _api.GetAuthority(OwnerType.User, TargetType.Item, userID, itemID);
		}

		public oz.framework.repository.Authority GetUserAuthorityToCategory(string userID, string categoryID)
		{
			return _api.GetAuthority(OwnerType.User, TargetType.Category, userID, categoryID);
		}

		public oz.framework.repository.Authority GetGroupAuthorityToItem(string groupID, string itemID)
		{
			return _api.GetAuthority(OwnerType.Group, TargetType.Item, groupID, itemID);
		}

		public oz.framework.repository.Authority GetGroupAuthorityToCategory(string groupID, string categoryID)
		{
			return _api.GetAuthority(OwnerType.Group, TargetType.Category, groupID, categoryID);
		}

		/// <summary>
		/// The target kind is fixed to Item and the permission is passed through. The Category
		/// variant and the user variants below differ only in TargetType or in the client method
		/// called.
		/// </summary>
		public oz.framework.repositoryex.info.IGroupInfo[] GetGroupInfosOfItem(string itemID, oz.framework.repository.Authority permission)
		{
			return _api.GetGroupInfos(TargetType.Item, itemID, permission);
		}

		public oz.framework.repositoryex.info.IGroupInfo[] GetGroupInfosOfCategory(string categoryID, oz.framework.repository.Authority permission)
		{
			return _api.GetGroupInfos(TargetType.Category, categoryID, permission);
		}

		public oz.framework.repositoryex.info.IUserInfo[] GetUserInfosOfItem(string itemID, oz.framework.repository.Authority permission)
		{
			return _api.GetUserInfos(TargetType.Item, itemID, permission);
		}

		public oz.framework.repositoryex.info.IUserInfo[] GetUserInfosOfCategory(string categoryID, oz.framework.repository.Authority permission)
		{
			return _api.GetUserInfos(TargetType.Category, categoryID, permission);
		}

		/// <summary>
		/// Here the owner kind is fixed while the category stays a parameter. The Group variant and
		/// the two item variants below follow the same pattern.
		/// </summary>
		public oz.framework.repositoryex.info.ICategoryInfo[] GetCategoryInfosOfUser(string userID, string categoryID, oz.framework.repository.Authority permission)
		{
			return _api.GetCategoryInfos(OwnerType.User, userID, categoryID, permission);
		}

		public oz.framework.repositoryex.info.ICategoryInfo[] GetCategoryInfosOfGroup(string groupID, string categoryID, oz.framework.repository.Authority permission)
		{
			return _api.GetCategoryInfos(OwnerType.Group, groupID, categoryID, permission);
		}

		public oz.framework.repositoryex.info.IItemInfo[] GetItemInfosOfUser(string userID, string categoryID, oz.framework.repository.Authority permission)
		{
			return _api.GetItemInfos(OwnerType.User, userID, categoryID, permission);
		}

		public oz.framework.repositoryex.info.IItemInfo[] GetItemInfosOfGroup(string groupID, string categoryID, oz.framework.repository.Authority permission)
		{
			return _api.GetItemInfos(OwnerType.Group, groupID, categoryID, permission);
		}

		#endregion


		#region 어플리케이션 별로 제공하는 기능
		
		/// <param name="alias">타겟 Repository을 구분시키는 Repository 별칭</param>
		/// <param name="iIDs"> 사용자에게 전송을 하고자하는 item id 배열</param>
		/// <param name="comment">저장연동 시 사용된 코멘트</param>
		/// <param name="errorMsg">실패시에 저장연동 실패 메세지</param>
		public int	SetUserDefinedResourceSync(string alias, string[] iIDs, string comment, string[] errorMsg)
		{
			return _api.SetUserDefinedResourceSync(alias, iIDs, comment, errorMsg);
		}

		/// <summary>
		/// DistributeUserDefinedRepository
		/// </summary>
		public System.IO.Stream DistributeRepository(string [] iIDs)
		{
			return _api.DistributeRepository(iIDs);
		}

		/// <summary>
		/// 관리화면 IMC 이력의 편집화면에서 코멘트를 수정하기 위해 사용됨.
		/// </summary>
		public bool ModifyHistoryItemComment(string itemID, int itemVersion, string comment)
		{
			return _api.ModifyHistoryItemComment(itemID, itemVersion, comment);
		}

		/// <summary>
		/// 외부저장연동 시 내보내기 항목의 타임스탬프를 동일하게 유지하게 하기 위해 사용됨.
		/// </summary>
		public string[] CreateItem(string[] itemNames, string[] descriptions, string[] categoryIDs, bool[] isCompressed, System.IO.Stream[] items, string comment, long[] createdTimes)
		{
			return _api.CreateItem(itemNames, descriptions, categoryIDs, isCompressed, items, comment, createdTimes);
		}

		/// <summary>
		/// 외부저장연동 시 내보내기 항목의 타입스탬프를 동일하게 유지하게 하기 위해 사용됨.
		/// </summary>
		public bool ModifyItemDatetime(string itemID, long datetime)
		{
			return _api.ModifyItemDatetime(itemID, datetime);
		}

		/// <summary>
		/// 외부저장연동 시 내보내기 항목의 타임스탬프를 동일하게 유지하게 하기 위해 사용됨.
		/// </summary>
		public bool[] CheckIn(string[] itemIDs, bool[] isCompressed, System.IO.Stream[] items, string comment, bool[] keepCheckOut, long[] datetimes)
		{
			return _api.CheckIn(itemIDs, isCompressed, items, comment, keepCheckOut, datetimes);
		}

		/// <summary>
		/// 주어진 시간 이하에서 가장 최신버전의 이력을 반환함. 주어진 시간 이하의 버전이 없는 경우에는 해당 문서의 최초버전을 반환함.
		/// </summary>
		public System.IO.Stream GetHistoryItemByDatetime(string itemID, long datetime, bool isCompressed, bool isObjStream)
		{
			return _api.GetHistoryItemByDatetime(itemID, datetime, isCompressed, isObjStream);
		}

		/// <summary>
		/// 외부저장연동 시 내보내기 항목의 타임스탬프를 동일하게 유지하게 하기 위해 사용됨.
		/// </summary>
		public bool ModifyHistoryItemDatetime(string itemID, int itemVersion, long datetime)
		{
			return _api.ModifyHistoryItemDatetime(itemID, itemVersion, datetime);
		}

		/// <summary>
		/// 주어진 아이템들에 대한 업무용 정보를 암호화한다.
		/// </summary>
		public oz.util.OZAttributeList EncryptFile(string[] itemIDs)
		{
			return _api.EncryptFile(itemIDs);
		}

		/// <summary>
		/// 해당 카테고리 하위의 모든 아이템에 대한 업무용 정보를 암호화한다.
		/// </summary>
		public oz.util.OZAttributeList EncryptFile(string categoryID, bool isRecursive)
		{
			return _api.EncryptFile(categoryID, isRecursive);
		}

		/// <summary>
		/// 주어진 아이템들에 대한 업무용 정보를 복호화한다.
		/// </summary>
		public oz.util.OZAttributeList DecryptFile(string[] itemIDs)
		{
			return _api.DecryptFile(itemIDs);
		}

		/// <summary>
		/// 해당 카테고리 하위의 모든 아이템에 대한 업무용 정보를 복호화한다.
		/// </summary>
		public oz.util.OZAttributeList DecryptFile(string categoryID, bool isRecursive)
		{
			return _api.DecryptFile(categoryID, isRecursive);
		}

		/// <summary>
		/// 주어진 그룹 ID의 하위사용자들의 정보를 리턴한다. 단 isRecursive가 false인 경우엔 바로 아래에 있는 사용자의 정보만 리턴하고, 
		/// true인 경우는 그것의 하위 그룹들에 속한 사용자 정보도 리턴한다.
		/// </summary>
		public oz.framework.repositoryex.info.IUserInfo[] GetUserInfoListInGroup(string groupID, bool isRecursive)
		{
			// isRecursive is forwarded unchanged. GetGroupInfoListInGroup and
			// GetItemInfoListInCategory below use the same flag the same way.
			return _api.GetUserInfoListInGroup(groupID, isRecursive);
		}

		/// <summary>
		/// 주어진 그룹 ID의 하위그룹들의 정보를 리턴한다. 단, isRecursive가 false인 경우엔 바로 이전에 있는 그룹의 정보만 리턴하고,
		/// true인 경우는 그것의 하위 그룹들의 그룹의 정보도 리턴한다.
		/// </summary>
		public oz.framework.repositoryex.info.IGroupInfo[] GetGroupInfoListInGroup(string groupID, bool isRecursive)
		{
			return _api.GetGroupInfoListInGroup(groupID, isRecursive);
		}

		/// <summary>
		/// 주어진 카테고리 ID의 하위아이템들의 정보를 리턴한다. 단, isRecursive가 false인 경우엔 바로 아래에 있는 항모그이 정보만 리턴하고,
		/// true인 경우는 그것의 하위 카테고리들에 속한 항목 정보도 리턴한다.
		/// </summary>
		public oz.framework.repositoryex.info.IItemInfo[] GetItemInfoListInCategory(string categoryID, bool isRecursive)
		{
			return _api.GetItemInfoListInCategory(categoryID, isRecursive);
		}

		/// <summary>
		/// 카테고리 정보 수정. ImageConnect에서 사용됨
		/// </summary>
		public bool ModifyCategoryDesc(string categoryID, string description)
		{
			return _api.ModifyCategoryDesc(categoryID, description);
		}

		/// <summary>
		/// 해당항목의 정보를 표시하거나 수정할 때에, 해당 항목의 전체 히스토리 목록을 타임스탬프와 함께 보여줄 때 사용됨.
		/// </summary>
		public oz.framework.repositoryex.info.IHistoryInfo[] GetHistoryItemListByDatetime(string iID)
		{
			return _api.GetHistoryItemListByDatetime(iID);
		}

		/// <summary>
		/// 외부저장연동 시 내보내기 항목을 타임스탬프로 필터링 할 수 있게 하기 위해 사용됨. ImageConnect에서 사용됨
		/// </summary>
		public System.IO.Stream DistributeRepositoryByDatetime(string[] iIDs)
		{
			return _api.DistributeRepositoryByDatetime(iIDs);
		}

		/// <summary>
		/// 수퍼 어드민등록
		/// </summary>
		public bool AddAdministrator(string userID)
		{
			return _api.AddAdministrator(userID);
		}

		/// <summary>
		/// 수퍼 어드민권한 회수
		/// </summary>
		public bool RemoveAdministrator(string userID)
		{
			return _api.RemoveAdministrator(userID);
		}
		#endregion
	}
}
