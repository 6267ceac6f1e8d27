/*
 * Numeric request codes for framework messages, grouped into ranges by subject: data modules at
 * 380-391, pools, configuration and diagnostics at 400-434, server stop and restart at 500-501,
 * repository settings from 700, logs from 1300, web services from 1400, data sources and external
 * modules in the 1500s, mail from 1601, scheduling from 1901, and module and ODI parameters from
 * 2000. Where two names share a value, ToString on that value may return either name.
 */
namespace oz.framework.cp.message
{
    using oz.util;

    [DenyObfuscation]
    internal enum OZFrameworkConst
    {
        /// <summary>
        /// 0x2711 is 10001; both USL variants below are 10003, and no name here takes 10002.
        /// </summary>
        OZOLAP_CP_VERSION = 0x2711,
        OZOLAP_CP_VERSION_USL30 = 0x2713,
        OZOLAP_CP_VERSION_USL_EX = 0x2713,
        SERVICE_STATUS_OK = 0x2329,
        SERVICE_STATUS_FAIL = 0x232a,
        /// <summary>
        /// Every value from 380 through 391 is taken, so a new data-module code needs a value
        /// outside that run.
        /// </summary>
        GET_DATAMODULE = 380,
        GET_DEFAULT_PARAMETER = 0x17d,
        GET_USDM = 0x17e,
        /// <summary>
        /// GET_USDM2 is 384, one above GET_APPLICATION_DM (383), although it is declared first.
        /// </summary>
        GET_USDM2 = 0x180,
        GET_APPLICATION_DM = 0x17f,
        /// <summary>
        /// The fetch-unit names of the two data-module fetches (oz.dm.FetchUnit): 380 fetches the
        /// whole module and 383 fetches per data set, so they share the GET codes.
        /// </summary>
        FETCH_DATAMODULE = GET_DATAMODULE,
        FETCH_DATASET = GET_APPLICATION_DM,
        GET_DATABIND_CONFIG = 0x181,
        SET_DATABIND_CONFIG = 0x182,
        GET_DEFAULT_PARAMETER_EX = 0x183,
        DATAMOUDLE_DAC = 0x184,
        GET_EMPTY_DATAMODULE = 0x185,
        GET_FX_FRAMEWORKURL = 390,
        GET_FX_FRAMEWORKURL_NONE = 0x187,
        GET_POOL_INFO = 400,
        GET_POOL_STATUS_LIST = 0x191,
        GET_POOL_INFO_LIST = 0x192,
        ADD_POOL = 0x193,
        REMOVE_POOL = 0x194,
        SAVE = 0x195,
        GET_CONFIG = 0x196,
        CONFIGURE_PROPERTY = 0x197,
        CONFIGURE_STRING = 0x198,
        GET_FILE_APPENDER_FILE = 0x199,
        SET_PRIORITY = 0x19a,
        GET_VERSIONS = 0x19b,
        GARBAGE_COLLECT = 0x19c,
        GET_MEMORYINFO = 0x19d,
        GET_HANDLER_COUNT = 0x19e,
        GET_MEMORY_STATUS = 0x19f,
        /// <summary>
        /// 0x1a3 is 419, leaving 416-418 unused; the later codes 431 and 433 also leave 422-430 and
        /// 432 free.
        /// </summary>
        DOWN_MONITOR_LOG = 0x1a3,
        GET_CACHE_CONFIG = 0x1a4,
        SET_CACHE_CONFIG = 0x1a5,
        GET_LICENSE_INFO = 0x1af,
        GET_THREAD_DUMP = 0x1b1,
        SET_LICENSE = 0x1b2,
        SERVER_STOP = 500,
        SERVER_RESTART = 0x1f5,
        /// <summary>
        /// SET_USDM is 603, far from the GET_USDM codes 382 and 384.
        /// </summary>
        SET_USDM = 0x25b,
        GET_REPOSITORY_CONFIG = 700,
        SET_REPOSITORY_CONFIG = 0x2bd,
        RELOAD_REPOSITORY = 0x2be,
        GET_REPOSITORY_TYPE = 0x2bf,
        GET_AVAILABLE_SEARCH_OPTIONS = 0x2c0,
        SET_RESOURCES_SYNC = 0x2c1,
        /// <summary>
        /// 0x2c2-0x2c5 are 706-709; the ENCRYPT names spell FIlE with a capital I, and C# matches
        /// names by exact case.
        /// </summary>
        ENCRYPT_FIlE_ITEM = 0x2c2,
        ENCRYPT_FIlE_CATEGORY = 0x2c3,
        DECRYPT_FILE_ITEM = 0x2c4,
        DECRYPT_FILE_CATEGORY = 0x2c5,
        GET_DM_VERSION = 800,
        GET_USL = 900,
        USE_USL = 0x385,
        DELETE_CACHE_DATA = 0x44c,
        SCRIPT_CHECK_RCOMP = 0x4b1,
        SCRIPT_CHECK_CALFIELD = 0x4b2,
        GET_RECENT_LOG = 0x514,
        GET_LOG_FILE = 0x515,
        GET_LOG_LIST = 0x516,
        /// <summary>
        /// Thread-dump controls of the log request; they take the free codes of the log group.
        /// </summary>
        PAUSE_THREAD_DUMP = 0x517,
        RESUME_THREAD_DUMP = 0x518,
        SET_THREAD_DUMP_INTERVAL = 0x519,
        GET_RECENT_LOG_EX = 0x51a,
        WS_DATAMODULE = 0x578,
        WS_DAC = 0x579,
        WS_DACEX = 0x57a,
        WS_DATASERVICE = 0x57b,
        GET_UDL_PROPERTY = 0x5dd,
        SET_UDL_PROPERTY = 0x5de,
        GET_DATASOURCE_ALIAS_LIST = 0x5e7,
        GET_DATASOURCE_PROPERTY_LIST = 0x5e8,
        ADD_DATASOURCE = 0x5e9,
        MODIFY_DATASOURCE = 0x5ea,
        REMOVE_DATASOURCE = 0x5eb,
        GET_DATASOURCE_ALIAS_VIEW = 0x5ec,
        SECURE_POLICY_LOAD = 0x5ed,
        SECURE_POLICY_SAVE = 0x5ee,
        GET_USL_PROPERTY = 0x5f5,
        SET_USL_PROPERTY = 0x5f6,
        GET_EXTERNAL_MODULE_LIST = 0x5fb,
        ADD_EXTERNAL_MODULE = 0x5fc,
        MODIFY_EXTERNAL_MODULE = 0x5fd,
        REMOVE_EXTERNAL_MODULE = 0x5fe,
        GET_EXTERNAL_PROPERTY_LIST = 0x5ff,
        ISHIDDEN_EXTERNAL_MODULE = 0x600,
        GET_EXTERNAL_MODULE_FILE = 0x601,
        GET_SECRETKEY = 0x612,
        GET_MAIL_ALIAS_LIST = 0x641,
        ADD_MAIL = 0x642,
        MODIFY_MAIL = 0x643,
        REMOVE_MAIL = 0x644,
        GET_UDR_PROPERTY = 0x6a5,
        GET_UDR_REPORT_INFO = 0x6a6,
        GET_TRANSACTION = 0x709,
        /// <summary>
        /// 1901 (0x76d) opens the scheduler group; the SVG viewer aliases follow from 1910.
        /// </summary>
        GET_SCHEDULER_LIST = 0x76d,
        GET_SVGVIEWER_ALIAS_LIST = 0x776,
        ADD_SVGVIEWER_ALIAS = 0x777,
        MODIFY_SVGVIEWER_ALIAS = 0x778,
        REMOVE_SVGVIEWER_ALIAS = 0x779,
        /// <summary>
        /// Codes of the valnolin Module facade (FrameworkRequestModule) and of its ODM queries
        /// (FrameworkRequestODM), which the client and server halves here both read and write.
        /// </summary>
        ADD_PARAMETER = 0x7d0,
        ADD_APP_PARAMETER = 0x7d1,
        ADD_PARAMETER_TO_ODI = 0x7d2,
        REDIRECT_ODI = 0x7d3,
        SET_PASSWORD = 0x7d4,
        ADD_ODI_PARAM = 0x7d5,
        GET_OZD = 0x7d6,
        GET_OZU = 0x7d7,
        ADD_REPORT_INFO = 0x7d8,
        GET_ODM_XML = 0x7d9,
        /// <summary>
        /// The ODI codes jump from 2009 to 2020, and 2020-2023 are also the table and procedure
        /// codes of OZQDMessage, so a raw number only has meaning together with the enum it is read
        /// as.
        /// </summary>
        GET_OZQ_PARAMETERS = 0x7e4,
        GET_ODI_PARAMETERS = 0x7e5,
        GET_ODI_ITEM_ARRAY = 0x7e6,
        GET_ODI_ITEM_REQUIRED = 0x7e7
    }
}
