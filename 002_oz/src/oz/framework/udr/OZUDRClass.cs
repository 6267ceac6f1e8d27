/*
 * Holds a named configuration entry: an alias fixed at construction plus an active flag, class
 * name, database alias name and property string that code in the same assembly can change later.
 */
namespace oz.framework.udr
{
    public class OZUDRClass
    {
        private bool m_isActive = false;
        private string m_alias = string.Empty;
        private string m_classname = string.Empty;
        private string m_dbaliasname = string.Empty;
        private string m_props = string.Empty;

      
        /// <summary>
        /// Only the alias is set here; the entry starts inactive and every other text field stays
        /// an empty string rather than null.
        /// </summary>
        public OZUDRClass(string alias)
        {
            this.m_alias = alias;
        }
        public OZUDRClass(string alias,bool isActive,string classname, string dbaliasname, string props)
        {
            this.m_alias = alias;
            this.m_isActive = isActive;
            this.m_classname = classname;
            this.m_dbaliasname = dbaliasname;
            this.m_props = props;
        }

        /// <summary>
        /// Has no setter, so the alias given to the constructor cannot change afterwards.
        /// </summary>
        internal string Alias
        {
            get { return m_alias; }
        }
        internal bool isActive
        {
            set { m_isActive = value; }
            get { return m_isActive; }
        }
        internal string ClassName
        {
            set { m_classname = value; }
            get { return m_classname; }
        }
        internal string DbAliasName
        {
            set { m_dbaliasname = value; }
            get { return m_dbaliasname; }
        }
        internal string Props
        {
            set { m_props = value; }
            get { return m_props; }
        }
    }
}
