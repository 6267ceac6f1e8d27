using System.Collections;
using System.Text;

namespace oz.script
{
	/// <summary>
	/// Checks the structure of one report script component before it is stored: string literals
	/// and block comments must be closed (else ScriptLexicalException) and brackets must pair up
	/// (else ScriptParseException). With m_bCheckDup, a component name may be loaded only once
	/// into m_loadedScriptComponents.
	/// </summary>
	internal class ScriptSyntaxChecker
	{
		/// <summary>Options of one check; FrameworkRequestScript sets them per component.</summary>
		internal class Options
		{
			internal Hashtable m_loadedScriptComponents;
			internal string[] m_arrIgnoredScannedFunctions;
			internal bool m_bLoadFieldsOnly;
			internal bool m_bLoadedComponent;
			internal bool m_bCheckDup;
			internal bool m_bIgnoredUsingFunction;
			internal bool m_bForDebug;
			internal bool m_bIgnoredParam;
		}

		internal Options m_options = new Options();
		private readonly object m_dataModule;
		private readonly object m_dataSet;
		private readonly string m_componentName;
		private readonly string m_code;

		/// <param name="_dataModule">data module of the script, or null for a report script</param>
		/// <param name="_dataSet">current data set, or null</param>
		/// <param name="_componentName">component the script belongs to</param>
		/// <param name="_code">script text</param>
		internal ScriptSyntaxChecker(object _dataModule, object _dataSet, string _componentName, string _code)
		{
			m_dataModule = _dataModule;
			m_dataSet = _dataSet;
			m_componentName = _componentName;
			m_code = _code == null ? string.Empty : _code;
		}

		/// <summary>Runs the check; returns normally when the script is well formed.</summary>
		internal void Check()
		{
			if (m_options.m_bCheckDup && m_options.m_loadedScriptComponents != null && m_componentName != null)
			{
				if (m_options.m_loadedScriptComponents.ContainsKey(m_componentName))
				{
					throw new ScriptParseException("Component '" + m_componentName + "' is loaded twice", newToken(1, 1, 0, m_componentName));
				}
				m_options.m_loadedScriptComponents[m_componentName] = m_code;
			}
			Stack open = new Stack();
			int line = 1;
			int column = 1;
			int i = 0;
			while (i < m_code.Length)
			{
				char ch = m_code[i];
				if (ch == '/' && i + 1 < m_code.Length && m_code[i + 1] == '/')
				{
					// Line comment: skip to the end of the line.
					while (i < m_code.Length && m_code[i] != '\n')
					{
						i++;
						column++;
					}
					continue;
				}
				if (ch == '/' && i + 1 < m_code.Length && m_code[i + 1] == '*')
				{
					int startLine = line, startColumn = column, start = i;
					i += 2;
					column += 2;
					while (i + 1 < m_code.Length && !(m_code[i] == '*' && m_code[i + 1] == '/'))
					{
						advance(m_code[i], ref line, ref column);
						i++;
					}
					if (i + 1 >= m_code.Length)
					{
						throw new ScriptLexicalException(true, startLine, startColumn, m_code.Substring(start), '\0', ScriptLexicalException.LEXICAL_ERROR, start);
					}
					i += 2;
					column += 2;
					continue;
				}
				if (ch == '"' || ch == '\'')
				{
					int startLine = line, startColumn = column, start = i;
					i++;
					column++;
					while (i < m_code.Length && m_code[i] != ch && m_code[i] != '\n')
					{
						if (m_code[i] == '\\' && i + 1 < m_code.Length)
						{
							i++;
							column++;
						}
						i++;
						column++;
					}
					if (i >= m_code.Length || m_code[i] != ch)
					{
						bool eof = i >= m_code.Length;
						throw new ScriptLexicalException(eof, startLine, startColumn, m_code.Substring(start, i - start), eof ? '\0' : m_code[i], ScriptLexicalException.LEXICAL_ERROR, start);
					}
					i++;
					column++;
					continue;
				}
				if (ch == '(' || ch == '[' || ch == '{')
				{
					open.Push(newToken(line, column, i, ch.ToString()));
				}
				else if (ch == ')' || ch == ']' || ch == '}')
				{
					Token here = newToken(line, column, i, ch.ToString());
					if (open.Count == 0)
					{
						throw new ScriptParseException("Unexpected '" + ch + "'", here);
					}
					Token opened = (Token)open.Pop();
					if (opened.Image != pairOf(ch))
					{
						throw new ScriptParseException("'" + ch + "' does not close '" + opened.Image + "' of line " + opened.BeginLine + ", column " + opened.BeginColumn, here);
					}
				}
				advance(ch, ref line, ref column);
				i++;
			}
			if (open.Count > 0)
			{
				Token opened = (Token)open.Pop();
				throw new ScriptParseException("'" + opened.Image + "' is not closed", opened);
			}
		}

		private static void advance(char _ch, ref int _line, ref int _column)
		{
			if (_ch == '\n')
			{
				_line++;
				_column = 1;
			}
			else
			{
				_column++;
			}
		}

		private static string pairOf(char _close)
		{
			return _close == ')' ? "(" : _close == ']' ? "[" : "{";
		}

		private static Token newToken(int _line, int _column, int _position, string _image)
		{
			Token token = new Token();
			token.BeginLine = token.EndLine = _line;
			token.BeginColumn = token.EndColumn = _column;
			token.Position = _position;
			token.Image = _image;
			return token;
		}
	}
}
