/*
 * Reads XML data for a data set from a file or HTTP source. Init caches the data set and record
 * node names and sets up the statement's source. GetDataReader configures an XML reader with those
 * names, the source location and the ODI file name, parses the statement's stream, and then
 * registers each defined data field with its type. ReleaseDataReader closes the reader and
 * releases the statement once the set is bound.
 */
using oz.framework.ds;
using oz.script.js;
using oz.util;
using DMClassID = oz.dm.meta.OZClassID;
using OZXMLReader = XmlSetReader;
namespace oz.dm.meta
{
	using System.Data;
	using System;
	///<summary>For datasets bound with XML style data</summary>
    [Serializable()]
	public sealed class OZXMLSet : OZDataSet
	{
		private string _setName;
		private string _recordName;

		[JScriptProperty("DataSetNodeName")]
		public string DataSetNodeName
		{
			// The property reads Attribute, which merges in statement attributes, while
			// GetDataReader uses the names Init cached.
			get { return this.Attribute["DATASETNODENAME"]; }
			set { this.Attribute["DATASETNODENAME"] = value; }
		}

		[JScriptProperty("RecordNodeName")]
		public string RecordNodeName
		{
			get { return this.Attribute["RECORDNODENAME"]; }
			set { this.Attribute["RECORDNODENAME"] = value; }
		}

		internal bool IsFileStore
		{
			[JScriptMethod("IsFileStore")]
			get { return DataStore.IsFileStore; }
		}

		internal bool IsHTTPStore
		{
			[JScriptMethod("IsHTTPStore")]
			get { return DataStore.IsHTTPStore; }
		}

		public OZXMLSet() : base() {  }

		/// <summary>
		/// HTTP stores read source attributes as Vendor.Http and all others as Vendor.File. The node
		/// names are cached for GetDataReader. The statement is set up from the dataset's own
		/// source when it has one, otherwise from the statement's attributes.
		/// </summary>
		public override void Init()
		{
			bool hasOwnDataSource;
			IStringDictionary dataSource = m_dataStore.GetDataSourceAttribute(m_dataStore.IsHTTPStore ? Vendor.Http : Vendor.File, this.Attribute, out hasOwnDataSource);
			this._setName = dataSource["DATASETNODENAME"];
			this._recordName = dataSource["RECORDNODENAME"];
			m_statement.SetupDataSource(hasOwnDataSource ? dataSource : m_statement.Attribute);
		}

		internal override OZAttributeList Attribute
		{
			get
			{
				// Statement attributes overwrite the data set's for every key except NAME, which
				// is filled in only when the data set's own NAME is null or empty.
				OZAttributeList srcAttr = base.Attribute;
				OZAttributeList dstAttr = m_statement.Attribute;

				foreach (StringDictionaryEntry entry in dstAttr)
				{
					if (OZString.EqualsIgnoreCase(entry.Key, "NAME"))
					{
						if (OZString.AreNullOrEmpty(srcAttr[entry.Key]))
						{
							srcAttr[entry.Key] = entry.Value;
						}
					}
					else
					{
						srcAttr[entry.Key] = entry.Value;
					}
				}

				return srcAttr;
			}
		}
	
		public override IDataReader GetDataReader()
		{
			OZXMLReader dataReader = new OZXMLReader(this.Name);

			dataReader.DataSetNodeName = _setName;
			dataReader.RecordNodeName = _recordName;

			dataReader.FileLocation = this.m_statement.SourceLocation;

			dataReader.ODIFileName = DataModule.ODIFileName;

			// The stream is parsed before the fields are registered; each field is registered with
			// its name, a null second argument and its type.
			dataReader.Parse(m_statement.GetStream());

			foreach (OZBasicDataField field in this.DataFields)
			{
				dataReader.RegisterField(field.FieldName, null, field.FieldType);
			}

			return dataReader;
		}

		public override void  ReleaseDataReader(ref IDataReader reader)
		{
			try
			{
				OZData.Finalize(ref reader, true);

				// The statement is released only in the BOUND state; DataException and IOException
				// are logged as warnings, and other exceptions propagate.
				if (State == OZBindingState.BOUND)
				{
					m_statement.Release();
				}
			}
			catch (DataException de)
			{
				log.Warn(Name, "Error occurred during closing data reader", de);
			}
			catch (System.IO.IOException ioe)
			{
				log.Warn(Name, "Error occurred during closing stream", ioe);
			}
		}

		#region IDMLogTarget Members

		internal override DMClassID ClassID
		{
			get { return DMClassID.OZXMLSet; }
		}

		#endregion

	} // end class: OZXMLSet
} // end namespace: oz.dm.meta
