/*
 * Reads CSV data for a data set from a file or HTTP source. Init copies the parse settings from
 * the store's data source attributes into fields and sets up the statement's source. GetDataReader
 * builds a CSV reader from those fields and parses the statement's stream, and ReleaseDataReader
 * closes the reader and, once the set is bound, releases the statement. Init must run before
 * GetDataReader, since the reader is configured only from the cached fields.
 */
using System;
using oz.framework.ds;
using oz.framework.policy;
using oz.script.js;
using oz.util;
using DMClassID = oz.dm.meta.OZClassID;
using OZCSVReader = oz.framework.cp.io.CsvFileReader;

namespace oz.dm.meta
{
	using System.Data;
    [Serializable()]
	public sealed class OZCSVSet : OZDataSet
	{
		/// <summary>
		/// The m_ fields and _lineDelimiter are filled only in Init and read only by GetDataReader;
		/// the public properties read and write Attribute instead.
		/// </summary>
		private bool m_hasFieldType;
		private bool m_hasQuoter;
		private string m_nullMark;
		private string m_fieldDelimiter;
		private string m_charSet;
		private string m_checkError;
		private string _lineDelimiter;

		[JScriptProperty("HasFieldType")]
		public bool HasFieldType
		{
			get { return OZString.ParseBool(this.Attribute["HASFIELDTYPE"]); }
			set { this.Attribute["HASFIELDTYPE"] = value.ToString(); }
		}

		[JScriptProperty("NullMark")]
		public string NullMark
		{
			get { return this.Attribute["NULLMARK"]; }
			set { this.Attribute["NULLMARK"] = value; }
		}

		[JScriptProperty("ColumnDelimiter")]
		public string FieldDelimiter
		{
			// Reads only the FIELDDELIMETER spelling, while Init also accepts FIELDDELIMITER.
			get { return this.Attribute["FIELDDELIMETER"]; }
			set { this.Attribute["FIELDDELIMETER"] = value; }
		}

		[JScriptProperty("CharacterSet")]
		public string CharacterSet
		{
			get { return this.Attribute["CHARACTERSET"]; }
			set { this.Attribute["CHARACTERSET"] = value; }
		}

		[JScriptProperty("ParseErrorCode")]
		public string CheckError
		{
			get { return this.Attribute["CHECKERROR"]; }
			set { this.Attribute["CHECKERROR"] = value; }
		}

		[JScriptProperty("RowDelimiter")]
		public string LineDelimiter
		{
			get { return this.Attribute["LINEDELIMITER"]; }
			set { this.Attribute["LINEDELIMITER"] = value; }
		}

		[JScriptProperty("HasQuoter")]
		public bool HasQuoter
		{
			get { return OZString.ParseBool(this.Attribute["HASDOUBLEQUOTES"]); }
			set { this.Attribute["HASDOUBLEQUOTES"] = value.ToString(); }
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



		internal OZCSVSet() : base()
		{}

		public override void Init()
		{
			// NOTE: FIELDDELIMETER는 오타이므로 오타인 놈도 추가해서 처리
			Vendor srcType = m_dataStore.IsHTTPStore ? Vendor.Http : Vendor.File;

			bool hasOwnDataSource;
			IStringDictionary dataSource = this.m_dataStore.GetDataSourceAttribute(srcType, this.Attribute, out hasOwnDataSource);

			this.m_nullMark = dataSource["NULLMARK"];

			// When both spellings are present, the FIELDDELIMETER key wins.
			if (dataSource.ContainsKey("FIELDDELIMETER"))
			{
				this.m_fieldDelimiter = dataSource["FIELDDELIMETER"];
			}
			else
			{
				this.m_fieldDelimiter = dataSource["FIELDDELIMITER"];
			}
			this.m_charSet = dataSource["CHARACTERSET"];
			this.m_checkError = dataSource["CHECKERROR"];
			this.m_hasFieldType = OZString.ParseBool(dataSource["HASFIELDTYPE"]);
			this._lineDelimiter = dataSource["LINEDELIMITER"];
			this.m_hasQuoter = OZString.ParseBool(dataSource["HASDOUBLEQUOTES"]);

			// Without a data source of its own, the statement is set up from its own attributes.
			this.m_statement.SetupDataSource(hasOwnDataSource ? dataSource : this.m_statement.Attribute);
		}

		internal override OZAttributeList Attribute
		{
			get
			{
				// Statement attributes are copied over the data set's for every key except NAME,
				// which is filled in only when the data set's own NAME is null or empty.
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
			OZCSVReader ds = new OZCSVReader(Name);
			ds.HasFieldType = m_hasFieldType;
			// Only the two delimiters go through ReplaceParameters, so parameter references are
			// resolved in them but not in the null mark or the character set.
			ds.FieldDelimiter = DataStore.ReplaceParameters(m_fieldDelimiter);
			ds.NullMark = m_nullMark;
			ds.CharacterSet = m_charSet;
			ds.CheckError = m_checkError;
			ds.LineDelimiter = DataStore.ReplaceParameters(_lineDelimiter);
			ds.HasQuoter = m_hasQuoter;
			// The whole stream is parsed here, before the reader is returned.
			ds.Parse(m_statement.GetStream());
			return ds;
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
			get { return DMClassID.OZCSVSet; }
		}

		#endregion

	} // end class: OZCSVSet
} // end namespace: oz.dm.meta
