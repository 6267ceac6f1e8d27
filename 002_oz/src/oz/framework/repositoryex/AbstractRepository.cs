/*
 * Declares the extended repository contract. IRepository is the root: it is opened, takes a login,
 * and exposes sub-interfaces for categories, items, history, groups, users, multi-login control
 * and the four authority links. Each sub-interface holds a Repository back-reference and an
 * AccessType flag set whose bits are named after operations. Most calls take an untyped session
 * object, the same type Login returns, and many also take a client IP. Batch calls use parallel
 * arrays and receive errCodes and errMsgs arrays that an implementation can write into index by
 * index.
 */
using System;

using oz.util;
using oz.script.js;
using oz.framework.log;
using oz.framework.config;
using oz.framework.exception;
using oz.framework.errorcode;
using oz.framework.engine;
using oz.framework.cp;
using oz.framework.var.index;
using oz.framework.cp.io;

using oz.framework.repositoryex.adapter;
using oz.framework.repositoryex.auth;
using oz.framework.repositoryex.exception;
using oz.framework.repositoryex.info;

namespace oz.framework.repositoryex {

  /// <summary>
  /// Reached through IRepository.ExternalLogin. Its CheckPassword returns a string, not the bool of
  /// IRepositoryUser.CheckPassword, and its CreateUser(userid, pwd) has the same signature as the
  /// sessionless overload on IRepositoryUser.
  /// </summary>
  public interface IReposiotryExternalLogin
  {
     IRepository Repository
     {
       get;
       set;
     }

     bool CreateUser(string userid, string pwd);

     string CheckPassword(string userID, string password);
     string CreateUserInGroup(object session, string userName, string password, string groupID, string description, string client_ip);

     bool UseExternal();
   }

  public interface IRepository {
   
    /// <summary>
    /// The property has only a setter, so configuration is pushed in and cannot be read back
    /// through this interface.
    /// </summary>
    IStringDictionary Property {
      set;
    }
    int Version
    {
      get;
    }

    void Open();
    void Close();

    /// <summary>
    /// Returns an untyped session object, which matches the object session parameter taken by
    /// Logout, UpdateSessionState and the sub-interfaces.
    /// </summary>
    object Login(string userName, string password, ILoginInfo loginInfo, System.Web.HttpContext context, string client_ip);
    bool Logout(object session, string userName, ILoginInfo loginInfo, System.Web.HttpContext context, string client_ip);
    /// <summary>
    /// SessionState is a flag set, so BareServer|FromServer (3) is also a valid state.
    /// </summary>
    void UpdateSessionState(object session, SessionState state);

    IRepositoryGroupAuthorityToCategory GroupAuthorityToCategory {
      get;
    }

    IRepositoryGroupAuthorityToItem GroupAuthorityToItem {
      get;
    }

    IRepositoryUserAuthorityToCategory UserAuthorityToCategory {
      get;
    }

    IRepositoryUserAuthorityToItem UserAuthorityToItem {
      get;
    }

    IRepositoryCategory Category {
      get;
    }

    IRepositoryItem Item {
      get;
    }

    IRepositoryHistory History {
      get;
    }

    IRepositoryGroup Group {
      get;
    }

    IRepositoryUser User {
      get;
    }

    IRepositoryMultiLoginUser MultiLoginUser {
      get;
    }

    IReposiotryExternalLogin ExternalLogin
    {
      get;
    }

    /// <summary>
    /// The result is a SearchOptions flag set; for example MatchCase|UseWildcard is 6.
    /// </summary>
    SearchOptions GetAvailableSearchOptions ();
    void CheckRepositoryAllowip(string userName, string client_ip, ClientType currentType);
    string GetUserName(object session);
  }
}

namespace oz.framework.repositoryex {

  /// <summary>
  /// Moves archives as streams. Distribute has a category form with a recursion switch and an
  /// item-ID form, and Upload places the streamed archive under a category.
  /// </summary>
  public interface IRepositoryArchive {

    ArchiveAccess AccessType {
      get;
    }

    System.IO.Stream Distribute(object session, string categoryID, bool isRecursive);
    System.IO.Stream Distribute(object session, string[] itemIDs);

    /// <summary>
    /// The @ prefix lets the C# keyword in serve as the name of the input stream parameter.
    /// </summary>
    bool Upload(object session, string categoryID, System.IO.Stream @in);
    System.IO.Stream DistributeGroupUser(object session, string groupID, bool isRecursive);
    System.IO.Stream DistributeTime(object session, string[] itemIDs);

  }
}

namespace oz.framework.repositoryex {

  /// <summary>
  /// Category tree operations. In the batch methods, index i of each array refers to the same
  /// entry, and the returned array follows that order.
  /// </summary>
  public interface IRepositoryCategory {
    
    IRepository Repository {
      get;
      set;
    }

    CategoryAccess AccessType {
      get;
    }

    /// <summary>
    /// Unlike IRepositoryItem.CreateItems, each item here comes with its own target category ID at
    /// the same index.
    /// </summary>
    string[] CreateItems(object session, string[] itemNames, string[] descriptions, string[] categoryIDs, System.IO.Stream[] items, string comment, OZErrorCode[] errCodes, string[] errMsgs, string client_ip);
    
    string[] CreateCategories(object session, string[] categoryNames, string[] parentCategoryIDs, string comment, OZErrorCode[] errCodes, string[] errMsgs, string client_ip);
    
    string ModifyCategoryName(object session, string categoryID, string newCategoryName, string comment, string client_ip);
    
    /// <summary>
    /// toBeDestroyed is parallel to categoryIDs, and the bool array returned gives one result per
    /// category.
    /// </summary>
    bool[] DeleteCategories(object session, string[] categoryIDs, bool[] toBeDestroyed, string comment, OZErrorCode[] errCodes, string[] errMsgs, string client_ip);
    
    bool[] UndeleteCategories(object session, string[] categoryIDs, string comment, OZErrorCode[] errCodes, string[] errMsgs);

    int GetItemCount(object session, string categoryID);
    
    IItemInfo[] GetItemInfos(object session, string categoryID);

    string GetCategoryID(object session, string itemID);
    
    ICategoryInfo GetCategoryInfo(object session, string categoryID);
    
    IItemInfo[] GetDeletedItemInfos(object session, string categoryID);
    
    /// <summary>
    /// isRecursive chooses between the direct children of categoryID and the whole subtree below
    /// it.
    /// </summary>
    ICategoryInfo[] GetCategoryInfos(object session, string categoryID, bool isRecursive);

    bool TransferItems(object session, string[] itemIDs, string targetCategoryID, string client_ip);
    
    bool TransferCategory(object session, string categoryID, string targetCategoryID, string client_ip);
    
  }
}

namespace oz.framework.repositoryex {

  /// <summary>
  /// Versions of one item are addressed by itemID plus an int version number; RollBack and
  /// RemoveHistory both work on that pair.
  /// </summary>
  public interface IRepositoryHistory {

    IRepository Repository {
      get;
      set;
    }

    HistoryAccess AccessType {
      get;
    }

    bool RollBack(object session, string itemID, int version, string comment);
    
    System.IO.Stream GetItem(object session, string itemID, int version);

    IHistoryInfo[] GetHistoryInfos(object session, string itemID);

    IHistoryInfo[] GetDeletedItemHistoryInfos(object session, string itemID);

    bool RemoveHistory(object session, string itemID, int version);
    
  }
}

namespace oz.framework.repositoryex {

  /// <summary>
  /// Item operations, including a check-out/check-in cycle. All the batch calls take parallel
  /// arrays indexed like itemIDs.
  /// </summary>
  public interface IRepositoryItem {

    IRepository Repository {
      get;
      set;
    }

    ItemAccess AccessType {
      get;
    }

    string[] CreateItems(object session, string[] itemNames, string[] descriptions, System.IO.Stream[] items, string comment, OZErrorCode[] errCodes, string[] errMsgs, string client_ip);
    
    string ModifyItemName(object session, string itemID, string newItemName, string comment, string client_ip);
    
    bool[] DeleteItems(object session, string[] itemIDs, bool[] toBeDestroyed, string comment, OZErrorCode[] errCodes, string[] errMsgs, string client_ip);
    
    bool[] UndeleteItems(object session, string[] itemIDs, string comment, OZErrorCode[] errCodes, string[] errMsgs);
    
    bool ModifyItemDescription(object session, string itemID, string description);
    
    IItemInfo GetItemInfo(object session, string itemID);
    
    bool HasItem(object session, string itemID);
    
    System.IO.Stream[] GetItems(object session, string[] itemIDs, OZErrorCode[] errCodes, string[] errMsgs);
    /// <summary>
    /// This overload adds modifiedTimes and per-item ItemOptions, such as Required or Skip, at the
    /// same index as each ID.
    /// </summary>
    System.IO.Stream[] GetItems(object session, string[] itemIDs, long[] modifiedTimes, ItemOptions[] options, OZErrorCode[] errCodes, string[] errMsgs);

    /// <summary>
    /// localCheckOutFolders, localFileTimes, options and checkOutCmts each hold one entry per item
    /// ID; a stream is returned per item.
    /// </summary>
    System.IO.Stream[] CheckOut(object session, string[] itemIDs, string[] localCheckOutFolders, long[] localFileTimes, ItemOptions[] options, string[] checkOutCmts, OZErrorCode[] errCodes, string[] errMsgs);
    
    /// <summary>
    /// keepCheckOut is parallel to itemIDs, so each item can be checked in while staying checked
    /// out or not.
    /// </summary>
    bool[] CheckIn(object session, string[] itemIDs, System.IO.Stream[] items, string comment, bool[] keepCheckOut, OZErrorCode[] errCodes, string[] errMsgs, string client_ip);
    
    System.IO.Stream[] UndoCheckOut(object session, string[] itemIDs, ItemOptions[] options, OZErrorCode[] errCodes, string[] errMsgs);
    
    bool[] IsCheckOutUser(object session, string[] itemIDs);
  }
}

namespace oz.framework.repositoryex {

  /// <summary>
  /// Turns login on or off for one user; IsLoginEnabled reads the current setting.
  /// </summary>
  public interface IRepositoryMultiLoginUser {

    IRepository Repository {
      get;
      set;
    }

    MultiLoginAccess AccessType {
      get;
    }

    void DisableLogin(object session, string userID);
    void EnableLogin(object session, string userID);
    bool IsLoginEnabled(object session, string userID);
    
  }
}

namespace oz.framework.repositoryex {

  /// <summary>
  /// Group tree, members and group administrators. CreateUser here places the new user in the given
  /// group, unlike IRepositoryUser.CreateUser.
  /// </summary>
  public interface IRepositoryGroup {

    IRepository Repository {
      get;
      set;
    }

    GroupAccess AccessType {
      get;
    }

    string CreateGroup(object session, string groupName, string parentGroupID, string description,  string client_ip);
    string ModifyGroupName(object session, string groupID, string groupName, string client_ip);
    bool ModifyGroupDescription(object session, string groupID, string description);
    bool DeleteGroup(object session, string groupID, string client_ip);
    
    string CreateUser(object session, string userName, string password, string groupID, string description, string client_ip);
    bool TransferUser(object session, string userID, string newGroupID, string client_ip);
    bool TransferGroup(object session, string groupID, string targetGroupID, string client_ip);
    IUserInfo[] GetUserInfos(object session, string groupID);
    
    IGroupInfo GetGroupInfo(object session, string groupID);
    IGroupInfo[] GetSubGroupInfos(object session, string groupID);
    IGroupInfo GetParentGroupInfo(object session, string groupID);
    string GetGroupID(object session, string userID);
    
    bool AddGroupAdministrator(object session, string userID, string groupID, string client_ip);
    bool RemoveGroupAdministrator(object session, string userID, string groupID, string client_ip);
    bool IsGroupAdministrator(object session, string userID, string groupID);
    IUserInfo[] GetAdministrators(object session, string groupID);
    IGroupInfo[] GetAuthGroupInfoList(object session, string groupID);
  }
}

namespace oz.framework.repositoryex {

  /// <summary>
  /// There are two CreateUser overloads: one takes a session and description, the other only a user
  /// ID and password, with no session.
  /// </summary>
  public interface IRepositoryUser {

    IRepository Repository {
      get;
      set;
    }

    UserAccess AccessType {
      get;
    }

    string CreateUser(object session, string userName, string password, string description);
    string ModifyName(object session, string userID, string newUserName, string client_ip);
    bool ModifyPassword(object session, string userID, string oldPassword, string newPassword, string client_ip);
    bool ModifyDescription(object session, string userID, string description);
    bool DeleteUser(object session, string userID, string client_ip);
    
    IUserInfo GetUserInfo(object session, string userID);
    bool CheckPassword(object session, string userID, string password);
    IUserInfo[] GetUserInfos(object session);

    bool IsAdministrator(object session, string userID);
    bool AccountInitialize();

    bool CreateUser(string userid, string pwd);
  }
}

namespace oz.framework.repositoryex {

  /// <summary>
  /// All is 0x7FFFFFFF, every bit of a non-negative int, so it covers each defined bit; no member
  /// uses 0x8.
  /// </summary>
  [Flags]
  public enum ArchiveAccess {
    None        = 0,
    All         = 0x7FFFFFFF,
    Distribute        = 0x00000001,
    Upload            = 0x00000002,
    DistributeItems          = 0x00000004,
    DistributeGroupUser      = 0x00000010,
    DistributeItemsTime      = 0x00000020
  }

  /// <summary>
  /// The four area masks are unions of their operation bits: GroupToCategory 0xF is
  /// 0x1|0x2|0x4|0x8, and UserToItem 0xF000 covers 0x1000 to 0x8000. GetCategoryInfosOfGroup
  /// (0x10000) and GetCategoryInfosOfUser (0x20000) lie outside all four masks.
  /// </summary>
  [Flags]
  public enum AuthorityAccess {
    None                            = 0,
    All                             = 0x7FFFFFFF,
    GroupToCategory                 = 0x0000000F,
    GroupToItem                     = 0x000000F0,
    UserToCategory                  = 0x00000F00,
    UserToItem                      = 0x0000F000,
    ModifyGroupAuthToCategory       = 0x00000001,
    GetGroupAuthToCategory          = 0x00000002,
    GetGroupInfosOfCategory         = 0x00000004,
    GetItemInfosInCategoryOfGroup   = 0x00000008,
    ModifyGroupAuthToItem           = 0x00000010,
    GetGroupAuthToItem              = 0x00000020,
    GetGroupInfosOfItem             = 0x00000040,
    GetItemInfosOfGroup             = 0x00000080,
    ModifyUserAuthToCategory        = 0x00000100,
    GetUserAuthToCategory           = 0x00000200,
    GetUserInfosOfCategory          = 0x00000400,
    GetItemInfosInCategoryOfUser    = 0x00000800,
    ModifyUserAuthToItem            = 0x00001000,
    GetUserAuthToItem               = 0x00002000,
    GetUserInfosOfItem              = 0x00004000,
    GetItemInfosOfUser              = 0x00008000,
    GetCategoryInfosOfGroup         = 0x00010000,
    GetCategoryInfosOfUser          = 0x00020000
  }
  
  /// <summary>
  /// Bits start at 0x2; no member uses 0x1.
  /// </summary>
  [Flags]
  public enum CategoryAccess {
    None                            = 0,
    All                             = 0x7FFFFFFF,
    CreateCategories                = 0x00000002,
    ModifyCategoryName              = 0x00000004,
    DeleteCategories                = 0x00000008,
    UndeleteCategories              = 0x00000010,
    HasItem                         = 0x00000020,
    GetItemCount                    = 0x00000040,
    GetItemInfos                    = 0x00000080,
    GetCategoryID                   = 0x00000100,
    GetCategoryInfo                 = 0x00000200,
    GetDeletedItemInfos             = 0x00000400,
    SearchItem                      = 0x00000800,
    GetCategoryInfos                = 0x00001000,
    TransferItems                   = 0x00002000,
    TransferCategory                = 0x00004000,
    CreateCategorysItemTime         = 0x00008000,
    ModifyCategoryDescription       = 0x00010000
  }
  
  [Flags]
  public enum GroupAccess {
    None                      = 0,
    All                       = 0x7FFFFFFF,
	CreateGroup               = 0x00000001,
	ModifyGroupName           = 0x00000002,
    ModifyGroupDescription    = 0x00000004,
	DeleteGroup               = 0x00000008,
	CreateUser                = 0x00000010,
	TransferUser              = 0x00000020,
	GetUserInfos              = 0x00000040,
	GetGroupInfo              = 0x00000080,
	GetSubGroupInfos          = 0x00000100,
	GetParentGroupInfo        = 0x00000200,
	GetGroupID                = 0x00000400,
	AddGroupAdministrator     = 0x00000800,
	RemoveGroupAdministrator  = 0x00001000,
	IsGroupAdministrator      = 0x00002000,
	GetAdministrators         = 0x00004000,
	TransferGroup             = 0x00008000,
    GetGroupInfoListInGroup   = 0x00010000,
    GetAuthGroupInfoList      = 0x00020000
  }
  
  /// <summary>
  /// The bits after RemoveHistory, such as GetHistoryItemByTime and ModifyHistoryItemComment, are
  /// named after the time-based calls in the adapter's RepositoryHistory.
  /// </summary>
  [Flags]
  public enum HistoryAccess {
    None                            = 0,
    All                             = 0x7FFFFFFF,
    RollBack                        = 0x00000001,
    GetItem                         = 0x00000002,
    GetHistoryInfos                 = 0x00000004,
    GetDeletedItemHistoryInfos      = 0x00000008,
    RemoveHistory                   = 0x00000010,
    GetHistoryItemByTime            = 0x00000020,
    ModifyHistoryItemTime           = 0x00000040,
    ModifyHistoryItemComment        = 0x00000080,
    GetHistoryInfosTime             = 0x00000100,
    RepositoryDistribute            = 0x00000200
  }

  /// <summary>
  /// Members are not listed in value order: GetItemInfo is 0x40 while HasItem is 0x20.
  /// </summary>
  [Flags]
  public enum ItemAccess {
    None                            = 0,
    All                             = 0x7FFFFFFF,
    CreateItems                     = 0x00000001,
    ModifyItemName                  = 0x00000002,
    DeleteItems                     = 0x00000004,
    UndeleteItems                   = 0x00000008,
    ModifyItemDescription           = 0x00000010,
    GetItemInfo                     = 0x00000040,
    HasItem                         = 0x00000020,
    GetItemsUnconditionally         = 0x00000080,
    GetItems                        = 0x00000100,
    CheckOut                        = 0x00000200,
    CheckIn                         = 0x00000400,
    UndoCheckOut                    = 0x00000800,
    IsCheckOutUser                  = 0x00001000,
    CreateItemTime                  = 0x00002000,
    ModifyItemTime                  = 0x00004000,
    CheckInItemTime                 = 0x00008000,
    GetItemInfoListInCategory       = 0x00010000,
    RepositoryDistribute            = 0x00020000
  }

  /// <summary>
  /// Error sits at 0x10000000, far above Required (1) and Skip (2), so it can be ORed onto either
  /// without clashing.
  /// </summary>
  [Flags]
  public enum ItemOptions {

    None     = 0,
    Required = 1,
    Skip     = 2,
    Error    = 0x10000000

  }

  [Flags]
  public enum MultiLoginAccess {

    None           = 0,
    All            = 0x7FFFFFFF,
    DisableLogin   = 0x00000001,
    EnableLogin    = 0x00000002,
    IsLoginEnabled = 0x00000004

  }
  /// <summary>
  /// This is not a flag set. Rdb and Builtin both hold 0x02 and so compare equal, and Hybrid is 3.
  /// Builtin's value differs from OZRepositoryType.BUILTIN (1).
  /// </summary>
  [DenyObfuscation]
  enum RepositoryType
  {
    Undefined = -1,
    None        = 0x00,
    NoneBackupHistory = 0x01,
    Rdb         = 0x02,
    Builtin     = 0x02,
    Hybrid      = 0x03
  }

  /// <summary>
  /// Default is 0|16|4096 = 4112, meaning item-name matching across subcategories.
  /// </summary>
  [Flags]
  [JScriptMember]
  public enum SearchOptions {

    [JScriptProperty("None")]
    None                = 0,
    [JScriptProperty("MatchWholeWord")]
    MatchWholeWord      = 1,
    [JScriptProperty("MatchCase")]
    MatchCase           = 2,
    [JScriptProperty("UseWildcard")]
    UseWildcard         = 4,
    [JScriptProperty("UseRegEx")]
    UseRegEx            = 8,
    [JScriptProperty("CheckItemName")]
    CheckItemName       =  16,
    [JScriptProperty("IncludeDescription")]
    IncludeDescription  =  32,
    /// <summary>
    /// Script sees this member as IncludeComment, without the trailing s of the C# name.
    /// </summary>
    [JScriptProperty("IncludeComment")]
    IncludeComments     =  64,
    [JScriptProperty("AllCheckoutItem")]
    AllCheckoutItem     =  256,
    [JScriptProperty("SpecificCheckoutItem")]
    SpecificCheckoutItem = 512,
    [JScriptProperty("IncludeHistory")]
    IncludeHistory      =  1024,
    [JScriptProperty("IncludeCheckinDate")]
    IncludeCheckinDate  =  2048,
    [JScriptProperty("IncludeSubCategory")]
    IncludeSubCategory  =  4096,
    [JScriptProperty("Default")]
    Default = None | CheckItemName | IncludeSubCategory,

  };

  /// <summary>
  /// Default is 0, so it cannot be tested with a bitwise AND; compare it with == instead.
  /// </summary>
  [Flags]
  public enum SessionState {

    Default     = 0x00,
    BareServer  = 0x01,
    FromServer  = 0x02

  }

  /// <summary>
  /// The later members are combinations of lower bits rather than new bits. AddAdmin is 0x300,
  /// ModifyAllowip 0x500, IsExteranlLogin 0x600, GetAdminCount 0x700 and GetUserHistory 0x900.
  /// RemoveAdmin equals 0x400 alone. So (a &amp; AddAdmin) != 0 is true if only IsAdministrator is
  /// set, and a full test needs (a &amp; AddAdmin) == AddAdmin.
  /// </summary>
  [Flags]
  public enum UserAccess {

    None        = 0,
    All         = 0x7FFFFFFF,
    CreateUser  = 0x00000001,
    ModifyName  = 0x00000002,
    ModifyPassword = 0x00000004,
    ModifyDescription = 0x00000008,
    DeleteUser  = 0x00000010,
    GetUserInfo = 0x00000020,
    CheckPassword = 0x00000040,
    GetUserInfos  = 0x00000080,
    IsAdministrator = 0x00000100,
    GetUserInfoListInGroup = 0x00000200,
    AddAdmin = GetUserInfoListInGroup | 0x00000100,
    RemoveAdmin = 0x00000400,
    ModifyAllowip = 0x00000400 | 0x00000100, 
    IsExteranlLogin = 0x00000400 | 0x00000200,
    GetAdminCount = 0x00000100 | 0x00000400 | 0x00000200,
    GetAdminList = 0x00000800,
    GetUserHistory = 0x00000100 | 0x00000800
  }
}
