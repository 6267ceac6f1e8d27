/*
 * Fills a data set from an SAP function call and reports the call to the UDL logger. GetDataReader
 * first tries to reuse a reader: a detail reader from the master set's current reader when a
 * master set is named, otherwise one found in the SAP data store under the function name and
 * mapping key. Only when neither exists does it load the connector type by reflection and execute
 * the function with the table inputs and the parameter values after substitution. The attribute
 * setter splits the parameter and table lists into arrays that are matched by position, and the
 * script accessors read and write those arrays. startQuery and endQuery time the call and fill the
 * ISAPLogTarget fields that the UDL manager reads.
 */
using System;
using System.Data;
using System.Collections;
using System.Reflection;
using System.Web;

using oz.script.js;
using oz.util;
using oz.dm.meta;
using oz.udl;
using oz.framework.log;
using oz.framework.sap;
using oz.framework.policy;
using oz.framework.errorcode;
using ClassID = oz.dm.meta.OZClassID;
using UDLManager = UDLConfig;
using OZLogMessage = zikZ;
using ServerContext = zWjZ;

namespace oz.dm.meta
{
    /// <summary>
    /// Summary description for OZSAPDataSet.
    /// </summary>
    public class OZSAPDataSet : OZDataReaderDataSet, ISAPLogTarget, IDMLogTarget, IUserDefinedLogTarget
    {
        private string	m_functionName;
        private string	m_functionType;
        private string	m_mappingKey;
        /// <summary>
        /// Parameter names and values are parallel arrays, so the value at position i belongs to
        /// the name at position i.
        /// </summary>
        private string[]	m_paramNames;
        private string[]	m_paramValues;
        private string[]	m_tableNames;	
        private string[]	m_tableValues;	
        private UDLManager _udlMngr;

        private SAPDataReader _reader;
        private string _resultSetTypes;
        private string _functionState;
        private IDictionary _inputParameters;
        private long _functionExecuteTime;

        #region public member

        [JScriptProperty("FunctionName")]
        public string FunctionName
        {
            get{ return m_functionName; }
            set{ m_functionName = value; }
        }

        [JScriptProperty("FunctionType")]
        public string FunctionType
        {
            get{ return m_functionType; }
            set{ m_functionType = value; }
        }

        [JScriptProperty("MappingKey")]
        public string MappingKey
        {
            get
            {
                // Falls back to the data set name when no mapping key is set.
                if (!OZString.IsNullOrEmpty(m_mappingKey))
                    return m_mappingKey;
                return Name;
            }
            set{ m_mappingKey = value; }
        }

        #endregion

        #region script method

        public String[] ParameterNames
        {
            [JScriptMethod("GetInputParamNames")]
            get{ return m_paramNames;	}
        }

        [JScriptMethod("GetInputParameter")]
        public string GetInputParameter(string name)
        {
            // Searches from the end, so when a name repeats the last occurrence wins; an unknown
            // name yields null.
            for (int i=m_paramNames.Length-1; i >= 0; i--)
                if (String.Equals(m_paramNames[i], name)) return m_paramValues[i];

            return null;
        }

        [JScriptMethod("SetInputParameter")]
        public void SetInputParameter(string name, string value)
        {
            // Updates only the last matching entry, and an unknown name is ignored without error.
            for (int i=m_paramNames.Length-1; i >= 0; i--)
            {
                if (String.Equals(m_paramNames[i], name))
                {
                    m_paramValues[i] = value;
                    return;
                }
            }
        }

        #endregion

        #region implementation

        public OZSAPDataSet()
            : base()
        {
            _udlMngr = ServerContext.UDLManager;
        }

        public override IDataReader GetDataReader()
        {
            OZSAPDataStore sapStore = (OZSAPDataStore)DataStore;
            
            if (!OZString.IsNullOrEmpty(MasterSetName))
            {
                // OZDataReaderDataSet 의 GetDetailDataReader()에서 master set을 과거에 bind했기 때문에 실행결과를 바로 사용한다.
                _reader = ((OZSAPDataSet)DataModule[MasterSetName]).CurrentDataReader.GetDetailDataReader(MappingKey);
            }
            else
            {
                // Reuses a reader the data store already holds for this function and mapping key,
                // if it has one.
                _reader = sapStore.Find(m_functionName, MappingKey);
            }

            // The timer starts after the reuse lookup, so the measured time covers the connector
            // call.
            startQuery();

            if (_reader == null)
            {
                try
                {
                    // load data reader bind object
                    Assembly asm = ServerContext.AssemblyManager.Assemblies["OZSAPConnector"].Assembly;
                    // GetType is called with throwOnError and ignoreCase both true.
                    Type type = asm.GetType("oz.sap.net.OZSAPNCO", true, true);
                    SAPNCO sapNco = (SAPNCO)Activator.CreateInstance(type);

                    // bind stored procedure columns
                    // Parameter references (#OZParam.x#) in the input values are resolved here;
                    // the connector gets plain values.
                    string[] paramValues = new string[m_paramValues.Length];
                    // Substitution goes into a copy, so m_paramValues keeps its placeholders, and
                    // endQuery logs those unsubstituted values.
                    for (int i = 0; i < paramValues.Length; i++)
                        paramValues[i] = sapStore.ReplaceParameters(m_paramValues[i]);
                    _reader = sapNco.GetDataReader(this.DataModule, sapStore, this,
                                                   m_tableNames, m_tableValues,
                                                   m_paramNames, paramValues,
                                                   m_functionName);
                }
                catch (Exception e)
                {
                    // A failure is logged but not rethrown, so _reader stays null and null is
                    // returned.
                    String msg = "SAP Result Set Bind Exception."+e.Message;
                    OZComponent.log.Error(OZLogMessage.CreateMessage(OZErrorCode.MDUL_DM_SAP, Name, msg));
                }
            }

            if (_udlMngr.IsUDLLoggerActivated)
            {
                // No result set types are recorded, so an empty string is passed.
                endQuery("", m_paramNames, m_paramValues);
            }

            return _reader;
        }

        public override void Init()
        {
            // Any detail set is rejected with a bind exception.
            if (!OZCollection.IsNullOrEmpty(DetailSets))
            {
                string msg = "SAP store does not support master/detail relationship.";
				OZComponent.log.Error(msg);
				throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_SAP, Name, msg);
            }
        }

		internal override OZAttributeList Attribute
		{
			set
			{
				base.Attribute = value;
				m_functionType = value["FTYPENAME"];
				m_functionName = value["FUNCTIONNAME"];
				m_mappingKey = value["MAPPING_KEY"];
                // All four lists use the same multi-character separator, and names and values pair
                // by position after the split.
                m_paramNames = OZString.Split(value["INPUTPARAMETERNAME"], "#%$oz*&^");
                m_paramValues = OZString.Split(value["INPUTPARAMETERVALUE"], "#%$oz*&^");
                m_tableNames = OZString.Split(value["INPUTTABLENAME"], "#%$oz*&^");
                m_tableValues = OZString.Split(value["INPUTTABLEVALUE"], "#%$oz*&^");
			}
		}

		protected override string[] getColumnNames(DataTable schemaTable)
		{
			return OZData.ExtractColumnNames(schemaTable);
		}

		/// <summary>
		/// Does nothing, so the reader is not closed here.
		/// </summary>
		public override void ReleaseDataReader(ref IDataReader reader)
		{
		}

		internal override ClassID ClassID
		{
			get{ return ClassID.C_SAP_DATASET; }
		}

        internal SAPDataReader CurrentDataReader
        {
            get{ return _reader; }
        }

        private string ExecuteTime
        {
            get
            {
                return ", " + (int)(DateTime.Now-DateTime.FromFileTime(_functionExecuteTime)).TotalMilliseconds + "msec";
            }
        }

        private void startQuery()
        {
            _functionState = null;
            _functionExecuteTime = DateTime.Now.ToFileTime();
        }

        private void endQuery(string resultSetTypes, string[] paramNames, string[] paramValues)
        {
            IDictionary parameters = new Hashtable();
            
            for (int i=0; i<paramNames.Length; i++)
            {
                // Names must be unique here, since Hashtable.Add rejects a repeated key.
                parameters.Add(paramNames[i], paramValues[i]);
            }

            _resultSetTypes = resultSetTypes;
            _inputParameters = parameters;
            // Turns the start stamp into elapsed 100-nanosecond ticks for FunctionExecuteTime.
            _functionExecuteTime = DateTime.Now.ToFileTime()-_functionExecuteTime;

            _udlMngr.TraceUDLUsage(this);
        }

        #endregion implementation

        #region ISAPLogTarget member

        public string ResultSetTypes
        {
            get{ return _resultSetTypes; }
            set{ _resultSetTypes = value; }
        }

        public string FunctionState
        {
            get
            {
                // Null means no failure was recorded, so "True" is reported.
                if (_functionState != null) return _functionState;
                return Boolean.TrueString;
            }
        }

        public IDictionary InputParameters
        {
            get{ return _inputParameters; }
        }

        public long FunctionExecuteTime
        {
            get{ return _functionExecuteTime; }
        }

        #endregion

        #region IDMLogTarget member

        public string ODIName
        {
            get{ return DataModule.ODIFileName; }
        }

        public string DataSetName
        {
            // No data set name is reported, so an empty string is returned.
            get{ return ""; }
        }

        public string DataStoreName
        {
            get{ return DataStore.Name; }
        }

        public IDictionary Parameters
        {
            get{ return DataModule.ParameterSet.ToHashtable(); }
        }

        public string IPAddress
        {
            get{ return DataModule.IPAddress; }
        }

        public HttpRequest HttpRequest
        {
            get{ return (DataModule.CurrentHttpContext != null) ?
                                                                DataModule.CurrentHttpContext.Request :
                                                                null;
            }
        }

        public HttpContext HttpContext
        {
            get{ return DataModule.CurrentHttpContext; }
        }

        public string UserID
        {
            get{ return DataModule.UserID; }
        }

        public string ProcessorID
        {
            get{ return DataModule.ProcessorID; }
        }

        #endregion
	}
}
