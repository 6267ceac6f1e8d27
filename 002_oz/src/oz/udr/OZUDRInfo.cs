/*
 * Describes a report and its localized resources: OZUDRInfo groups a category, report name,
 * language list and an array of Resource entries. A Resource built with the full constructor
 * parses its description text once, as the body of a JSON object, into a key-to-text table exposed
 * by DescHash. Changing Desc later does not reparse, and the parameterless constructor leaves that
 * table null.
 */
using System;
using System.Collections;

namespace oz.udr
{
    public class Resource
    {
        private string m_name;
        private string m_desc;
        private string[] m_value;
        private Hashtable m_descHashmap;

        public Resource()
        {
        }

        public Resource(string name, string desc, string[] val)
        {
            m_name = name;
            m_desc = desc;
            m_value = val;
            // Created only by this constructor, so DescHash is null for instances made with the
            // empty constructor.
            m_descHashmap = new Hashtable();
            parser();
        }

        public string Name
        {
            set { m_name = value; }
            get { return m_name; }
        }

        public string Desc
        {
            set { m_desc = value; }
            get { return m_desc; }
        }

        public string[] Value
        {
            set { m_value = value; }
            get { return m_value; }
        }

        public Hashtable DescHash
        {
            get { return m_descHashmap; }
        }

        /// <summary>
        /// Wraps the description in braces and reads it as a JSON object, e.g. "ko":"Name" becomes
        /// {"ko":"Name"} and yields the key ko mapped to Name; a null description gives {} and so
        /// an empty table.
        /// </summary>
        private void parser()
        {
            m_descHashmap.Clear();
            string jsonString = "{" + m_desc + "}";
            oz.util.json.JSONTokener tokener = null;
            oz.util.json.JSONObject obj = null;
            try
            {
                tokener = new oz.util.json.JSONTokener(jsonString);
                obj = (oz.util.json.JSONObject)tokener.nextValue();
                System.Collections.IEnumerator keys = obj.keys();
                while (keys.MoveNext())
                {
                    string key = (string)keys.Current;
                    string val = obj.getString(key);
                    m_descHashmap.Add(key, val);
                }
            }
            catch (Exception)
            {
                // Any failure, such as malformed text or a repeated key rejected by Hashtable.Add,
                // empties the table so no partial result is kept.
                m_descHashmap.Clear();
            }
        }
    }

    public class OZUDRInfo
    {
        private string m_category;
        private string m_reportname;
        private string[] m_language;
        private Resource[] m_resource;

        public OZUDRInfo(string category, string reportname, string[] language, Resource[] resource)
        {
            m_category = category;
            m_reportname = reportname;
            m_language = language;
            m_resource = resource;
        }
        public string Category
        {
            set { m_category = value; }
            get { return m_category; }
        }

        public string ReportName
        {
            set { m_reportname = value; }
            get { return m_reportname; }
        }

        public string[] Language
        {
            set { m_language = value; }
            get { return m_language; }
        }

        public Resource[] Resource
        {
            set { m_resource = value; }
            get { return m_resource; }
        }
    }
}
