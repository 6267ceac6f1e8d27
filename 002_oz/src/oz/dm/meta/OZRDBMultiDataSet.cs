/*
 * Reads one result set out of a multi-result RDB query as one member of a group. The member with
 * index 0 is the host, and it opens, initializes and disposes the underlying reader through the
 * base OZRDBDataSet; every other member delegates Init and Dispose to the group's host. The
 * group's IsActivated flag makes Init and Dispose act once per group, whichever member calls
 * first. A member with a nonzero index reaches its rows by calling NextResult. Under application
 * binding it reopens the host reader and skips ahead by its index; otherwise it advances the
 * group's shared current reader by one step, which only lines up when members are read in index
 * order. QDBindBatchApplication streams rows from a given or script-supplied reader into the
 * output data set.
 */
using System;
using System.Collections;
using System.Data;

using oz.util;
using oz.framework.policy;
using oz.framework.errorcode;
using oz.dm;
using oz.dm.mid;
using oz.script.js;
using ClassID = oz.dm.meta.OZClassID;
using IMultiDataSet = oz.dm.meta.OZMultiDataSet;
using OZLogMessage = zikZ;

namespace oz.dm.meta
{
	public class OZRDBMultiDataSet : OZRDBDataSet, IMultiDataSet
	{
		/// <summary>
		/// Group name comes from MULTISETNAME, and the position within the group comes from
		/// MULTIINDEX, where 0 marks the host.
		/// </summary>
		private string _groupName;
		private int _index;
		private IDataReader _reader;
		private OZMultiDataSetGroup _group;

		public string GroupName
		{
			[JScriptMethod("GetName")]
			get{ return _groupName; }
		}
		
		public int Index
		{
			get{ return _index; }
		}

		public IDataReader CurrentDataReader
		{
			get{ return _reader; }
			set{ _reader = value; }
		}

		public OZMultiDataSetGroup Group
		{
			get{ return _group; }
			set{ _group = value; }
		}

		[JScriptMethod("GetDrivenDataSets")]
		public object[] GetDrivenDataSets()
		{
			// Wraps every data set in the group for scripts, casting each one to OZRDBDataSet.
			int iSize = Group.DataSets.Count;
			object[] sets = new object[iSize];

			for(int i=0; i<iSize; ++i)
				sets[i] = new OZJSWrapper(
					new oz.script.js.wrapper.OZDBDataSet((OZRDBDataSet)Group.DataSets[i]));

			return sets;
		}
				
		internal override OZAttributeList Attribute
		{
			set
			{
				// The base attributes are set first, and then the group name and index are read
				// from the same list.
				base.Attribute = value;
				_groupName = value["MULTISETNAME"];
				_index = OZString.ParseInt(value["MULTIINDEX"]);
			}
		}

		internal OZRDBMultiDataSet() : base() {}

		public sealed override void Init()
		{
			// The first member to call Init does the work and later calls return early. The
			// finally block marks the group active even if initialization throws.
			if (_group.IsActivated) return;

			try
			{
				if (_index == 0)
				{
					if (log.IsDebugEnabled) log.Debug(Name, "Initializing multi data set's host data set. ");
					InitHostDataSet();
				}
				else _group.HostDataSet.Init();
			}
			finally
			{
				_group.IsActivated = true;
			}
		}

		public sealed override void Dispose()
		{
			// Mirrors Init. Only an active group is disposed, and it is marked inactive even when
			// disposal throws.
			if (!_group.IsActivated) return;

			try
			{
				if (_index == 0)
				{
					if (log.IsDebugEnabled) log.Debug(Name, "Closing multi data set's host data set. ");
					DisposeHostDataSet();
				}
				else _group.HostDataSet.Dispose();
			}
			finally
			{
				_group.IsActivated = false;
			}
		}

		public override IDataReader GetDataReader()
		{
			if (_index!=0)
			{
                long dtBegin = DateTime.Now.ToFileTime();

				IDataReader reader;

                // web application 에 binding시 신규 query 를 실행하도록 함
                bool isApplicationBind = (DataModule.BindingUnit & BindingUnit.Application) != 0;

                // Under application binding a fresh host reader is opened and NextResult is called
                // _index times; with _index 2 it is called twice, which leaves the reader on the
                // third result set.
                if (isApplicationBind)
                {
				    // web application 의 경우에는
                    // host's data reader를 가져옵니다
				    reader = _group.HostDataSet.GetDataReader();
				
				    // 번째 result set까지 이동시킨다
				    for (int i=0; i<_index; ++i)
				    {
					    if (!reader.NextResult())
					    {
                            // Running out of result sets is tolerated only outside QD execution
                            // and when IgnoreQueryError is set. In that case it is logged and
                            // GetArrResultSet is returned instead of an exception being thrown.
                            if (!DataModule.IsQDExecute && IgnoreQueryError)
                            {
				                String msg = "Failed to execute query.";
					            log.Error(OZLogMessage.CreateMessage(OZErrorCode.MDUL_DM_RDB_EXECUTE_QUERY, msg));
						        return GetArrResultSet();
                            }
					        throw SecureLevelFactory.GetOZBindException(this.Name, "There is no more result sets. ");
					    }
				    }
				    
                    return reader;
                }
                else
                {
				    // 다음 result set으로 이동합니다.
				    if (!_group.CurrentDataReader.NextResult())
				    {
                        // Same tolerance rule as the application-bound branch, applied to the
                        // shared reader.
                        if (!DataModule.IsQDExecute && IgnoreQueryError)
                        {
				            String msg = "Failed to execute query.";
					        log.Error(OZLogMessage.CreateMessage(OZErrorCode.MDUL_DM_RDB_EXECUTE_QUERY, msg));
						    return GetArrResultSet();
                        }
					    throw SecureLevelFactory.GetOZBindException(this.Name, "There is no more result sets. ");
				    }

                    if (log.IsDebugEnabled) log.Debug(DataModule.ODIFileName+", "+Name+this.GetExecuteTime(dtBegin), "Success to get next result set. ");
                    // Returns the group's shared reader, which each non-host member has just moved
                    // forward by one result set.
                    return _group.CurrentDataReader;
                }
            }
			else
			{
				// 그렇지 않은 경우는 (index==0)
				return _reader = GetHostDataReader();
			}
		}

		public sealed override void ReleaseDataReader(ref IDataReader reader)
		{
			// A host member called with a null reader closes the reader it stored in _reader.
			if (_index == 0 && reader == null)
			{
				if (log.IsDebugEnabled) log.Debug("Closing multiple result set. ");
				ReleaseHostDataReader(ref reader);
				return;
			}

			// Other calls close the host reader only for the last data set in the group or under
			// application binding, so earlier members leave it open for the ones after them. The
			// caller's reader variable is not touched.
			if (_group.IsLastDataSet(_index) || 
                (DataModule.BindingUnit & BindingUnit.Application) != 0)
			{
                IDataReader rs = null; // close temporary
				_group.HostDataSet.ReleaseDataReader(ref rs);
			}
		}

		internal override ClassID ClassID
		{
			get{ return ClassID.C_MULTI_DATASET; }
		}

		internal virtual IDataReader GetHostDataReader()
		{
			return base.GetDataReader();
		}

		internal virtual void DisposeHostDataSet()
		{
			base.Dispose();
		}

		internal virtual void InitHostDataSet()
		{
			base.Init();
		}

		internal virtual void ReleaseHostDataReader(ref IDataReader reader)
		{
			// Ignores its parameter and releases the host reader kept in _reader.
			base.ReleaseDataReader(ref _reader);
		}

        private string GetExecuteTime(long dtBeign)
        {
            // Elapsed time since the given FILETIME stamp, formatted as ", Nmsec".
            return ", "+(int)(DateTime.Now-DateTime.FromFileTime(dtBeign)).TotalMilliseconds+"msec";
        }

		public virtual void QDBindBatchApplication(
									OZDataSet ozDataSet, DataModule module, object[] readerObj)
        {
            // 실행 결과를 출력스트림에 출력하여 주는 method이다.
            long dtBegin = DateTime.Now.ToFileTime();
            StartBind();

            IDataReader cursor = null;

            try
            {
                try
                {
                    // When the OnSetPreBind script event returns true, the script's result set
                    // becomes the cursor and is stored back into readerObj[0] so the caller sees
                    // it. Otherwise the caller's reader in readerObj[0] is used.
                    bool isValid = DataModule.FireScriptEvent(EventID.OnSetPreBind, this);      // script event 호출
                    
                    if (isValid)
                    {
                        cursor = ((OZJSResultSet)DataModule.ScriptEventResult).GetResultSet();
                        readerObj[0] = cursor;
                    }
                    else cursor = (IDataReader)(readerObj[0]);

                    // dynamic data fields 정보를 생성
                    // IDataReader 로 부터 정보를 추출
                    if (m_dynamicFieldInfo)
                        makeDataFieldsFromDataReader(cursor);

                    DataSetGroup set = GetDataSetGroup(module);
                    oz.dm.mid.DataSet dtSet = ozDataSet.GetDataSet();
                    dtSet.OutputStream = module.GetOutputStream(set.Hidden, Name);

                    int iRow = 0, iFieldsCount = _dataFields.Count;

                    // get resultset's column name.
                    String[] resultSetColumns = OZData.ExtractColumnNames(cursor.GetSchemaTable());
                    // A set of column names from the reader schema, used for membership tests; the
                    // values are unused.
                    IDictionary pool = new Hashtable();
                    for (int i=0; i<resultSetColumns.Length; i++)
						pool[resultSetColumns[i]] = null;

                    // A MaxRow of 0 means no row limit.
                    while (cursor.Read() && (MaxRow==0 || iRow<MaxRow))
                    {
                        iRow++;

                        // begin next line
                        dtSet.SetStartPosition();

                        //================================================================================
                        // 각각의 column별 데이터를 뽑아낸다.
                        // RDB의 경우 column의 갯수와 data fields의 갯수가 반드시 일치하진 않는다...
                        for (int iField=0; iField<iFieldsCount; iField++)
                        {
							// Each field binds by name when the reader has that column, otherwise
							// by position, otherwise to null. For fields [A, X, Y] and columns [A,
							// B], A binds to A, X binds to B at position 1, and Y gets null
							// because position 2 is past the last column.
							if (pool.Contains(_dataFields[iField].FieldName))
							{
                            	_dataFields[iField].Value = dtSet.FillData(cursor, 
                                                                    _dataFields[iField].FieldName, _dataFields[iField].FieldType);
							}
							else if (iField < resultSetColumns.Length)
							{
								_dataFields[iField].Value = dtSet.FillData(cursor, 
																	resultSetColumns[iField], _dataFields[iField].FieldType);
							}
							else
							{
								_dataFields[iField].Value = dtSet.FillData((object)null, 
																	_dataFields[iField].FieldName, _dataFields[iField].FieldType);
							}
                        }
                        
						// scripting으로 만들어낸 call field들에 대한 binding을 처리해 준다.
						if ((2 & (int)DataModule.BindTarget) != 0)
						{
							// Calculated fields are bound only when the BindTarget bit tested
							// above is set and such fields exist.
							if (_calculatedFields != null)
							{
                                foreach(OZCalculatedField calcField in _calculatedFields)
									calcField.Value = dtSet.FillData(calcField.Value, calcField.FieldName, calcField.FieldType);
							}
						}

                        // move next position
                        dtSet.Next();
                    }

                    // The filled data set is closed out and then added to its group.
                    EndBind(dtSet);
                    set.AddDataSet(dtSet);

					log.Debug(DataModule.ODIFileName+", "+this.Name+", "+iRow+this.GetExecuteTime(dtBegin), "Data binding complete.");
                }
                catch (System.IO.IOException e)
                {
                    // Write failures on the output buffer get their own error code; any other
                    // exception is reported as a result-set read failure.
                    string readerMsg = "Error occurred during writing data to a buffer";
                    log.Error(this.Name, readerMsg, e);
                    throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_WRITE_IN_BUFFER, this.Name, readerMsg, e);
                }
                catch (System.Exception e)
                {
                    string readerMsg = "Failed to read data; "+e.Message;
                    log.Error(this.Name, readerMsg, e);
                    throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_READ_FROM_RESULTSET, this.Name, readerMsg, e);
                }
            }
            finally
            {
                // OnSetPostBind fires even when binding failed.
                DataModule.FireScriptEvent(EventID.OnSetPostBind, this); // script event 호출
            }
        }
	}
}
