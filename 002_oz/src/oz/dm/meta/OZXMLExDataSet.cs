/*
 * Builds an XPath-driven data set: it selects row nodes from an XML source and compiles one
 * expression per field for the reader to evaluate. Init creates the parameter handler and, when
 * scripting is on, compiles the condition as a script, so Init must run before GetDataReader.
 * GetDataReader substitutes parameters into the base path and makes the path relative to the
 * master set's current node for a detail set. It appends the condition as a predicate and hands
 * the resulting node selection and field expressions to an XmlExReader. The base path can also
 * come from CDATA text through CompleteText. OZIncludeDataSet is a fixed-name data set that
 * attaches to its store and registers itself as the module's include set.
 */
using System;
using System.Data;
using System.Xml.XPath;
using System.Text;

using oz.util;
using oz.script.js;
using oz.framework.policy;
using oz.framework.errorcode;
using oz.dm.meta.param;
using ClassID = oz.dm.meta.OZClassID;
using Reader = XmlExReader;
using ISbHandler = oz.dm.meta.ICDATAHoldable;
using OZLogMessage = zikZ;
using OZDataField = oz.dm.meta.OZXMLExField;
using OZXsltParam = oz.dm.meta.script.ODIScript;

namespace oz.dm.meta
{
	/// <summary>
	/// Summary description for XMLExDataSet.
	/// </summary>
	public sealed class OZXMLExDataSet : OZDataSet, ISbHandler
	{
		#region public member
		[JScriptProperty("BaseXPath")]
		public string BasePath
		{
			get{ return m_basePath; }
			set{ m_basePath = value; }
		}

        [JScriptProperty("BaseXPathCondition")]
        public string Condition
        {
            get{ return m_condition; }
            set{ m_condition = value; }
        }

        public string RealPath
        {
            // Holds the path resolved by the latest GetDataReader call, which may be relative for
            // a detail set.
            get{ return m_realPath; }
            set{ m_realPath = value; }
        }

        [JScriptProperty("UseOZScript")]
        public bool UseScript
        {
            get{ return m_useScript; }
            set{ m_useScript = value; }
        }
		#endregion

		#region implementation
        internal XPathNavigator CurrentNode
        {
            get
            {
                // Null until GetDataReader has created a reader; detail sets read it to anchor
                // their paths.
                if (m_reader != null)
                    return m_reader.CurrentNode;
                return null;
            }
        }

		public OZXMLExDataSet() : base()
		{
		}

		public override void Init()
		{
            m_parser = new ParameterHandler(Name);

            if (m_useScript)
            {
                try
                {
                    // The script is compiled only when UseScript is set, and makeXPath uses it
                    // only for the row condition.
                    m_ozScript = new OZXsltParam(DataModule, null, Name, m_condition);
                }
                catch (Exception e)
                {
                    String msg = "[Script : "+m_condition+"] Error in compiling this script.";
                    OZComponent.log.Error(OZLogMessage.CreateMessage(OZErrorCode.MDUL_DM_GENERAL_SCRIPT_COMPLIE, DataModule.ODIFileName, Name, msg), e);
                    throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_SCRIPT_COMPLIE, Name, msg, e);
                }
            }
		}

		public override IDataReader GetDataReader()
		{                        
			XPathNavigator	basePattern = null;
			
			m_parser.Setup(DataModule, m_basePath);
			// Parameters are substituted into a copy of the base path. The base path itself keeps
			// its placeholders for later calls.
			string parsedPath = m_parser.GetParsedString();
			// parsedPath is kept in a local because the shared parser is set up again below.
			m_realPath = parsedPath;

			if (m_masterSet is OZXMLExDataSet)
			{
                basePattern = ((OZXMLExDataSet)m_masterSet).CurrentNode;
                // A master set without a current node cannot anchor this set, so binding stops.
                if (basePattern == null)
                {
                    String msg = "Data binding per data set is not supported in xpath data set's detail set";
                    OZComponent.log.Error(OZLogMessage.CreateMessage(OZErrorCode.MDUL_DM_GENERAL, DataModule.ODIFileName, Name, msg));
                    throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL, Name, msg);
                }

                // An absolute detail path is rewritten relative to the master node by cutting off
                // the master's resolved base path. With master "/root/item" and detail
                // "/root/item/sub" the result is "./sub".
                if (m_realPath[0] == '/')
                {
                    m_parser.Setup(DataModule, ((OZXMLExDataSet)m_masterSet).BasePath);
                    m_realPath = "."+parsedPath.Substring(
										m_parser.GetParsedString().Length);
                }
			}
			else if (m_masterSet!=null)
			{
                // Only another XML XPath data set may serve as master.
                String msg = "Not supported master set type. ";
				OZComponent.log.Error(msg);
				throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_XML, Name, msg);
			}

            m_reader = new Reader(Name);
            OZXPathStore xStore = (OZXPathStore)m_dataStore;

            // An OZXMLExDataStore loads its document again on every call, while other XPath stores
            // keep the document they already have.
            if (xStore is OZXMLExDataStore)
            {
                xStore.m_doc = ((OZXMLExDataStore)xStore).createDocumentLoad();
            }

            XPathNavigator currNav = basePattern==null ? xStore.SourceDocument.CreateNavigator()
                                                            : basePattern;

            foreach(OZDataField field in DataFields)
			{
                // Field conditions are always parsed as plain text and never as script.
                XPathExpression expr = currNav.Compile(makeXPathFormatDataFields(field.XPath, field.GetCondition()));
                expr.SetContext(xStore.GetXmlNamespaceManager(currNav));
                m_reader.RegisterField(field.FieldName, expr, field.FieldType);
			}
			    
			// The row expression uses the resolved path and this set's condition, taken from the
			// compiled script when UseScript is set.
			XPathExpression exprRPath = currNav.Compile(makeXPathFormat(this.RealPath, this.m_condition));
            exprRPath.SetContext(xStore.GetXmlNamespaceManager(currNav));

            m_reader.SourceData = currNav.Select(exprRPath);

            return m_reader;
		}

		public override void ReleaseDataReader(ref IDataReader reader)
		{
            OZData.Finalize(ref reader);
		}

        private string makeXPath(string path, string condition, bool checkScript)
        {
            // The shared parser is reset by each Setup, so every call overwrites the previous
            // parse.
            m_parser.Setup(DataModule, path);
            path = m_parser.GetParsedString();

            if (OZString.IsNullOrEmpty(condition))
            {
                return path;
            }

            m_parser.Setup(DataModule, (checkScript && m_useScript) ? m_ozScript.GetOZScript() : condition);
            // The condition becomes a predicate, so "/a/b" with "@x='1'" becomes "/a/b[@x='1']".
            return path + "[" + m_parser.GetParsedString() + "]";
        } 

        private string makeXPathFormat(string path, string condition)
        {
            return makeXPath(path, condition, true);
        }

        private string makeXPathFormatDataFields(string path, string condition)
        {
            return makeXPath(path, condition, false);
        }
		
		internal override OZAttributeList Attribute
		{
			set
			{
				base.Attribute = value;
				m_basePath = value["BASEXPATH"];
				// Scripting is on only for "true" in any casing.
				m_useScript = OZString.EqualsIgnoreCase("true", value["USESCRIPT"]);
				m_condition = value["CONDITION"];
			}
		}

		internal override ClassID ClassID
		{
			get{ return ClassID.C_XML_DATASET; }
		}
		#endregion

		#region implementatioin
		private string m_basePath;
        private string m_condition;
        private bool m_useScript;
        private string m_realPath;
        private Reader m_reader;

        private ParameterHandler m_parser;
        private OZXsltParam m_ozScript;
		#endregion

        #region ISbHandler member
        private StringBuilder m_builder = new StringBuilder(256);

        public void AddString(string str)
        {
            m_builder.Append(str);
        }
        
        public void CompleteText()
		{
			// Whitespace-only text leaves the attribute path in place; otherwise the trimmed text
			// replaces the base path and is written back to BASEXPATH. GetText returns the
			// untrimmed text.
			string strValue = m_builder.ToString().Trim();

            if (!OZString.IsNullOrEmpty(strValue))
            {
				m_basePath = strValue;
				Attribute["BASEXPATH"] = m_basePath;
            }
		}
        
        public string GetText()
		{
			return m_builder.ToString();
		}
        #endregion
	}

	/// <summary>
	/// A data set with a fixed name that binds to the store it is attached to and registers itself
	/// as the data module's include set.
	/// </summary>
	internal class OZIncludeDataSet : OZDataSet
	{

		public OZIncludeDataSet() : base()
		{
		}
		
		public override string Name
		{
			get{ return "includeSet"; }
		}

		internal override OZComponent Parent
		{
			set
			{
				// A parent that is not an OZDataStore leaves the store null; the module
				// registration happens either way.
				m_dataStore = value as OZDataStore;
				DataModule.IncludeSet = this;
			}
		}
		
		internal override ClassID ClassID
		{
			get{ return ClassID.C_INCLUDE_DATASET; }
		}
	}
}
