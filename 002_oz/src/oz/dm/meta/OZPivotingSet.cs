/*
 * Turns the rows of another data set in the same module into a pivoted reader. EndLoading resolves
 * the source data set named by SOURCESET, and Init then reads the start index through that source,
 * so EndLoading must come first. Each bind resets the source to EMPTY, which makes
 * getSourceDataReader bind it again, copy its bound rows and wrap them in a reader.
 * PivotingDataReader consumes that reader using the source's field names. ReleaseDataReader closes
 * both the pivot reader and the source reader.
 */
using System;
using oz.dm.mid;
using oz.framework.cp.io;
using oz.framework.ds;
using oz.framework.errorcode;
using oz.framework.policy;
using oz.script.js;
using oz.util;
using DMClassID = oz.dm.meta.OZClassID;
using OZPivotingDataReader = PivotingDataReader;
using LogMessageFactory = zikZ;
using OZDynamicSetDataReader = DataSetReader;
using OZDynamicSetReader = znbZ;
using OZDynamicSetRow = oz.dm.mid.ClientDataSet;

namespace oz.dm.meta
{
	using System.Data;

	/// <summary>
	/// PivotSet
	/// </summary>
    [Serializable()]
	public class OZPivotingSet : OZDataSet
	{
		private string m_sourceSetName;
		private int m_startIndex;
		private OZDataSet m_sourceDataSet;
		private IDataReader m_sourceDataReader;
		private int m_queryTimeout;
		private bool m_ignorequeryerror;

		[JScriptProperty("QueryTimeout")]
		public int QueryTimeout
		{
			get 
			{
				int timeout = 0;
				if (this.m_dataStore is OZRDBStore)
				{
					timeout = ((OZRDBStore)this.m_dataStore).QueryTimeout;
				}
				// A zero own timeout falls back to the RDB store's timeout: own 0 with a store
				// value of 30 gives 30, own 10 gives 10, and a non-RDB store with own 0 gives 0.
				return (this.m_queryTimeout == 0)? timeout : this.m_queryTimeout;
			}
			set
			{
				this.m_queryTimeout = value;
			}
		}

		[JScriptProperty("IgnoreQueryError")]
		public bool IgnoreQueryError
		{
			get 
			{
				bool value = false;
				if (this.m_dataStore is OZRDBStore)
				{
					value = ((OZRDBStore)this.m_dataStore).IgnoreQueryError;
				}
				// An own true wins; an own false defers to the RDB store's setting, or to false
				// for any other store.
				return (this.m_ignorequeryerror == false)? value : this.m_ignorequeryerror;
			}
			set
			{
				this.m_ignorequeryerror = value;
			}
		}

		public OZDataSet SourceDataSet
		{
			get
			{
				return m_sourceDataSet;
			}
		}

		public OZPivotingSet() : base() { }

		public override void Init()
		{
			bool hasOwnDataSource;
			// Reads the source dataset's attributes. Note the vendor choice: Token for file
			// stores, VALNOLIN otherwise.
			IStringDictionary dataSource = m_dataStore.GetDataSourceAttribute(DataStore.IsFileStore ? Vendor.File : Vendor.Http, this.m_sourceDataSet.Attribute, out hasOwnDataSource);
		
			// If the source's attributes hold no data source of their own, STARTINDEX is taken
			// from this set's Attribute.
			if (!hasOwnDataSource)
			{
				dataSource = this.Attribute;
			}
			m_startIndex = OZString.ParseInt(dataSource["STARTINDEX"]);
		}
	
		public override IDataReader GetDataReader()
		{
			// The source reader is kept in a field so that ReleaseDataReader can close it after
			// the pivot reader.
			this.m_sourceDataReader = getSourceDataReader();

			string[] sourceFields = this.m_sourceDataSet.DataFields.Names;

			OZPivotingDataReader reader = new OZPivotingDataReader(this.m_sourceDataReader, sourceFields);

			reader.Name = Name;
			reader.StartIndex = m_startIndex;

			return reader;
		}

		public override void  ReleaseDataReader(ref IDataReader reader)
		{
			try
			{			
				// Both readers are finalized, and any exception is logged rather than rethrown.
				OZData.Finalize(ref reader, true);
				OZData.Finalize(ref m_sourceDataReader, true);
			}
			catch(Exception ex)
			{
				log.Error("Error occurred during closing data reader [" + Name + "]", ex);
			}
		}

		internal override OZAttributeList Attribute
		{
			set
			{
				base.Attribute = value;
				// Parsed whenever attributes are assigned, with defaults of 0 for QUERYTIMEOUT and
				// false for IGNOREQUERYERROR.
				m_sourceSetName = value["SOURCESET"];
				m_queryTimeout = OZString.ParseInt(value["QUERYTIMEOUT"], 0);
				m_ignorequeryerror = OZString.ParseBool(value["IGNOREQUERYERROR"], false);
			}
		}

		internal override void EndLoading()
		{
			base.EndLoading();
		
			m_sourceDataSet = DataModule.GetDataSet(m_sourceSetName);
		
			// A missing source name stops loading with MDUL_DM_GENERAL_NO_DATASET_NAME.
			if (m_sourceDataSet == null)
			{		
				string message = "[" + Name + "] Cannot find the source data set has name '" + m_sourceSetName + "'";
				log.Error(message);
				throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_NO_DATASET_NAME,
					Name, message);
			}
		
			if (m_sourceDataSet is OZRDBDataSet)
			{
				((OZRDBDataSet) m_sourceDataSet).QueryTimeout = m_queryTimeout;
			}
			m_sourceDataSet.IsDynamicSetSource = true;
		}

		private IDataReader getSourceDataReader()
		{
			// A source still in the BINDING state is refused with a bind exception instead of
			// being read.
			if (m_sourceDataSet.State == OZBindingState.BINDING)
			{
				string message = "Source data set is being bound currently.";
				log.Error(LogMessageFactory.CreateMessage(message, DataModule.ODIFileName, Name, "Source Name : " + SourceSetName));
				throw SecureLevelFactory.GetOZBindException(Name, message);
			}

			// A source with concurrent binding is bound again on every call; otherwise binding
			// happens only while the source is still EMPTY.
			if (BindingType.Concurrent == m_sourceDataSet.BindType || m_sourceDataSet.State == OZBindingState.EMPTY)
			{
				log.Info(DataModule.ODIFileName + ", " + Name, "Not bound yet. Start to bind");		
				m_sourceDataSet.Bind(DataModule.BindModule);
			}

			log.Info(DataModule.ODIFileName + ", " + Name, "Copying source set.");
			oz.dm.mid.DataSet set = m_sourceDataSet.BoundSet;
			OZDynamicSetRow row = null;
			try
			{
				OZDynamicSetReader reader = new OZDynamicSetReader();
				// The bound rows are copied through Transe into a ClientDataSet row, and an
				// IOException while copying becomes a bind exception.
				row = reader.Transe(set, DataModule.BindModule, m_sourceDataSet.Name);
			}
			catch (System.IO.IOException ioe)
			{
				throw SecureLevelFactory.GetOZBindException(ioe.Message);
			}

			return new OZDynamicSetDataReader(row);
		}

		[JScriptProperty("SourceDataSetName")]
		public string SourceSetName
		{
			get { return m_sourceSetName; }
			set { m_sourceSetName = value; }
		}

		[JScriptProperty("StartRowIndex")]
		public int StartIndex
		{
			// Reads the attribute on each access, while GetDataReader uses the value Init cached,
			// which may come from the source's data source.
			get { return OZString.ParseInt(this.Attribute["STARTINDEX"]); }
			set { this.Attribute["STARTINDEX"] = value.ToString(); }
		}

		public override void Bind(DataModule module)
		{
			// Resetting the source to EMPTY makes getSourceDataReader bind it again for this bind;
			// the other three bind entry points do the same.
			m_sourceDataSet.State = OZBindingState.EMPTY;
			base.Bind (module);
		}

		public override void BindBatchApplication(DataModule module)
		{
			m_sourceDataSet.State = OZBindingState.EMPTY;
			base.BindBatchApplication (module);
		}

		public override void BindRealTimeReport(DataModule module, OZDataStream @out)
		{
			m_sourceDataSet.State = OZBindingState.EMPTY;
			base.BindRealTimeReport (module, @out);
		}

		public override void BindRealTimeApplication(DataModule module, OZDataStream @out)
		{
			m_sourceDataSet.State = OZBindingState.EMPTY;
			base.BindRealTimeApplication (module, @out);
		}

		#region IDMLogTarget Members

		internal override DMClassID ClassID
		{
			get { return DMClassID.OZPivotingSet; }
		}

		#endregion

	} // end class: OZPivotingSet
} // end namespace: oz.dm.meta
