/*
 * Reads rows for a shadow data set out of a subject data set, filtering them with a script
 * condition. The constructor captures the shadow set's store, fields, condition and row-consuming
 * flag; Initialize must run next to bind the subject set and map shadow fields to the subject's
 * calculated fields. Read advances the subject set when rows are consumed and returns the
 * condition's verdict for the current row. The indexer reads each field either from the subject
 * reader or by evaluating the mapped calculated field, and the compiled condition is built on
 * first use and reused for later rows.
 */
using System;
using System.Data;

using oz.dm;
using oz.dm.meta;
using oz.framework.errorcode;
using oz.framework.db;
using oz.framework.log;
using oz.framework.policy;
using DataUtil = z1hZ;
using LogMessage = zikZ;
using OZDataSet = oz.dm.mid.ClientDataSet;
using OZDataField = oz.dm.mid.DataField;
using ScriptEvaluator = oz.dm.meta.script.ODIScript;


namespace OZServer.Jdbc
{
	/// <summary>
	/// Enumeration data structure for shadow data set.
	/// </summary>
	internal sealed class ShadowDataReader : DataReader
	{
		private static readonly OZLog log = OZLogManager.GetLogger(OZModuleName);
		private const String OZModuleName="ShadowDataReader";
		private OZShadowDataStore _shadowDataStore;
		private OZFieldCollection _fieldsShadowDataSet;
		private OZDataSet _subjectDataSet;
		private IDataReader _subjectReader;
		/// <summary>
		/// One row per shadow field: column 0 holds the index of a subject calculated field with
		/// the same name, and column 1 is also set when that field's text begins with "ozjs:"; -1
		/// means no match.
		/// </summary>
		private int[,] _indexMap;
		private OZDataField[] _subjectFields;
		private bool _consumeCurrentRow;
		/// <summary>
		/// Subject row index seen at the last Read, used to tell whether the subject set has moved
		/// since then.
		/// </summary>
		private int _prevIndex;
		private ScriptEvaluator _whereConditionCompiled;
		private string _whereCondition;
		private OZDataModule _dataModule;
		
		internal ShadowDataReader(OZShadowDataSet dataSet)
		{
			_shadowDataStore=(OZShadowDataStore)dataSet.DataStore;
			_dataModule = dataSet.DataModule;
			_fieldsShadowDataSet=dataSet.DataFields;
			_whereCondition = dataSet.ScriptStatement;
			_consumeCurrentRow=dataSet.ConsumeRow;
		}

		internal void Initialize(OZDataSet subjectDataSet)
		{
			_subjectDataSet=subjectDataSet;			
			_subjectReader=subjectDataSet.GetDataReader();

			_subjectFields=subjectDataSet.Fields;

			// for calculated field
			int fieldCount=_fieldsShadowDataSet.Count;
			_indexMap=new int[fieldCount,2];

			//this -1 setting is essential because of a bug when two memory set were referred in shadow set.
			for(int i=_indexMap.GetLength(0)-1;0<=i;i--)
			{
				_indexMap[i,0]=-1;
				_indexMap[i,1]=-1;
			}

			for(int i=0;i<_subjectFields.Length;i++)
			{
				//only calculated filed.
				if(OZFieldType.CALCULEATED==_subjectFields[i].FieldType)
				{
					for(int j=0;j<fieldCount;j++)
					{
						if(String.Equals(_subjectFields[i].FieldName,_fieldsShadowDataSet[j].FieldName))
						{
							_indexMap[j, 0]=i;
							// Non-"ozjs:" calculated fields keep column 1 at -1, so the indexer
							// evaluates them through DataUtil instead of the script event.
							if(!_subjectFields[i].GetString().StartsWith("ozjs:"))
							{
								break;
							}
							_indexMap[j, 1]=i;
							break;
						}
					}
				}
			}
		}
		#region Implement abstract class
		/// <summary>
		/// Returns false at once when the store is marked ended; otherwise the result is the
		/// condition's verdict for the current row, so false can mean only that this row failed the
		/// filter.
		/// </summary>
		public override Boolean Read()
		{
			if(null==_subjectDataSet)
			{
				throw new DataException("GDS DataReader is not initialized yet. ");
			}
			if(_shadowDataStore.IsEndUp)
			{
				return false;
			}

			if(_consumeCurrentRow)
			{
				// Reaching EOF marks the store ended, so the next Read returns false immediately
				// even though this call still evaluates the current row.
				if(_subjectDataSet.IsEOF)
					_shadowDataStore.IsEndUp=true;

				// Advances only when the subject set has not moved since the previous Read; if it
				// was already moved elsewhere, the current row is used as is. Example: previous 4,
				// current 4 calls Next to reach 5; previous 4, current 5 stays at 5.
				if(_subjectDataSet.CurrentRowIndex==_prevIndex)
				{
					if(_subjectDataSet.IsEOF)
						return false;
					else if(!_subjectDataSet.Next())
					{
						_prevIndex=_subjectDataSet.CurrentRowIndex;
						return false;
					}
				}
			}

			_prevIndex=_subjectDataSet.CurrentRowIndex;
			return isWhereConditionTrue(_subjectDataSet);
		}
		private bool isWhereConditionTrue(OZDataSet dataSet)
		{
			string script;
			if(_whereConditionCompiled==null)
			{
				try
				{
					// Wraps the condition in a script that stores its verdict in the variable i,
					// which is read back after Interpret; a condition a>1 becomes if(a>1){ i=true;
					// }else{ i=false;}.
					script=("boolean i; if("+_whereCondition+"){ i=true; }else{ i=false;}");
					_whereConditionCompiled=new ScriptEvaluator(_dataModule,dataSet,"ShadowDataSet",script);
					_whereConditionCompiled.Compile();
				}
				catch(Exception e)
				{
					String msg="[Script : "+_whereCondition+"] Error in compiling this script.";
					log.Error(LogMessage.CreateMessage(OZErrorCode.MDUL_DM_GENERAL_SCRIPT_COMPLIE, _dataModule.ODIFileName, OZModuleName, msg), e);
					// Compile failures are logged with the module's ODI file name and rethrown as
					// a bind exception carrying the condition text.
					throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_SCRIPT_COMPLIE, OZModuleName, msg, e);
				}
			}
			try
			{
				// Points the compiled script at the current data set before each run, because the
				// same compiled instance serves every row.
				_whereConditionCompiled.ScriptRuntime.xIPQ=dataSet;
				_whereConditionCompiled.Interpret();
				return (bool)_whereConditionCompiled.GetVariable("i");
			}
			catch(Exception e)
			{
				String msg="[Script : "+_whereCondition+"] Runtime error in this script : "+Environment.NewLine+e.Message;
				log.Error(LogMessage.CreateMessage(OZErrorCode.MDUL_DM_GENERAL, _dataModule.ODIFileName, OZModuleName, msg), e);
				throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL, OZModuleName, msg, e);
			}
		}

		/// <summary>
		/// Fields with no matching subject calculated field are read straight from the subject
		/// reader by name.
		/// </summary>
		public override object this[String name]
		{
			get
			{
				int idxShadowField=_fieldsShadowDataSet.GetPosition(name);
				if(0<=_indexMap[idxShadowField, 0])
				{
					try
					{
						if(0<=_indexMap[idxShadowField, 1])
						{
							// Script-backed calculated fields are taken from the module's own copy
							// of the subject set and pointed at the subject set before the
							// DF_GetFieldData event runs. If a handler used the event its result
							// wins; otherwise the field's own Value is returned.
							OZCalculatedFieldEx fld=(OZCalculatedFieldEx)_dataModule.GetDataSet(_subjectDataSet.Name).GetField(_fieldsShadowDataSet[idxShadowField].FieldName);
							fld.setShowdowDataSet(_subjectDataSet);							
							bool bUsed = _dataModule.ScriptModule.ExecuteScriptEvent(EventID.DF_GetFieldData, _fieldsShadowDataSet[idxShadowField].FieldName, fld);
							if(bUsed)
							{
								return _dataModule.ScriptModule.EventResult;
							}
							return fld.Value;
						}
						else
							return DataUtil.GetCalFieldDataString(_dataModule, OZModuleName, _subjectDataSet, _subjectFields[_indexMap[idxShadowField, 0]], _fieldsShadowDataSet[idxShadowField].FieldName, -1, -1);
					}
					catch(Exception e)
					{
						// Any failure while evaluating a calculated field becomes a bind exception
						// naming the subject set.
						String msg="Calculated field of original set '"+_subjectDataSet.Name+"' has runtime error";
						throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GROUP_SOURCEFIELD_CALC, OZModuleName, msg, e);
					}
				}
				else
					return _subjectReader[name];
			}
		}
		#endregion
	}
}
