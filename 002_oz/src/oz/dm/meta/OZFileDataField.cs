/*
 * A data field whose value is located by an XPath, with an optional condition that is either
 * returned as written or run as a script to produce its text. The XPath comes from the XPATH
 * attribute, or from text content collected piece by piece through AddString. CompleteText then
 * commits that text and writes it back into the attribute list under XPATH, overriding the
 * attribute value.
 */
using System;
using System.Text;
using System.Xml.XPath;

using oz.db;

using oz.util;
using oz.util.xml;

using oz.dm;

using oz.framework.errorcode;
using oz.framework.policy;

using oz.script.js;
using oz.script;
using zLcZ = oz.dm.meta.OZClassID;
using zSbZ = oz.dm.meta.ICDATAHoldable;
using zrjZ = oz.dm.meta.script.ODIScript;

namespace oz.dm.meta
{
    internal class OZFileDataField : OZBasicDataField, zSbZ
    {
        #region Constructor
        public OZFileDataField() { }
        #endregion

        #region Property
        public string XPath
        {
            [JScriptMethod("GetXPath")]
            get { return m_xpath; }
            set { m_xpath = value; }
        }
        [JScriptPropertyAttribute("UseOZScript")]
        public bool UseScript
        {
            get { return m_useScript; }
            set { m_useScript = value; }
        }
        [JScriptPropertyAttribute("BaseXPathCondition")]
        public string Condition
        {
            get { return m_condition; }
            set { m_condition = value; }
        }

        internal override OZAttributeList Attribute
        {
            set
            {
                base.Attribute = value;

                m_xpath = value["XPATH"];
                // Scripting is on only when USESCRIPT equals "true" ignoring case, so "TRUE" or
                // "True" also enable it.
                m_useScript = OZString.EqualsIgnoreCase("true", value["USESCRIPT"]);
                m_condition = value["CONDITION"];
            }
        }
        internal override zLcZ ClassID { get { return zLcZ.FileDataField; } }
        #endregion

        #region Field
        private zrjZ m_script;
        private string m_xpath;
        private bool m_useScript;
        private string m_condition;
        #endregion

        #region Method
        /// <summary>
        /// Returns the raw condition when scripting is off. Otherwise each call builds a fresh
        /// script from the condition, then compiles, interprets and evaluates it. Any failure is
        /// logged with the data module's file name and rethrown as a bind exception.
        /// </summary>
        public string EvaluateCondition()
        {
            if (!m_useScript) return m_condition;

            try
            {
                m_script = new zrjZ(DataModule, null, Name, m_condition);
                m_script.Compile();
                m_script.Interpret();

                return m_script.Evaluate();
            }
            catch (Exception e)
            {
                string msg = "[Script : " + m_condition + "] Error in compiling this script.";
                log.Error(zikZ.CreateMessage(OZErrorCode.MDUL_DM_GENERAL_SCRIPT_COMPLIE, DataModule.ODIFileName, Name, msg), e);

                throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_SCRIPT_COMPLIE, Name, msg, e);
            }
        }
        #endregion

        #region TextXmlHandler members
        private System.Text.StringBuilder m_text = new System.Text.StringBuilder(256);

        public void AddString(string str)
        {
            m_text.Append(str);
        }

        public void CompleteText()
        {
            // Trimmed so that whitespace-only content leaves the current XPath and its attribute
            // unchanged.
            string content = m_text.ToString().Trim();
            if (!OZString.IsNullOrEmpty(content))
            {
                m_xpath = content;
                Attribute["XPATH"] = m_xpath;
            }
        }

        public string GetText()
        {
            // Returns the untrimmed buffer, unlike the value CompleteText commits.
            return m_text.ToString();
        }
        #endregion
    }
}
