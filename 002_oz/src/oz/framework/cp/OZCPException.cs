/*
 * Defines an exception that carries an error code, an optional source string and an optional
 * trace. The stored message is cut at the "$oz$" marker, and callers see it only after
 * SecureLevelFactory processes it. When no code was given, ErrorCode reads one from an
 * ErrorCodeAttribute on the throwing method. The static writers send a fixed message-type name,
 * the code and the message to a data stream.
 */
using System;
using System.IO;
using System.Reflection;
using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.framework.log;
using oz.framework.policy;
using oz.util;

namespace oz.framework.cp {
    public class OZCPException : ApplicationException {
        private static OZLog log = OZLogManager.GetLogger("OZCPException");

        protected string m_msg;
        private string m_stackTrace;
        private string m_source;
        protected OZErrorCode m_code = OZErrorCode.UNDEFINED;

        public OZCPException() : this(string.Empty) {
        }

        public OZCPException(string msg) : this(msg, (Exception)null) {
        }

        /// <summary>
        /// A null or empty message is replaced with "&lt;no message&gt;" in m_msg only. The base
        /// exception keeps the message as given. The trace is taken from the inner exception when
        /// there is one.
        /// </summary>
        public OZCPException(string msg, Exception inner) : base(msg, inner) {
            if (OZString.IsNullOrEmpty(msg)) {
                msg = "<no message>";
            }
            m_msg = ErrorMsg(msg);
            if (inner != null) {
                m_stackTrace = inner.StackTrace;
            }
        }

        public OZCPException(OZErrorCode code, string msg) : this(msg) {
            m_code = code;
        }

        /// <summary>
        /// The given trace replaces any trace from an inner exception.
        /// </summary>
        public OZCPException(OZErrorCode code, string msg, string trace) : this(msg, (Exception)null) {
            m_code = code;
            m_stackTrace = trace;
        }

        public OZCPException(OZErrorCode code, string msg, Exception inner) : this(msg, inner) {
            m_code = code;
            if (inner != null) {
                m_stackTrace = inner.StackTrace;
            }
        }

        public OZCPException(OZErrorCode code, string source, string msg, Exception inner) : this(msg, inner) {
            m_code = code;
            m_source = source;
            if (inner != null) {
                m_stackTrace = inner.StackTrace;
            }
        }

        public string Trace {
            get { return m_stackTrace; }
            set { m_stackTrace = value; }
        }

        /// <summary>
        /// Hides Exception.Source, so a reference of this type returns the stored source, while an
        /// Exception reference still returns the base value.
        /// </summary>
        public new string Source {
            get { return m_source; }
        }

        public override string Message {
            get { return SecureLevelFactory.GetSecureMessage(m_msg); }
        }

        public OZErrorCode ErrorCode {
            get {
                // Falls back to the first ErrorCodeAttribute on the throwing method only while the
                // code is UNDEFINED. An explicitly set code always wins.
                if (m_code == OZErrorCode.UNDEFINED && TargetSite != null) {
                    object[] attributes = TargetSite.GetCustomAttributes(typeof(ErrorCodeAttribute), true);
                    if (attributes != null && attributes.Length > 0) {
                        return ((ErrorCodeAttribute)attributes[0]).Code;
                    }
                }
                return m_code;
            }
        }

        /// <summary>
        /// Uses the runtime StackTrace of this exception, not the stored Trace value.
        /// </summary>
        public override string ToString() {
            StringWriter writer = new StringWriter();
            writer.WriteLine(GetType().FullName + ": " + SecureLevelFactory.GetSecureMessage(m_msg));
            writer.Write(StackTrace);
            return writer.ToString();
        }

        /// <summary>
        /// Uses WriteString for the type name and message. WriteUTF below writes the same fields in
        /// UTF form, so a reader must use the matching encoding.
        /// </summary>
        public static void Write(OZCPException cpe, OZDataStream @out) {
            @out.WriteString("oz.framework.cp.message.OZCPExceptionMessage");
            @out.WriteInt(cpe.ErrorCode);
            @out.WriteString(cpe.Message);
            @out.Flush();
        }

        public static void WriteUTF(OZCPException cpe, OZDataStream @out) {
            @out.WriteUTF("oz.framework.cp.message.OZCPExceptionMessage");
            @out.WriteInt(cpe.ErrorCode);
            @out.WriteUTF(cpe.Message);
            @out.Flush();
        }

        public string ErrorMsg(string msg) {
            if (msg == null) {
                return "";
            }
            int marker = msg.IndexOf("$oz$");
            // A marker at index 0 or no marker keeps the whole message. "Bad input$oz$detail"
            // becomes "Bad input".
            return marker > 0 ? msg.Substring(0, marker) : msg;
        }
    }
}
