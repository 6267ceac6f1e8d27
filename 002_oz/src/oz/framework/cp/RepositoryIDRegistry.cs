/*
 * Gives int IDs to the string IDs of users, items, groups and categories so they can travel in
 * messages that carry ints, and converts repository info objects into message objects using those
 * ints. Each kind keeps a pair of static hashtables, string to int and int to string, and
 * registerID, updateID and removeID change both together. The Get*ID methods read the
 * int-to-string side and throw RepositoryException when an int is unknown. An int starts as the
 * string's hash code and is moved by findIdenticalKey when another string already holds it. The
 * tables live only in process memory, so ints issued before a restart are not found afterwards,
 * which is what the lookup error messages say.
 */
using System;
using OZRepository = zWjZ;

namespace oz.framework.cp
{
    internal sealed class RepositoryIDRegistry
    {
        #region private
        /// <summary>
        /// Shared by every caller in the process; an int that has been handed out stays mapped
        /// until RemoveUserID or UpdateUserID changes it.
        /// </summary>
        private static System.Collections.IDictionary userIntToStr = new System.Collections.Hashtable();
        #endregion

        #region user
        internal static string GetUserID(int userID)
        {
            // Checking first turns an unknown int into a RepositoryException with
            // USR_SPL_CANNOT_GET_USER_ID instead of a null result from the indexer.
            if (!userIntToStr.Contains(userID))
            {
                int code = (int)oz.framework.errorcode.OZErrorCode.USR_SPL_CANNOT_GET_USER_ID;
                throw new RepositoryException((oz.framework.errorcode.OZErrorCode)code, "Cannot find user id of " + userID + System.Environment.NewLine + "May caused by server restart. Reconnect to repository please. ");
            }

            return userIntToStr[userID] as string;
        }

        private static System.Collections.IDictionary userStrToInt = new System.Collections.Hashtable();
        /// <summary>
        /// Returns the existing int when userID is already registered. A second administrator that
        /// starts at the same fixed value is moved to the next free probe.
        /// </summary>
        internal static int RegisterUserID(object session, string userID)
        {
            // Administrators start from the fixed OZUserID.Administrator value instead of a hash,
            // so clients can recognize them by ID.
            if (zWjZ.Repository2.User.IsAdministrator(session, userID))
            {
                return registerID(userStrToInt, userIntToStr, userID, (int)oz.framework.cp.io.OZUserID.Administrator);
            }

            return registerID(userStrToInt, userIntToStr, userID, userID.GetHashCode());
        }

        /// <summary>
        /// The int stays the same and now maps to newID, so clients holding the old int see the
        /// renamed user.
        /// </summary>
        internal static void UpdateUserID(string prevID, string newID)
        {
            updateID(userStrToInt, userIntToStr, prevID, newID);
        }

        internal static void RemoveUserID(int userID)
        {
            removeID(userStrToInt, userIntToStr, userID);
        }
        #endregion

        #region item
        internal static string GetItemID(int itemID)
        {
            if (!itemIntToStr.Contains(itemID))
            {
                int code = (int)oz.framework.errorcode.OZErrorCode.SPL_CANNOT_GET_ITEM_ID;
                throw new RepositoryException((oz.framework.errorcode.OZErrorCode)code, "Cannot find item id of " + itemID + System.Environment.NewLine + "May caused by server restart. Reconnect to repository please. ");
            }

            return itemIntToStr[itemID] as string;
        }

        private static System.Collections.IDictionary itemStrToInt = new System.Collections.Hashtable();
        private static System.Collections.IDictionary itemIntToStr = new System.Collections.Hashtable();
        /// <summary>
        /// Registering the same string again returns the same int.
        /// </summary>
        internal static int RegisterItemID(string itemID)
        {
            return registerID(itemStrToInt, itemIntToStr, itemID, itemID.GetHashCode());
        }

        internal static void UpdateItemID(string prevID, string newID)
        {
            updateID(itemStrToInt, itemIntToStr, prevID, newID);
        }

        internal static void RemoveItemID(int itemID)
        {
            removeID(itemStrToInt, itemIntToStr, itemID);
        }
        #endregion

        #region group
        /// <summary>
        /// Int 0 stands for the root group "/", so "/" is registered on demand before the lookup;
        /// any other int must already have been registered through RegisterGroupID or a Convert
        /// call.
        /// </summary>
        internal static string GetGroupID(int groupID)
        {
            if (groupID == 0)
            {
                RegisterGroupID("/");
            }

            if (!groupIntToStr.Contains(groupID))
            {
                int code = (int)oz.framework.errorcode.OZErrorCode.USR_SPL_CANNOT_GET_GROUP_ID;
                throw new RepositoryException((oz.framework.errorcode.OZErrorCode)code, "Cannot find group id of " + groupID + System.Environment.NewLine + "User may removed from this group" + System.Environment.NewLine + "May caused by server restart. Reconnect to repository please. ");
            }

            return groupIntToStr[groupID] as string;
        }

        private static System.Collections.IDictionary groupStrToInt = new System.Collections.Hashtable();
        private static System.Collections.IDictionary groupIntToStr = new System.Collections.Hashtable();
        internal static int RegisterGroupID(string groupID)
        {
            // The root "/" starts at 0 instead of its hash code, matching GetGroupID.
            return registerID(groupStrToInt, groupIntToStr, groupID, "/".Equals(groupID) ? 0 : groupID.GetHashCode());
        }

        internal static void UpdateGroupID(string prevID, string newID)
        {
            updateID(groupStrToInt, groupIntToStr, prevID, newID);
        }

        internal static void RemoveGroupID(int groupID)
        {
            removeID(groupStrToInt, groupIntToStr, groupID);
        }
        #endregion

        #region category
        /// <summary>
        /// Int 0 is answered as the root "/" without touching the tables, so the root category
        /// never has to be registered for lookup.
        /// </summary>
        internal static string GetCategoryID(int categoryID)
        {
            if (categoryID == 0)
            {
                return "/";
            }

            if (!categoryIntToStr.Contains(categoryID))
            {
                int code = (int)oz.framework.errorcode.OZErrorCode.MDUL_RPST_CANNOT_GET_CATEGORY_ID;
                throw new RepositoryException((oz.framework.errorcode.OZErrorCode)code, "Cannot find category id of " + categoryID + System.Environment.NewLine + "May caused by server restart. Reconnect to repository please. ");
            }

            return categoryIntToStr[categoryID] as string;
        }

        private static System.Collections.IDictionary categoryStrToInt = new System.Collections.Hashtable();
        private static System.Collections.IDictionary categoryIntToStr = new System.Collections.Hashtable();
        internal static int RegisterCategoryID(string categoryID)
        {
            return registerID(categoryStrToInt, categoryIntToStr, categoryID, "/".Equals(categoryID) ? 0 : categoryID.GetHashCode());
        }

        internal static void UpdateCategoryID(string prevID, string newID)
        {
            updateID(categoryStrToInt, categoryIntToStr, prevID, newID);
        }

        internal static void RemoveCategoryID(int categoryID)
        {
            removeID(categoryStrToInt, categoryIntToStr, categoryID);
        }
        #endregion

        #region Registry
        /// <summary>
        /// An unknown intID gives a null strID, and Hashtable.Remove(null) then throws
        /// ArgumentNullException.
        /// </summary>
        private static void removeID(System.Collections.IDictionary strToInt, System.Collections.IDictionary intToStr, int intID)
        {
            string strID = intToStr[intID] as string;
            strToInt.Remove(strID);
            intToStr.Remove(intID);
        }

        private static void updateID(System.Collections.IDictionary strToInt, System.Collections.IDictionary intToStr, string prevID, string newID)
        {
            // The cast throws if prevID was never registered, because the indexer then returns
            // null.
            int intID = (int)strToInt[prevID];
            strToInt.Remove(prevID);
            intToStr.Remove(intID);

            strToInt[newID] = intID;
            intToStr[intID] = newID;
        }

        /// <summary>
        /// StrType : 실제 데이타값, ex> User ID, Item ID
        /// IntType : 실제 데이타 값의 HashCode값
        /// </summary>
        private static int registerID(System.Collections.IDictionary strToInt, System.Collections.IDictionary intToStr, string strID, int intID)
        {
            // A string that is already known keeps its int and the passed intID is ignored, so the
            // hash only matters on first registration.
            if (strToInt.Contains(strID))
            {
                return (int)strToInt[strID];
            }

            intID = findIdenticalKey(intToStr, intID, 1);
            strToInt[strID] = intID;
            intToStr[intID] = strID;
            return intID;
        }

        /// <summary>
        /// Probes key, key+1, key+3, key+7 and so on, adding a doubling step each time until it
        /// finds an unused int. Example: if 100 and 101 are taken, a start of 100 ends at 103.
        /// </summary>
        private static int findIdenticalKey(System.Collections.IDictionary dic, int key, int power)
        {
            if (dic.Contains(key))
            {
                return findIdenticalKey(dic, (key + power), (power * 2));
            }

            return key;
        }
        #endregion

        #region convert OZRepository - OZRepositoryEx
        /// <summary>
        /// Each array converter passes every element through the single-item Convert of the same
        /// kind, so every ID inside gets registered.
        /// </summary>
        internal static oz.framework.cp.message.repository.CCategoryInfo[] Convert(oz.framework.repositoryex.info.ICategoryInfo[] categoryInfos)
        {
            int size = oz.util.OZCollection.GetLength(categoryInfos);
            oz.framework.cp.message.repository.CCategoryInfo[] categories = new oz.framework.cp.message.repository.CCategoryInfo[size];
            for (int i = 0; i < size; ++i)
            {
                categories[i] = Convert(categoryInfos[i]);
            }
            return categories;
        }
        internal static global::OZRepositoryGroupInfo[] Convert(object session, oz.framework.repositoryex.info.IGroupInfo[] groupInfos)
        {
            int size = oz.util.OZCollection.GetLength(groupInfos);
            global::OZRepositoryGroupInfo[] groups = new global::OZRepositoryGroupInfo[size];
            for (int i = 0; i < size; ++i)
            {
                groups[i] = Convert(session, groupInfos[i]);
            }
            return groups;
        }
        internal static global::OZRepositoryUserImpl[] Convert(object session, oz.framework.repositoryex.info.IUserInfo[] userInfos)
        {
            int size = oz.util.OZCollection.GetLength(userInfos);
            global::OZRepositoryUserImpl[] users = new global::OZRepositoryUserImpl[size];
            for (int i = 0; i < size; ++i)
            {
                users[i] = Convert(session, userInfos[i]);
            }
            return users;
        }
        internal static global::WebFolder[] Convert(object session, oz.framework.repositoryex.info.IItemInfo[] itemInfos)
        {
            int size = oz.util.OZCollection.GetLength(itemInfos);
            global::WebFolder[] items = new global::WebFolder[size];
            for (int i = 0; i < size; ++i)
            {
                items[i] = Convert(session, itemInfos[i]);
            }
            return items;
        }
        internal static oz.framework.cp.message.repository.CHistoryInfo[] Convert(oz.framework.repositoryex.info.IHistoryInfo[] historyInfos)
        {
            int size = oz.util.OZCollection.GetLength(historyInfos);
            oz.framework.cp.message.repository.CHistoryInfo[] histories = new oz.framework.cp.message.repository.CHistoryInfo[size];
            for (int i = 0; i < size; ++i)
            {
                histories[i] = Convert(historyInfos[i]);
            }
            return histories;
        }
        /// <summary>
        /// A ParentID of -1 marks a category with no parent; FullPath carries the string ID itself
        /// next to its registered int.
        /// </summary>
        internal static oz.framework.cp.message.repository.CCategoryInfo Convert(oz.framework.repositoryex.info.ICategoryInfo categoryInfo)
        {
            oz.framework.cp.message.repository.CCategoryInfo category = new oz.framework.cp.message.repository.CCategoryInfo();
            category.ID = RegisterCategoryID(categoryInfo.ID);
            category.Name = categoryInfo.Name;
            if (!oz.util.OZString.IsNullOrEmpty(categoryInfo.ParentID))
            {
                category.ParentID = RegisterCategoryID(categoryInfo.ParentID);
            }
            else
            {
                category.ParentID = -1;
            }
            category.DirectPermission = categoryInfo.Permission;
            category.Description = categoryInfo.Description;

            category.FullPath = categoryInfo.ID;

            return category;
        }
        internal static global::OZRepositoryGroupInfo Convert(object session, oz.framework.repositoryex.info.IGroupInfo groupInfo)
        {
            global::OZRepositoryGroupInfo group = new global::OZRepositoryGroupInfo();
            group.ID = RegisterGroupID(groupInfo.ID);
            group.Name = groupInfo.Name;
            if (!oz.util.OZString.IsNullOrEmpty(groupInfo.ParentID))
            {
                group.ParentID = RegisterGroupID(groupInfo.ParentID);
            }
            else
            {
                group.ParentID = -1;
            }
            group.Description = groupInfo.Description;
            // Only the keys of Administrators are used; each key is a user ID string and is
            // registered as a user int.
            foreach (System.Collections.DictionaryEntry admin in groupInfo.Administrators)
            {
                group.AddGroupAdministrator(RegisterUserID(session, admin.Key as string), admin.Key as string);
            }
            group.DirectPermission = groupInfo.Permission;
            return group;
        }
        internal static global::OZRepositoryUserImpl Convert(object session, oz.framework.repositoryex.info.IUserInfo userInfo)
        {
            global::OZRepositoryUserImpl user = new global::OZRepositoryUserImpl();
            user.ID = RegisterUserID(session, userInfo.ID);
            user.Name = userInfo.Name;
            user.Description = userInfo.Description;
            if (!oz.util.OZString.IsNullOrEmpty(userInfo.SessionID))
            {
                // The session string is reduced to its hash code and is not registered, so it
                // cannot be looked up again through this registry.
                user.SessionID = userInfo.SessionID.GetHashCode();
            }
            user.IsAbleToLogin = userInfo.IsLoginEnabled;
            user.IsLoggedIn = userInfo.IsLoggedIn;
            // Only the user's single GroupID is added, and only when it is non-empty.
            if (!oz.util.OZString.IsNullOrEmpty(userInfo.GroupID))
            {
                user.AddGroup(RegisterGroupID(userInfo.GroupID), userInfo.GroupID);
            }

            user.DirectPermission = userInfo.Permission;

            return user;
        }
        internal static global::WebFolder Convert(object session, oz.framework.repositoryex.info.IItemInfo itemInfo)
        {
            global::WebFolder item = new global::WebFolder();
            item.ID = RegisterItemID(itemInfo.ID);
            item.CheckOutFolder = itemInfo.CheckOutLocalPath;
            // A CheckOutUserID of -1 marks an item that is not checked out; CheckOutUserName is
            // then null as well.
            if (itemInfo.CheckOutUser != null)
            {
                item.CheckOutUserID = RegisterUserID(session, itemInfo.CheckOutUser);
            }
            else
            {
                item.CheckOutUserID = -1;
            }
            item.CheckOutUserName = itemInfo.CheckOutUser;
            item.Description = itemInfo.Description;
            item.Name = itemInfo.Name;
            item.UpdateTimeL = itemInfo.UpdateTime;
            item.AddCategory(RegisterCategoryID(itemInfo.CategoryID), itemInfo.CategoryID);
            item.DirectPermission = itemInfo.Permission;
            // Direct and indirect permission both receive the same value.
            item.IndirectPermission = itemInfo.Permission;
            // The item type comes from the text after the last dot of the name, parsed by
            // OZString.ParseEnum with DEFAULT as the fallback argument; a name with no dot gets
            // DEFAULT directly. Example: "a.b.txt" parses "txt".
            int dot = itemInfo.Name.LastIndexOf('.');
            item.Type = (-1 == dot) ? oz.framework.repository.OZItemType.DEFAULT : (oz.framework.repository.OZItemType)oz.util.OZString.ParseEnum(itemInfo.Name.Substring(dot + 1), (Enum)oz.framework.repository.OZItemType.DEFAULT);
            // UpdateTimeL keeps the raw value, while UpdateTime holds it after
            // OZSystem.ToDateTime, formatted by DateTime.ToString.
            item.UpdateTime = oz.util.OZSystem.ToDateTime(itemInfo.UpdateTime).ToString();

            return item;
        }
        internal static oz.framework.cp.message.repository.CHistoryInfo Convert(oz.framework.repositoryex.info.IHistoryInfo historyInfo)
        {
            oz.framework.cp.message.repository.CHistoryInfo history = new oz.framework.cp.message.repository.CHistoryInfo();
            history.CheckInUser = historyInfo.CheckInUser;
            history.Date = oz.util.OZSystem.ToDateTime(historyInfo.CheckInTime).ToString();
            history.ItemPath = historyInfo.ItemID;
            history.ItemVersion = historyInfo.Version;
            return history;
        }
        #endregion

        #region create category
        /// <summary>
        /// Returns categoryID unchanged, either at once when GetParentCategory gives null or after
        /// creating the category. A parent that GetCategoryInfo fails to read, for any exception,
        /// is created first by recursion with throwOnError true, so ancestors are built from the
        /// top down before the leaf is created here.
        /// </summary>
        internal static string CreateCategory(object session, string categoryID, bool throwOnError, string client_ip)
        {
            string parentCategory = oz.util.OZString.GetParentCategory(categoryID);
            if (parentCategory == null)
            {
                return categoryID;
            }

            try
            {
                zWjZ.Repository2.Category.GetCategoryInfo(session, parentCategory);
            }
            catch
            {
                CreateCategory(session, parentCategory, client_ip);
            }

            // One-element arrays serve as out slots that CreateCategories fills with the error
            // code and detail for the single category.
            oz.framework.errorcode.OZErrorCode[] error = new oz.framework.errorcode.OZErrorCode[1];
            string[] detail = new string[1];
            string[] created_full_paths = zWjZ.Repository2.Category.CreateCategories(session, new string[] { oz.util.OZString.GetCategoryName(categoryID) }, new string[] { parentCategory }, string.Empty, error, detail, client_ip);
            // An empty created path means failure; with throwOnError false the failure is ignored
            // and categoryID is still returned.
            if (oz.util.OZString.IsNullOrEmpty(created_full_paths[0]))
            {
                if (throwOnError)
                {
                    throw new RepositoryException(error[0], detail[0]);
                }
            }
            return categoryID;
        }
        internal static string CreateCategory(object session, string categoryID, string client_ip)
        {
            return CreateCategory(session, categoryID, true, client_ip);
        }
        #endregion
    }
}
