/*
 * Declares read-only views of repository groups, categories, users and items, and enumerations for
 * item types, permissions and repository backends. Groups and categories have the same shape: ID
 * and ParentID link them into a tree, and each carries a FullPath, an administrator list and
 * Authority split into direct, indirect and combined values. Users add login state and their
 * groups, and items add check-out state and their categories. Every member is a getter, so these
 * interfaces only let callers read.
 */
using System;

using oz.util;
using oz.framework.log;
using oz.framework.lang;

// --------------------------------------------------------
// Interfaces relevant to OZ Repository Resource Management
// Builtin Resource Repository and RDB Resource Repository
// --------------------------------------------------------

namespace oz.framework.repository {

  public interface OZRepositoryGroup {

    string Name
    {
      get;
    }

    int ID
    {
      get;
    }

    int ParentID
    {
      get;
    }

    Authority DirectPermission
    {
      get;
    }

    Authority IndirectPermission
    {
      get;
    }

    Authority Permission
    {
      get;
    }

    string Description
    {
      get;
    }
    string FullPath
    {
      get;
    }
    System.Collections.IList Administrators
    {
      get;
    }
  }
  public interface OZRepositoryCategory {

    string Name
    {
      get;
    }

    int ID
    {
      get;
    }

    int ParentID
    {
      get;
    }

    Authority DirectPermission
    {
      get;
    }

    Authority IndirectPermission
    {
      get;
    }

    Authority Permission
    {
      get;
    }

    string Description
    {
      get;
    }

    string FullPath
    {
      get;
    }
    System.Collections.IList Administrators
    {
      get;
    }

  }
}

namespace oz.framework.repository {

  public interface OZRepositoryUser {

    string Name
    {
      get;
    }

    int ID
    {
      get;
    }

    string Description
    {
      get;
    }

    string Password
    {
      get;
    }

    Authority Permission
    {
      get;
    }

    Authority DirectPermission
    {
      get;
    }

    Authority IndirectPermission
    {
      get;
    }

    bool IsLoggedIn
    {
      get;
    }

    int SessionID
    {
      get;
    }

    System.Collections.IList Groups
    {
      get;
    }

    bool IsAbleToLogin
    {
      get;
    }

  }

}

namespace oz.framework.repository {

  public interface OZRepositoryItem {

    string Name
    {
      get;
    }

    int ID
    {
      get;
    }

    OZItemType Type
    {
      get;
    }

    string Description
    {
      get;
    }

    int CheckOutUserID
    {
      get;
    }

    string CheckOutUserName
    {
      get;
    }

    string CheckOutFolder
    {
      get;
    }

    string UpdateTime
    {
      get;
    }

    bool IsCheckedOut
    {
      get;
    }

    Authority DirectPermission
    {
      get;
    }

    Authority IndirectPermission
    {
      get;
    }

    System.Collections.IList Administrators
    {
      get;
    }

    System.Collections.IList Categories
    {
      get;
    }

  }

  [DenyObfuscation]
  public enum OZItemType
  {
    ODI = 10000,
    PRJ = 20000,
    /// <summary>
    /// OZA has the same value as PRJ (20000), so the two compare equal, and turning the number back
    /// into a name may give either one.
    /// </summary>
    OZA = 20000,
    /// <summary>
    /// USDM, SDM and OZC all hold 20002, and OZS and OZD both hold 20004, so code cannot tell these
    /// names apart by value.
    /// </summary>
    USDM = 20002,
    SDM = 20002,
    OZC = 20002,
    OZR = 20001,
    OZS = 20004,
    OZD = 20004,
    OZF = 20003,
    IMG = 30001,
    BMP = 30002,
    DEFAULT = 40000,
    NONE = 0
  };
}

namespace oz.framework.repository {

  /// <summary>
  /// Values combine bitwise: View|Write is 5, and (p &amp; Authority.Read) != 0 tests a single
  /// right.
  /// </summary>
  [Flags]
  public enum Authority {  // 3 types of authority

    None  = 0,
    View  = 1,
    Read  = 2,
    Write = 4,
    /// <summary>
    /// ReadWrite is 7, which is View + Read + Write, so it includes View as well.
    /// </summary>
    ReadWrite = 7

  }

  /// <summary>
  /// Visible only within its assembly; BUILTIN (1) and RDB (2) are separate bits.
  /// </summary>
  [DenyObfuscation]
  enum OZRepositoryType {
    NONE    = 0x00,
    BUILTIN = 0x01,
    RDB     = 0x02
  }
}
