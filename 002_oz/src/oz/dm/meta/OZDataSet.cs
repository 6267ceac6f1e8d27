using System;
using System.Collections;
using System.Data;

using oz.dm;
using oz.dm.mid;
using oz.framework.cp;
using oz.framework.cp.io;
using oz.framework.dac;
using oz.framework.db;
using oz.framework.errorcode;
using oz.framework.mid;
using oz.framework.policy;
using oz.script.js;
using oz.util;

namespace oz.dm.meta
{
	/// <summary>
	/// Base of every data set of a data module. It owns the data and calculated fields, the
	/// master/detail links, and the bind loop that reads rows from GetDataReader and writes them
	/// into a mid data set of the output module.
	/// </summary>
	public abstract class OZDataSet : OZComponent
	{
		protected OZDataStore m_dataStore;
		protected OZStatement m_statement;
		protected OZDataSet m_masterSet;

		protected OZFieldCollection _dataFields = new OZFieldCollection();
		protected OZFieldCollection _calculatedFields = new OZFieldCollection();

		/// <summary>True when the data fields are made from the reader's columns at bind time.</summary>
		protected bool m_dynamicFieldInfo;

		private string m_masterSetName;
		private OZDataSetCollection m_detailSets = new OZDataSetCollection();
		private OZBindingState m_state = OZBindingState.UNBIND;
		private int m_maxRow;
		private int m_concurrentFetchSize;
		private int m_concurrentFirstRow;
		private bool m_isDynamicSetSource;
		private bool m_hidden;
		private bool m_isShadowSetSource;
		private BindingType m_bindType = BindingType.Batch;
		private oz.dm.mid.DataSet m_boundSet;
		private DataSetGroup m_boundGroup;
		private oz.dm.mid.DataModule m_bindingModule;
		private int m_boundRows;

		protected OZDataSet()
		{
		}

		#region OZComponent

		internal override OZDataModule DataModule
		{
			[JScriptMethod("GetDataModule")]
			get
			{
				return m_dataStore == null ? null : m_dataStore.DataModule;
			}
		}

		/// <summary>
		/// The parent is the data store; assigning it registers the set with the module.
		/// </summary>
		internal override OZComponent Parent
		{
			get { return m_dataStore; }
			set
			{
				m_dataStore = value as OZDataStore;
				if (m_dataStore != null && m_dataStore.DataModule != null)
				{
					m_dataStore.DataModule.AddDataSet(this);
				}
			}
		}

		internal override OZAttributeList Attribute
		{
			get { return base.Attribute; }
			set
			{
				base.Attribute = value;
				m_masterSetName = value["MASTERSET"];
				m_maxRow = OZString.ParseInt(value["MAXROW"], 0);
				m_concurrentFetchSize = OZString.ParseInt(value["CONCURRENTFETCHSIZE"], 0);
				m_concurrentFirstRow = OZString.ParseInt(value["CONCURRENTFIRSTROW"], 0);
				m_hidden = OZString.ParseBool(value["HIDDEN"], false);
				string dynamicFields = value["DYNAMICFIELDINFO"];
				if (!OZString.IsNullOrEmpty(dynamicFields))
				{
					m_dynamicFieldInfo = OZString.ParseBool(dynamicFields, false);
				}
			}
		}

		/// <summary>
		/// Resolves the master set once the whole definition is loaded.
		/// </summary>
		internal override void EndLoading()
		{
			base.EndLoading();
			if (!OZString.IsNullOrEmpty(m_masterSetName) && DataModule != null)
			{
				m_masterSet = DataModule.GetDataSet(m_masterSetName);
				if (m_masterSet != null)
				{
					m_masterSet.m_detailSets.Add(this);
				}
			}
		}

		#endregion

		#region properties

		[JScriptProperty("DataStore")]
		public OZDataStore DataStore
		{
			get { return m_dataStore; }
			// Like AttachStore: the set is not registered with the module.
			internal set { m_dataStore = value; }
		}

		/// <summary>
		/// Sets the store without registering the set with the module.
		/// </summary>
		internal void AttachStore(OZDataStore store)
		{
			m_dataStore = store;
		}

		internal OZStatement Statement
		{
			get { return m_statement; }
			set { m_statement = value; }
		}

		public OZFieldCollection DataFields
		{
			get { return _dataFields; }
		}

		public OZFieldCollection CalculatedFields
		{
			get { return _calculatedFields; }
		}

		[JScriptProperty("MasterSetName")]
		public string MasterSetName
		{
			get { return m_masterSetName; }
			set { m_masterSetName = value; }
		}

		internal OZDataSet MasterSet
		{
			get { return m_masterSet; }
		}

		public OZDataSetCollection DetailSets
		{
			get { return m_detailSets; }
		}

		/// <summary>True when other sets name this one as their master.</summary>
		public bool IsMaster
		{
			get { return m_detailSets.Count > 0; }
		}

		public OZBindingState State
		{
			get { return m_state; }
			set { m_state = value; }
		}

		[JScriptProperty("MaxRow")]
		public int MaxRow
		{
			get { return m_maxRow; }
			set { m_maxRow = value; }
		}

		public int ConcurrentFetchSize
		{
			get { return m_concurrentFetchSize; }
			set { m_concurrentFetchSize = value; }
		}

		public int ConcurrentFirstRow
		{
			get { return m_concurrentFirstRow; }
			set { m_concurrentFirstRow = value; }
		}

		internal bool IsDynamicSetSource
		{
			get { return m_isDynamicSetSource; }
			set { m_isDynamicSetSource = value; }
		}

		internal bool GenerateFieldDynamically
		{
			get { return m_dynamicFieldInfo; }
			set { m_dynamicFieldInfo = value; }
		}

		public bool Hidden
		{
			get { return m_hidden; }
			set { m_hidden = value; }
		}

		public bool IsHidden
		{
			get { return m_hidden; }
			set { m_hidden = value; }
		}

		/// <summary>
		/// Set by a shadow store whose rows come from this set; the shadow set re-reads the bound rows.
		/// </summary>
		public bool IsShadowSetSource
		{
			get { return m_isShadowSetSource; }
			set { m_isShadowSetSource = value; }
		}

		public BindingType BindType
		{
			get { return m_bindType; }
			set { m_bindType = value; }
		}

		/// <summary>The mid data set written by the last bind.</summary>
		public oz.dm.mid.DataSet BoundSet
		{
			get { return m_boundSet; }
		}

		/// <summary>Rows written by the last bind.</summary>
		public int BoundRowCount
		{
			get { return m_boundRows; }
		}

		/// <summary>True when the last bind wrote no row (used by shadow readers).</summary>
		public bool IsEOF
		{
			get { return m_boundRows == 0; }
		}

		#endregion

		#region fields

		internal virtual void AddField(OZField field)
		{
			if (field.Type == OZFieldType.CALCULEATED)
			{
				_calculatedFields.Add(field);
			}
			else
			{
				_dataFields.Add(field);
			}
		}

		[JScriptMethod("GetField")]
		public OZField GetField(string name)
		{
			OZField field = _dataFields[name];
			if (field == null)
			{
				field = _calculatedFields[name];
			}
			return field;
		}

		/// <summary>
		/// Field values by field name (the parameter set gives the report parameters this way).
		/// </summary>
		public Hashtable ToHashtable()
		{
			Hashtable table = new Hashtable();
			foreach (OZField field in _dataFields.Values)
			{
				table[field.FieldName] = field.Value;
			}
			return table;
		}

		/// <summary>
		/// Reads one row from the data reader into the given fields.
		/// </summary>
		public void BindFieldData(OZFieldCollection fields)
		{
			IDataReader reader = GetDataReader();
			try
			{
				if (reader != null && reader.Read())
				{
					string[] columns = OZData.ExtractColumnNames(reader.GetSchemaTable());
					for (int i = 0; i < fields.Count; i++)
					{
						OZField field = fields[i];
						int ordinal = Array.IndexOf(columns, field.FieldName);
						if (ordinal < 0 && i < columns.Length)
						{
							ordinal = i;
						}
						if (ordinal >= 0)
						{
							object v = reader.GetValue(ordinal);
							field.Value = OZData.IsNull(v) ? null : v;
						}
					}
				}
				State = OZBindingState.BOUND;
			}
			finally
			{
				ReleaseDataReader(ref reader);
			}
		}

		/// <summary>
		/// Replaces the data fields with the reader's columns.
		/// </summary>
		public void GenerateFields(IDataReader reader)
		{
			GenerateFields(reader, true);
		}

		/// <summary>
		/// Replaces the data fields with the reader's columns; the reader is released when
		/// release is true.
		/// </summary>
		public void GenerateFields(IDataReader reader, bool release)
		{
			try
			{
				makeDataFieldsFromDataReader(reader);
			}
			finally
			{
				if (release)
				{
					ReleaseDataReader(ref reader);
				}
			}
		}

		/// <summary>
		/// Builds one OZBasicDataField per column of the reader's schema.
		/// </summary>
		protected void makeDataFieldsFromDataReader(IDataReader reader)
		{
			if (reader == null)
			{
				return;
			}

			DataTable schema = reader.GetSchemaTable();
			OZFieldCollection fields = new OZFieldCollection();
			if (schema != null)
			{
				foreach (DataRow row in schema.Rows)
				{
					OZBasicDataField field = new OZBasicDataField();
					OZAttributeList attrs = new OZAttributeList();
					attrs["NAME"] = Convert.ToString(row["ColumnName"]);
					attrs["FIELDNAME"] = attrs["NAME"];
					Type type = row["DataType"] as Type;
					attrs["TYPE"] = ((int)DataTypeConvert.ToDataType(type)).ToString();
					field.Attribute = attrs;
					field.DataSet = this;
					fields.Add(field);
				}
			}
			_dataFields = fields;
		}

		#endregion

		#region data source

		/// <summary>
		/// Prepares the set before its reader is asked for; the default does nothing.
		/// </summary>
		public virtual void Init()
		{
		}

		/// <summary>
		/// Opens the rows of this set.
		/// </summary>
		public virtual IDataReader GetDataReader()
		{
			throw new NotSupportedException("[" + Name + "] This data set has no data reader.");
		}

		/// <summary>
		/// Closes a reader that GetDataReader opened.
		/// </summary>
		public virtual void ReleaseDataReader(ref IDataReader reader)
		{
			OZData.Finalize(ref reader, true);
		}

		#endregion

		#region bind

		/// <summary>
		/// Gets (or adds) the group of this set in the output module, with the field meta data.
		/// </summary>
		public virtual DataSetGroup GetDataSetGroup(oz.dm.mid.DataModule module)
		{
			DataSetGroup group = module.GetDataSetGroup(Name);
			if (group == null)
			{
				group = new DataSetGroup(Name);
				group.MasterSetName = m_masterSetName == null ? string.Empty : m_masterSetName;
				group.Hidden = m_hidden;
				group.MetaSet = makeMetaSet();
				module.AddDataSetGroup(group);
			}
			m_boundGroup = group;
			return group;
		}

		/// <summary>
		/// Real-time variant: the group header is written to the given stream at once.
		/// </summary>
		protected virtual DataSetGroup GetDataSetGroup(oz.dm.mid.DataModule module, OZDataStream @out)
		{
			return GetDataSetGroup(module);
		}

		/// <summary>
		/// Gets the group and reports whether it was new.
		/// </summary>
		public DataSetGroup GetDataSetGroup(oz.dm.mid.DataModule module, out bool created)
		{
			created = module.GetDataSetGroup(Name) == null;
			return GetDataSetGroup(module);
		}

		private zFcZ makeMetaSet()
		{
			zFcZ meta = new zFcZ();
			RawField[] data = new RawField[_dataFields.Count];
			for (int i = 0; i < data.Length; i++)
			{
				data[i] = _dataFields[i].GetRawField();
			}
			RawField[] calc = new RawField[_calculatedFields.Count];
			for (int i = 0; i < calc.Length; i++)
			{
				calc[i] = _calculatedFields[i].GetRawField();
			}
			meta.DataFields = data;
			meta.CalculatedFields = calc;
			return meta;
		}

		/// <summary>
		/// New mid data set of the module's protocol for one bind of this set.
		/// </summary>
		public virtual oz.dm.mid.DataSet GetDataSet()
		{
			ProtocolType protocol = DataModule == null ? ProtocolType.ByteArraySet : DataModule.ProtocolType;
			return GetDataSet(protocol);
		}

		public oz.dm.mid.DataSet GetDataSet(ProtocolType protocol)
		{
			oz.dm.mid.DataSet set = DataSetFactory.GetInstance(protocol);
			if (m_boundGroup != null)
			{
				set.MetaSet = m_boundGroup.MetaSet;
				set.SetID = m_boundGroup.GetSetIDIndex();
			}
			return set;
		}

		protected void StartBind()
		{
			m_state = OZBindingState.BINDING;
			m_boundRows = 0;
		}

		protected void EndBind(oz.dm.mid.DataSet dtSet)
		{
			dtSet.Endup();
			m_boundSet = dtSet;
			m_boundRows = dtSet.RowCount;
			m_state = OZBindingState.BOUND;
		}

		/// <summary>Batch bind for a report.</summary>
		public virtual void Bind(oz.dm.mid.DataModule module)
		{
			bindBatch(module);
		}

		/// <summary>Batch bind for an application.</summary>
		public virtual void BindBatchApplication(oz.dm.mid.DataModule module)
		{
			bindBatch(module);
		}

		/// <summary>Concurrent bind for a report: rows go straight to the stream.</summary>
		public virtual void BindRealTimeReport(oz.dm.mid.DataModule module, OZDataStream @out)
		{
			bindRealTime(module, @out);
		}

		/// <summary>Concurrent bind for an application.</summary>
		public virtual void BindRealTimeApplication(oz.dm.mid.DataModule module, OZDataStream @out)
		{
			bindRealTime(module, @out);
		}

		private IDataReader openReader()
		{
			if (DataModule.FireScriptEvent(EventID.OnSetPreBind, this))
			{
				// A true OnSetPreBind result means the script supplied the rows.
				OZJSResultSet rs = DataModule.ScriptEventResult as OZJSResultSet;
				if (rs != null)
				{
					return rs.GetResultSet();
				}
			}
			return GetDataReader();
		}

		private void bindBatch(oz.dm.mid.DataModule module)
		{
			if (m_state == OZBindingState.BINDING)
			{
				throw SecureLevelFactory.GetOZBindException(Name, "Data set is being bound currently.");
			}

			StartBind();
			IDataReader reader = null;
			try
			{
				reader = openReader();
				if (m_dynamicFieldInfo)
				{
					makeDataFieldsFromDataReader(reader);
				}

				DataSetGroup group = GetDataSetGroup(module);
				oz.dm.mid.DataSet dtSet = GetDataSet();
				dtSet.OutputStream = module.GetOutputStream(group.Hidden, Name);
				m_bindingModule = module;
				writeRows(reader, dtSet, null);
				EndBind(dtSet);
				group.AddDataSet(dtSet);
			}
			catch (OZCPException)
			{
				m_state = OZBindingState.NOT_BOUND;
				throw;
			}
			catch (System.IO.IOException e)
			{
				m_state = OZBindingState.NOT_BOUND;
				string msg = "Error occurred during writing data to a buffer";
				log.Error(Name, msg, e);
				throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_WRITE_IN_BUFFER, Name, msg, e);
			}
			catch (Exception e)
			{
				m_state = OZBindingState.NOT_BOUND;
				string msg = "Failed to read data; " + e.Message;
				log.Error(Name, msg, e);
				throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_READ_FROM_RESULTSET, Name, msg, e);
			}
			finally
			{
				ReleaseDataReader(ref reader);
				DataModule.FireScriptEvent(EventID.OnSetPostBind, this);
			}
		}

		private void bindRealTime(oz.dm.mid.DataModule module, OZDataStream @out)
		{
			StartBind();
			IDataReader reader = null;
			try
			{
				reader = openReader();
				if (m_dynamicFieldInfo)
				{
					makeDataFieldsFromDataReader(reader);
				}

				DataSetGroup group = GetDataSetGroup(module, @out);
				oz.dm.mid.DataSet dtSet = GetDataSet();
				dtSet.OutputStream = module.GetOutputStream(group.Hidden, Name);
				writeRows(reader, dtSet, @out);
				EndBind(dtSet);
				group.AddDataSet(dtSet);
			}
			catch (Exception)
			{
				m_state = OZBindingState.NOT_BOUND;
				throw;
			}
			finally
			{
				ReleaseDataReader(ref reader);
				DataModule.FireScriptEvent(EventID.OnSetPostBind, this);
			}
		}

		/// <summary>
		/// The row loop: a field named like a column is read by name, any other field from the
		/// column at its own index. Calculated fields follow when bit 2 of BindTarget is set.
		/// </summary>
		private void writeRows(IDataReader reader, oz.dm.mid.DataSet dtSet, OZDataStream realTime)
		{
			// A reader without a schema (shadow, some user readers) is read by field name.
			DataTable schema = reader.GetSchemaTable();
			string[] columns = schema == null ? new string[0] : OZData.ExtractColumnNames(schema);
			Hashtable pool = new Hashtable();
			for (int i = 0; i < columns.Length; i++)
			{
				pool[columns[i]] = null;
			}

			int fieldCount = _dataFields.Count;
			int row = 0;
			int maxRow = MaxRow;
			while ((maxRow == 0 || row < maxRow) && reader.Read())
			{
				row++;
				if (realTime == null)
				{
					dtSet.SetStartPosition();
				}

				for (int i = 0; i < fieldCount; i++)
				{
					OZField field = _dataFields[i];
					string column = pool.Contains(field.FieldName) || i >= columns.Length ? field.FieldName : columns[i];
					if (realTime == null)
					{
						field.Value = dtSet.FillData(reader, column, field.FieldType);
					}
					else
					{
						field.Value = dtSet.FillDataRealTime(realTime, reader, column, field.FieldType);
					}
				}

				if ((2 & (int)DataModule.BindTarget) != 0)
				{
					foreach (OZCalculatedField calcField in _calculatedFields.Values)
					{
						// Computed afresh for each row: a value left from the last row would be returned as is.
						calcField.Value = null;
						// The value is evaluated for each row and not kept: a stored value would be
						// returned for every later row.
						object calcValue = calcField.Value;
						if (realTime == null)
						{
							dtSet.FillData(calcValue, calcField.FieldName, calcField.FieldType);
						}
						else
						{
							dtSet.FillDataRealTime(realTime, calcValue, calcField.FieldName, calcField.FieldType);
						}
					}
				}

				if (realTime == null)
				{
					dtSet.Next();
					// Each master row binds its detail sets with its own values: detail set n of
					// a group belongs to master row n.
					foreach (OZDataSet detail in m_detailSets.Values)
					{
						if (DataModule.IsNestedDetail(detail))
						{
							detail.Bind(m_bindingModule);
						}
					}
				}
				else
				{
					dtSet.NextRealTime();
				}
			}
		}

		#endregion

		#region data actions

		public virtual string InsertRow(OZDACData[] data)
		{
			throw OZServiceExceptions.NotSupportedMethodException;
		}

		public virtual string DeleteRow(OZDACData[] data)
		{
			throw OZServiceExceptions.NotSupportedMethodException;
		}

		public virtual string UpdateRow(OZDACData[] data)
		{
			throw OZServiceExceptions.NotSupportedMethodException;
		}

		public virtual string InsertRow(string stmt, OZDACItem dac, Hashtable parameters)
		{
			throw OZServiceExceptions.NotSupportedMethodException;
		}

		public virtual string DeleteRow(string stmt, OZDACItem dac, Hashtable parameters)
		{
			throw OZServiceExceptions.NotSupportedMethodException;
		}

		public virtual string UpdateRow(string stmt, OZDACItem dac, Hashtable parameters)
		{
			throw OZServiceExceptions.NotSupportedMethodException;
		}

		#endregion

		public override void Dispose()
		{
			base.Dispose();
		}
	}
}
