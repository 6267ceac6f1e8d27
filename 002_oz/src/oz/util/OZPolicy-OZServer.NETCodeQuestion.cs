/*
 * Holds one named parameter with a value, a numeric type, a description and the FX item details
 * that ParamLoader copies in. It moves across an OZDataStream through ITransportable. Load and
 * ToArray build arrays from dictionaries and collections. Read and Write carry only the key and
 * the value over the stream, so the other fields are not sent.
 */
namespace oz.util
{
    public sealed class OZParameter : oz.util.ITransportable
    {
        private string m_key;
        private string m_value;
        private string _fxItemName;
        private bool _isFxParameter;
        private string m_frameworkURL;
        private string m_paramcharSet;

        internal string FXItemName
        {
            get { return _fxItemName; }
            set { _fxItemName = value; }
        }

        internal bool IsFXParameter
        {
            get { return _isFxParameter; }
            set { _isFxParameter = value; }
        }
        public string FrameworkURL
        {
            get { return m_frameworkURL; }
            set { m_frameworkURL = value; }
        }

        public string ParamCharSet
        {
            get { return m_paramcharSet; }
            set { m_paramcharSet = value; }
        }

        public string Key
        {
            get { return m_key; }
            set { m_key = value; }
        }

        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public int Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public string Desc
        {
            get { return m_desc; }
            set { m_desc = value; }
        }

        /// <summary>
        /// Type 12 and an empty description are the defaults unless the four-argument constructor
        /// sets them; that constructor stores d as given, including null.
        /// </summary>
        private int m_type = 12;
        private string m_desc = "";

        public OZParameter()
        {
        }

        public OZParameter(string k, string v)
        {
            m_key = k;
            m_value = v;
        }

        public OZParameter(string k, string v, int t, string d)
        {
            m_key = k;
            m_value = v;
            m_type = t;
            m_desc = d;
        }

        public static OZParameter[] Load(System.Collections.IDictionary dict)
        {
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            // Each key and value is cast to string, so a non-string entry throws
            // InvalidCastException; the order follows the dictionary's enumeration.
            foreach (System.Collections.DictionaryEntry de in dict)
                list.Add(new OZParameter((string)de.Key, (string)de.Value));
            return ToArray(list);
        }

        void oz.util.ITransportable.Read(oz.framework.cp.io.OZDataStream @in)
        {
            // Read must take the fields in the order Write sends them: key first, then value.
            m_key = @in.ReadString();
            m_value = @in.ReadString();
        }

        void oz.util.ITransportable.Write(oz.framework.cp.io.OZDataStream @out)
        {
            @out.WriteString(m_key);
            @out.WriteString(m_value);
        }

        internal static OZParameter[] ToArray(System.Collections.ICollection col)
        {
            // A null collection gives null instead of an empty array, and an element that is not
            // an OZParameter makes CopyTo fail.
            if (col == null) return null;
            OZParameter[] pa = new OZParameter[col.Count];
            col.CopyTo(pa, 0);
            return pa;
        }
    }
}
