/*
 * Holds a session record: a last-modified time, a session ID that starts at 0, and one key string
 * that UserName writes and that both UserName and Key read.
 */
using oz.framework.errorcode;
using oz.framework.exception;
using oz.framework.db;
using oz.framework.config;
using oz.framework.logger;
using oz.util;

namespace oz.framework.cp
{
    class KeyValuePair {
        long lastModifyTime;
        string key;
        int sessionID = 0;

        public long Time
        {
            set { this.lastModifyTime = value; }
            get { return lastModifyTime;  }
        }

        public string UserName
        {
            set { this.key = value; }
            get { return key;  }
        }

        public int SessionID
        {
            set { this.sessionID = value; }
            get { return sessionID; }
        }

        public string Key
        {
            get { return key; }
        }

        /// <summary>
        /// Returns userName unchanged, so the key for user admin is the string admin, the same
        /// value UserName stores.
        /// </summary>
        public static string MakeKey(string userName) {
            return userName;
        }
    }
}
