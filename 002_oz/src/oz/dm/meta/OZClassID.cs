namespace oz.dm.meta
{
	/// <summary>
	/// Class id of a data module component, written as an int in the object stream
	/// (ODILoader.CreateObjstream). Data fields are 301 and calculated fields 303 there.
	/// </summary>
	public enum OZClassID
	{
		// module level
		DataModule				= 1,
		ScriptModule			= 2,
		C_SCRIPT_EVENT_CODE		= 3,
		META_TRANSACTION		= 4,
		TransactionSet			= 5,

		// stores
		Store					= 101,
		RDBStore				= 102,
		ParameterStore			= 103,
		LocalDataStore			= 104,
		UserDataStore			= 105,
		FileStore				= 106,
		HttpStore				= 107,
		SAPStore				= 108,
		XMLDataSource			= 109,
		SoapStore				= 110,
		ADODATASTORE			= 111,
		ShadowDataStore			= 112,
		IncludedDataStore		= 113,
		ClearQuestStore			= 114,
		FederatedDataStore		= 115,
		WebServiceDataSource	= 116,
		NoSqlStore				= 117,
		PreQuery				= 118,

		// data sets
		DataSet					= 201,
		RDBDataSet				= 202,
		C_MULTI_DATASET			= 203,
		ProcedureDataSet		= 204,
		ParamDS					= 205,
		UDLDataSet				= 206,
		OZCSVSet				= 207,
		OZXMLSet				= 208,
		C_XML_DATASET			= 209,
		C_INCLUDE_DATASET		= 210,
		C_SAP_DATASET			= 211,
		ADODATASET				= 212,
		ShadowDataSet			= 213,
		OZPivotingSet			= 214,
		OZMergeDataSet			= 215,
		ClearQuestDataSet		= 216,
		FederatedDataSet		= 217,
		NoSqlDataSet			= 218,
		Statement				= 219,
		ParameterSet			= 220,
		TransactionDataSet		= 221,
		UserDataSet				= 222,

		// fields
		BasicDataField			= 301,
		ParameterField			= 302,
		CalculatedField			= 303,
		CALCULATEFIELDEX		= 303,
		IncludedField			= 304,
		FileDataField			= 305,
		DataFormField			= 304,
		DynamicSqlMarkField		= 307,
		XMLExField				= 308,
		NoSqlField				= 309,

		// parameters and options
		ProcParam				= 401,
		ClearQuestSortOption	= 402,
		ClearQuestFilter		= 403,
		NoSqlParameters			= 404,
		NoSqlParameter			= 405
	}
}
