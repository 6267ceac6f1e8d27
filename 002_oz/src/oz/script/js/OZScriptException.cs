/*
 * Script error that carries the line and column where they are known and puts them in front of its
 * message.
 */
using System.Runtime.InteropServices;

using oz.framework.cp;

namespace oz.script.js
{
    /// <summary>
    /// Error raised while executing a script, with its position when known.
    /// </summary>
    internal class OZScriptException : OZCPException
    {
        private uint m_line;
        /// <summary>
        /// -1 means no column is known, and Message then leaves the column part empty.
        /// </summary>
        private int m_column = -1;

        public uint Line
        {
            get { return m_line; }
        }

        public int Column
        {
            get { return m_column; }
        }

        public override string Message
        {
            get
            {
                return string.Format("[L{0},C{1}] {2}",
                    m_line < 0u ? string.Empty : string.Empty + m_line,
                    m_column < 0 ? string.Empty : string.Empty + m_column,
                    m_msg);
            }
        }

        public OZScriptException(System.Runtime.InteropServices.EXCEPINFO err, uint lineNumber, int charPos, COMException ce)
        {
            m_line = lineNumber;
            m_column = charPos;
            // Uses the script engine's error description, falling back to the COM exception's
            // message when the description is null.
            m_msg = err.bstrDescription;
            if (m_msg == null)
            {
                m_msg = ce.Message;
            }
        }

        /// <summary>
        /// Leaves the line at 0 and the column at -1.
        /// </summary>
        public OZScriptException(string msg) : base(msg)
        {
        }
    }
}
