/*
 * Lexical error raised while scanning script. The positional constructor builds its message
 * through LexicalError, which also stores it in the static LastMessage, while the
 * message-and-reason constructor sets neither a position nor LastMessage.
 */
using System.Text;

namespace oz.script
{
	internal class ScriptLexicalException : ScriptExceptionBase
	{
		public const int INVALID_LEXICAL_STATE = 2;
		public const int LEXICAL_ERROR = 0;
		public const int LOOP_DETECTED = 3;
		public const int STATIC_LEXER_ERROR = 1;
		public static string LastMessage;
		public int ErrorLine;				
		public int ErrorColumn;
		public int Position;
		protected int m_reason;
		protected static string AddEscapes(string _str)
		{
			StringBuilder _sb = new StringBuilder();
			char _ch;

			for( int i = 0; i < _str.Length; i++ )
			{
				switch( _str[i] )
				{
					case '\0' : 
						continue;
					case '\b':
						_sb.Append("\\b");
						continue;
					case '\t':
						_sb.Append("\\t");
						continue;
					case '\n':
						_sb.Append("\\n");
						continue;
					case '\f':
						_sb.Append("\\f");
						continue;
					case '\r':
						_sb.Append("\\r");
						continue;
					case '\"':
						_sb.Append("\\\"");
						continue;
					case '\'':
						_sb.Append("\\\'");
						continue;
					case '\\':
						_sb.Append("\\\\");
						continue;
					default:
						if( (_ch = _str[i]) < 0x20 || _ch > 0x7e )
						{
							// Zeros are prefixed and the last four digits are kept, so 0x9 becomes
							// 00009 and then 0009.
							string s = "0000" + ((int)_ch).ToString("x");
							_sb.Append("\\u" + s.Substring(s.Length - 4, 4));
						}
						else
						{
							_sb.Append(_ch);
						}
						continue;
				}
			}
			return _sb.ToString();
		}

		protected static string LexicalError(bool _EOFSeen, int _errorLine, int _errorColumn, string _errorAfter, char _curChar)
		{
			LastMessage = "Lexical error at line " +
				_errorLine + ", column " +
				_errorColumn + ".  Encountered: " +
				(!_EOFSeen ? "\"" + AddEscapes(_curChar+ "") + "\" (" + (int)_curChar + "), " : "<EOF> ") +
				"after : \"" + AddEscapes(_errorAfter) + "\"";
				return LastMessage;
		}

		public        ScriptLexicalException(bool _EOFSeen,
			int _errorLine, int _errorColumn,
			string _errorAfter, char _curChar,
			int _reason,
			int _pose): base(LexicalError(_EOFSeen,
				_errorLine, _errorColumn, _errorAfter, _curChar))
		{
			this.ErrorLine = _errorLine; 
			this.ErrorColumn = _errorColumn; 
			this.Position = _pose; 
			this.m_reason= _reason;
		}
		public ScriptLexicalException(string _message, int _reason): base(_message)
		{
			this.m_reason = _reason;
		}
	}
}
