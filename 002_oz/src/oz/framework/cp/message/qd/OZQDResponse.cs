/*
 * Carries a query-designer result back to the client. The request's FetchMessage sets the
 * write-only properties, and WriteInternal serialises only those that match MessageCode, with a
 * separate layout for each code. For several codes a log string is appended only when the client's
 * CPYourVersion reaches a fixed threshold. Named field collections are written as a marker, a
 * property count and name/value string pairs, followed by the fields. Reading is not supported, so
 * this type only travels outward.
 */
using System;
using System.Web;
using System.IO;
using System.Collections;
using oz.util;
using oz.dm;
using oz.dm.meta;
using oz.dm.mid;
using oz.framework.cp.io;
using com.jaltalin.db;
using OZSerializer = IOUtil;
using OZCPExceptions = OZServiceExceptions;
using OZCPResponse = OZMessage;

namespace oz.framework.cp.message.qd
{
	[DenyObfuscation]
	internal sealed class OZQDResponse : OZCPResponse
	{
		private Stream m_responseData;
		private OZFieldCollection m_fields;
		private bool m_isConnectable;
		private DataModule m_dataModule;
		private OZTableInfo m_tableInfo;
		private DBMetaInfo m_databaseMetaData;
		private string m_vendorName;
		private OZAttributeList m_attributes;
		private string[] m_candidateClasses;
		private DataModuleCollection _dataModules;
		private OZFieldCollections _fieldCollections;
		private string _javaScriptLogs;
		/// <summary>
		/// Holds a META entry (OZFieldCollections) and a DATA entry (DataModuleCollection); it is
		/// read only by the GET_MULTIDATA_EX and GET_MULTIDATA_OUTPUT cases.
		/// </summary>
		private Hashtable _fieldsAndModules;

		#region For Transport

		public Stream ResponseData
		{
			set	{  m_responseData = value;  }
		}

		public OZFieldCollection Fields
		{
			set { m_fields = value; }
		}
	
		public bool Connectivity
		{
			set	{  m_isConnectable = value;  }	
		}

		public DataModule PreviewDataModule
		{
			set {  m_dataModule = value;  }
		}
	
		internal DataModuleCollection PreviewDataModules
		{
			set {  _dataModules = value;  }
		}
		
		internal OZFieldCollections FieldCollections
		{
			set {  _fieldCollections = value;  }
		}

		public OZTableInfo TableInformation
		{
			set {  m_tableInfo = value;  }
		}

		public DBMetaInfo DatabaseMetaData
		{
			set {  m_databaseMetaData = value;  }
		}

		/// <summary>
		/// "Oracle" "Sybase" など.
		/// </summary>
		public string DatabaseVendorName
		{
			set { m_vendorName = value; }
		}

		public OZAttributeList Attributes
		{
			set { m_attributes = value; }
		}

		internal string[] CandidateClasses
		{
			set { m_candidateClasses = value; }
		}

		internal string JavaScriptLogs
		{
			set { _javaScriptLogs = value; }
		}

		internal Hashtable PreviewFieldAndModules
		{
			set{ _fieldsAndModules = value;	}
		}

		#endregion

		/// <summary>
		/// Each case writes the properties FetchMessage set for the same code; codes not listed
		/// here write nothing after the base message.
		/// </summary>
		internal override void WriteInternal(OZDataStream @out)
		{
			// Zero-based position of each collection in its section, sent as a string.
			int multiIndex =0;

			switch((OZQDMessage)MessageCode)
			{
				case OZQDMessage.GET_PREVIEW_DATA:
					this.m_dataModule.Write(@out);
					OZSerializer.Write(this.m_fields, @out);
					// The log string is added only at or above this version, so the byte layout
					// the client receives depends on the version it reported.
					if (Environment.CPYourVersion >= 20080505)
					{
						@out.WriteString(_javaScriptLogs);
					}
					break;

				case OZQDMessage.GET_TABLE_INFO:
					this.m_tableInfo.Write(@out);
					break;

				case OZQDMessage.GET_FIELD_INFO:
					OZSerializer.Write(this.m_fields, @out);
					break;

				case OZQDMessage.GET_DATAMODULE:
					this.m_dataModule.Write(@out);
					break;

				case OZQDMessage.GET_SAP_FUNCTIONS:
					OZDictionary.Write(this.m_attributes, @out);
					break;

				case OZQDMessage.GET_SAP_PARAMS:
				case OZQDMessage.GET_SAP_PARAMS_EX:
					OZDictionary.Write(this.m_attributes, @out);
					// Collection count, then for each collection the mark, one property ("NAME"
					// with its key) and its fields.
					@out.WriteInt(_fieldCollections.Count);
					foreach (String name in _fieldCollections.Keys)
					{
						@out.WriteInt(OZPropertyContainer.OZ_FIELDCOLLECTION_MARK);
						@out.WriteInt(1);
						@out.WriteString("NAME");
						@out.WriteString(name);
						OZSerializer.Write(_fieldCollections[name], @out);
					}
					break;

				case OZQDMessage.GET_SAP_TABLE_PARAMS:
					OZDictionary.Write(this.m_attributes, @out);
					break;

				case OZQDMessage.ANALYZE_LIBRARY:
					OZSerializer.Write(this.m_candidateClasses, @out);
					break;

				case OZQDMessage.CHECK_CONNECTION:
					@out.WriteBoolean(this.m_isConnectable);
					break;

				case OZQDMessage.GET_ALL_TABLE_INFO:
				case OZQDMessage.GET_PARTIAL_TABLE_INFO:
				{
					// Header order: cross-reference flag, four function lists, vendor name and
					// current schema, then the schema count.
					@out.WriteBoolean(m_databaseMetaData.CrossReference); // crossRef(bool)
					@out.WriteString(m_databaseMetaData.NumericFunctions);
					@out.WriteString(m_databaseMetaData.StringFunctions);
					@out.WriteString(m_databaseMetaData.SystemFunctions);
					@out.WriteString(m_databaseMetaData.DateTimeFunctions);
					@out.WriteString(m_vendorName); //vendor name
					@out.WriteString(m_databaseMetaData.CurrentSchema); // currentSchema

					int cnt = OZCollection.GetLength(m_databaseMetaData.Schemas);
					@out.WriteInt(cnt); //schema cnt
					// Each schema writes its name and table count, then each table's info in list
					// order.
					foreach(DictionaryEntry entry in m_databaseMetaData.Schemas)
					{
						string schema = (string)entry.Key;
						IList tablepool = (IList)entry.Value;

						@out.WriteString(schema); //テーブル書き出し開始合図 //schema
						@out.WriteInt(tablepool.Count); //schemaのテーブル総数 //schema table cnt

						for(int i=0; i<tablepool.Count; i++)
						{
							((OZTableInfo)tablepool[i]).Write(@out);
						}
					}//foreach
				}
					break;

				case OZQDMessage.GET_PROCEDURE_INFO:
				case OZQDMessage.GET_PROCEDURE_INFOEX:
				case OZQDMessage.GET_PROCEDURE_OUTPUT:
				{
					// The list form takes precedence when present; the break inside leaves the
					// switch, so the ProcedureInfos dictionary is not also written.
					if(m_databaseMetaData.ProcedureInfos2!=null)
					{
						int cnt =  m_databaseMetaData.ProcedureInfos2.Count;
						@out.WriteInt(cnt);
						for(int i =0;i<cnt;i++)
						{
							ITransportable info = (ITransportable)m_databaseMetaData.ProcedureInfos2[i];
							info.Write(@out);
						}
						break;
					}

					// Entry count, then each value written through ITransportable; the dictionary
					// keys are not sent.
					int length = OZCollection.GetLength(m_databaseMetaData.ProcedureInfos);
					@out.WriteInt(length);
					foreach ( DictionaryEntry entry in m_databaseMetaData.ProcedureInfos )
					{
						ITransportable info = (ITransportable)entry.Value;
						info.Write(@out);
					}
				}
					break;
				
				case OZQDMessage.GET_MULTISET_META:
					@out.WriteInt(_fieldCollections.Count);
					multiIndex = 0;
					foreach (String name in _fieldCollections.Keys)
					{
						@out.WriteInt(OZPropertyContainer.OZ_MULTIFIELDCOLLECTION_MARK);
						@out.WriteInt(2);
						@out.WriteString("NAME");
						@out.WriteString(name);
						@out.WriteString("MULTIINDEX");
						// Two properties per collection: its name and its position, so three
						// collections carry "0", "1" and "2" in key enumeration order.
						@out.WriteString(String.Empty + (multiIndex++));
						OZSerializer.Write(_fieldCollections[name], @out);
					}
					break;
				// Same layout as GET_MULTISET_META, with only the ADO collection mark differing.
				case OZQDMessage.GET_ADODATASET_META:
					@out.WriteInt(_fieldCollections.Count);
					multiIndex = 0;
					foreach (String name in _fieldCollections.Keys)
					{
						@out.WriteInt(OZPropertyContainer.OZ_ADOCOLLECTION_MARK);
						@out.WriteInt(2);
						@out.WriteString("NAME");
						@out.WriteString(name);
						@out.WriteString("MULTIINDEX");
						@out.WriteString(String.Empty + (multiIndex++));
						OZSerializer.Write(_fieldCollections[name], @out);
					}
					break;
				case OZQDMessage.GET_PREVIEW_MULTIDATA:
				case OZQDMessage.GET_ADODATASET:
					// Module count followed by each module; the module names themselves are not
					// written.
					@out.WriteInt(_dataModules.Count);
					foreach(string name in _dataModules.Keys)
					{
						DataModule dm = _dataModules[name];
						dm.Write(@out);
					}
					if (Environment.CPYourVersion >= 20080505)
					{
						@out.WriteString(_javaScriptLogs);
					}
					break;
				case OZQDMessage.GET_MULTIDATA_EX:
					// #0: Fields --------------------
					OZFieldCollections indices = (OZFieldCollections)this._fieldsAndModules["META"];
					// Field section first, laid out like GET_MULTISET_META with MULTIINDEX
					// counting up from zero.
					@out.WriteInt(indices.Count);
					multiIndex = 0;
					foreach (String name in indices.Keys)
					{
						@out.WriteInt(OZPropertyContainer.OZ_MULTIFIELDCOLLECTION_MARK);
						@out.WriteInt(2);
						@out.WriteString("NAME");
						@out.WriteString(name);
						@out.WriteString("MULTIINDEX");
						@out.WriteString(String.Empty + (multiIndex++));
						OZSerializer.Write(indices[name], @out);
					}

					// #1: Data Modules ---------------
					DataModuleCollection modules = (DataModuleCollection)this._fieldsAndModules["DATA"];
					// The data modules follow the field section, then the version-gated log
					// string.
					@out.WriteInt(modules.Count);
					foreach(string name in modules.Keys)
					{
						modules[name].Write(@out);
					}//for
					if (Environment.CPYourVersion >= 20080505)
					{
						@out.WriteString(_javaScriptLogs);
					}
					break;
				case OZQDMessage.GET_MULTIDATA_OUTPUT:
					// #0: Fields --------------------
					OZFieldCollections indicesOut = (OZFieldCollections)this._fieldsAndModules["META"];
					// Same two-section layout as GET_MULTIDATA_EX.
					@out.WriteInt(indicesOut.Count);
					multiIndex = 0;
					foreach (String name in indicesOut.Keys)
					{
						@out.WriteInt(OZPropertyContainer.OZ_MULTIFIELDCOLLECTION_MARK);
						@out.WriteInt(2);
						@out.WriteString("NAME");
						@out.WriteString(name);
						@out.WriteString("MULTIINDEX");
						@out.WriteString(String.Empty + (multiIndex++));
						OZSerializer.Write(indicesOut[name], @out);
					}

					// #1: Data Modules ---------------
					DataModuleCollection modulesOut = (DataModuleCollection)this._fieldsAndModules["DATA"];
					@out.WriteInt(modulesOut.Count);
					foreach(string name in modulesOut.Keys)
					{
						modulesOut[name].Write(@out);
					}//for
					if (Environment.CPYourVersion >= 20080505)
					{
						@out.WriteString(_javaScriptLogs);
					}
					break;
				case OZQDMessage.GET_DAMO_META_INFO:
					this.m_dataModule.Write(@out);
					OZSerializer.Write(this.m_fields, @out);
					if (Environment.CPYourVersion >= 20080505)
					{
						@out.WriteString(_javaScriptLogs);
					}
					break;
				case OZQDMessage.GET_DAMO_FUNCTIONS:
				{
					int length = OZCollection.GetLength(m_databaseMetaData.ProcedureInfos);
					@out.WriteInt(length);
					foreach ( DictionaryEntry entry in m_databaseMetaData.ProcedureInfos )
					{
						ITransportable info = (ITransportable)entry.Value;
						info.Write(@out);
						// Each procedure entry is followed by its DamoType as an int, which
						// requires every value to be a DBProcedureInfo.
						@out.WriteInt((int)((DBProcedureInfo)info).DamoType);
					}
					break;
				}
				case OZQDMessage.GET_TRANSACTION_QUERY:
					this.m_dataModule.Write(@out);
					OZSerializer.Write(this.m_fields, @out);
					if (Environment.CPYourVersion >= 20080505)
					{
						@out.WriteString(_javaScriptLogs);
					}
					break;
			}//sw
		}
		/// <summary>
		/// Responses are only written, never read back on this side, so a read attempt throws.
		/// </summary>
		internal override void ReadInternal(OZDataStream @in)
		{
			throw OZCPExceptions.NotSupportedMethodException;
		}
	}//class
}//ns
