/*
 * Builds binding and protocol exceptions whose detail depends on a process-wide security level,
 * which defaults to HIGH. Higher levels strip the source, message and inner exception from an
 * OZBindException. GetSecureMessage and GetLevel report messages and the level under the same
 * setting.
 */
using System;

using com.jaltalin.log4oz;

using oz.framework.cp;
using oz.framework.errorcode;
using oz.util;
using zAeZ = OZCPNoLogException;

namespace oz.framework.policy
{
    public class SecureLevelFactory
    {
        /// <summary>
        /// Static, so setting Level changes every later call in the process. It can only be
        /// written; the only way to read it back is as GetLevel's letter.
        /// </summary>
        private static SecureLevel m_secureLevel = SecureLevel.HIGH;

        public static SecureLevel Level
        {
            set { m_secureLevel = value; }
        }

        public static OZBindException GetOZBindException(OZErrorCode code, string source, string msg, System.Exception inner)
        {
            switch (m_secureLevel)
            {
                // HIGH keeps only the code. Example: code C, source "db" and message "timeout"
                // give OZBindException(C, "", "") under HIGH, (C, "", "timeout") under MIDDLE, and
                // (C, "db", "timeout", inner) under LOW.
                case SecureLevel.HIGH:
                    return new OZBindException(code, string.Empty, string.Empty);
                case SecureLevel.MIDDLE:
                    return new OZBindException(code, string.Empty, msg);
                case SecureLevel.LOW:
                    // At LOW, and for any level outside the three named cases, an inner exception
                    // that is NoLoggable switches the result to zMcZ with the same four arguments.
                    if (inner is NoLoggable)
                    {
                        return new zMcZ(code, source, msg, inner);
                    }
                    return new OZBindException(code, source, msg, inner);
                default:
                    if (inner is NoLoggable)
                    {
                        return new zMcZ(code, source, msg, inner);
                    }
                    return new OZBindException(code, source, msg, inner);
            }
        }
        public static string GetLevel()
        {
            switch (m_secureLevel)
            {
                case SecureLevel.HIGH:
                    return "H";
                case SecureLevel.MIDDLE:
                    return "M";
                case SecureLevel.LOW:
                    return "L";
                default:
                    // An unknown level reports as H, matching the default level.
                    return "H";
            }
        }
        public static OZBindException GetOZBindException(OZErrorCode code, string source, string msg)
        {
            return GetOZBindException(code, source, msg, null);
        }
        public static OZBindException GetOZBindException(string source, string msg, System.Exception inner)
        {
            return GetOZBindException(OZErrorCode.UNDEFINED, source, msg, inner);
        }
        public static OZBindException GetOZBindException(string source, string msg)
        {
            return GetOZBindException(OZErrorCode.UNDEFINED, source, msg, null);
        }
        public static OZBindException GetOZBindException(string msg)
        {
            return GetOZBindException(OZErrorCode.UNDEFINED, string.Empty, msg, null);
        }
        public static OZBindException GetOZBindException(OZErrorCode code, string source)
        {
            // The message is the code's description text, which HIGH still discards.
            return GetOZBindException(code, source, OZString.GetDescription(code), null);
        }
        public static OZCPException GetOZCPException(OZErrorCode code, string msg, System.Exception inner)
        {
            // The choice depends only on inner, not on the level, and inner is passed to neither
            // constructor.
            if (inner is NoLoggable)
            {
                return new zAeZ(code, msg);
            }
            return new OZCPException(code, msg);
        }
        public static OZCPException GetOZCPException(string msg, System.Exception inner)
        {
            return GetOZCPException(OZErrorCode.UNDEFINED, msg, inner);
        }
        public static string GetSecureMessage(string msg)
        {
            switch (m_secureLevel)
            {
                case SecureLevel.HIGH:
                    // HIGH replaces any message with a single space rather than an empty string.
                    return (" ");
                case SecureLevel.MIDDLE:
                    return msg;
                case SecureLevel.LOW:
                    return msg;
                default:
                    return msg;
            }
        }
    } 
}
