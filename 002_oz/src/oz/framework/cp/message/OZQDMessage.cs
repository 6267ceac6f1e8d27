/*
 * Message codes for query-design requests: 2010-2080 for connection, metadata and preview calls,
 * 1390-1430 for SAP and library calls, and 3010 for the data module, which is unrelated to
 * OZFrameworkConst's GET_DATAMODULE of 380.
 */
namespace oz.framework.cp.message
{
    using oz.util;

    [DenyObfuscation]
    internal enum OZQDMessage
    {
        CHECK_CONNECTION = 0x7da,

        GET_ALL_TABLE_INFO = 0x7e4,

        GET_PARTIAL_TABLE_INFO = 0x7e5,

        GET_PROCEDURE_INFO = 0x7e6,

        GET_PREVIEW_DATA = 0x7ee,

        GET_MULTISET_META = 0x7ef,

        GET_PREVIEW_MULTIDATA = 0x7f0,

        GET_TABLE_INFO = 0x7f8,

        GET_FIELD_INFO = 0x802,

        GET_SAP_FUNCTIONS = 0x56e,

        /// <summary>
        /// 1400 and 1401 also equal WS_DATAMODULE and WS_DAC in OZFrameworkConst.
        /// </summary>
        GET_SAP_PARAMS = 0x578,

        GET_SAP_PARAMS_EX = 0x579,

        GET_SAP_TABLE_PARAMS = 0x582,

        ANALYZE_LIBRARY = 0x596,

        GET_DATAMODULE = 0xbc2,

        GET_ADODATASET_META = 0x7f1,

        GET_ADODATASET = 0x7f2,

        GET_MULTIDATA_EX = 0x7f3,

        GET_MULTIDATA_OUTPUT = 0x7f4,

        GET_PROCEDURE_INFOEX = 0x7e7,

        GET_PROCEDURE_OUTPUT = 0x7f5,

        GET_DAMO_META_INFO = 0x7f6,

        GET_DAMO_FUNCTIONS = 0x7f7,

        GET_TRANSACTION_QUERY = 0x820
    }
}
