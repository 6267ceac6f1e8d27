/*
 * Data set that runs against rows of another data set rather than a query. Its script text is
 * collected piece by piece and then fixed as the STATEMENT attribute. When a data set group is
 * built, the base group is created first, then the subject data set is fetched from the owning
 * shadow store and passed to the raw data set and to any reader already handed out. The store must
 * be an OZShadowDataStore, or the casts in the group methods throw.
 */
using System;
using System.Data;
using System.Text;

using oz.dm.mid;
using oz.framework.cp.io;
using oz.script.js;
using oz.util;
using OZShadowDataReader = OZServer.Jdbc.ShadowDataReader;
using IScriptTextContainer = oz.dm.meta.ICDATAHoldable;
using OZClientDataSet = oz.dm.mid.ClientDataSet;

namespace oz.dm.meta
{
    public class OZShadowDataSet : OZDataSet, IScriptTextContainer
    {
        private bool m_consumeRow;

        [JScriptProperty("ConsumeRow")]
        public bool ConsumeRow
        {
            get { return m_consumeRow; }
        }

        public OZShadowDataSet() { }

        public void AddString(string str)
        {
            // Pieces are appended as they arrive. Until CompleteText is called, nothing is stored
            // in the attribute.
            m_stringBuilder.Append(str);
        }

        public void CompleteText()
        {
            // The collected text is trimmed. A statement that is exactly "false" becomes empty and
            // is written to the attribute as an empty string.
            _stmt = m_stringBuilder.ToString().Trim();
            
            // for not using script
            if ("false" == _stmt) _stmt = string.Empty;
            Attribute["STATEMENT"] = _stmt;
        }

        public string ScriptStatement
        {
            get { return _stmt; }
        }

        private StringBuilder m_stringBuilder = new StringBuilder(4096);
        public string GetText()
        {
            return m_stringBuilder.ToString();
        }

        private string _stmt;

        internal override OZClassID ClassID
        {
            get { return OZClassID.ShadowDataSet; }
        }

        public bool UseScript { get { return true; } }

        private oz.dm.mid.DataSet _rawDataSet;
        public override oz.dm.mid.DataSet GetDataSet()
        {
            return _rawDataSet;
        }

        private oz.dm.mid.DataSetGroup _rawDataSetGroup;
        private OZShadowDataReader _reader;
        public override IDataReader GetDataReader()
        {
            // Each call creates a new reader and replaces the one kept for initialize.
            _reader = new OZShadowDataReader(this);
            return _reader;
        }

        private void initialize(OZClientDataSet subjectDataSet)
        {
            _rawDataSet = GetDataSet(subjectDataSet.ProtocolType);
            _rawDataSet.NotNeedToEncode = true;

            // A reader is initialized only if GetDataReader was called before the data set group
            // was built.
            if (_reader != null)
            {
                _reader.Initialize(subjectDataSet);
            }
        }

        public override oz.dm.mid.DataSetGroup GetDataSetGroup(oz.dm.mid.DataModule module)
        {
            _rawDataSetGroup = base.GetDataSetGroup(module);
            // The base group must be created first: initialize then replaces _rawDataSet using the
            // subject's protocol type.
            initialize(((OZShadowDataStore)m_dataStore).GetSubjectDataSet(module));
            return _rawDataSetGroup;
        }

        protected override oz.dm.mid.DataSetGroup GetDataSetGroup
            (oz.dm.mid.DataModule module, OZDataStream @out)
        {
            _rawDataSetGroup = base.GetDataSetGroup(module, @out);
            initialize(((OZShadowDataStore)m_dataStore)
                .GetSubjectRealTimeDataSet(module, @out));
            return _rawDataSetGroup;
        }

        internal override OZAttributeList Attribute
        {
            set
            {
                base.Attribute = value;
                // ConsumeRow comes from the CONSUMESUBJECTSETROW attribute and is only exposed to
                // script here.
                m_consumeRow = OZString.ParseBool(value["CONSUMESUBJECTSETROW"]);
            }
        }
    }
}
