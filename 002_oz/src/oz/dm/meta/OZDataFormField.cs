/*
 * Describes a DATA-type field that reads three string attributes when its attribute list is
 * assigned: a server file name, a category and a URL. It reports DataFormField as its class ID.
 */
using System;
using System.Xml.XPath;

using oz.util;

using oz.dm;

using oz.script.js;
using System.Web;
using oz.dm.binding;
using zLcZ = oz.dm.meta.OZClassID;

namespace oz.dm.meta
{
    internal class OZDataFormField : OZField 
    {
        #region Property
        public string ServerFileName { get { return m_serverFileName; } }
        public string Category { get { return m_category; } }

        public string OZURL
        {
            get { return m_ozUrl;}
            set { m_ozUrl = value; }
        }

        internal override OZAttributeList Attribute
        {
            set 
            {
                base.Attribute = value;
                m_serverFileName = value["SERVERFILENAME"];
                m_category = value["CATEGORY"];
                m_ozUrl = value["OZURL"];

                // Missing attributes become empty strings, so after assignment none of the three
                // holds null. Only the OZURL setter can put a null back.
                if (m_serverFileName == null) m_serverFileName = string.Empty;
                if (m_category == null) m_category = string.Empty;
                if (m_ozUrl == null) m_ozUrl = string.Empty;
            }
        }

        public override OZFieldType Type
        {
            get { return OZFieldType.DATA; }
        }

        internal override zLcZ ClassID { get { return zLcZ.DataFormField; } }
        #endregion

        #region Field
        private string m_serverFileName = string.Empty;
        private string m_category = string.Empty;
        private string m_ozUrl = string.Empty;
        #endregion
    }
}
