/*
 * Handles one query-designer request from a client. ReadInternal decodes the stream into the
 * private fields according to MessageCode, and FetchMessage later reads those same fields to call
 * the fetch provider and fill an OZQDResponse, so ReadInternal has to run first. Each message code
 * reads and uses its own subset of fields, and the rest keep their defaults. An ODI content block
 * is read first for every code and later handed to the provider constructor. Name/value parameters
 * from the stream are grouped into named field collections by readSimpleFields.
 */
using System;
using System.Collections;
using System.Web;
using System.IO;
using oz.util;
using oz.dm;
using oz.dm.meta;
using oz.dm.mid;
using oz.framework.cp.io;
using oz.framework.db;
using oz.framework.repository.data;
using com.jaltalin.db;
using com.jaltalin.deploy;
using com.jaltalin.ServerSide;
using OZQDFetchProvider = oz.framework.net.DataFactory;
using OZSerializer = IOUtil;
using OZCPExceptions = OZServiceExceptions;
using OZCPResponse = OZMessage;

namespace oz.framework.cp.message.qd
{
	public class OZQDRequest : OZCPRequest
	{
		private string m_dataSetName = String.Empty;
		private string m_storeName = String.Empty;
		private string m_schema = String.Empty;
		private LibraryType m_libType = LibraryType.Undefined;
		private int m_maxRow;
		/// <summary>
		/// Filled from the stream for GET_TABLE_INFO and GET_DATAMODULE; GET_PROCEDURE_OUTPUT gets
		/// a new empty list instead.
		/// </summary>
		private OZAttributeList m_parameters;
		private string m_schemaFilter = String.Empty;
		private Stream m_odiContent;
		/// <summary>
		/// Read from the stream for GET_TABLE_INFO and passed by ref to the provider, which can
		/// update both before m_tableInfo is returned.
		/// </summary>
		private OZTableInfo m_tableInfo;
		private bool m_isAvailable;
		private string m_keyword;
		private string m_functionName;
		private string m_sapTableName;
		/// <summary>
		/// Built by readSimpleFields and keyed by the text before the first dot of each parameter
		/// name.
		/// </summary>
		private OZFieldCollections m_boundFields;
		private string m_libPath;
		private bool m_isCross;
		/// <summary>
		/// Set only for GET_PARTIAL_TABLE_INFO, so GET_ALL_TABLE_INFO passes null here and false
		/// for m_isCross.
		/// </summary>
		private com.jaltalin.db.TableType[] m_tabTypes;
		private bool m_useOutput;
		/// <summary>
		/// Second parameter set, read only for GET_TRANSACTION_QUERY, after the bound fields.
		/// </summary>
		private OZFieldCollections m_arguments;


		#region that are implementations of abstract methods/properties in OZCPRequest
		/// <summary>
		/// Builds a response by calling the one provider method that matches MessageCode, using the
		/// fields ReadInternal stored.
		/// </summary>
		internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext context, object session)
		{
			// The administrator check runs before any provider is built, so a rejected session
			// gets NotPermissionException and touches no data source.
			if(!zWjZ.Repository2.User.IsAdministrator(session, zWjZ.Repository2.Repository.GetUserName(session)))
				throw OZCPExceptions.NotPermissionException;

			OZQDResponse response = new OZQDResponse();
			OZQDFetchProvider fetchProvider = new OZQDFetchProvider(m_odiContent, ClientIP, Environment.UserName, context, session);

			// WriteInternal picks its output layout from MessageCode, so the response must carry
			// this request's code.
			response.MessageCode = this.MessageCode;
			this.Environment.CopyTo(response.Environment);

			// Codes not listed here return a response with only its code and environment set;
			// ReadInternal already throws for codes it does not know.
			switch((OZQDMessage)MessageCode)
			{
				case OZQDMessage.CHECK_CONNECTION:
					response.Connectivity = fetchProvider.CheckConnection(m_storeName, m_boundFields);
					break;

				case OZQDMessage.GET_ALL_TABLE_INFO:
				case OZQDMessage.GET_PARTIAL_TABLE_INFO:
					DBMetaInfo metaInfo;
					string vendorName;
					fetchProvider.GetTables(m_storeName, m_boundFields, m_isCross, m_tabTypes, out metaInfo, out vendorName);
					response.DatabaseMetaData = metaInfo;
					response.DatabaseVendorName = vendorName;
					break;

				case OZQDMessage.GET_PREVIEW_DATA:
					// C# scopes a case-section local to the whole switch block, so the later cases
					// reuse this scripts variable without declaring it again.
					string scripts;
					response.PreviewDataModule = fetchProvider.GetPreviewData(m_dataSetName, m_maxRow, m_boundFields, out scripts, true);
					response.Fields = fetchProvider.GetGeneratedFields(m_dataSetName);
					response.JavaScriptLogs = scripts;
					break;

				case OZQDMessage.GET_TABLE_INFO:
					// Both m_isAvailable and m_tableInfo go in by ref, so the table info sent back
					// is whatever the provider left in the field.
					fetchProvider.GetTableInfo(m_storeName, m_parameters, ref m_isAvailable, m_schema, ref m_tableInfo);
					response.TableInformation = m_tableInfo;
					break;

				case OZQDMessage.GET_FIELD_INFO:
					response.Fields = fetchProvider.GetFields(m_dataSetName);
					break;
				case OZQDMessage.GET_DATAMODULE:
					response.PreviewDataModule = fetchProvider.GetDataModule(m_parameters);
					break;
				case OZQDMessage.GET_SAP_FUNCTIONS:
					response.Attributes = fetchProvider.GetFunctions(m_storeName, m_keyword);
					break;
				case OZQDMessage.GET_SAP_PARAMS:
				case OZQDMessage.GET_SAP_PARAMS_EX:
				{
					OZAttributeList attributes;
					OZFieldCollections fieldsCollections;
					// Both SAP parameter codes share one call; the last argument is true only for
					// GET_SAP_PARAMS_EX.
					fetchProvider.GetFunctionParameters(m_storeName, m_functionName,out attributes, out fieldsCollections, (OZQDMessage)MessageCode==OZQDMessage.GET_SAP_PARAMS_EX);
					response.Attributes = attributes;
					response.FieldCollections = fieldsCollections;
				}
					break;

				case OZQDMessage.GET_SAP_TABLE_PARAMS:
				{
					OZAttributeList attributes = fetchProvider.GetTableParameters(m_storeName, m_functionName, m_sapTableName);
					response.Attributes = attributes;
				}
					break;

				case OZQDMessage.ANALYZE_LIBRARY:
				{
					string[] classes = fetchProvider.AnalyzeLibrary(m_libType, m_libPath);
					response.CandidateClasses = classes;
				}
					break;
				case OZQDMessage.GET_MULTISET_META:
					response.FieldCollections = fetchProvider.GetMultiDataSetMeta(m_dataSetName, m_boundFields);
					break;

				case OZQDMessage.GET_PREVIEW_MULTIDATA:
				{
					DataModuleCollection dataModules = fetchProvider.GetMultiDataSetPreview(m_dataSetName, m_maxRow, m_boundFields, out scripts);
					response.PreviewDataModules = dataModules;
					response.JavaScriptLogs = scripts;
				}
					break;

				case OZQDMessage.GET_PROCEDURE_INFO:
					response.DatabaseMetaData = fetchProvider.GetProcedureInfos(m_storeName, m_schema);
					break;
				case OZQDMessage.GET_ADODATASET_META:
					response.FieldCollections = fetchProvider.GetADODataSetMeta(m_dataSetName, m_boundFields);
					break;
				case OZQDMessage.GET_ADODATASET:
					DataModuleCollection modules = fetchProvider.GetADODataSet(m_dataSetName, m_maxRow, m_boundFields, out scripts);
					response.PreviewDataModules = modules;
					response.JavaScriptLogs = scripts;
					break;
				case OZQDMessage.GET_MULTIDATA_EX:
					// Returns a Hashtable whose META and DATA entries the response writes as two
					// sections.
					Hashtable fieldsAndModules = fetchProvider.GetMultiDataSetMetaPreview(m_dataSetName, m_maxRow, m_boundFields, out scripts);
					response.PreviewFieldAndModules = fieldsAndModules;
					response.JavaScriptLogs = scripts;
					break;
				case OZQDMessage.GET_PROCEDURE_INFOEX:
					response.DatabaseMetaData = fetchProvider.GetProcedureInfosEx(m_storeName, m_schema, m_schemaFilter);
					break;
				case OZQDMessage.GET_MULTIDATA_OUTPUT:
					// Same call as GET_MULTIDATA_EX, with the extra m_useOutput flag read from the
					// stream.
					Hashtable fieldsAndModuless = fetchProvider.GetMultiDataSetMetaPreview(m_dataSetName, m_maxRow, m_boundFields, m_useOutput, out scripts);
					response.PreviewFieldAndModules = fieldsAndModuless;
					response.JavaScriptLogs = scripts;
					break;
				case OZQDMessage.GET_PROCEDURE_OUTPUT:
					response.DatabaseMetaData = fetchProvider.GetProcedureOutput(m_storeName, m_schema, m_schemaFilter, m_parameters);
					break;
				case OZQDMessage.GET_DAMO_META_INFO:
					response.PreviewDataModule = fetchProvider.GetDamoMetaInfo(m_dataSetName, m_maxRow, m_boundFields, out scripts, true);
					response.Fields = fetchProvider.GetGeneratedFields(m_dataSetName);
					response.JavaScriptLogs = scripts;
					break;
				case OZQDMessage.GET_DAMO_FUNCTIONS:
					response.DatabaseMetaData = fetchProvider.GetDamoFunctions(m_storeName, m_schema);
					break;
				case OZQDMessage.GET_TRANSACTION_QUERY:
					// Differs from the plain preview by the extra m_arguments collection and by
					// the true flag passed to GetGeneratedFields.
					response.PreviewDataModule = fetchProvider.GetTransactioSet(m_dataSetName, m_maxRow, m_boundFields, m_arguments, out scripts, true);
					response.Fields = fetchProvider.GetGeneratedFields(m_dataSetName,true);
					response.JavaScriptLogs = scripts;
					break;
			}//sw

			return response;
		}

		internal override Type MessageCodeType
		{
			get
			{
				return typeof(OZQDMessage);
			}
		}

		/// <summary>
		/// The reads in each case must follow the client's write order exactly. GET_PREVIEW_DATA
		/// reads the dataset name before the fields, while the multi-set and ADO codes read the
		/// fields first.
		/// </summary>
		internal override void ReadInternal(OZDataStream @in)
		{
			// Read for every code before the switch, so an unknown code fails only after this
			// block has already been consumed.
			this.m_odiContent = OZSerializer.Read(@in);

			switch((OZQDMessage)this.MessageCode)
			{
				case OZQDMessage.GET_SAP_FUNCTIONS:
					this.m_storeName = @in.ReadString();
					this.m_keyword = @in.ReadString();
					break;

				case OZQDMessage.GET_SAP_PARAMS:
				case OZQDMessage.GET_SAP_PARAMS_EX:
					this.m_storeName = @in.ReadString();
					this.m_functionName = @in.ReadString();
					break;
					
				case OZQDMessage.GET_SAP_TABLE_PARAMS:
					this.m_storeName = @in.ReadString();
					this.m_functionName = @in.ReadString();
					this.m_sapTableName = @in.ReadString();
					break;

				case OZQDMessage.ANALYZE_LIBRARY:
					this.m_libType = (LibraryType)@in.ReadInt();
					this.m_libPath = @in.ReadString();
					break;

				case OZQDMessage.CHECK_CONNECTION:
				case OZQDMessage.GET_ALL_TABLE_INFO:
					this.m_storeName = @in.ReadString();
					this.m_boundFields = readSimpleFields(@in);
					break;
				
				case OZQDMessage.GET_PREVIEW_DATA:
					this.m_dataSetName = @in.ReadString();
					this.m_maxRow = @in.ReadInt();
					this.m_boundFields = readSimpleFields(@in);
					break;

				case OZQDMessage.GET_TABLE_INFO:
					this.m_storeName = @in.ReadString();
					this.m_parameters = new OZAttributeList();
					// Fills the new list from the stream; the schema string, the table info and
					// then the availability flag follow in that order.
					OZDictionary.Read(this.m_parameters, @in);
					this.m_schema = @in.ReadString();
					this.m_tableInfo = new com.jaltalin.db.OZTableInfo();
					this.m_tableInfo.Read(@in);
					this.m_isAvailable = @in.ReadBoolean();
					break;

				case OZQDMessage.GET_FIELD_INFO:
					this.m_dataSetName = @in.ReadString();
					break;
				
				case OZQDMessage.GET_DATAMODULE:
					this.m_parameters = new OZAttributeList();
					OZDictionary.Read(this.m_parameters, @in);
					break;
				
				case OZQDMessage.GET_MULTISET_META:
				case OZQDMessage.GET_ADODATASET_META:
					this.m_boundFields = readSimpleFields(@in);
					this.m_dataSetName = @in.ReadString();
					break;

				case OZQDMessage.GET_PREVIEW_MULTIDATA:
				case OZQDMessage.GET_ADODATASET:
					this.m_boundFields = readSimpleFields(@in);
					this.m_dataSetName = @in.ReadString();
					this.m_maxRow = @in.ReadInt();
					break;

				case OZQDMessage.GET_PARTIAL_TABLE_INFO:
					this.m_storeName = @in.ReadString();
					this.m_boundFields = readSimpleFields(@in);
					this.m_isCross = @in.ReadBoolean();
				{
					String[] types;
					OZSerializer.Read(out types, @in);
					// Each type name is parsed with TableType.TABLE as the default argument; an
					// empty name array gives an empty type array.
					this.m_tabTypes = new com.jaltalin.db.TableType[types.Length];
					for(int i=0; i<this.m_tabTypes.Length; i++)
						this.m_tabTypes[i] = (com.jaltalin.db.TableType)OZString.ParseEnum(types[i], com.jaltalin.db.TableType.TABLE);
				}
					break;
				
				case OZQDMessage.GET_PROCEDURE_INFO:
					this.m_storeName = @in.ReadString();
					this.m_schema = @in.ReadString();
					break;
				
				case OZQDMessage.GET_MULTIDATA_EX:
					this.m_boundFields = readSimpleFields(@in);
					this.m_dataSetName = @in.ReadString();
					this.m_maxRow = @in.ReadInt();
					break;
				case OZQDMessage.GET_PROCEDURE_INFOEX:
					this.m_storeName = @in.ReadString();
					this.m_schema = @in.ReadString();
					this.m_schemaFilter = @in.ReadString();
					break;
				case OZQDMessage.GET_MULTIDATA_OUTPUT:
					this.m_boundFields = readSimpleFields(@in);
					this.m_dataSetName = @in.ReadString();
					this.m_maxRow = @in.ReadInt();
					this.m_useOutput = @in.ReadBoolean();
					break;
				case OZQDMessage.GET_PROCEDURE_OUTPUT:
					this.m_storeName = @in.ReadString();
					this.m_schema = @in.ReadString();
					this.m_schemaFilter = @in.ReadString();
					// Nothing is read for the parameters here; the empty list gives FetchMessage a
					// non-null value to pass.
					this.m_parameters = new OZAttributeList();
					break;

				case OZQDMessage.GET_DAMO_META_INFO:
					this.m_dataSetName = @in.ReadString();
					this.m_maxRow = @in.ReadInt();
					this.m_boundFields = readSimpleFields(@in);
					break;

				case OZQDMessage.GET_DAMO_FUNCTIONS:
					this.m_storeName = @in.ReadString();
					break;
				case OZQDMessage.GET_TRANSACTION_QUERY:
					this.m_dataSetName = @in.ReadString();
					this.m_maxRow = @in.ReadInt();
					this.m_boundFields = readSimpleFields(@in);
					this.m_arguments = readSimpleFields(@in);
					break;
				// Any code without a read layout is rejected here, so FetchMessage never runs for
				// it.
				default:
					throw OZCPExceptions.UnknownServiceException;
			}//sw
		}

		/// <summary>
		/// Reads a count and then that many name/value string pairs, and splits each name at its
		/// first dot. For example, "Main.id"="5" goes into collection "Main" as field "id", "a.b.c"
		/// becomes collection "a" with field "b.c", and "id" with no dot goes into "OZParam". A
		/// count of zero yields an empty collection set.
		/// </summary>
		private static OZFieldCollections readSimpleFields(OZDataStream @in)
		{
			int cnt = @in.ReadInt();

			OZFieldCollections boundFields = new OZFieldCollections(cnt);
			
			for(int i=0; i<cnt; i++)
			{
				string metaName = @in.ReadString();
				string paramValue = @in.ReadString();							

				int pos = metaName.IndexOf('.');
				string collectionName = (pos >= 0) ? metaName.Substring(0, pos) : "OZParam";
				string field = (pos >= 0) ? metaName.Substring(pos+1) : metaName;

				OZBasicDataField bf = new OZBasicDataField();
				bf.FieldName = field;
				bf.Value = paramValue;
				bf.FieldType = DataType.VARCHAR; //物件に設定された型は文字列なので.
				
				// A collection is created the first time its prefix appears, and later pairs with
				// the same prefix are added to it.
				if(!boundFields.Contains(collectionName))
				{
					boundFields[collectionName] = new OZFieldCollection();
				}
				boundFields[collectionName].Add(bf);
			}//for

			return boundFields;
		}

		#endregion
	}//class
}//namespace
