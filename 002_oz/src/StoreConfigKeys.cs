/*
 * Property key strings for store settings such as buffer size and mode.
 */
using System;

internal sealed class StoreConfigKeys
{
	internal const String BUFFER_SIZE = "xSrQ";
     
	internal const String MODE = "xUrQ";

   	internal const String FILE_STORE_XML_DATASET = "FileStoreXmlDataSet";
    
	internal const String SDM_TYPE = "sdmType";
}
