using System;
using System.IO;

using oz.util;
using oz.framework.repository;
using oz.framework.cp.mobjects;

namespace oz.framework.api {

	/// <summary>
	/// The Repository class provides API to handle OZServer.NET Repositories.
	/// </summary>
	[Obsolete("Deprecated. Use RepositoryEx instead. ")]
	public class Repository
	{
		/// <summary>
		/// Every method forwards its arguments unchanged to this client and adds no checks.
		/// Validation, null handling and errors all come from the client.
		/// </summary>
		private RepositoryClient m_api;

		/// <summary>
		/// Generic constructor of Repository with the URL of a server 
		/// ID and password of a user in the Repository.
		/// </summary>
		/// 
		/// <param name="url">
		///   protocol://ip_address:port
		/// </param>
		/// <param name="id">A registered user ID</param>
		/// <param name="password">A registered user password</param>
		/// 
		/// <param name="autoLogin">
		///   Reserved field.
		/// </param>
		/// <param name="useUSL">
		///   Determines use of USL.
		/// </param>
		/// 
		public Repository(
			String url, String id, String password, 
			bool autoLogin, bool useUSL)
		{
			m_api = new RepositoryClient(url, id, password, autoLogin, useUSL);
		}

		/// <summary>
		/// Generic constructor of Repository with the IP address and port of a server,
		/// ID and password of a user in the Repository.
		/// </summary>
		/// 
		/// <param name="ip">The IP address of a server.</param>
		/// <param name="port">The port number of a server.</param>
		/// <param name="id">A registered user ID.</param>
		/// <param name="password">A registered user password.</param>
		/// 
		/// <param name="autoLogin">
		///   Reserved field.
		/// </param>
		/// <param name="useUSL">
		///   Determines use of USL.
		/// </param>
		///
		public Repository(
			String ip, int port, String id, String password,
			bool autoLogin, bool useUSL)
		{
			// Use this when no URL is available. Everything else behaves the same as the URL
			// constructor.
			m_api = new RepositoryClient(ip, port, id, password, autoLogin, useUSL);
		}

		/// <summary>
		/// SetConfiguration lets you set repository settings such as
		/// login limitation, logging
		/// </summary>
		/// <param name="config">configuration</param>
		public void SetConfiguration(OZAttributeList config)
		{
			// The attribute list is passed on as given. This class does not check which keys it
			// contains.
			m_api.SetConfiguration(config);
		}

		/// <summary>
		/// GetConfiguration returns repository settings
		/// </summary>
		public OZAttributeList GetConfiguration()
		{
			return m_api.GetConfiguration();
		}

		#region User API

		/// <summary>
		/// Create a user in the Repository server.
		/// </summary>
		/// 
		/// <param name="name">A user name to create.</param>
		/// <param name="password">A password of the user.</param>
		/// <param name="groupID">A group id where the created user is added.</param>
		/// <param name="description">A description string of the user.</param>
		/// 
		/// <returns>The ID of the new user.</returns>
		public int CreateUser(String name, String password, Int32 groupID, String description)
		{
			// The returned ID is what the ID-based user calls take. GetUserID recovers it from the
			// name later.
			return m_api.CreateUser(name, password, groupID, description);
		}

		/// <summary>
		/// Delete a user in the Repository Server.
		/// </summary>
		/// 
		/// <param name="userID">An ID of a user to delete.</param>
		/// 
		public void DeleteUser(Int32 userID)
		{
			// This deletes by ID only. To delete by name, look the ID up with GetUserID first.
			m_api.DeleteUser(userID);
		}

		/// <summary>
		/// Update a user name in the Repository Server.
		/// </summary>
		/// 
		/// <param name="userID">An ID of a user to update.</param>
		/// <param name="userName">A new name to update.</param>
		/// 
		public void UpdateUserName(Int32 userID, String userName)
		{
			m_api.UpdateUserName(userID, userName);
		}
      	    
		/// <summary>
		/// Get the user name of a user id from a Repository Server.
		/// </summary>
		/// 
		/// <param name="userID">The user ID of a the user name to acquire.</param>
		/// 
		/// <returns>A user name.</returns>
		/// 
		public String GetUserName(Int32 userID)
		{
			return m_api.GetUserName(userID);
		}

		/// <summary>
		/// Disable login on the specified user account.
		/// When you disable login on the Repository server, then even
		/// user id and users' password is correct, logins are rejected.
		/// </summary>
		/// <param name="userName">User name to disable login.</param>
		public void DisableLogin(String userName)
		{
			// The login switches are keyed by user name, unlike most user calls here, which take
			// the numeric ID.
			m_api.DisableLogin(userName);
		}

		/// <summary>
		/// Updates whether allow login default in registering user
		/// </summary>
		/// <param name="value">The default login setting</param>
		public void UpdateLoginDefault(int value)
		{
			// This takes an int rather than a bool, and this wrapper passes it through without
			// checking its range.
			m_api.UpdateLoginDefault(value);
		}

		/// <summary>
		/// Enable login on the specified user account.
		/// When you enable login on the Repository server, then you can
		/// login the server only with valid information. That means, user
		/// id and password must be correct.
		/// </summary>
		/// <param name="userName">User name to enable login.</param>
		public void EnableLogin(String userName)
		{
			m_api.EnableLogin(userName);
		}

		/// <summary>
		/// Forcelly logouts the given user.
		/// </summary>
		/// <param name="userID">User id to logout.</param>
		public void Logout(int userID)
		{
			m_api.Logout(userID);
		}


		/// <summary>
		/// Check whether a user is logged in to the Repository Server
		/// </summary>
		/// <param name="userID">A user ID to check</param>
		/// <returns>
		/// true if a user has already logged in the server. 
		/// false if not
		/// </returns>
		public bool IsLoggedIn(Int32 userID)
		{
			return m_api.IsLoggedIn(userID);
		}


		/// <summary>
		/// Check a user password.
		/// This function can be used by Administrator to authenticate
		/// other users
		/// </summary>
		/// 
		/// <param name="userID">A user ID</param>
		/// <param name="password">A password to check.</param>
		/// 
		/// <returns>If the password is correct, true is returned. otherwise false.</returns>
		public bool CheckPassword(Int32 userID, String password)
		{
			// The password is checked for another user by ID. Nothing is compared locally.
			return m_api.CheckPassword(userID, password);
		}
        
		/// <summary>
		/// Update a user password.
		/// </summary>
		/// 
		/// <param name="userID">A user ID to update</param>
		/// <param name="password">A new password.</param>
		/// 
		public void UpdatePassword(Int32 userID, String password)
		{
			m_api.UpdatePassword(userID, password);
		}

		/// <summary>
		/// Update description of a user.
		/// </summary>
		/// <param name="userID">User id to update</param>
		/// <param name="description">New description.</param>
		public void UpdateUserDescription(Int32 userID, String description)
		{
			m_api.UpdateUserDescription(userID, description);
		}

		/// <summary>
		/// Get the user description of a user id from a Repository Server.
		/// </summary>
		/// 
		/// <param name="userID">The user ID of the user description to acquire.</param>
		/// 
		/// <returns>A user description.</returns>
		/// 
		public String GetUserDescription(int userID)
		{
			return m_api.GetUserDescription(userID);
		}

		/// <summary>
		/// Get group id of a user.
		/// </summary>
		/// 
		/// <param name="userID">A user ID</param>
		/// 
		/// <returns>Group ID of a user.</returns>
		/// 
		public Int32 GetGroupID(Int32 userID)
		{
			return m_api.GetGroupID(userID);
		}
        
		/// <summary>
		/// Get a user ID of a given user name.
		/// </summary>
		/// 
		/// <param name="userName">A user name to get ID.</param>
		/// 
		/// <returns>A user ID.</returns>
		/// 
		public Int32 GetUserID(String userName)
		{
			return m_api.GetUserID(userName);
		}

		/// <summary>
		/// Update a group ID of a given user.
		/// </summary>
		/// 
		/// <param name="groupID">A new group ID.</param>
		/// <param name="userID">A user ID to change a group.</param>
		/// 
		public void UpdateGroupID(Int32 groupID, Int32 userID)
		{
			// The group comes first and the user second, the reverse of UpdateGroupAdministrator.
			// Swapping them still compiles, because both are Int32.
			m_api.UpdateGroupID(groupID, userID);
		}
        
		/// <summary>
		/// Obtain a list of users in a Repository Server.
		/// </summary>
		/// 
		/// <returns>List of users</returns>
		/// <seealso cref="oz.framework.repository.OZRepositoryUser"/>
		/// 
		public OZRepositoryUser[] GetUserInfos()
		{
			return m_api.GetUserInfos();
		}
        
		/// <summary>
		/// Obtain a list of users in a given group.
		/// </summary>
		/// 
		/// <param name="groupID">A group ID where users are searched.</param>
		/// 
		/// <returns>List of users</returns>
		/// <seealso cref="oz.framework.repository.OZRepositoryUser"/>
		/// 
		public OZRepositoryUser[] GetUserInfos(int groupID)
		{
			return m_api.GetUserInfos(groupID);
		}
        
		/// <summary>
		/// Obtain a list of users who have the permission to access a particular item
		/// </summary>
		/// <param name="itemID">Item ID to find</param>
		/// <param name="permission">Permission</param>
		/// 
		/// <returns>List of users</returns>
		/// <seealso cref="oz.framework.repository.OZRepositoryUser"/>
		/// 
		public OZRepositoryUser[] GetUserInfosOfItem(Int32 itemID, Authority permission)
		{
			return m_api.GetUserInfosOfItem(itemID, permission);
		}

		/// <summary>
		/// Obtain a list of users who have the permission to access a particular category
		/// </summary>
		/// <param name="categoryID">Category ID to find</param>
		/// <param name="permission">Permission</param>
		/// 
		/// <returns>List of users</returns>
		/// <seealso cref="oz.framework.repository.OZRepositoryUser"/>
		/// 
		public OZRepositoryUser[] GetUserInfosOfCategory(Int32 categoryID, Authority permission)
		{
			return m_api.GetUserInfosOfCategory(categoryID, permission);
		}


		#endregion // User API
		#region Group API

		/// <summary>
		/// Create a new group.
		/// </summary>
		/// <param name="groupName">The name of a group to create.</param>
		/// <param name="parentGroupID">
		/// The ID of the parent group of the newly created group.
		/// </param>
		/// <returns>The ID of the newly created group.</returns>
		/// 
		public Int32 CreateGroup(String groupName, Int32 parentGroupID)
		{
			// The three-argument CreateGroup further down adds a description and calls a separate
			// client overload.
			return m_api.CreateGroup(groupName, parentGroupID);
		}

		/// <summary>
		/// Delete a group.
		/// </summary>
		/// <param name="groupID">
		/// The ID of the group to delete.
		/// </param>
		/// 
		public void DeleteGroup(Int32 groupID)
		{
			m_api.DeleteGroup(groupID);
		}

		/// <summary>
		/// Update a parent group of a given group.
		/// </summary>
		/// <param name="groupID">
		/// The group ID to update.
		/// </param>
		/// <param name="parentGroupID">
		/// The new parent group ID to update.
		/// </param>
		/// 
		public void UpdateParentGroup(Int32 groupID, Int32 parentGroupID)
		{
			// This wrapper does not check whether the new parent lies inside the group's own
			// subtree.
			m_api.UpdateParentGroup(groupID, parentGroupID);
		}

		/// <summary>
		/// Update the name of a group.
		/// </summary>
		/// 
		/// <param name="groupID">
		/// The group ID to update.
		/// </param>
		/// <param name="groupName">
		/// The new name to update.
		/// </param>
		public void UpdateGroupName(Int32 groupID, String groupName)
		{
			m_api.UpdateGroupName(groupID, groupName);
		}
        

		/// <summary>
		/// Update a user as an administrator of a particular group
		/// </summary>
		/// <param name="userID">User ID</param>
		/// <param name="groupID">Group ID</param>
		/// 
		public void  UpdateGroupAdministrator(Int32 userID, Int32 groupID) 
		{
			// The user comes first and the group second, unlike UpdateGroupID.
			m_api.UpdateGroupAdministrator(userID, groupID);
		}

		/// <summary>
		/// Check whether a user is an administrator of the specified group
		/// </summary>
		/// <param name="userID">User ID</param>
		/// <param name="groupID">Group ID</param>
		/// <returns>returns true if the user is an administrator of the group specified, otherwise returns false</returns>
		public bool  IsGroupAdministrator(Int32 userID, Int32 groupID) 
		{
			return m_api.IsGroupAdministrator(userID, groupID);
		}
        
		/// <summary>
		/// Obtain a list of groups who has the parent id
		/// </summary>
		/// 
		/// <param name="groupID">ID of the parent group</param>
		/// 
		/// <returns>List of groups</returns>
		/// 
		/// <seealso cref="oz.framework.repository.OZRepositoryGroup"/>
		/// 
		public OZRepositoryGroup[] GetChildGroupInfos(int groupID)
		{
			// GetSubGroupInfos below takes the same argument but is a separate client call. Do not
			// assume the two return the same list.
			return m_api.GetChildGroupInfos(groupID);
		}

		/// <summary>
		/// Obtain a list of sub-groups of a group 
		/// </summary>
		/// 
		/// <param name="groupID">ID of the parent group</param>
		/// 
		/// <returns>List of groups</returns>
		/// 
		/// <seealso cref="oz.framework.repository.OZRepositoryGroup"/>
		/// 
		public OZRepositoryGroup[] GetSubGroupInfos(int groupID)
		{
			return m_api.GetSubGroupInfos(groupID);
		}


		/// <summary>
		/// Obtain information of a group.
		/// </summary>
		/// 
		/// <param name="groupID">A group ID to acquire.</param>
		/// 
		/// <returns>Group information.</returns>
		/// 
		/// <see cref="oz.framework.repository.OZRepositoryGroup"/>
		/// 
		public OZRepositoryGroup GetGroupInfo(int groupID)
		{
			return m_api.GetGroupInfo(groupID);
		}
        
		/// <summary>
		/// Obtain a list of group having the permission to access the item
		/// </summary>
		/// <param name="itemID">Item ID</param>
		/// <param name="permission">Permission</param>
		/// 
		/// <returns>List of groups</returns>
		/// 
		/// <seealso cref="oz.framework.repository.OZRepositoryGroup"/>
		/// 
		public OZRepositoryGroup[] GetGroupInfosOfItem(int itemID, Authority permission)
		{
			return m_api.GetGroupInfosOfItem(itemID, permission);
		}
        
		/// <summary>
		/// Obtain a list of group having the permission to access the category
		/// </summary>
		/// <param name="categoryID">Category ID</param>
		/// <param name="permission">Permission</param>
		/// 
		/// <returns>List of groups</returns>
		/// 
		/// <seealso cref="oz.framework.repository.OZRepositoryGroup"/>
		/// 
		public OZRepositoryGroup[] GetGroupInfosOfCategory(int categoryID, Authority permission)
		{
			return m_api.GetGroupInfosOfCategory(categoryID, permission);
		}

		#endregion // Group API
        
		#region Item API

		/// <summary>
		/// Create a new item in a respository system.
		/// </summary>
		/// 
		/// <param name="name">The name of an item.</param>
		/// <param name="type">The type of an item.</param>
		/// <param name="description">The description for an item.</param>
		/// <param name="categoryID">
		/// The ID of a category where an item is created.
		/// </param>
		/// <param name="itemData">An input stream of an item data.</param>
		/// 
		/// <returns>The ID of the newly created item.</returns>
		/// 
		public Int32 CreateItem(String name, OZItemType type, String description,
			Int32 categoryID, Stream itemData)
		{
			// The category is given by ID here; the next overload takes a '/'-separated path
			// instead. The stream is forwarded unread, and this class does not close it.
			return m_api.CreateItem(name,type, description, categoryID,itemData);
		}

		/// <summary>
		/// Create a new item in a respository system.
		/// </summary>
		/// 
		/// <param name="name">The name of an item.</param>
		/// <param name="type">The type of an item.</param>
		/// <param name="description">The description for an item.</param>
		/// <param name="categoryName">
		/// The full name of a category where an item is created.
		/// Categories are divided by the path delimiter( '/' ).
		/// Each category name must be valid(valid item name)
		/// </param>
		/// <param name="itemData">An input stream of an item data.</param>
		/// 
		/// <returns>The ID of the newly created item.</returns>
		/// 
		public Int32 CreateItem(String name,
		                        OZItemType type,
		                        String description,
		                        String categoryName,
		                        Stream itemData)
		{
			return m_api.CreateItem(name, type, description, categoryName, itemData);
			}
		#region "get" Item related functions

		/// <summary>
		/// Get an item ID of a given name and a type.
		/// </summary>
		/// 
		/// <param name="name">The name of an item to get ID.</param>
		/// <param name="type">The type of an item.</param>
		/// <param name="categoryID">The ID of a category where an item exists.</param>
		/// 
		/// <returns>Returns the item ID queried.</returns>
		/// 
		public Int32 GetItemID(String name, OZItemType type, Int32 categoryID)
		{
			// The lookup key is the name, type and category together.
			return m_api.GetItemID(name, type, categoryID);
		}


		/// <summary>
		/// Get an item ID of a given name and a type.
		/// </summary>
		/// 
		/// <param name="name">The name of an item to get ID.</param>
		/// <param name="type">The type of an item.</param>
		/// <param name="categoryName">
		/// The full name of a category where an item exists.
		/// </param>
		/// 
		/// <returns>Returns the item ID queried.</returns>
		/// 
		public Int32 GetItemID(String name, OZItemType type, String categoryName)
		{
			return m_api.GetItemID(name, type, categoryName);
		}
		#endregion // 'get' Item related functions



		/// <summary>
		/// Delete an item.
		/// </summary>
		/// 
		/// <param name="id">An item ID to delete.</param>
		/// 
		public void DeleteItem(Int32 id)
		{
			// This deletes by ID only. Use GetItemID first when only the name is known.
			m_api.DeleteItem(id);
		}
		#region "get","update" Item Functions
		/// <summary>
		/// Get an item from the Repository Server.
		/// </summary>
		/// 
		/// <param name="id">An item ID to get.</param>
		/// <param name="categoryID">
		/// A category ID where an actual item data is stored. Note that
		/// this must be the "original" category where the item is stored at.
		/// </param>
		/// 
		/// <returns>Input stream which contains a requested item.</returns>
		/// 
		public Stream GetItem(Int32 id, Int32 categoryID)
		{
			// The returned stream is not closed by this class, so the caller must close it.
			return m_api.GetItem(id, categoryID);
		}
	        


		/// <summary>
		/// Change the name of an item.
		/// </summary>
		/// <param name="itemID">An item ID to change the name</param>
		/// <param name="itemName">An new name to change</param>
		public void UpdateItemName(Int32 itemID, String itemName)
			{
  				m_api.UpdateItemName(itemID,itemName);
			}



        		
		/// <summary>
		/// Get an item from the Repository Server.
		/// </summary>
		/// <remarks>
		/// Each call of this function will call the Repository Server to get stream.
		/// If the stream is not required, close the stream or do not call this function.
		/// </remarks>
		/// <param name="name">The name of an item to get.</param>
		/// <param name="type">An item type</param>
		/// <param name="categoryName">The category name where an item is stored.</param>
		/// 
		/// <returns>
		/// Input stream which contains a requested item.
		/// </returns>
		/// 
		/// <seealso cref="oz.framework.repository.OZItemType"/>
		public Stream GetItemDirectly(String name,
		                              OZItemType type,
		                              String categoryName)
		{
			// This finds the item by name, type and category path in one call, instead of
			// GetItemID followed by GetItem.
			return m_api.GetItemDirectly(name, type, categoryName);
		}


		/// <summary>
		/// It is like GetItemDirectly, but in this method caller can
		/// define if to be compressed.
		/// This can be useful for clients having bad
		/// network environment.
		/// </summary>
		/// <param name="name">Name of the item</param>
		/// <param name="type">Item type</param>
		/// <param name="categoryName">category</param>
		/// <param name="compressed">true to compress communications</param>
		/// <returns>item stream</returns>
		public Stream GetItemDirectly(string name, OZItemType type, string categoryName, bool compressed)
		{
			// The three-argument overload calls a separate client overload. It is not shorthand
			// for this one with compressed set to false.
			return m_api.GetItemDirectly(name, type, categoryName, compressed);
		}

		/// <summary>
		/// Update an item to the new input stream.
		/// </summary>
		/// 
		/// <param name="id">An item ID to update.</param>
		/// <param name="itemData">Input stream to replace the existing item.</param>
		/// 
		public void UpdateItem(Int32 id, Stream itemData)
		{
			// This takes the item by ID. UpdateItemDirectly below does the same by name, type and
			// category path.
			m_api.UpdateItem(id, itemData);
		}

		/// <summary>
		/// Update an item to the new input stream directly from the
		/// Repository Server.
		/// </summary>
		/// <remarks>
		/// Each call of this function will call the Repository Server.
		/// So do not call this function in a loop.
		/// </remarks>
		/// 
		/// <param name="name">The name of an item to update.</param>
		/// <param name="type">
		/// An item type to update.
		/// </param>
		/// <param name="categoryName">
		/// A category name of an item to update.
		/// </param>
		/// <param name="itemData">
		/// InputStream to replace an existing item.
		/// </param>
		/// 
		/// <seealso cref="oz.framework.repository.OZItemType"/>
		/// 
		public void UpdateItemDirectly(String name,
					OZItemType type,
					String categoryName,
					Stream itemData)
		{
			m_api.UpdateItemDirectly(name, type, categoryName, itemData);
		}


		/// <summary>
		/// Check whether an item is exist.
		/// </summary>
		/// 
		/// <param name="name">Item name to check.</param>
		/// <param name="type">Item type.</param>
		/// <param name="categoryName">The category name where an item exists.</param>
		/// 
		/// <returns>Returns true if an item exists. Returns false if not.</returns>
		/// 
		/// <seealso cref="oz.framework.repository.OZItemType"/>
		/// 
		public bool HasItem(String name,
					OZItemType type,
					String categoryName)
		{
			// This uses the same name, type and category key as GetItemDirectly and
			// UpdateItemDirectly.
			return m_api.HasItem(name, type, categoryName);
		}


		#endregion // "get","update" Item Functions
		#region Move Item related functions

		/// <summary>
		/// Get a category ID of a given item.
		/// </summary>
		/// 
		/// <param name="itemID">An item ID to get a category ID.</param>
		/// 
		/// <returns>The category ID of the given item.</returns>
		/// 
		public Int32 GetCategoryID(Int32 itemID)
		{
			return m_api.GetCategoryID(itemID);
		}

		/// <summary>
		/// Update a category ID of the given item.
		/// </summary>
		/// <remarks>
		/// New category must be different from an item's original category.
		/// </remarks>
		/// 
		/// <param name="categoryID">The current category ID.</param>
		/// <param name="newCategoryID">The new category ID which item will be placed.</param>
		/// <param name="itemID">An item ID to change a category.</param>
		/// 
		public void UpdateCategoryID(Int32 categoryID, Int32 newCategoryID, Int32 itemID)
		{
			// Both the current and the new category are required, and the remarks require them to
			// differ. This wrapper checks neither.
			m_api.UpdateCategoryID(categoryID, newCategoryID, itemID);
		}
		#endregion // Move Item related functions

		#region Item Info related functions

		/// <summary>
		/// Get list of items's info in a Repository Server.
		/// </summary>
		/// 
		/// <returns>List of an item information object</returns>
		/// 
		/// <see cref="oz.framework.repository.OZRepositoryItem"/>
		/// 
		public OZRepositoryItem[] GetItemInfos()
		{
			// Without a category this lists every item in the repository. Prefer a category-scoped
			// overload where one fits.
			return m_api.GetItemInfos();
		}

		/// <summary>
		/// Get an item info of a given item ID.
		/// </summary>
		/// 
		/// <param name="itemID">Item ID.</param>
		/// 
		/// <returns>An item information object</returns>
		/// 
		/// <see cref="oz.framework.repository.OZRepositoryItem"/>
		/// 
		public OZRepositoryItem GetItemInfo(Int32 itemID)
		{
			return m_api.GetItemInfo(itemID);
		}


		/// <summary>
		/// Get list of items's info where a parent category is the given
		/// category id.
		/// </summary>
		/// 
		/// <param name="categoryID">
		/// A category ID where an item exists directly.
		/// </param>
		/// 
		/// <returns>List of an item information object</returns>
		/// 
		/// <see cref="oz.framework.repository.OZRepositoryItem"/>
		/// 
		public OZRepositoryItem[] GetItemInfos(Int32 categoryID)
		{
			return m_api.GetItemInfos(categoryID);
		}


		/// <summary>
		/// Get list of items's info where a parent category is the given
		/// full path of the category.
		/// </summary>
		/// 
		/// <param name="categoryFullPath">
		/// A full path of the category where an item exists directly.
		/// A full path is divided by a path delimiter('/').
		/// Each category name must be valid(valid item name) 
		/// </param>
		/// 
		/// <returns>List of an item information object</returns>
		/// 
		public OZRepositoryItem[] GetItemInfos(String categoryFullPath)
		{
			return m_api.GetItemInfos(categoryFullPath);
		}



		/// <summary>
		/// Get list of items's info where a parent category is the given
		/// category id and a user has the permission to access.
		/// </summary>
		/// 
		/// <param name="categoryID">
		/// A category ID where an item exists directly.
		/// </param>
		/// <param name="userID">
		/// A user ID to post-filter an output list.
		/// </param>
		/// <param name="permission">
		/// A permission which the user must have.
		/// </param>
		/// 
		/// <returns>List of an item information object</returns>
		/// 
		/// <see cref="oz.framework.repository.OZRepositoryItem"/>
		/// 
		public OZRepositoryItem[] GetItemInfos(Int32 categoryID, Int32 userID,
					Authority permission)
		{
			return m_api.GetItemInfos(categoryID, userID, permission);
		}


		/// <summary>
		/// Get list of items's info where a parent category is the given
		/// category full path and a user has the permission to access.
		/// </summary>
		/// 
		/// <param name="categoryFullPath">
		/// A category full path where an item exists directly.
		/// </param>
		/// <param name="userID">
		/// A user ID to post-filter an output list.
		/// </param>
		/// <param name="permission">
		/// A permission which the user must have.
		/// </param>
		/// <returns>List of an item information object</returns>
		/// 
		/// <see cref="oz.framework.repository.OZRepositoryItem"/>
		/// 
		public OZRepositoryItem[] GetItemInfos(String categoryFullPath, Int32 userID,
					Authority permission)
		{
			return m_api.GetItemInfos(categoryFullPath, userID, permission);
		}

		/// <summary>
		/// Get list of items's info where a parent category is the given
		/// category ID and the given group can access.
		/// </summary>
		/// 
		/// <param name="categoryID">
		/// A category ID where an item exists directly.
		/// </param>
		/// <param name="groupID">
		/// A user group id to post-filter an output list. 
		///</param>
		/// <param name="permission">
		/// A permission which the group has to access
		/// </param>
		/// <returns>List of an item information object</returns>
		/// 
		/// <see cref="oz.framework.repository.OZRepositoryItem"/>
		/// 
		public OZRepositoryItem[] GetItemInfosOfGroup(int categoryID, int groupID, Authority permission)
		{
			// The ID and path overloads take the same group filter. The two-argument form below
			// drops the category and covers every item the group can access.
			return m_api.GetItemInfosOfGroup(categoryID, groupID, permission);
		}


		/// <summary>
		/// Get list of items's info where a parent category is the given
		/// category full path and the given group can access.
		/// </summary>
		/// 
		/// <param name="categoryFullPath">
		/// A category full path where an item exists directly
		/// </param>
		/// <param name="groupID">
		/// A user group id to post-filter an output list.
		/// </param>
		/// <param name="permission">
		/// A permission which the group must have
		/// </param>
		/// <returns>List of an item information object</returns>
		/// 
		/// <see cref="oz.framework.repository.OZRepositoryItem"/>
		/// 
		public OZRepositoryItem[] GetItemInfosOfGroup(String categoryFullPath, Int32 groupID, Authority permission)
		{
			return m_api.GetItemInfosOfGroup(categoryFullPath, groupID, permission);
		}


		/// <summary>
		/// Get list of items's info which the given user can access
		/// with the given permission.
		/// </summary>
		/// <param name="userID">User ID</param>
		/// <param name="permission">Permission to use</param>
		/// <returns>Get list of items</returns>
		public OZRepositoryItem[] GetItemInfosOfUser( int userID,
		                                               Authority permission)
		{
			return m_api.GetItemInfosOfUser( userID, permission);
		}


		/// <summary>
		/// Get list of items's info which the given group can access
		/// with the given permission.
		/// </summary>
		/// <param name="groupID">User group ID</param>
		/// <param name="permission">Permission</param>
		/// <returns>List of an item information object</returns>
		public OZRepositoryItem[] GetItemInfosOfGroup( int groupID, Authority permission)
		{
			// With only a group ID and a permission this is not category-scoped. Adding a leading
			// category ID selects the overload above.
			return m_api.GetItemInfosOfGroup( groupID, permission);
		}
		#endregion // Item Info related functions

		#endregion // Item API

		#region Category API

		/// <summary>
		/// Create a new category.
		/// </summary>
		/// <param name="name">The name of a category.</param>
		/// <param name="parentCategoryID">
		/// The ID of a parent category where a new category is created.
		/// </param>
		/// <returns>The ID of a new category.</returns>
		/// 
		public Int32 CreateCategory(String name, Int32 parentCategoryID)
		{
			return m_api.CreateCategory(name, parentCategoryID);
		}


		/// <summary>
		/// Create a new category.
		/// </summary>
		/// <param name="categoryPath">
		/// Full path of the category. Categories are divided by the path 
		/// delimiter( '/' ). Each category name must be valid(valid item name)
		/// </param>
		/// <returns>The ID of a new category.</returns>
		/// 
		public Int32 CreateCategory(String categoryPath)
		{
			return m_api.CreateCategory(categoryPath);
		}
		/// <summary>
		/// Delete a category.
		/// </summary>
		/// <remarks>
		/// Deletion propagates all items within the category and all items' histories.
		/// Note that is very crucial operation, then do not call this API without any 
		/// double confirmation from the user.
		/// </remarks>
		/// <param name="id">The ID of a category to delete.</param>
		/// 
		public void DeleteCategory(Int32 id)
		{
			// This class adds no confirmation or guard, so any confirmation must happen before
			// this call.
			m_api.DeleteCategory(id);
		}

		/// <summary>
		/// Get a category ID of the given full category path.
		/// </summary>
		/// 
		/// <param name="fullPath">The full path of a category.</param>
		/// 
		/// <returns>The category ID.</returns>
		/// 
		public Int32 GetCategoryID(String fullPath)
		{
			// This shares its name with GetCategoryID(Int32 itemID). An int argument means an item
			// ID and a string means a category path.
			return m_api.GetCategoryID(fullPath);
		}

		/// <summary>
		/// Update a parent category of the given category.
		/// </summary>
		/// 
		/// <param name="id">A category ID to update.</param>
		/// <param name="parentCategoryID">A new parent category ID.</param>
		/// 
		public void UpdateParentCategory(Int32 id, Int32 parentCategoryID)
		{
			// This wrapper does not check whether the new parent lies inside the category's own
			// subtree.
			m_api.UpdateParentCategory(id, parentCategoryID);
		}
        
		/// <summary>
		/// Update a category name of the given category.
		/// </summary>
		/// <param name="id">A category ID to update.</param>
		/// <param name="categoryName">A new category name.</param>
		/// 
		public void UpdateCategoryName(Int32 id, String categoryName)
		{
			m_api.UpdateCategoryName(id, categoryName);
		}
        
		/// <summary>
		/// Get the number of items in a given category. 
		/// </summary>
		/// 
		/// <param name="categoryID">
		/// A category ID where an item exists directly. 
		/// </param>
		/// 
		/// <returns>The number of item</returns>   
		/// 
		public Int32 GetItemCount(Int32 categoryID)
		{
			return m_api.GetItemCount(categoryID);
		}
        
		/// <summary>
		/// Obtain a list of categories.
		/// </summary>
		/// 
		/// <param name="id">
		/// A category ID where an sub-category exists directly. 
		/// </param>
		/// 
		/// <returns>List of category information objects.</returns>
		/// 
		/// <see cref="oz.framework.repository.OZRepositoryCategory"/>
		/// 
		public OZRepositoryCategory[] GetCategoryInfos(Int32 id)
		{
			// The id is the parent. Use GetCategoryInfo for the category named by id itself.
			return m_api.GetCategoryInfos(id);
		}


		/// <summary>
		/// Obtain the information of a category.
		/// </summary>
		/// 
		/// <param name="id">A category ID to get information</param>
		/// 
		/// <returns>A category information object</returns>
		/// 
		/// <see cref="oz.framework.repository.OZRepositoryCategory"/>
		/// 
		public OZRepositoryCategory GetCategoryInfo(Int32 id)
		{
			return m_api.GetCategoryInfo(id);
		}


		/// <summary>
		/// Obtain a list of categories under a category given a user ID and a
		/// set of permissions.
		/// </summary>
		/// 
		/// <param name="id">A category ID.</param>
		/// <param name="userID">A user ID.</param>
		/// <param name="permission">A permission.</param>
		/// 
		/// <returns>List of category information objects.</returns>
		/// 
		/// <see cref="oz.framework.repository.OZRepositoryCategory"/>
		/// 
		public OZRepositoryCategory[] GetCategoryInfosOfUser(Int32 id,
					Int32 userID, Authority permission)
		{
			return m_api.GetCategoryInfosOfUser(id, userID, permission);
		}

		/// <summary>
		/// Obtain a list of categories under a category given a group ID and a
		/// set of permissions.
		/// </summary>
		/// 
		/// <param name="id">A category ID.</param>
		/// <param name="groupID">A group ID.</param>
		/// <param name="permission">A permission.</param>
		/// 
		/// <returns>List of category information objects.</returns>
		/// 
		/// <see cref="oz.framework.repository.OZRepositoryCategory"/>
		/// 
		public OZRepositoryCategory[] GetCategoryInfosOfGroup(Int32 id,
					Int32 groupID, Authority permission)
		{
			return m_api.GetCategoryInfosOfGroup(id, groupID, permission);
		}
		#endregion // Category API
		#region CheckIn/out API
        
		/// <summary>
		/// Check out a given item. 
		/// </summary>
		/// 
		/// <param name="itemID">An item ID to check out.</param>
		/// <param name="userID">A user ID to be registered as a check out user.</param>
		/// <param name="checkoutFolder">
		/// The folder name where returned file stream is stored locally.
		/// </param>
		public void CheckOut(Int32 itemID, Int32 userID, String checkoutFolder)
		{
			// The item data is meant for the local checkoutFolder rather than returned, so this
			// method has no result.
			m_api.CheckOut(itemID, userID, checkoutFolder);
		}

		/// <summary>
		/// Undo check out
		/// </summary>
		/// <param name="itemID">An item ID to undo check out</param>
		/// <param name="userID">A user ID to cancel check out</param>
		/// <returns>true if the state is success. false when not</returns>
		public Boolean UndoCheckOut(Int32 itemID, Int32 userID)
		{
			// The Boolean result is the only report of success here, and this class does not act
			// on it.
			return m_api.UndoCheckOut(itemID, userID);
		}
        
		/// <summary>
		/// Check-in an item. Each time when this function is called, 
		/// a new version of an item is created.
		/// </summary>
		/// 
		/// <param name="keepCheckOut">
		/// Flag for keeping check out attributes.
		/// </param>
		/// <param name="itemID">An item ID to check-in.</param>
		/// <param name="userID">A user ID to check-in.</param>
		/// <param name="itemData">An new input stream of an item.</param>
		/// 
		/// <returns>
		/// true if the check-in succeeded, false if not.
		/// </returns>
		public Boolean CheckIn(Boolean keepCheckOut, Int32 itemID, Int32 userID, Stream itemData)
		{
			// keepCheckOut is the first argument, ahead of the IDs. The result is passed back
			// unchecked, so callers must test it.
			return m_api.CheckIn(keepCheckOut, itemID, userID, itemData);
		}

		/// <summary>
		/// Roll back the given item to the given version.
		/// </summary>
		/// <param name="itemID">An item ID</param>
		/// <param name="itemVersion">An item version</param>
		public void RollBack(Int32 itemID, Int32 itemVersion)
		{
			// Take version numbers from GetHistoryInfos for this item.
			m_api.RollBack(itemID,itemVersion);
		}

		/// <summary>
		/// Get an input stream of an item in a specified version.
		/// </summary>
		/// 
		/// <param name="id">An item ID.</param>
		/// <param name="version">An item version.</param>
		/// 
		/// <returns>Input stream which contains a requested item in a version.</returns>
		/// 
		public Stream GetItemByVersion(Int32 id, Int32 version)
		{
			// As with GetItem, the returned stream belongs to the caller.
			return m_api.GetItemByVersion(id, version);
		}

		/// <summary>
		/// Obtain a list of version histories of an item.
		/// </summary>
		/// 
		/// <param name="itemID">An item ID.</param>
		/// 
		/// <returns>List of version settings.</returns>
		/// 
		/// <seealso cref="oz.framework.repository.OZRepositoryHistory"/>
		/// 
		public OZRepositoryHistory[] GetHistoryInfos(Int32 itemID)
		{
			return m_api.GetHistoryInfos(itemID);
		}


		/// <summary>
		/// Delete version information of an item.
		/// </summary>
		/// 
		/// <param name="itemID">An item ID.</param>
		/// <param name="version">An item version which is deleted.</param>
		/// 
		public void ClearHistory(Int32 itemID, Int32 version)
		{
			// Pass a version listed by GetHistoryInfos for this item.
			m_api.ClearHistory(itemID, version);
		}
        
		/// <summary>
		/// Return true is the requesting user is the check out user of the
		/// given item. Otherwise, return false.
		/// </summary>
		/// 
		/// <param name="itemID">An item ID</param>
		/// <param name="userID">An user ID to check</param>
		/// 
		/// <returns>true if a check out user, false if not.</returns>
		/// 
		public Boolean IsCheckOutUser(Int32 itemID, Int32 userID)
		{
			return m_api.IsCheckOutUser(itemID, userID);
		}

		#endregion // CheckIn/out API
        
		#region guest user
		/// <summary>
		/// Create a new group with a description
		/// </summary>
		/// <param name="name">group name</param>
		/// <param name="parentGroupID">parent group id</param>
		/// <param name="description">plain text description</param>
		/// <returns>group id</returns>
		public int CreateGroup(String name, int parentGroupID, String description)
		{
			// This shares its name with the two-argument CreateGroup, but it adds a description
			// and calls a separate client overload.
			return m_api.CreateGroup(name, parentGroupID, description);
		}
		#endregion
	}
}
