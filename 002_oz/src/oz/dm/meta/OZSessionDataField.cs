/*
 * A data field that reads its value from the data module's session under the key named by the
 * SESSION_KEY attribute. It falls back to the base field's value when no key is set or no session
 * exists.
 */
using System;
using System.Data.OracleClient;
using System.Text;
using System.Xml.XPath;

using oz.db;

using oz.util;

using oz.dm;
using oz.dm.binding;
using oz.framework.errorcode;
using oz.framework.policy;
using oz.framework.db;
using oz.framework.log;
using oz.script.js;
using oz.script;

namespace oz.dm.meta
{
    internal sealed class OZSessionDataField : OZBasicDataField 
    {
        private string m_sessionKey = null;

        #region Property
        internal override OZAttributeList Attribute
        {
            set
            {
                base.Attribute = value;
                m_sessionKey = value["SESSION_KEY"];
            }
        }
        
        #endregion

        #region Method
        public override string GetString()
        {
            if (! OZString.IsNullOrEmpty(m_sessionKey)) {
                if(DataModule.Session != null) 
                {
                    object obj = DataModule.Session[m_sessionKey]; 
                    // With a key set and a session present, a missing value is an error rather
                    // than a fallback to the default.
                    if (obj == null)
                    {
                        string msg = "No value is assigned in session";
                        log.Error(msg);
                        throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_NO_PARAM_VALUE, Name, msg);
                    }
					
                    // Non-string session values are converted with ToString; for example, the
                    // integer 42 gives "42".
                    if (!(obj is string))
                        return obj.ToString();
                    else return (string) obj;
                } else {
                    log.Warn("Not using session. using default value for " + Name);
                    return base.GetString();
                }
            }
            else 
            {
                return  base.GetString();
            }
        }

        /// <summary>
        /// Gives the base value and skips the session lookup.
        /// </summary>
        internal string GetDefaultString() { return base.GetString(); }
        #endregion
    }
}
