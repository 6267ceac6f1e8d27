/*
 * Wraps one remote repository of users, groups, categories, items, item versions and permissions
 * behind typed methods, building on ServerConnector through the alias zddZ. Each method other than
 * the constructors takes the same path. It creates a request object of the type suited to the
 * operation, passes it and one operation code to fillEssentialInformation, sets only the fields
 * that operation reads, and hands the request to Process. When a value is wanted, it casts the
 * result to the matching response type and returns one property. The methods share no state,
 * except that GetItemDirectly(name, type, categoryName) copies two environment values into IsEform
 * and MultiScreenLicense.
 */
using zddZ = ServerConnector;
internal class RepositoryClient : zddZ {
	/// <summary>
	/// Stays false, the field default, until GetItemDirectly(name, type, categoryName) completes.
	/// After that it holds response.Environment.IsEform from the latest such call. No other method
	/// here reads or writes it, so it can be stale with respect to any other request.
	/// </summary>
	public bool IsEform;
	/// <summary>
	/// Starts at 0 and changes only in GetItemDirectly(name, type, categoryName), which copies
	/// response.Environment.MultiScreenLic into it. It keeps the value from the most recent such
	/// call, even across calls that fetch other items.
	/// </summary>
	public int MultiScreenLicense;

	/// <summary>
	/// Passes the URL form of the connection details unchanged to the base class. This class adds
	/// no setup of its own, so both constructors leave IsEform false and MultiScreenLicense 0.
	/// </summary>
	public RepositoryClient(string url, string id, string password, bool autoLogin, bool useUSL) : base(url, id, password, autoLogin, useUSL) {
	}

	/// <summary>
	/// Host-and-port variant of the constructor above, visible only inside the assembly. It also
	/// forwards all arguments to the base unchanged, including the autoLogin and useUSL flags.
	/// </summary>
	internal RepositoryClient(string ip, int port, string id, string password, bool autoLogin, bool useUSL) : base(ip, port, id, password, autoLogin, useUSL) {
	}

	/// <summary>
	/// Sends the whole attribute list as the repository configuration under SET_REPOSITORY_CONFIG.
	/// The method checks nothing about config itself; a null reference is simply assigned to
	/// Attributes.
	/// </summary>
	public void SetConfiguration(oz.util.OZAttributeList config) {
		oz.framework.cp.message.FrameworkRequestRepository request = new oz.framework.cp.message.FrameworkRequestRepository();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZFrameworkConst.SET_REPOSITORY_CONFIG);
		request.Attributes = config;
		// Process's return value is discarded here. Any outcome the server reports reaches the
		// caller only through what Process itself does, such as throwing.
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Uses the framework-level request type and an OZFrameworkConst code rather than the
	/// repository message types used everywhere else. It returns the Configuration list carried by
	/// the response.
	/// </summary>
	public oz.util.OZAttributeList GetConfiguration() {
		oz.framework.cp.message.FrameworkRequestRepository request = new oz.framework.cp.message.FrameworkRequestRepository();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZFrameworkConst.GET_REPOSITORY_CONFIG);
		// The cast goes through object, so the compiler accepts it whatever Process's static
		// return type is. At run time a response of another type throws InvalidCastException. A
		// null result passes the cast and then throws NullReferenceException on the property read.
		// Every typed method below follows the same pattern.
		oz.framework.cp.message.FrameworkResponseRepository response = (oz.framework.cp.message.FrameworkResponseRepository)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.Configuration;
	}

	/// <summary>
	/// Fills all four user fields and returns the IntUserID the server puts in the response.
	/// GroupID is sent as given, so the group has to exist on the server side for the call to mean
	/// anything.
	/// </summary>
	public int CreateUser(string name, string password, int groupID, string description) {
		oz.framework.cp.message.repository.OZRepositoryRequestUser request = new oz.framework.cp.message.repository.OZRepositoryRequestUser();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.CREATE_USER);
		request.UserName = name;
		request.Password = password;
		request.GroupID = groupID;
		request.Description = description;
		oz.framework.cp.message.repository.OZRepositoryResponseUser response = (oz.framework.cp.message.repository.OZRepositoryResponseUser)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.IntUserID;
	}

	/// <summary>
	/// Only IntUserID is set; the name, password and description fields of the shared user request
	/// type keep their defaults.
	/// </summary>
	public void DeleteUser(int userID) {
		oz.framework.cp.message.repository.OZRepositoryRequestUser request = new oz.framework.cp.message.repository.OZRepositoryRequestUser();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.DELETE_USER);
		request.IntUserID = userID;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Identifies the user by numeric ID and sends the new name. Compare DisableLogin and
	/// EnableLogin, which identify the user by name.
	/// </summary>
	public void UpdateUserName(int userID, string userName) {
		oz.framework.cp.message.repository.OZRepositoryRequestUser request = new oz.framework.cp.message.repository.OZRepositoryRequestUser();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_USERNAME);
		request.IntUserID = userID;
		request.UserName = userName;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Lookup opposite to GetUserID: it sends the ID and returns the UserName from the user
	/// response.
	/// </summary>
	public string GetUserName(int userID) {
		oz.framework.cp.message.repository.OZRepositoryRequestUser request = new oz.framework.cp.message.repository.OZRepositoryRequestUser();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_USERNAME_BYID);
		request.IntUserID = userID;
		oz.framework.cp.message.repository.OZRepositoryResponseUser response = (oz.framework.cp.message.repository.OZRepositoryResponseUser)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.UserName;
	}

	/// <summary>
	/// Keyed by user name, not ID, on the login request type. EnableLogin below is its counterpart
	/// with the same field set.
	/// </summary>
	public void DisableLogin(string userName) {
		oz.framework.cp.message.repository.OZRepositoryRequestUserLogin request = new oz.framework.cp.message.repository.OZRepositoryRequestUserLogin();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.DISABLE_USER_LOGIN);
		request.UserName = userName;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Sets only DefaultLoginValue and no user field, so it applies to no particular user. The int
	/// is sent as given, with no range check here.
	/// </summary>
	public void UpdateLoginDefault(int value) {
		oz.framework.cp.message.repository.OZRepositoryRequestUserLogin request = new oz.framework.cp.message.repository.OZRepositoryRequestUserLogin();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_LOGINDEFAULT);
		request.DefaultLoginValue = value;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Mirror of DisableLogin: the same request type and the same single UserName field, sent under
	/// the ENABLE_USER_LOGIN code.
	/// </summary>
	public void EnableLogin(string userName) {
		oz.framework.cp.message.repository.OZRepositoryRequestUserLogin request = new oz.framework.cp.message.repository.OZRepositoryRequestUserLogin();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.ENABLE_USER_LOGIN);
		request.UserName = userName;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Unlike Disable/EnableLogin, this login operation takes the numeric user ID. Nothing is
	/// returned.
	/// </summary>
	public void Logout(int userID) {
		oz.framework.cp.message.repository.OZRepositoryRequestUserLogin request = new oz.framework.cp.message.repository.OZRepositoryRequestUserLogin();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.LOGOUT_USER);
		request.IntUserID = userID;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Returns the response's CheckLogin flag for the given ID. It is the only login-request method
	/// here that reads a response.
	/// </summary>
	public bool IsLoggedIn(int userID) {
		oz.framework.cp.message.repository.OZRepositoryRequestUserLogin request = new oz.framework.cp.message.repository.OZRepositoryRequestUserLogin();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.ISLOGIN_USER);
		request.IntUserID = userID;
		oz.framework.cp.message.repository.OZRepositoryResponseUserLogin response = (oz.framework.cp.message.repository.OZRepositoryResponseUserLogin)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.CheckLogin;
	}

	/// <summary>
	/// Sends the ID and the candidate password as given and returns the response's CheckPassword
	/// flag. No hashing or trimming happens in this method.
	/// </summary>
	public bool CheckPassword(int userID, string password) {
		oz.framework.cp.message.repository.OZRepositoryRequestUserPwd request = new oz.framework.cp.message.repository.OZRepositoryRequestUserPwd();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.CHECK_USER_PWD);
		request.IntUserID = userID;
		request.Password = password;
		oz.framework.cp.message.repository.OZRepositoryResponseUserPwd response = (oz.framework.cp.message.repository.OZRepositoryResponseUserPwd)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.CheckPassword;
	}

	/// <summary>
	/// Uses the same password request type as CheckPassword but discards the response. Any failure
	/// surfaces only through Process.
	/// </summary>
	public void UpdatePassword(int userID, string password) {
		oz.framework.cp.message.repository.OZRepositoryRequestUserPwd request = new oz.framework.cp.message.repository.OZRepositoryRequestUserPwd();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_USER_PWD);
		request.IntUserID = userID;
		request.Password = password;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Overwrites the description by user ID. GetUserDescription below reads it back through the
	/// same request type.
	/// </summary>
	public void UpdateUserDescription(int userID, string description) {
		oz.framework.cp.message.repository.OZRepositoryRequestUserDesc request = new oz.framework.cp.message.repository.OZRepositoryRequestUserDesc();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_USER_DESCRIPTION);
		request.IntUserID = userID;
		request.Description = description;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Returns the Description string from the description response. This method passes a null or
	/// empty value through untouched.
	/// </summary>
	public string GetUserDescription(int userID) {
		oz.framework.cp.message.repository.OZRepositoryRequestUserDesc request = new oz.framework.cp.message.repository.OZRepositoryRequestUserDesc();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_USER_DESCRIPTION);
		request.IntUserID = userID;
		oz.framework.cp.message.repository.OZRepositoryResponseUserDesc response = (oz.framework.cp.message.repository.OZRepositoryResponseUserDesc)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.Description;
	}

	/// <summary>
	/// An int argument selects this overload, which sends a user ID and returns that user's
	/// GroupID. A string argument selects the group-path lookup below.
	/// </summary>
	public int GetGroupID(int userID) {
		oz.framework.cp.message.repository.OZRepositoryRequestUserID request = new oz.framework.cp.message.repository.OZRepositoryRequestUserID();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_GROUPID_USER);
		request.IntUserID = userID;
		oz.framework.cp.message.repository.OZRepositoryResponseUserID response = (oz.framework.cp.message.repository.OZRepositoryResponseUserID)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.GroupID;
	}

	/// <summary>
	/// Resolves a group by the string put in GroupName and returns the response's GroupID. It uses
	/// the group request type, not the user-ID type of the overload above.
	/// </summary>
	public int GetGroupID(string gruopPath) {
		oz.framework.cp.message.repository.OZRepositoryRequestGroup request = new oz.framework.cp.message.repository.OZRepositoryRequestGroup();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_GROUP_ID);
		request.GroupName = gruopPath;
		oz.framework.cp.message.repository.OZRepositoryResponseGroup response = (oz.framework.cp.message.repository.OZRepositoryResponseGroup)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.GroupID;
	}

	/// <summary>
	/// Shares its request and response types with GetGroupID(int) but sends UserName and reads
	/// IntUserID instead.
	/// </summary>
	public int GetUserID(string userName) {
		oz.framework.cp.message.repository.OZRepositoryRequestUserID request = new oz.framework.cp.message.repository.OZRepositoryRequestUserID();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_USERID_NAME);
		request.UserName = userName;
		oz.framework.cp.message.repository.OZRepositoryResponseUserID response = (oz.framework.cp.message.repository.OZRepositoryResponseUserID)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.IntUserID;
	}

	/// <summary>
	/// The group ID comes first and the user ID second, the reverse of most methods here. Both are
	/// int, so swapped arguments still compile.
	/// </summary>
	public void UpdateGroupID(int groupID, int userID) {
		oz.framework.cp.message.repository.OZRepositoryRequestUserID request = new oz.framework.cp.message.repository.OZRepositoryRequestUserID();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_GROUPID_USER);
		request.GroupID = groupID;
		request.IntUserID = userID;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Sets no filter field, so the request carries only what fillEssentialInformation puts on it.
	/// Returns the UserInfos array as received.
	/// </summary>
	public oz.framework.repository.OZRepositoryUser[] GetUserInfos() {
		oz.framework.cp.message.repository.OZRepositoryRequestUserList request = new oz.framework.cp.message.repository.OZRepositoryRequestUserList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_USER_LIST);
		oz.framework.cp.message.repository.OZRepositoryResponseUserList response = (oz.framework.cp.message.repository.OZRepositoryResponseUserList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.UserInfos;
	}

	/// <summary>
	/// Same request type as the parameterless overload, with a different code and GroupID set to
	/// restrict the list.
	/// </summary>
	public oz.framework.repository.OZRepositoryUser[] GetUserInfos(int groupID) {
		oz.framework.cp.message.repository.OZRepositoryRequestUserList request = new oz.framework.cp.message.repository.OZRepositoryRequestUserList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_USER_LIST_GROUP);
		request.GroupID = groupID;
		oz.framework.cp.message.repository.OZRepositoryResponseUserList response = (oz.framework.cp.message.repository.OZRepositoryResponseUserList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.UserInfos;
	}

	/// <summary>
	/// Sends an item ID and an Authority value and returns UserInfos. The list returned is whatever
	/// the server matches for that pair.
	/// </summary>
	public oz.framework.repository.OZRepositoryUser[] GetUserInfosOfItem(int itemID, oz.framework.repository.Authority permission) {
		oz.framework.cp.message.repository.OZRepositoryRequestUserList request = new oz.framework.cp.message.repository.OZRepositoryRequestUserList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_USER_LIST_AUTH_ITEM);
		request.IntItemID = itemID;
		request.Permission = permission;
		oz.framework.cp.message.repository.OZRepositoryResponseUserList response = (oz.framework.cp.message.repository.OZRepositoryResponseUserList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.UserInfos;
	}

	/// <summary>
	/// Category counterpart of GetUserInfosOfItem, setting IntCategoryID instead of IntItemID under
	/// its own code.
	/// </summary>
	public oz.framework.repository.OZRepositoryUser[] GetUserInfosOfCategory(int categoryID, oz.framework.repository.Authority permission) {
		oz.framework.cp.message.repository.OZRepositoryRequestUserList request = new oz.framework.cp.message.repository.OZRepositoryRequestUserList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_USERLISTAUTH_CATEGORY);
		request.IntCategoryID = categoryID;
		request.Permission = permission;
		oz.framework.cp.message.repository.OZRepositoryResponseUserList response = (oz.framework.cp.message.repository.OZRepositoryResponseUserList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.UserInfos;
	}

	/// <summary>
	/// Two-argument form sent under CREATE_GROUP with no description. The three-argument overload
	/// near the end uses NR_CREATE_GROUP and also sends Description.
	/// </summary>
	public int CreateGroup(string groupName, int parentGroupID) {
		oz.framework.cp.message.repository.OZRepositoryRequestGroup request = new oz.framework.cp.message.repository.OZRepositoryRequestGroup();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.CREATE_GROUP);
		request.GroupName = groupName;
		request.UpperGroupID = parentGroupID;
		oz.framework.cp.message.repository.OZRepositoryResponseGroup response = (oz.framework.cp.message.repository.OZRepositoryResponseGroup)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.GroupID;
	}

	/// <summary>
	/// Only GroupID is set on the group request; GroupName and UpperGroupID keep their defaults.
	/// </summary>
	public void DeleteGroup(int groupID) {
		oz.framework.cp.message.repository.OZRepositoryRequestGroup request = new oz.framework.cp.message.repository.OZRepositoryRequestGroup();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.DELETE_GROUP);
		request.GroupID = groupID;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Moves a group by setting UpperGroupID to parentGroupID. This method does nothing to stop a
	/// group being given itself or a descendant as parent.
	/// </summary>
	public void UpdateParentGroup(int groupID, int parentGroupID) {
		oz.framework.cp.message.repository.OZRepositoryRequestGroup request = new oz.framework.cp.message.repository.OZRepositoryRequestGroup();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_UPPER_GROUPID);
		request.GroupID = groupID;
		request.UpperGroupID = parentGroupID;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Sends the group ID with the new name; the response is discarded.
	/// </summary>
	public void UpdateGroupName(int groupID, string groupName) {
		oz.framework.cp.message.repository.OZRepositoryRequestGroup request = new oz.framework.cp.message.repository.OZRepositoryRequestGroup();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_GROUPNAME);
		request.GroupID = groupID;
		request.GroupName = groupName;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Takes userID first, then groupID, the same order as IsGroupAdministrator and the NR
	/// Add/Remove administrator methods.
	/// </summary>
	public void UpdateGroupAdministrator(int userID, int groupID) {
		oz.framework.cp.message.repository.OZRepositoryRequestGroupAdmin request = new oz.framework.cp.message.repository.OZRepositoryRequestGroupAdmin();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_USER_GROUPADMIN);
		request.IntUserID = userID;
		request.GroupID = groupID;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Returns the response's IsAdministrator flag for the user–group pair.
	/// </summary>
	public bool IsGroupAdministrator(int userID, int groupID) {
		oz.framework.cp.message.repository.OZRepositoryRequestGroupAdmin request = new oz.framework.cp.message.repository.OZRepositoryRequestGroupAdmin();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.IS_USER_GROUPADMIN);
		request.IntUserID = userID;
		request.GroupID = groupID;
		oz.framework.cp.message.repository.OZRepositoryResponseGroupAdmin response = (oz.framework.cp.message.repository.OZRepositoryResponseGroupAdmin)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.IsAdministrator;
	}

	/// <summary>
	/// Sends GroupID under GET_GROUP_LIST_GROUP and returns the GroupInfos array from the
	/// group-list response.
	/// </summary>
	public oz.framework.repository.OZRepositoryGroup[] GetChildGroupInfos(int groupID) {
		oz.framework.cp.message.repository.OZRepositoryRequestGroupList request = new oz.framework.cp.message.repository.OZRepositoryRequestGroupList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_GROUP_LIST_GROUP);
		request.GroupID = groupID;
		oz.framework.cp.message.repository.OZRepositoryResponseGroupList response = (oz.framework.cp.message.repository.OZRepositoryResponseGroupList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.GroupInfos;
	}

	/// <summary>
	/// Uses the group-list request with only GroupID set and returns the GroupInfos array from the
	/// group-list response.
	/// </summary>
	public oz.framework.repository.OZRepositoryGroup[] GetSubGroupInfos(int groupID) {
		oz.framework.cp.message.repository.OZRepositoryRequestGroupList request = new oz.framework.cp.message.repository.OZRepositoryRequestGroupList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_GROUP_ID);
		request.GroupID = groupID;
		oz.framework.cp.message.repository.OZRepositoryResponseGroupList response = (oz.framework.cp.message.repository.OZRepositoryResponseGroupList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.GroupInfos;
	}

	/// <summary>
	/// Shares the list request and response types with the array methods but reads the single
	/// GroupInfo property instead of GroupInfos.
	/// </summary>
	public oz.framework.repository.OZRepositoryGroup GetGroupInfo(int groupID) {
		oz.framework.cp.message.repository.OZRepositoryRequestGroupList request = new oz.framework.cp.message.repository.OZRepositoryRequestGroupList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_GROUPINFO);
		request.GroupID = groupID;
		oz.framework.cp.message.repository.OZRepositoryResponseGroupList response = (oz.framework.cp.message.repository.OZRepositoryResponseGroupList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.GroupInfo;
	}

	/// <summary>
	/// Lists groups for an item and an Authority value; the item counterpart of
	/// GetGroupInfosOfCategory below.
	/// </summary>
	public oz.framework.repository.OZRepositoryGroup[] GetGroupInfosOfItem(int itemID, oz.framework.repository.Authority permission) {
		oz.framework.cp.message.repository.OZRepositoryRequestGroupList request = new oz.framework.cp.message.repository.OZRepositoryRequestGroupList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_GROUP_LIST_AUTH_ITEM);
		request.IntItemID = itemID;
		request.Permission = permission;
		oz.framework.cp.message.repository.OZRepositoryResponseGroupList response = (oz.framework.cp.message.repository.OZRepositoryResponseGroupList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.GroupInfos;
	}

	/// <summary>
	/// Sets IntCategoryID and Permission and returns GroupInfos, following the pattern of
	/// GetUserInfosOfCategory.
	/// </summary>
	public oz.framework.repository.OZRepositoryGroup[] GetGroupInfosOfCategory(int categoryID, oz.framework.repository.Authority permission) {
		oz.framework.cp.message.repository.OZRepositoryRequestGroupList request = new oz.framework.cp.message.repository.OZRepositoryRequestGroupList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_GROUPLISTAUTH_CATEGORY);
		request.IntCategoryID = categoryID;
		request.Permission = permission;
		oz.framework.cp.message.repository.OZRepositoryResponseGroupList response = (oz.framework.cp.message.repository.OZRepositoryResponseGroupList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.GroupInfos;
	}

	/// <summary>
	/// The int categoryID selects CREATE_ITEM. This method neither rewinds nor disposes itemData,
	/// so the caller still owns the stream and should position it before calling. Returns the new
	/// item's IntItemID.
	/// </summary>
	public int CreateItem(string name, oz.framework.repository.OZItemType type, string description, int categoryID, System.IO.Stream itemData) {
		oz.framework.cp.message.repository.OZRepositoryRequestItem request = new oz.framework.cp.message.repository.OZRepositoryRequestItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.CREATE_ITEM);
		request.ItemName = name;
		request.ItemType = type;
		request.IntCategoryID = categoryID;
		request.Description = description;
		request.ItemData = itemData;
		oz.framework.cp.message.repository.OZRepositoryResponseItem response = (oz.framework.cp.message.repository.OZRepositoryResponseItem)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.IntItemID;
	}

	/// <summary>
	/// A string category selects this overload, which sends CategoryName under
	/// CREATE_ITEM_WITH_NAME and leaves IntCategoryID at its default. The stream is handled as in
	/// the int overload.
	/// </summary>
	public int CreateItem(string name, oz.framework.repository.OZItemType type, string description, string categoryName, System.IO.Stream itemData) {
		oz.framework.cp.message.repository.OZRepositoryRequestItem request = new oz.framework.cp.message.repository.OZRepositoryRequestItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.CREATE_ITEM_WITH_NAME);
		request.ItemName = name;
		request.ItemType = type;
		request.CategoryName = categoryName;
		request.Description = description;
		request.ItemData = itemData;
		oz.framework.cp.message.repository.OZRepositoryResponseItem response = (oz.framework.cp.message.repository.OZRepositoryResponseItem)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.IntItemID;
	}

	/// <summary>
	/// Looks an item up by name, type and numeric category, and returns IntItemID from the item
	/// response.
	/// </summary>
	public int GetItemID(string name, oz.framework.repository.OZItemType type, int categoryID) {
		oz.framework.cp.message.repository.OZRepositoryRequestItem request = new oz.framework.cp.message.repository.OZRepositoryRequestItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_ITEMID);
		request.ItemName = name;
		request.ItemType = type;
		request.IntCategoryID = categoryID;
		oz.framework.cp.message.repository.OZRepositoryResponseItem response = (oz.framework.cp.message.repository.OZRepositoryResponseItem)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.IntItemID;
	}

	/// <summary>
	/// Same lookup, but with the category given as a string in CategoryName under
	/// GET_ITEMID_WITH_PATH.
	/// </summary>
	public int GetItemID(string name, oz.framework.repository.OZItemType type, string categoryName) {
		oz.framework.cp.message.repository.OZRepositoryRequestItem request = new oz.framework.cp.message.repository.OZRepositoryRequestItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_ITEMID_WITH_PATH);
		request.ItemName = name;
		request.ItemType = type;
		request.CategoryName = categoryName;
		oz.framework.cp.message.repository.OZRepositoryResponseItem response = (oz.framework.cp.message.repository.OZRepositoryResponseItem)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.IntItemID;
	}

	/// <summary>
	/// Sends only IntItemID, with no category. Compare RemoveItem, which also sends a category ID
	/// under its own code.
	/// </summary>
	public void DeleteItem(int id) {
		oz.framework.cp.message.repository.OZRepositoryRequestItem request = new oz.framework.cp.message.repository.OZRepositoryRequestItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.DELETE_ITEM);
		request.IntItemID = id;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Sends both the item ID and a category ID and returns ItemStream. The caller takes the
	/// returned stream; this method does not read or close it.
	/// </summary>
	public System.IO.Stream GetItem(int id, int categoryID) {
		oz.framework.cp.message.repository.OZRepositoryRequestItem request = new oz.framework.cp.message.repository.OZRepositoryRequestItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_ITEM);
		request.IntItemID = id;
		request.IntCategoryID = categoryID;
		oz.framework.cp.message.repository.OZRepositoryResponseItem response = (oz.framework.cp.message.repository.OZRepositoryResponseItem)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.ItemStream;
	}

	/// <summary>
	/// Renames by item ID; type and category are not sent.
	/// </summary>
	public void UpdateItemName(int itemID, string itemName) {
		oz.framework.cp.message.repository.OZRepositoryRequestItem request = new oz.framework.cp.message.repository.OZRepositoryRequestItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_ITEMNAME);
		request.IntItemID = itemID;
		request.ItemName = itemName;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Returns the ItemPath string the server reports for the item ID.
	/// </summary>
	public string GetItemPath(int itemID) {
		oz.framework.cp.message.repository.OZRepositoryRequestItem request = new oz.framework.cp.message.repository.OZRepositoryRequestItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_ITEMPATH);
		request.IntItemID = itemID;
		oz.framework.cp.message.repository.OZRepositoryResponseItem response = (oz.framework.cp.message.repository.OZRepositoryResponseItem)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.ItemPath;
	}

	/// <summary>
	/// Fetches by name, type and category path, sending 0L as ModifiedTime. Before returning the
	/// stream it stores the response's environment values in IsEform and MultiScreenLicense. If
	/// Environment is null, the read below throws before either field changes.
	/// </summary>
	public System.IO.Stream GetItemDirectly(string name, oz.framework.repository.OZItemType type, string categoryName) {
		oz.framework.cp.message.repository.OZRepositoryRequestItem request = new oz.framework.cp.message.repository.OZRepositoryRequestItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_DIRECTITEM);
		request.ItemName = name;
		request.ItemType = type;
		request.CategoryName = categoryName;
		// Sent explicitly as zero; GetOdiObjstream sends the same value, and the compressed
		// overload does not set ModifiedTime at all.
		request.ModifiedTime = 0L;
		oz.framework.cp.message.repository.OZRepositoryResponseItem response = (oz.framework.cp.message.repository.OZRepositoryResponseItem)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		// This and the next line are the only writes to these fields in the class. Callers that
		// need them must have made this call first.
		IsEform = response.Environment.IsEform;
		MultiScreenLicense = response.Environment.MultiScreenLic;
		return response.ItemStream;
	}

	/// <summary>
	/// Fixes ItemType to ODI, so callers give only name and category. It uses GET_ITEM_DATAINFO
	/// and, unlike GetItemDirectly, leaves IsEform and MultiScreenLicense untouched.
	/// </summary>
	internal System.IO.Stream GetOdiObjstream(string name, string categoryName) {
		oz.framework.cp.message.repository.OZRepositoryRequestItem request = new oz.framework.cp.message.repository.OZRepositoryRequestItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_ITEM_DATAINFO);
		request.ItemName = name;
		request.ItemType = oz.framework.repository.OZItemType.ODI;
		request.CategoryName = categoryName;
		request.ModifiedTime = 0L;
		oz.framework.cp.message.repository.OZRepositoryResponseItem response = (oz.framework.cp.message.repository.OZRepositoryResponseItem)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.ItemStream;
	}

	/// <summary>
	/// The extra bool selects GET_DIRECT_ITEM_COMPRESSED and sends Compressed. This overload leaves
	/// ModifiedTime unset and does not refresh IsEform or MultiScreenLicense.
	/// </summary>
	public System.IO.Stream GetItemDirectly(string name, oz.framework.repository.OZItemType type, string categoryName, bool compressed) {
		oz.framework.cp.message.repository.OZRepositoryRequestItem request = new oz.framework.cp.message.repository.OZRepositoryRequestItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_DIRECT_ITEM_COMPRESSED);
		request.ItemName = name;
		request.ItemType = type;
		request.CategoryName = categoryName;
		request.Compressed = compressed;
		oz.framework.cp.message.repository.OZRepositoryResponseItem response = (oz.framework.cp.message.repository.OZRepositoryResponseItem)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.ItemStream;
	}

	/// <summary>
	/// Replaces an item's content by ID under UPDATE_ITEM_FILE. As with CreateItem, the stream is
	/// neither rewound nor disposed here.
	/// </summary>
	public void UpdateItem(int id, System.IO.Stream itemData) {
		oz.framework.cp.message.repository.OZRepositoryRequestItem request = new oz.framework.cp.message.repository.OZRepositoryRequestItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_ITEM_FILE);
		request.IntItemID = id;
		request.ItemData = itemData;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Name-based variant of UpdateItem: it identifies the item by name, type and category string
	/// instead of ID.
	/// </summary>
	public void UpdateItemDirectly(string name, oz.framework.repository.OZItemType type, string categoryName, System.IO.Stream itemData) {
		oz.framework.cp.message.repository.OZRepositoryRequestItem request = new oz.framework.cp.message.repository.OZRepositoryRequestItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_DIRECT_ITEM_FILE);
		request.ItemName = name;
		request.ItemType = type;
		request.CategoryName = categoryName;
		request.ItemData = itemData;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Returns the response's HasItem flag, so a missing item shows up as a returned value rather
	/// than through a failed ID lookup.
	/// </summary>
	public bool HasItem(string name, oz.framework.repository.OZItemType type, string categoryName) {
		oz.framework.cp.message.repository.OZRepositoryRequestItem request = new oz.framework.cp.message.repository.OZRepositoryRequestItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.HAS_SPECIFIC_ITEM);
		request.ItemName = name;
		request.ItemType = type;
		request.CategoryName = categoryName;
		oz.framework.cp.message.repository.OZRepositoryResponseItem response = (oz.framework.cp.message.repository.OZRepositoryResponseItem)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.HasItem;
	}

	/// <summary>
	/// An int argument is an item ID; this overload returns the IntCategoryID holding that item.
	/// GetCategoryID(string) resolves a path instead.
	/// </summary>
	public int GetCategoryID(int itemID) {
		oz.framework.cp.message.repository.OZRepositoryRequestInfoByItem request = new oz.framework.cp.message.repository.OZRepositoryRequestInfoByItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_CATEGORYID_ITEM);
		request.IntItemID = itemID;
		oz.framework.cp.message.repository.OZRepositoryResponseInfoByItem response = (oz.framework.cp.message.repository.OZRepositoryResponseInfoByItem)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.IntCategoryID;
	}

	/// <summary>
	/// Three ints in the order current category, new category, item. The compiler cannot catch
	/// swapped arguments.
	/// </summary>
	public void UpdateCategoryID(int categoryID, int newCategoryID, int itemID) {
		oz.framework.cp.message.repository.OZRepositoryRequestInfoByItem request = new oz.framework.cp.message.repository.OZRepositoryRequestInfoByItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_CATEGORYID_ITEM);
		request.IntCategoryID = categoryID;
		request.NewCategoryID = newCategoryID;
		request.IntItemID = itemID;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// No filter field is set; returns the ItemInfos array under GET_ITEM_LIST.
	/// </summary>
	public oz.framework.repository.OZRepositoryItem[] GetItemInfos() {
		oz.framework.cp.message.repository.OZRepositoryRequestItemList request = new oz.framework.cp.message.repository.OZRepositoryRequestItemList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_ITEM_LIST);
		oz.framework.cp.message.repository.OZRepositoryResponseItemList response = (oz.framework.cp.message.repository.OZRepositoryResponseItemList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.ItemInfos;
	}

	/// <summary>
	/// Uses the item-list types but reads the single ItemInfo property for the given ID.
	/// </summary>
	public oz.framework.repository.OZRepositoryItem GetItemInfo(int id) {
		oz.framework.cp.message.repository.OZRepositoryRequestItemList request = new oz.framework.cp.message.repository.OZRepositoryRequestItemList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_ITEMINFO);
		request.IntItemID = id;
		oz.framework.cp.message.repository.OZRepositoryResponseItemList response = (oz.framework.cp.message.repository.OZRepositoryResponseItemList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.ItemInfo;
	}

	/// <summary>
	/// The int overload filters by IntCategoryID; the string overload below filters by
	/// CategoryFullPath.
	/// </summary>
	public oz.framework.repository.OZRepositoryItem[] GetItemInfos(int categoryID) {
		oz.framework.cp.message.repository.OZRepositoryRequestItemList request = new oz.framework.cp.message.repository.OZRepositoryRequestItemList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_ITEM_LIST_CATEGORY);
		request.IntCategoryID = categoryID;
		oz.framework.cp.message.repository.OZRepositoryResponseItemList response = (oz.framework.cp.message.repository.OZRepositoryResponseItemList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.ItemInfos;
	}

	/// <summary>
	/// Same as the int overload but with the category identified by its full path string.
	/// </summary>
	public oz.framework.repository.OZRepositoryItem[] GetItemInfos(string categoryFullPath) {
		oz.framework.cp.message.repository.OZRepositoryRequestItemList request = new oz.framework.cp.message.repository.OZRepositoryRequestItemList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_ITEM_LIST_CATEGORY_NAME);
		request.CategoryFullPath = categoryFullPath;
		oz.framework.cp.message.repository.OZRepositoryResponseItemList response = (oz.framework.cp.message.repository.OZRepositoryResponseItemList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.ItemInfos;
	}

	/// <summary>
	/// Restricts the category's list to one user and Authority value. The string-path twin below
	/// takes the same user and permission.
	/// </summary>
	public oz.framework.repository.OZRepositoryItem[] GetItemInfos(int categoryID, int userID, oz.framework.repository.Authority permission) {
		oz.framework.cp.message.repository.OZRepositoryRequestItemList request = new oz.framework.cp.message.repository.OZRepositoryRequestItemList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_USER);
		request.IntCategoryID = categoryID;
		request.IntUserID = userID;
		request.Permission = permission;
		oz.framework.cp.message.repository.OZRepositoryResponseItemList response = (oz.framework.cp.message.repository.OZRepositoryResponseItemList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.ItemInfos;
	}

	/// <summary>
	/// Path-based twin of the overload above, sent under the _CNAME code with CategoryFullPath in
	/// place of IntCategoryID.
	/// </summary>
	public oz.framework.repository.OZRepositoryItem[] GetItemInfos(string categoryFullPath, int userID, oz.framework.repository.Authority permission) {
		oz.framework.cp.message.repository.OZRepositoryRequestItemList request = new oz.framework.cp.message.repository.OZRepositoryRequestItemList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_USER_CNAME);
		request.CategoryFullPath = categoryFullPath;
		request.IntUserID = userID;
		request.Permission = permission;
		oz.framework.cp.message.repository.OZRepositoryResponseItemList response = (oz.framework.cp.message.repository.OZRepositoryResponseItemList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.ItemInfos;
	}

	/// <summary>
	/// With three arguments, the first int is a category ID and the second a group ID. The
	/// two-argument overload further down takes only a group ID.
	/// </summary>
	public oz.framework.repository.OZRepositoryItem[] GetItemInfosOfGroup(int categoryID, int groupID, oz.framework.repository.Authority permission) {
		oz.framework.cp.message.repository.OZRepositoryRequestItemList request = new oz.framework.cp.message.repository.OZRepositoryRequestItemList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_GROUP);
		request.IntCategoryID = categoryID;
		request.GroupID = groupID;
		request.Permission = permission;
		oz.framework.cp.message.repository.OZRepositoryResponseItemList response = (oz.framework.cp.message.repository.OZRepositoryResponseItemList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.ItemInfos;
	}

	/// <summary>
	/// Path-based twin of the group overload above; it sets CategoryFullPath instead of
	/// IntCategoryID.
	/// </summary>
	public oz.framework.repository.OZRepositoryItem[] GetItemInfosOfGroup(string categoryFullPath, int groupID, oz.framework.repository.Authority permission) {
		oz.framework.cp.message.repository.OZRepositoryRequestItemList request = new oz.framework.cp.message.repository.OZRepositoryRequestItemList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_ITEMLIST_WITH_PERMISSION_GROUP_CNAME);
		request.CategoryFullPath = categoryFullPath;
		request.GroupID = groupID;
		request.Permission = permission;
		oz.framework.cp.message.repository.OZRepositoryResponseItemList response = (oz.framework.cp.message.repository.OZRepositoryResponseItemList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.ItemInfos;
	}

	/// <summary>
	/// Not limited to a category: sends only the user ID and Authority value under
	/// GET_ITEM_LIST_AUTH_USER.
	/// </summary>
	public oz.framework.repository.OZRepositoryItem[] GetItemInfosOfUser(int userID, oz.framework.repository.Authority permission) {
		oz.framework.cp.message.repository.OZRepositoryRequestItemList request = new oz.framework.cp.message.repository.OZRepositoryRequestItemList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_ITEM_LIST_AUTH_USER);
		request.IntUserID = userID;
		request.Permission = permission;
		oz.framework.cp.message.repository.OZRepositoryResponseItemList response = (oz.framework.cp.message.repository.OZRepositoryResponseItemList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.ItemInfos;
	}

	/// <summary>
	/// The two-argument overload sends no category. It asks for items by group and Authority value
	/// under GET_ITEM_LIST_AUTH_GROUP.
	/// </summary>
	public oz.framework.repository.OZRepositoryItem[] GetItemInfosOfGroup(int groupID, oz.framework.repository.Authority permission) {
		oz.framework.cp.message.repository.OZRepositoryRequestItemList request = new oz.framework.cp.message.repository.OZRepositoryRequestItemList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_ITEM_LIST_AUTH_GROUP);
		request.GroupID = groupID;
		request.Permission = permission;
		oz.framework.cp.message.repository.OZRepositoryResponseItemList response = (oz.framework.cp.message.repository.OZRepositoryResponseItemList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.ItemInfos;
	}

	/// <summary>
	/// Creates one category under a numeric parent and returns its IntCategoryID.
	/// </summary>
	public int CreateCategory(string name, int parentCategoryID) {
		oz.framework.cp.message.repository.OZRepositoryRequestCategory request = new oz.framework.cp.message.repository.OZRepositoryRequestCategory();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.CREATE_CATEGORY);
		request.CategoryName = name;
		request.ParentCategoryID = parentCategoryID;
		oz.framework.cp.message.repository.OZRepositoryResponseCategory response = (oz.framework.cp.message.repository.OZRepositoryResponseCategory)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.IntCategoryID;
	}

	/// <summary>
	/// A lone string selects CREATE_CATEGORY_WITH_PATH, which sends CategoryPath with no parent ID
	/// and returns IntCategoryID.
	/// </summary>
	public int CreateCategory(string categoryPath) {
		oz.framework.cp.message.repository.OZRepositoryRequestCategory request = new oz.framework.cp.message.repository.OZRepositoryRequestCategory();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.CREATE_CATEGORY_WITH_PATH);
		request.CategoryPath = categoryPath;
		oz.framework.cp.message.repository.OZRepositoryResponseCategory response = (oz.framework.cp.message.repository.OZRepositoryResponseCategory)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.IntCategoryID;
	}

	/// <summary>
	/// Sends only IntCategoryID. This method neither checks GetItemCount first nor moves the
	/// category's items elsewhere.
	/// </summary>
	public void DeleteCategory(int id) {
		oz.framework.cp.message.repository.OZRepositoryRequestCategory request = new oz.framework.cp.message.repository.OZRepositoryRequestCategory();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.DELETE_CATEGORY);
		request.IntCategoryID = id;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Sends the string as CategoryPath, the same field CreateCategory(string) uses, and returns
	/// IntCategoryID.
	/// </summary>
	public int GetCategoryID(string fullPath) {
		oz.framework.cp.message.repository.OZRepositoryRequestCategory request = new oz.framework.cp.message.repository.OZRepositoryRequestCategory();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_CATEGORYID);
		request.CategoryPath = fullPath;
		oz.framework.cp.message.repository.OZRepositoryResponseCategory response = (oz.framework.cp.message.repository.OZRepositoryResponseCategory)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.IntCategoryID;
	}

	/// <summary>
	/// Category counterpart of UpdateParentGroup; it sets ParentCategoryID on the category request.
	/// </summary>
	public void UpdateParentCategory(int id, int parentCategoryID) {
		oz.framework.cp.message.repository.OZRepositoryRequestCategory request = new oz.framework.cp.message.repository.OZRepositoryRequestCategory();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_UPPER_CATEGORYID);
		request.IntCategoryID = id;
		request.ParentCategoryID = parentCategoryID;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Renames by category ID with CategoryName; ParentCategoryID is left at its default.
	/// </summary>
	public void UpdateCategoryName(int id, string name) {
		oz.framework.cp.message.repository.OZRepositoryRequestCategory request = new oz.framework.cp.message.repository.OZRepositoryRequestCategory();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_CATEGORYNAME);
		request.IntCategoryID = id;
		request.CategoryName = name;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Returns the ItemCount field of the category response, not the length of any list. It costs
	/// one request, however many items there are.
	/// </summary>
	public int GetItemCount(int categoryID) {
		oz.framework.cp.message.repository.OZRepositoryRequestCategory request = new oz.framework.cp.message.repository.OZRepositoryRequestCategory();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_ITEMCOUNT_IN_CATEGORY);
		request.IntCategoryID = categoryID;
		oz.framework.cp.message.repository.OZRepositoryResponseCategory response = (oz.framework.cp.message.repository.OZRepositoryResponseCategory)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.ItemCount;
	}

	/// <summary>
	/// Returns the CategoryInfos array under GET_CATEGORY_LIST_CATEGORY for the given category ID.
	/// </summary>
	public oz.framework.repository.OZRepositoryCategory[] GetCategoryInfos(int id) {
		oz.framework.cp.message.repository.OZRepositoryRequestCategoryList request = new oz.framework.cp.message.repository.OZRepositoryRequestCategoryList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_CATEGORY_LIST_CATEGORY);
		request.IntCategoryID = id;
		oz.framework.cp.message.repository.OZRepositoryResponseCategoryList response = (oz.framework.cp.message.repository.OZRepositoryResponseCategoryList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.CategoryInfos;
	}

	/// <summary>
	/// Narrows the category list to one user and Authority value; the group variant below sets
	/// GroupID instead.
	/// </summary>
	public oz.framework.repository.OZRepositoryCategory[] GetCategoryInfosOfUser(int id, int userID, oz.framework.repository.Authority permission) {
		oz.framework.cp.message.repository.OZRepositoryRequestCategoryList request = new oz.framework.cp.message.repository.OZRepositoryRequestCategoryList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_USER);
		request.IntCategoryID = id;
		request.IntUserID = userID;
		request.Permission = permission;
		oz.framework.cp.message.repository.OZRepositoryResponseCategoryList response = (oz.framework.cp.message.repository.OZRepositoryResponseCategoryList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.CategoryInfos;
	}

	/// <summary>
	/// Same as the user variant but keyed by group ID.
	/// </summary>
	public oz.framework.repository.OZRepositoryCategory[] GetCategoryInfosOfGroup(int id, int groupID, oz.framework.repository.Authority permission) {
		oz.framework.cp.message.repository.OZRepositoryRequestCategoryList request = new oz.framework.cp.message.repository.OZRepositoryRequestCategoryList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_GROUP);
		request.IntCategoryID = id;
		request.GroupID = groupID;
		request.Permission = permission;
		oz.framework.cp.message.repository.OZRepositoryResponseCategoryList response = (oz.framework.cp.message.repository.OZRepositoryResponseCategoryList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.CategoryInfos;
	}

	/// <summary>
	/// Reads the single CategoryInfo rather than the CategoryInfos array that the other list
	/// methods return.
	/// </summary>
	public oz.framework.repository.OZRepositoryCategory GetCategoryInfo(int id) {
		oz.framework.cp.message.repository.OZRepositoryRequestCategoryList request = new oz.framework.cp.message.repository.OZRepositoryRequestCategoryList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_CATEGORYINFO);
		request.IntCategoryID = id;
		oz.framework.cp.message.repository.OZRepositoryResponseCategoryList response = (oz.framework.cp.message.repository.OZRepositoryResponseCategoryList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.CategoryInfo;
	}

	/// <summary>
	/// Sends the item, the user and the folder string; nothing comes back. Use IsCheckOutUser to
	/// read check-out state afterwards.
	/// </summary>
	public void CheckOut(int itemID, int userID, string checkoutFolder) {
		oz.framework.cp.message.repository.OZRepositoryRequestItemCheck request = new oz.framework.cp.message.repository.OZRepositoryRequestItemCheck();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.CHECK_OUT_ITEM);
		request.IntItemID = itemID;
		request.IntUserID = userID;
		request.CheckoutFolder = checkoutFolder;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Returns the CheckOutUser flag from the check response; this method does not interpret it.
	/// </summary>
	public bool UndoCheckOut(int itemID, int userID) {
		oz.framework.cp.message.repository.OZRepositoryRequestItemCheck request = new oz.framework.cp.message.repository.OZRepositoryRequestItemCheck();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UNDO_CHECK_OUT_ITEM);
		request.IntItemID = itemID;
		request.IntUserID = userID;
		oz.framework.cp.message.repository.OZRepositoryResponseItemCheck response = (oz.framework.cp.message.repository.OZRepositoryResponseItemCheck)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.CheckOutUser;
	}

	/// <summary>
	/// keepCheckOut is the first argument and is sent as KeepCheckout together with the new content
	/// stream. Returns the response's CheckOutUser flag.
	/// </summary>
	public bool CheckIn(bool keepCheckOut, int itemID, int userID, System.IO.Stream itemData) {
		oz.framework.cp.message.repository.OZRepositoryRequestItemCheck request = new oz.framework.cp.message.repository.OZRepositoryRequestItemCheck();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.CHECK_IN_ITEM);
		request.IntItemID = itemID;
		request.IntUserID = userID;
		request.KeepCheckout = keepCheckOut;
		request.ItemData = itemData;
		oz.framework.cp.message.repository.OZRepositoryResponseItemCheck response = (oz.framework.cp.message.repository.OZRepositoryResponseItemCheck)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.CheckOutUser;
	}

	/// <summary>
	/// Sends the item ID and the version number to roll back to; the response is discarded.
	/// </summary>
	public void RollBack(int itemID, int itemVersion) {
		oz.framework.cp.message.repository.OZRepositoryRequestItemCheck request = new oz.framework.cp.message.repository.OZRepositoryRequestItemCheck();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.ROLLBACK_ITEM);
		request.IntItemID = itemID;
		request.ItemVersion = itemVersion;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Reads ItemData from the check response, whereas the item-request methods above read
	/// ItemStream. The version int is sent as given.
	/// </summary>
	public System.IO.Stream GetItemByVersion(int id, int version) {
		oz.framework.cp.message.repository.OZRepositoryRequestItemCheck request = new oz.framework.cp.message.repository.OZRepositoryRequestItemCheck();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_ITEM_BYVERSION);
		request.IntItemID = id;
		request.ItemVersion = version;
		oz.framework.cp.message.repository.OZRepositoryResponseItemCheck response = (oz.framework.cp.message.repository.OZRepositoryResponseItemCheck)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.ItemData;
	}

	/// <summary>
	/// Sets only IntItemID and returns the HistoryInfos array from the check response.
	/// </summary>
	public oz.framework.repository.OZRepositoryHistory[] GetHistoryInfos(int itemID) {
		oz.framework.cp.message.repository.OZRepositoryRequestItemCheck request = new oz.framework.cp.message.repository.OZRepositoryRequestItemCheck();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_HISTORY_LIST);
		request.IntItemID = itemID;
		oz.framework.cp.message.repository.OZRepositoryResponseItemCheck response = (oz.framework.cp.message.repository.OZRepositoryResponseItemCheck)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.HistoryInfos;
	}

	/// <summary>
	/// Sends the item ID and a version number in ItemVersion; how that version bounds the clearing
	/// is decided by the server.
	/// </summary>
	public void ClearHistory(int itemID, int version) {
		oz.framework.cp.message.repository.OZRepositoryRequestItemCheck request = new oz.framework.cp.message.repository.OZRepositoryRequestItemCheck();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.CLEAR_HISTORY);
		request.IntItemID = itemID;
		request.ItemVersion = version;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Asks whether the given user holds the check-out on the item and returns the CheckOutUser
	/// flag.
	/// </summary>
	public bool IsCheckOutUser(int itemID, int userID) {
		oz.framework.cp.message.repository.OZRepositoryRequestItemCheck request = new oz.framework.cp.message.repository.OZRepositoryRequestItemCheck();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.CHECK_OUT_USER);
		request.IntItemID = itemID;
		request.IntUserID = userID;
		oz.framework.cp.message.repository.OZRepositoryResponseItemCheck response = (oz.framework.cp.message.repository.OZRepositoryResponseItemCheck)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.CheckOutUser;
	}

	/// <summary>
	/// Takes the category ID first, then the item ID, and sends both under
	/// NR_REMOVE_ITEM_FROM_CATEGORY. DeleteItem sends only an item ID under DELETE_ITEM.
	/// </summary>
	public void RemoveItem(int categoryID, int itemID) {
		oz.framework.cp.message.repository.OZRepositoryRequestItem request = new oz.framework.cp.message.repository.OZRepositoryRequestItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.NR_REMOVE_ITEM_FROM_CATEGORY);
		request.IntCategoryID = categoryID;
		request.IntItemID = itemID;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Three-argument overload sent under NR_CREATE_GROUP with Description; the two-argument form
	/// sends CREATE_GROUP without it. Returns GroupID.
	/// </summary>
	public int CreateGroup(string name, int parentGroupID, string description) {
		oz.framework.cp.message.repository.OZRepositoryRequestGroup request = new oz.framework.cp.message.repository.OZRepositoryRequestGroup();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.NR_CREATE_GROUP);
		request.GroupName = name;
		request.UpperGroupID = parentGroupID;
		request.Description = description;
		oz.framework.cp.message.repository.OZRepositoryResponseGroup response = (oz.framework.cp.message.repository.OZRepositoryResponseGroup)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.GroupID;
	}

	/// <summary>
	/// Pairs with RemoveGroupAdministrator: same request type and same user-then-group argument
	/// order, under NR_ADD_GROUP_ADMIN.
	/// </summary>
	public void AddGroupAdministrator(int userID, int groupID) {
		oz.framework.cp.message.repository.OZRepositoryRequestGroupAdmin request = new oz.framework.cp.message.repository.OZRepositoryRequestGroupAdmin();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.NR_ADD_GROUP_ADMIN);
		request.IntUserID = userID;
		request.GroupID = groupID;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Sends the same two fields as AddGroupAdministrator under NR_REMOVE_GROUP_ADMIN.
	/// </summary>
	public void RemoveGroupAdministrator(int userID, int groupID) {
		oz.framework.cp.message.repository.OZRepositoryRequestGroupAdmin request = new oz.framework.cp.message.repository.OZRepositoryRequestGroupAdmin();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.NR_REMOVE_GROUP_ADMIN);
		request.IntUserID = userID;
		request.GroupID = groupID;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Uses the category request type, setting IntUserID and IntCategoryID in user-then-category
	/// order.
	/// </summary>
	public void AddCategoryAdministrator(int userID, int categoryID) {
		oz.framework.cp.message.repository.OZRepositoryRequestCategory request = new oz.framework.cp.message.repository.OZRepositoryRequestCategory();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.NR_ADD_CATEGORY_ADMIN);
		request.IntUserID = userID;
		request.IntCategoryID = categoryID;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Removal counterpart of AddCategoryAdministrator, with the same fields and order.
	/// </summary>
	public void RemoveCategoryAdministrator(int userID, int categoryID) {
		oz.framework.cp.message.repository.OZRepositoryRequestCategory request = new oz.framework.cp.message.repository.OZRepositoryRequestCategory();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.NR_REMOVE_CATEGORY_ADMIN);
		request.IntUserID = userID;
		request.IntCategoryID = categoryID;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Item counterpart of the category administrator methods; it reuses the item request type with
	/// IntUserID and IntItemID.
	/// </summary>
	public void AddItemAdministrator(int userID, int itemID) {
		oz.framework.cp.message.repository.OZRepositoryRequestItem request = new oz.framework.cp.message.repository.OZRepositoryRequestItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.NR_ADD_ITEM_ADMIN);
		request.IntUserID = userID;
		request.IntItemID = itemID;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Removal counterpart of AddItemAdministrator under NR_REMOVE_ITEM_ADMIN.
	/// </summary>
	public void RemoveItemAdministrator(int userID, int itemID) {
		oz.framework.cp.message.repository.OZRepositoryRequestItem request = new oz.framework.cp.message.repository.OZRepositoryRequestItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.NR_REMOVE_ITEM_ADMIN);
		request.IntUserID = userID;
		request.IntItemID = itemID;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// The int is an administrator's user ID, sent as IntUserID. It returns GroupInfos for that
	/// user, unlike GetChildGroupInfos(int), which takes a group ID.
	/// </summary>
	public oz.framework.repository.OZRepositoryGroup[] GetGroupInfos(int adminID) {
		oz.framework.cp.message.repository.OZRepositoryRequestGroupList request = new oz.framework.cp.message.repository.OZRepositoryRequestGroupList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.NR_GET_GROUPLIST_UNDER_ADMIN_USER);
		request.IntUserID = adminID;
		oz.framework.cp.message.repository.OZRepositoryResponseGroupList response = (oz.framework.cp.message.repository.OZRepositoryResponseGroupList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.GroupInfos;
	}

	/// <summary>
	/// Sets Description on the item request by item ID; the response is discarded.
	/// </summary>
	public void UpdateItemDescription(int itemID, string description) {
		oz.framework.cp.message.repository.OZRepositoryRequestItem request = new oz.framework.cp.message.repository.OZRepositoryRequestItem();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_ITEM_DESCRIPTION);
		request.IntItemID = itemID;
		request.Description = description;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Getter order is category then user; the matching update below takes user first. Keep
	/// positional arguments aligned. Returns the Permission value from the authority response.
	/// </summary>
	public oz.framework.repository.Authority GetUserAuthorityToCategory(int categoryID, int userID) {
		oz.framework.cp.message.repository.OZRepositoryRequestAuthority request = new oz.framework.cp.message.repository.OZRepositoryRequestAuthority();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_USERAUTH_CATEGORY);
		request.IntCategoryID = categoryID;
		request.IntUserID = userID;
		oz.framework.cp.message.repository.OZRepositoryResponseAuthority response = (oz.framework.cp.message.repository.OZRepositoryResponseAuthority)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.Permission;
	}

	/// <summary>
	/// Sends user, category and the Authority value to store; nothing is returned.
	/// </summary>
	public void UpdateUserAuthorityToCategory(int userID, int categoryID, oz.framework.repository.Authority permission) {
		oz.framework.cp.message.repository.OZRepositoryRequestAuthority request = new oz.framework.cp.message.repository.OZRepositoryRequestAuthority();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_CATEGORY_USERAUTH);
		request.IntUserID = userID;
		request.IntCategoryID = categoryID;
		request.Permission = permission;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Item then user, mirroring the category getter; returns Permission.
	/// </summary>
	public oz.framework.repository.Authority GetUserAuthorityToItem(int itemID, int userID) {
		oz.framework.cp.message.repository.OZRepositoryRequestAuthority request = new oz.framework.cp.message.repository.OZRepositoryRequestAuthority();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_USER_AUTH_ITEM);
		request.IntItemID = itemID;
		request.IntUserID = userID;
		oz.framework.cp.message.repository.OZRepositoryResponseAuthority response = (oz.framework.cp.message.repository.OZRepositoryResponseAuthority)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.Permission;
	}

	/// <summary>
	/// User first, then item, then the Authority value, the same order as the category update.
	/// </summary>
	public void UpdateUserAuthorityToItem(int userID, int itemID, oz.framework.repository.Authority permission) {
		oz.framework.cp.message.repository.OZRepositoryRequestAuthority request = new oz.framework.cp.message.repository.OZRepositoryRequestAuthority();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_ITEM_USER_AUTH);
		request.IntUserID = userID;
		request.IntItemID = itemID;
		request.Permission = permission;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Sends the item ID and a group ID under GET_GROU_AUTH_ITEM and returns the response's
	/// Permission.
	/// </summary>
	public oz.framework.repository.Authority GetGroupAuthorityToItem(int itemID, int groupID) {
		oz.framework.cp.message.repository.OZRepositoryRequestAuthority request = new oz.framework.cp.message.repository.OZRepositoryRequestAuthority();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_GROU_AUTH_ITEM);
		request.IntItemID = itemID;
		request.GroupID = groupID;
		oz.framework.cp.message.repository.OZRepositoryResponseAuthority response = (oz.framework.cp.message.repository.OZRepositoryResponseAuthority)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.Permission;
	}

	/// <summary>
	/// Group-first update of a group's Authority on an item.
	/// </summary>
	public void UpdateGroupAuthorityToItem(int groupID, int itemID, oz.framework.repository.Authority permission) {
		oz.framework.cp.message.repository.OZRepositoryRequestAuthority request = new oz.framework.cp.message.repository.OZRepositoryRequestAuthority();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_ITEM_GROUP_AUTH);
		request.GroupID = groupID;
		request.IntItemID = itemID;
		request.Permission = permission;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Category then group; returns Permission from the authority response.
	/// </summary>
	public oz.framework.repository.Authority GetGroupAuthorityToCategory(int categoryID, int groupID) {
		oz.framework.cp.message.repository.OZRepositoryRequestAuthority request = new oz.framework.cp.message.repository.OZRepositoryRequestAuthority();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_GROUPAUTH_CATEGORY);
		request.IntCategoryID = categoryID;
		request.GroupID = groupID;
		oz.framework.cp.message.repository.OZRepositoryResponseAuthority response = (oz.framework.cp.message.repository.OZRepositoryResponseAuthority)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.Permission;
	}

	/// <summary>
	/// Group, category, Authority: the same order as UpdateGroupAuthorityToItem.
	/// </summary>
	public void UpdateGroupAuthorityToCategory(int groupID, int categoryID, oz.framework.repository.Authority permission) {
		oz.framework.cp.message.repository.OZRepositoryRequestAuthority request = new oz.framework.cp.message.repository.OZRepositoryRequestAuthority();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.UPDATE_CATEGORY_GROUPAUTH);
		request.GroupID = groupID;
		request.IntCategoryID = categoryID;
		request.Permission = permission;
		Process((oz.framework.cp.message.OZCPRequest)request);
	}

	/// <summary>
	/// Takes no argument and sends the user name already held in the request's Environment. Returns
	/// CategoryInfos.
	/// </summary>
	public oz.framework.repository.OZRepositoryCategory[] GetRootCategoryOverview() {
		oz.framework.cp.message.repository.OZRepositoryRequestCategoryList request = new oz.framework.cp.message.repository.OZRepositoryRequestCategoryList();
		fillEssentialInformation(request, (System.Enum)oz.framework.cp.message.OZRepositoryMessage.GET_CATEGORYLIST_OVER_VIEW_IN_ROOT);
		// Runs after fillEssentialInformation, so it copies whatever Environment.UserName holds
		// once that call returns. Moving it above that call would change what is read.
		request.UserName = request.Environment.UserName;
		oz.framework.cp.message.repository.OZRepositoryResponseCategoryList response = (oz.framework.cp.message.repository.OZRepositoryResponseCategoryList)(object)Process((oz.framework.cp.message.OZCPRequest)request);
		return response.CategoryInfos;
	}
}
