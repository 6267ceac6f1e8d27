/*
 * Defines the repository's table layouts as string arrays that BuiltinToRDBConvert turns into
 * CREATE TABLE statements and then copies row by row. Each array holds the table name at position
 * 0 and then column name and SQL type pairs, so column k has its name at position 2k+1 and its
 * type at 2k+2. The integer constants beside an array give zero-based column positions in the same
 * order, and a MAX_INDEX constant equals the last position, so the column count is MAX_INDEX + 1.
 * The arrays are static readonly, which fixes each reference but not its elements, and callers
 * rewrite PERMISSION_TABLE's name slot.
 */
using oz.framework.db;

namespace oz.framework.repositoryex.adapter
{
    class RDBSchemaDefinition
    {
        /// <summary>
        /// 协议版本
        /// </summary>
        public const int REQUEST_VERSION = 1;

        /// <summary>
        /// OZServer版本
        /// </summary>
        public const string SERVER_VERSION = "5.2.0101 20180814 15:30";

        #region System Schema
        /// <summary>
        /// Has one column, version, so the array's length is 3, the shortest a schema can be.
        /// </summary>
        public static readonly string[] SYSTEM_TABLE = { "oz_system",
                                                         "version", "VARCHAR(127)"
                                                       };
        #endregion

        #region Item Schema
        /// <summary>
        /// Zero-based column positions within oz_item. ITEM_U_ID = 7 points to u_id, whose name
        /// sits at array position 2 × 7 + 1 = 15.
        /// </summary>
        public const int ITEM_ID = 0;
        public const int ITEM_P_ID = 1;
        public const int ITEM_NAME = 2;
        public const int ITEM_FULL_PATH = 3;
        public const int ITEM_DESCRIPTION = 4;
        public const int ITEM_UPDATE_TIME = 5;
        public const int ITEM_ORG = 6;
        public const int ITEM_U_ID = 7;
        public const int ITEM_ITEM_TYPE = 8;
        public const int ITEM_IS_CHKOUT = 9;
        public const int ITEM_CHKOUT_FOLDER = 10;
        public const int ITEM_CHKOUT_UID = 11;
        public const int ITEM_VERSION = 12;
        public const int ITEM_CHKOUT_PLAIN_COMMENT = 13;
        /// <summary>
        /// Equals ITEM_CHKOUT_PLAIN_COMMENT, the last position, so oz_item has 14 columns.
        /// </summary>
        public const int ITEM_MAX_INDEX = 13;

        /// <summary>
        /// The converter creates these columns in this order and inserts by position, since its
        /// INSERT statements carry no column list. update_time is the only DATE column and follows
        /// the converter's DateFormat when one is set.
        /// </summary>
        public static readonly string[] ITEM_TABLE = { "oz_item",
                                                       "id", "INT",
                                                       "p_id", "INT",
                                                       "name", "VARCHAR(127)",
                                                       "full_path", "VARCHAR(255)",
			                                           "description", "VARCHAR(255)",
                                                       "update_time", "DATE",
                                                       "org", "INT",
                                                       "u_id", "INT",
                                                       "item_type", "INT",
                                                       "is_chked_out", "INT",
                                                       "chkout_folder", "VARCHAR(255)",
                                                       "chkout_uid", "INT",
                                                       "version", "INT",
			                                           "chkout_cmt", "VARCHAR(1000)"
                                                     };
        #endregion

        #region Item History Schema
        /// <summary>
        /// Positions within oz_item_history; there are five columns, so ITEM_HISTORY_MAX_INDEX is
        /// 4.
        /// </summary>
        public const int ITEM_HISTORY_ID = 0;
        public const int ITEM_HISTORY_VERSION = 1;
        public const int ITEM_HISTORY_CHKIN_USER_NAME = 2;
        public const int ITEM_HISTORY_CHKIN_TIME = 3;
        public const int ITEM_HISTORY_CHKIN_FOLDER = 4;
        public const int ITEM_HISTORY_MAX_INDEX = 4;

        /// <summary>
        /// BuiltinToRDBConvert neither creates nor copies this table; it uses the extended schema
        /// below instead.
        /// </summary>
        public static readonly string[] ITEM_HISTORY_TABLE = { "oz_item_history",
                                                               "id", "INT",
                                                               "version", "INT",
                                                               "chkin_user_name", "VARCHAR(63)",
                                                               "chkin_time", "DATE",
                                                               "chkin_folder", "VARCHAR(255)"
                                                             };
        #endregion

        #region Item History Ex Schema
        /// <summary>
        /// Has the same first five columns as oz_item_history plus chkin_cmt and reserved, seven in
        /// all, and no position constants are defined for it here.
        /// </summary>
        public static readonly string[] ITEM_HISTORY_TABLE_EX = { "oz_item_history_ex",
                                                               "id", "INT",
                                                               "version", "INT",
                                                               "chkin_user_name", "VARCHAR(63)",
                                                               "chkin_time", "DATE",
                                                               "chkin_folder", "VARCHAR(255)",
                                                               "chkin_cmt", "VARCHAR(1000)",
                                                               "reserved", "VARCHAR(1000)"
                                                             };
        #endregion

        #region Category Schema
        /// <summary>
        /// Positions within oz_category, ten columns ending with lft and rgt. CATEGORY_LFT = 8 maps
        /// to array position 2 × 8 + 1 = 17.
        /// </summary>
        public const int CATEGORY_ID = 0;
        public const int CATEGORY_P_ID = 1;
        public const int CATEGORY_NAME = 2;
        public const int CATEGORY_FULL_PATH = 3;
        public const int CATEGORY_DESCRIPTION = 4;
        public const int CATEGORY_UPDATE_TIME = 5;
        public const int CATEGORY_ORG = 6;
        public const int CATEGORY_U_ID = 7;
        public const int CATEGORY_LFT = 8;
        public const int CATEGORY_RGT = 9;
        public const int CATEGORY_MAX_INDEX = 9;

        /// <summary>
        /// Has the same ten-column layout as oz_group, down to the types of lft and rgt.
        /// </summary>
        public static readonly string[] CATEGORY_TABLE = { "oz_category",
                                                           "id", "INT",
                                                           "p_id", "INT",
                                                           "name", "VARCHAR(127)",
                                                           "full_path", "VARCHAR(255)",
			                                               "description", "VARCHAR(255)",
                                                           "update_time", "DATE",
                                                           "org", "INT",
                                                           "u_id", "INT",
                                                           "lft", "INT",
                                                           "rgt", "INT"
                                                         };
        #endregion

        #region User Schema
        /// <summary>
        /// Positions within oz_user, fifteen columns. USER_SESSION_ID = 8 points to the column
        /// named user_session.
        /// </summary>
        public const int USER_ID = 0;
        public const int USER_P_ID = 1;
        public const int USER_NAME = 2;
        public const int USER_FULL_PATH = 3;
        public const int USER_DESCRIPTION = 4;
        public const int USER_UPDATE_TIME = 5;
        public const int USER_ORG = 6;
        public const int USER_PASSWD = 7;
        public const int USER_SESSION_ID = 8;
        public const int USER_IS_LOGGED_IN = 9;
        public const int USER_LOGIN_IP = 10;
        public const int USER_LOGIN_ENABLED = 11;
        public const int USER_LAST_LOGIN_TIME = 12;
        public const int USER_ALLOW_IP = 13;
        public const int USER_ADMIN_ID = 14;
        public const int USER_MAX_INDEX = 14;

        /// <summary>
        /// update_time and last_login_time are the two DATE columns here, and both follow the
        /// converter's DateFormat when one is set.
        /// </summary>
        public static readonly string[] USER_TABLE = { "oz_user",
                                                       "id", "INT",
                                                       "p_id", "INT",
                                                       "name", "VARCHAR(63)",
                                                       "full_path", "VARCHAR(255)",
			                                           "description", "VARCHAR(255)",
                                                       "update_time", "DATE",
                                                       "org", "INT",
                                                       "passwd", "VARCHAR(31)",
                                                       "user_session", "INT",
                                                       "is_logged_in", "INT",
                                                       "login_ip", "VARCHAR(16)",
                                                       "login_enabled", "INT",
                                                       "last_login_time", "DATE",
                                                       "allow_ip", "VARCHAR(255)",
                                                       "admin_id", "INT"
                                                     };
        #endregion

        #region Group Schema
        /// <summary>
        /// Positions within oz_group match the category positions, so GROUP_LFT and CATEGORY_LFT
        /// are both 8.
        /// </summary>
        public const int GROUP_ID = 0;
        public const int GROUP_P_ID = 1;
        public const int GROUP_NAME = 2;
        public const int GROUP_FULL_PATH = 3;
        public const int GROUP_DESCRIPTION = 4;
        public const int GROUP_UPDATE_TIME = 5;
        public const int GROUP_ORG = 6;
        public const int GROUP_U_ID = 7;
        public const int GROUP_LFT = 8;
        public const int GROUP_RGT = 9;
        public const int GROUP_MAX_INDEX = 9;

        public static readonly string[] GROUP_TABLE = { "oz_group",
                                                        "id", "INT",
                                                        "p_id", "INT",
                                                        "name", "VARCHAR(127)",
                                                        "full_path", "VARCHAR(255)",
			                                            "description", "VARCHAR(255)",
                                                        "update_time", "DATE",
                                                        "org", "INT",
                                                        "u_id", "INT",
                                                        "lft", "INT",
                                                        "rgt", "INT"
                                                      };
        #endregion

        #region Permission Schema
        /// <summary>
        /// Positions within a permission row: the executer ID, the object ID and five mask columns.
        /// </summary>
        public const int PERMISSION_EXECUTE_ID = 0;
        public const int PERMISSION_OBJECT_ID = 1;
        public const int PERMISSION_MASK1 = 2;
        public const int PERMISSION_MASK2 = 3;
        public const int PERMISSION_MASK3 = 4;
        public const int PERMISSION_MASK4 = 5;
        public const int PERMISSION_MASK5 = 6;
        /// <summary>
        /// The last position is 6, so permission rows have seven columns.
        /// </summary>
        public const int PERMISSION_MAX_INDEX = 6;

        /// <summary>
        /// The name slot holds oz_perm only until a caller overwrites it. The converter reuses this
        /// one array for oz_perm_item, oz_perm_category, oz_perm_user and oz_perm_group, and the
        /// name written last stays for later readers in the same process.
        /// </summary>
        public static readonly string[] PERMISSION_TABLE = { "oz_perm",
                                                             "executer_id", "INT",
                                                             "object_id", "INT",
                                                             "mask1", "INT",
                                                             "mask2", "INT",
                                                             "mask3", "INT",
                                                             "mask4", "INT",
                                                             "mask5", "INT"
                                                           };
        #endregion

        #region User History Schema
        /// <summary>
        /// Positions within oz_user_history; there is no MAX constant, and the last position,
        /// USER_HISTORY_USER_ID, is 4.
        /// </summary>
        public const int USER_HISTORY_CREATE_DATE = 0;
        public const int USER_HISTORY_TASK_CATEGORY = 1;
        public const int USER_HISTORY_TASK_CONTENT = 2;
        public const int USER_HISTORY_IP = 3;
        public const int USER_HISTORY_USER_ID = 4;

        /// <summary>
        /// Stores create_date as DATE and user_id as VARCHAR(255); the converter creates and copies
        /// no table from this array.
        /// </summary>
        public static readonly string[] USER_HISTORY_TABLE = { "oz_user_history", 
                                                               "create_date", "DATE",
                                                               "task_category", "INT",
                                                               "task_content", "VARCHAR(1000)",
                                                               "ip", "VARCHAR(255)",
                                                               "user_id", "VARCHAR(255)"
                                                             };
        #endregion


        internal const string ORACLE_UPDATE_TIMESTAMP_PATTERN = "TO_DATE('@YYYY-@MM-@DD @hh:@mm:@ss', 'YYYY-MM-DD HH24:MI:SS')";
        /// <summary>
        /// The Oracle type name DATE, the same text the schema arrays use for their date columns.
        /// </summary>
        internal const string ORACLE_DATETIME = "DATE";

        #region Task Categories
        /// <summary>
        /// Each constant's value equals its number, from 1 to 29.
        /// </summary>
        public const int TASK_CATEGORY_1 = 1;
        public const int TASK_CATEGORY_2 = 2;
        public const int TASK_CATEGORY_3 = 3;
        public const int TASK_CATEGORY_4 = 4;
        public const int TASK_CATEGORY_5 = 5;
        public const int TASK_CATEGORY_6 = 6;
        public const int TASK_CATEGORY_7 = 7;
        public const int TASK_CATEGORY_8 = 8;
        public const int TASK_CATEGORY_9 = 9;
        public const int TASK_CATEGORY_10 = 10;
        public const int TASK_CATEGORY_11 = 11;
        public const int TASK_CATEGORY_12 = 12;
        public const int TASK_CATEGORY_13 = 13;
        public const int TASK_CATEGORY_14 = 14;
        public const int TASK_CATEGORY_15 = 15;
        public const int TASK_CATEGORY_16 = 16;
        public const int TASK_CATEGORY_17 = 17;
        public const int TASK_CATEGORY_18 = 18;
        public const int TASK_CATEGORY_19 = 19;
        public const int TASK_CATEGORY_20 = 20;
        public const int TASK_CATEGORY_21 = 21;
        public const int TASK_CATEGORY_22 = 22;
        public const int TASK_CATEGORY_23 = 23;
        public const int TASK_CATEGORY_24 = 24;
        public const int TASK_CATEGORY_25 = 25;
        public const int TASK_CATEGORY_26 = 26;
        public const int TASK_CATEGORY_27 = 27;
        public const int TASK_CATEGORY_28 = 28;
        public const int TASK_CATEGORY_29 = 29;
        #endregion

    }
}
