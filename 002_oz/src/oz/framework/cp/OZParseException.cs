/*
 * Carries a parse error and renders its text in one of three ways: a custom message given with a
 * token, a plain message, or a report generated from the current token and the token sequences the
 * parser could have accepted. GetParseMessage chooses among them, and AddEscapes makes token text
 * printable for the report. Message passes the text through SecureLevelFactory.GetSecureMessage,
 * while ToString writes the unfiltered text with the type name and stack trace.
 */
using System.IO;
using System.Text;
using Token = ScriptToken;

namespace oz.framework.cp
{
    /// <summary>
    /// Error raised when the parser meets an unexpected token.
    /// </summary>
    internal class OZParseException : OZCPException
    {
        public Token currentToken;
        /// <summary>
        /// GetParseMessage uses each value here as an index into tokenImage, so every value must be
        /// a valid index.
        /// </summary>
        public int[][] expectedTokenSequences;
        public string[] tokenImage;
        private string customMessage;
        private bool hasCustomMessage;
        /// <summary>
        /// True only when the generating constructor was used, which selects the generated report.
        /// </summary>
        protected bool specialConstructor;
        /// <summary>
        /// Line break used inside the generated report.
        /// </summary>
        protected string eol = "\n";

        public OZParseException()
        {
            specialConstructor = false;
        }

        public OZParseException(string message) : base(message)
        {
            specialConstructor = false;
        }

        /// <summary>
        /// The token is stored, but GetParseMessage returns the message exactly as given.
        /// </summary>
        public OZParseException(string message, Token token) : base(message)
        {
            specialConstructor = false;
            hasCustomMessage = true;
            currentToken = token;
            customMessage = message;
        }

        /// <summary>
        /// Passes an empty base message, since all text comes from GetParseMessage.
        /// </summary>
        public OZParseException(Token currentToken, int[][] expectedTokenSequences, string[] tokenImage) : base("")
        {
            specialConstructor = true;
            this.currentToken = currentToken;
            this.expectedTokenSequences = expectedTokenSequences;
            this.tokenImage = tokenImage;
        }

        public string GetParseMessage()
        {
            if (hasCustomMessage)
                return customMessage;

            if (!specialConstructor)
                return base.Message;

            // Each expected sequence becomes one indented line of token images separated by
            // spaces, ending in ... when the sequence's last entry is not 0. For example,
            // sequences {3} and {4, 5} with images a to f give "d ..." and "e f ..." on separate
            // lines, and maxSize becomes 2.
            string expected = "";
            int maxSize = 0;
            for (int i = 0; i < expectedTokenSequences.Length; i++)
            {
                if (maxSize < expectedTokenSequences[i].Length)
                    maxSize = expectedTokenSequences[i].Length;

                for (int j = 0; j < expectedTokenSequences[i].Length; j++)
                    expected = expected + tokenImage[expectedTokenSequences[i][j]] + " ";

                if (expectedTokenSequences[i][expectedTokenSequences[i].Length - 1] != 0)
                    expected += "...";

                expected = expected + eol + "    ";
            }

            string retval = "Encountered \"";
            // Starts at the token linked from currentToken through xXcQ and prints up to maxSize
            // tokens. It stops early, printing tokenImage[0], at a token whose xsVQ is 0.
            Token tok = currentToken.xXcQ;
            for (int i = 0; i < maxSize; i++)
            {
                if (i != 0)
                    retval += " ";

                if (tok.xsVQ == 0)
                {
                    retval += tokenImage[0];
                    break;
                }
                retval += AddEscapes(tok.xuVQ);
                tok = tok.xXcQ;
            }

            // The position printed is xoVQ and xpVQ of that first token, labelled as line and
            // column.
            retval = string.Concat(retval, "\" at line ", currentToken.xXcQ.xoVQ,
                                   ", column ", currentToken.xXcQ.xpVQ);
            retval = retval + "." + eol;

            // The heading is singular only when exactly one sequence was expected.
            if (expectedTokenSequences.Length == 1)
                retval = retval + "Was expecting:" + eol + "    ";
            else
                retval = retval + "Was expecting one of:" + eol + "    ";

            retval += expected;
            return retval;
        }

        protected string AddEscapes(string str)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                switch (str[i])
                {
                case '\0':
                    continue;
                case '\b':
                    sb.Append("\\b");
                    continue;
                case '\t':
                    sb.Append("\\t");
                    continue;
                case '\n':
                    sb.Append("\\n");
                    continue;
                case '\f':
                    sb.Append("\\f");
                    continue;
                case '\r':
                    sb.Append("\\r");
                    continue;
                case '"':
                    sb.Append("\\\"");
                    continue;
                case '\'':
                    sb.Append("\\'");
                    continue;
                case '\\':
                    sb.Append("\\\\");
                    continue;
                }

                char ch = str[i];
                if (ch < ' ' || ch > '~')
                {
                    string hex = "0000" + ((int) ch).ToString("x");
                    sb.Append("\\u" + hex.Substring(hex.Length - 4));
                }
                else
                {
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }

        /// <summary>The parse message (with line and column for the generated form), filtered by the security level.</summary>
        public override string Message
        {
            get { return oz.framework.policy.SecureLevelFactory.GetSecureMessage(GetParseMessage()); }
        }

        public override string ToString()
        {
            StringWriter sw = new StringWriter();
            sw.WriteLine(GetType().FullName + ": " + GetParseMessage());
            sw.Write(StackTrace);
            return sw.ToString();
        }
    }
}
