/*
 * Turns a component tag name from a data-module definition into a new, unconfigured component,
 * creating a new object on every call. Matching is exact and case-sensitive, and an unknown tag
 * gives null, so callers must check the result. Some tags share a class and differ only in a
 * constructor argument: the vendor tags create OZRDBStore with a database kind string, PREQUERY
 * and POSTQUERY pass true and false, and STARTSQLSTRING and ENDSQLSTRING do the same for the
 * dynamic SQL markers.
 */
using OZUserDataSet = UDLDataSet;
using XMLScript = oz.dm.meta.OZScriptEventScript;
using OZIncludedDataSet = oz.dm.meta.OZIncludeDataSet;
using OZIncludedField = oz.dm.meta.OZDataFormField;
namespace oz.dm.meta
{
	/// <summary>
	/// Creates data module components by their tag name.
	/// </summary>
	internal class ZFactory
	{
        //////////////////////////////////////////////////////////////////////////////
        //
        // static methods
        //

		public static OZComponent CreateComponent(string name) {
			switch(name) {
				case "PARAMFIELD" : return new ParameterField();
				case "DATAFIELD" : return new OZBasicDataField();
				case "CALCULATEFIELD" : return new OZCalculatedFieldEx();
				// A field whose value is taken from the HTTP session (SESSION_KEY); had no tag.
				case "SESSIONFIELD" : return new OZSessionDataField();
				case "OZINCLUDEFIELD" : return new OZIncludedField();
				case "OZXMLEXFIELD" : return new OZXMLExField();
				// OZQUERY and OZRDBSET are two tags for the same data set class.
				case "OZQUERY" : return new OZRDBDataSet();
				case "OZRDBSET" : return new OZRDBDataSet();
				// A store's pre- and post-query (SQL, or OZ script with SCRIPT="true").
				case "PREQUERY" : return new OZPreQuery(true);
				case "POSTQUERY" : return new OZPreQuery(false);
				case "OZUDSET" : return new OZUserDataSet();
				case "OZSHADOWDATASET" : return new OZShadowDataSet();
				// Merge sets (SQL over other bound sets) had no tag; named like the other kinds.
				case "OZMERGESET" : return new OZMergeDataSet();
				case "OZPARAMETERSET" : return new OZParameterSet();
				case "OZXMLSET" : return new OZXMLSet();
				case "OZCSVSET" : return new OZCSVSet();
				case "OZPIVOTINGSET" : return new OZPivotingSet();
				case "OZSAPSET" : return new OZSAPDataSet();
				case "OZXMLEXSET" : return new OZXMLExDataSet();
				case "OZINCLUDESET" : return new OZIncludedDataSet();
				case "OZRDBMULTISET" : return new OZRDBMultiDataSet();
				// SCRIPT creates an OZScriptEventScript through the XMLScript alias.
				case "SCRIPT" : return new XMLScript();
				case "OZFILESTATEMENT" : return new OZFileStatement();
				case "OZHTTPSTATEMENT" : return new OZHTTPStatement();
				case "OZDBSTORE" : return new OZRDBStore();
				case "OZPARAMETERSTORE" : return new OZParameterStore();
				case "OZUDSTORE" : return new OZUserDataStore();
				case "OZSHADOWDATAGROUP" : return new OZShadowDataStore();
				case "OZMERGESTORE" : return new OZMergeDataStore();
				case "OZFILESTORE" : return new OZFileStore();
				case "OZHTTPSTORE" : return new OZHTTPStore();
				case "OZSAPSTORE" : return new OZSAPDataStore();
				case "OZXMLEXSTORE" : return new OZXMLExDataStore();
				case "OZINCLUDESTORE" : return new OZIncludedDataStore();
				case "OZSOAPSTORE" : return new OZSoapStore();
				case "OZDATAMODULE" : return new OZDataModule();
				case "OZCQSET" : return new oz.dm.meta.cq.OZClearQuestDataSet();
				case "OZCQSTORE" : return new oz.dm.meta.cq.OZClearQuestStore();
				case "ORDERBY" : return new oz.dm.meta.cq.OZClearQuestSortOption();
				case "CQFILTER" : return new oz.dm.meta.cq.OZClearQuestFilter();
				case "STARTSQLSTRING" : return new OZJDBCDynamicSqlMarkField(true);
				case "ENDSQLSTRING" : return new OZJDBCDynamicSqlMarkField(false);
				// Each vendor tag creates OZRDBStore with its own kind string, while OZDBSTORE
				// above uses the parameterless constructor.
				case "OZODBC" : return new OZRDBStore("ODBC");
				case "OZORACLE" : return new OZRDBStore("ORACLE");
				case "OZINFORMIX" : return new OZRDBStore("INFORMIX");
				case "OZSYBASE" : return new OZRDBStore("SYBASE");
				case "OZMS-SQL" : return new OZRDBStore("MSSQL");
				case "OZIBM-DB2" : return new OZRDBStore("DB2");
				case "OZUSER-DEFINED" : return new OZRDBStore("USER");
				case "OZPROCEDURESET" : return new OZProcedureDataSet();
				case "PROCEDUREPARAMETER": return new OZProcedureParameter();
				// Web-service store and set tags. The set reads its endpoint, action and request
				// from the attributes assigned after creation.
				case "OZADODATASETSTORE" : return new OZADODataSetStore();
                case "OZADODATASET"      : return new OZADODataSet();
                case "OZTRANSACTION" : return new OZTransaction();
                case "OZTRANSACTIONSET" : return new OZTransactionSet();
                case "OZTRANSACTIONPARAMETER" : return new OZTransactionParameter();

                case "OZNOSQLSTORE" : return new OZNoSqlStore();
                case "OZNOSQLSET" : return new OZNoSqlDataSet();
                case "OZNOSQLFIELD" : return new OZNoSqlField();

                case "OZNOSQLPARAMETERS" : return new OZNoSqlParameters();
                case "OZNOSQLPARAMETER" : return new OZNoSqlParameter();
				// An unknown tag gives null, and no error is raised.
				default : return null;
			}
		}
	}
}
