/*
 * Request codes for repository operations on users, groups, categories, items, permissions, item
 * versions and logins. Members are declared by subject rather than by value, so a new code must be
 * checked against the whole list: 100-200 are taken except 158-161, the NR_ group holds 301 and
 * 303-311, 400-408 carry extra item and group reads, PING is 0, and SERVER_PING stands alone at
 * 19051905.
 */
namespace oz.framework.cp.message
{
    using oz.util;
    
    [DenyObfuscation]
    internal enum OZRepositoryMessage
    {
        PING = 0,
        CREATE_USER = 100,
        DELETE_USER = 0x65,
        CHECK_USER_PWD = 0x66,
        UPDATE_USER_PWD = 0x67,
        DISABLE_USER_LOGIN = 0x68,
        ENABLE_USER_LOGIN = 0x69,
        ISENABLE_USER_LOGIN = 0x6a,
        UPDATE_USER_DESCRIPTION = 0x6b,
        GET_USER_DESCRIPTION = 0x6c,
        GET_GROUPID_USER = 0x6d,
        GET_USERID_NAME = 110,
        UPDATE_GROUPID_USER = 0x6f,
        GET_USER_LIST = 0x70,
        CREATE_GROUP = 0x71,
        DELETE_GROUP = 0x72,
        UPDATE_USER_GROUPADMIN = 0x73,
        IS_USER_GROUPADMIN = 0x74,
        UPDATE_UPPER_GROUPID = 0x75,
        GET_USER_LIST_GROUP = 0x76,
        GET_GROUP_LIST_GROUP = 0x77,
        CREATE_ITEM = 120,
        DELETE_ITEM = 0x79,
        GET_ITEM = 0x7a,
        GET_CATEGORYID_ITEM = 0x7b,
        GET_GROUPID_ITEM = 0x7c,
        UPDATE_CATEGORYID_ITEM = 0x7d,
        UPDATE_GROUPID_ITEM = 0x7e,
        GET_ITEM_LIST = 0x7f,
        /// <summary>
        /// Declared among the category codes but valued 200, one past
        /// GET_ITEMLIST_WITH_PERMISSION_GROUP_CNAME (199).
        /// </summary>
        CREATE_FULL_CATEGORY = 200,
        CREATE_CATEGORY = 0x80,
        DELETE_CATEGORY = 0x81,
        UPDATE_UPPER_CATEGORYID = 130,
        GET_ITEM_LIST_CATEGORY = 0x83,
        GET_CATEGORY_LIST_CATEGORY = 0x84,
        UPDATE_ITEM_USER_AUTH = 0x85,
        UPDATE_ITEM_GROUP_AUTH = 0x86,
        GET_USER_AUTH_ITEM = 0x87,
        GET_GROU_AUTH_ITEM = 0x88,
        GET_ITEM_LIST_AUTH_USER = 0x89,
        GET_ITEM_LIST_AUTH_GROUP = 0x8a,
        GET_USER_LIST_AUTH_ITEM = 0x8b,
        GET_GROUP_LIST_AUTH_ITEM = 140,
        GET_ITEMID = 0x8d,
        GET_ITEM_DATAINFO = 0x8e,
        /// <summary>
        /// 0x190-0x196 are 400-406, values that OZFrameworkConst also uses for pool and
        /// configuration requests.
        /// </summary>
        GET_ITEM_DATAINFOS = 400,
        GET_DIRECT_ITEMS2 = 0x191,
        GET_ITEM_DATAINFOS2 = 0x192,
        GET_DIRECT_ITEM_COMPRESSED2 = 0x193,
        GET_DIRECTITEM2 = 0x194,
        GET_ITEM_DATAINFO2 = 0x195,
        GET_GROUP_ID = 0x196,
        UPDATE_USERNAME = 0x8f,
        UPDATE_GROUPNAME = 0x90,
        UPDATE_ITEMNAME = 0x91,
        GET_ITEMPATH = 0x92,
        GET_DIRECTITEM = 0x93,
        UPDATE_CATEGORY_USERAUTH = 0x94,
        UPDATE_CATEGORY_GROUPAUTH = 0x95,
        GET_USERAUTH_CATEGORY = 150,
        GET_GROUPAUTH_CATEGORY = 0x97,
        GET_CATEGORYLIST_USERAUTH = 0x98,
        GET_CATEGORYLIST_GROUPAUTH = 0x99,
        GET_USERLISTAUTH_CATEGORY = 0x9a,
        GET_GROUPLISTAUTH_CATEGORY = 0x9b,
        UPDATE_LOGINDEFAULT = 0x9c,
        UPDATE_CATEGORYNAME = 0x9d,
        /// <summary>
        /// 0xa2 is 162; no member takes 158 to 161.
        /// </summary>
        UPDATE_ITEM_FILE = 0xa2,
        CHECK_OUT_ITEM = 0xa3,
        CHECK_IN_ITEM = 0xa4,
        ROLLBACK_ITEM = 0xa5,
        UNDO_CHECK_OUT_ITEM = 0xa6,
        GET_ITEM_BYVERSION = 0xa7,
        GET_HISTORY_LIST = 0xa8,
        CLEAR_HISTORY = 0xa9,
        CHECK_OUT_USER = 170,
        GET_CATEGORYINFO = 0xab,
        GET_ITEMINFO = 0xac,
        GET_USERNAME_BYID = 0xad,
        HAS_SPECIFIC_ITEM = 0xae,
        GET_ITEMCOUNT_IN_CATEGORY = 0xaf,
        /// <summary>
        /// 0xb0 is 176, and the scheduler login follows at 177.
        /// </summary>
        LOGIN_TO_SERVER = 0xb0,
        LOGIN_TO_SERVER_FROM_SCHEDULER = 0xb1,
        GET_ODI_LIST = 0xb2,
        GET_CATEGORYID = 0xb3,
        GET_ITEMID_WITH_PATH = 180,
        UPDATE_DIRECT_ITEM_FILE = 0xb5,
        GET_USERINFO = 0xb6,
        UPDATE_ITEM_DESCRIPTION = 0xb7,
        GET_GROUPINFO = 0xb8,
        CREATE_CATEGORY_WITH_PATH = 0xb9,
        CREATE_ITEM_WITH_NAME = 0xba,
        GET_DIRECT_ITEMS = 0xbb,
        LOGIN_USER = 0xbc,
        LOGOUT_USER = 0xbd,
        ISLOGIN_USER = 190,
        GET_ITEMLIST_WITH_PERMISSION_USER = 0xbf,
        GET_CATEGORYLIST_WITH_PERMISSION_USER = 0xc0,
        GET_ITEMLIST_WITH_PERMISSION_GROUP = 0xc1,
        GET_CATEGORYLIST_WITH_PERMISSION_GROUP = 0xc2,
        GET_CATEGORYLIST_OVER_VIEW_IN_ROOT = 0xc3,
        GET_DIRECT_ITEM_COMPRESSED = 0xc4,
        GET_ITEM_LIST_CATEGORY_NAME = 0xc5,
        GET_ITEMLIST_WITH_PERMISSION_USER_CNAME = 0xc6,
        GET_ITEMLIST_WITH_PERMISSION_GROUP_CNAME = 0xc7,
        /// <summary>
        /// 0x12d is 301 and the next member is 0x12f (303), so 302 is unused.
        /// </summary>
        NR_REMOVE_ITEM_FROM_CATEGORY = 0x12d,
        NR_REMOVE_USER_FROM_GROUP = 0x12f,
        NR_CREATE_GROUP = 0x130,
        NR_ADD_GROUP_ADMIN = 0x131,
        NR_REMOVE_GROUP_ADMIN = 0x132,
        NR_ADD_CATEGORY_ADMIN = 0x133,
        NR_REMOVE_CATEGORY_ADMIN = 0x134,
        NR_ADD_ITEM_ADMIN = 0x135,
        NR_REMOVE_ITEM_ADMIN = 310,
        NR_GET_GROUPLIST_UNDER_ADMIN_USER = 0x137,
        /// <summary>
        /// Written in decimal, unlike its neighbours; no other member comes near this value.
        /// </summary>
        SERVER_PING = 19051905,
        /// <summary>
        /// GET_SUB_GROUP_LIST equals GET_GROUP_ID (406), so compiled code cannot tell the two
        /// apart, and ToString may return either name.
        /// </summary>
        GET_SUB_GROUP_LIST = 0x196,
        /// <summary>
        /// 407 and 408 follow directly on the shared 406.
        /// </summary>
        VIEWER_DISTRIBUTION = 0x197,
        VIEWER_DISTRIBUTION_ITEM = 0x198
    }
}
