/*
 * Reads script text one token at a time. X9rq skips blanks and comments and records where the
 * token starts. It then picks a branch by the first character: identifier or keyword, number,
 * quoted string, #...# reference, or operator. Every branch consumes characters through Advance,
 * the only step that moves the offset, so line and column stay in step with it. Each token's text
 * is the exact source slice, quotes and # marks included, and a lexical error throws
 * ScriptLexicalException with the token's start line, column and offset.
 */
using System;
using System.Text;
using oz.script;

/// <summary>
/// Token manager (lexer) of the OZ-script parser ScriptParser. Kinds are those of zujZ. White space and
/// // or /* */ comments are skipped. Literals: integers (decimal or 0x hex), doubles (with '.' or
/// an exponent), "strings" with backslash escapes kept as written (StringConstNode decodes them),
/// and #dataset.field# references.
/// </summary>
internal sealed class zvjZ
{
	private string m_text;
	private int m_pos;
	private int m_line;
	private int m_column;

	public zvjZ(SimpleCharStream _stream)
	{
		ReInit(_stream);
	}

	public void ReInit(SimpleCharStream _stream)
	{
		// A null text becomes empty, so the first X9rq call already returns the end token.
		m_text = _stream.Text ?? string.Empty;
		m_pos = 0;
		m_line = _stream.StartLine;
		m_column = _stream.StartColumn;
	}

	/// <summary>
	/// Past the end this gives '\0', so lookahead tests need no bounds check; for example, Peek(1)
	/// on the last character is never a digit.
	/// </summary>
	private char Peek(int _ahead)
	{
		int i = m_pos + _ahead;
		return i < m_text.Length ? m_text[i] : '\0';
	}

	/// <summary>
	/// Needs m_pos below the text length. Only '\n' starts a new line with column 1; '\r' counts as
	/// an ordinary column.
	/// </summary>
	private void Advance()
	{
		if (m_text[m_pos] == '\n')
		{
			m_line++;
			m_column = 1;
		}
		else
		{
			m_column++;
		}
		m_pos++;
	}

	private void SkipBlanks()
	{
		while (m_pos < m_text.Length)
		{
			char c = m_text[m_pos];
			if (c == ' ' || c == '\t' || c == '\n' || c == '\r' || c == '\f')
			{
				Advance();
			}
			else if (c == '/' && Peek(1) == '/')
			{
				// A line comment stops before its '\n', which the outer loop then skips as a
				// blank.
				while (m_pos < m_text.Length && m_text[m_pos] != '\n')
					Advance();
			}
			else if (c == '/' && Peek(1) == '*')
			{
				// Saved so that an unclosed block comment is reported where it began, not at the
				// end of the text.
				int line = m_line, column = m_column;
				Advance();
				Advance();
				while (m_pos < m_text.Length && !(m_text[m_pos] == '*' && Peek(1) == '/'))
					Advance();
				if (m_pos >= m_text.Length)
					throw new ScriptLexicalException(true, line, column, "/*", '\0', ScriptLexicalException.LEXICAL_ERROR, m_pos);
				Advance();
				Advance();
			}
			else
			{
				break;
			}
		}
	}

	private static bool IsIdStart(char c)
	{
		return char.IsLetter(c) || c == '_' || c == '$';
	}

	private static bool IsIdPart(char c)
	{
		return char.IsLetterOrDigit(c) || c == '_' || c == '$';
	}

	/// <summary>
	/// Returns the next token; at the end of the text a token of kind 0, again on every call.
	/// </summary>
	public ScriptToken X9rq()
	{
		SkipBlanks();
		ScriptToken t = new ScriptToken();
		t.xoVQ = m_line;
		t.xpVQ = m_column;
		t.Position = m_pos;
		int start = m_pos;
		if (m_pos >= m_text.Length)
		{
			t.xsVQ = zujZ.EOF;
			t.xuVQ = string.Empty;
			t.EndLine = m_line;
			t.xBQ = m_column;
			return t;
		}
		char c = m_text[m_pos];
		if (IsIdStart(c))
		{
			while (m_pos < m_text.Length && IsIdPart(m_text[m_pos]))
				Advance();
			t.xuVQ = m_text.Substring(start, m_pos - start);
			// The lookup lowercases the word, so "IF" and "if" give the same keyword kind, while
			// the token text keeps the case as written.
			object kw = zujZ.Keywords[t.xuVQ.ToLowerInvariant()];
			t.xsVQ = kw == null ? zujZ.IDENTIFIER : (int)kw;
		}
		else if (char.IsDigit(c) || (c == '.' && char.IsDigit(Peek(1))))
		{
			t.xsVQ = ReadNumber();
			t.xuVQ = m_text.Substring(start, m_pos - start);
		}
		else if (c == '"')
		{
			Advance();
			while (m_pos < m_text.Length && m_text[m_pos] != '"' && m_text[m_pos] != '\n')
			{
				// A backslash makes the next character part of the string, so \" does not close
				// it. A string broken by a newline throws, with the end-of-text flag false.
				if (m_text[m_pos] == '\\' && m_pos + 1 < m_text.Length)
					Advance();
				Advance();
			}
			if (m_pos >= m_text.Length || m_text[m_pos] != '"')
				throw new ScriptLexicalException(m_pos >= m_text.Length, t.xoVQ, t.xpVQ, m_text.Substring(start, m_pos - start), Peek(0), ScriptLexicalException.LEXICAL_ERROR, start);
			Advance();
			t.xsVQ = zujZ.STRING_LITERAL;
			t.xuVQ = m_text.Substring(start, m_pos - start);
		}
		else if (c == '#')
		{
			Advance();
			while (m_pos < m_text.Length && m_text[m_pos] != '#' && m_text[m_pos] != '\n')
				Advance();
			if (m_pos >= m_text.Length || m_text[m_pos] != '#')
				throw new ScriptLexicalException(m_pos >= m_text.Length, t.xoVQ, t.xpVQ, m_text.Substring(start, m_pos - start), Peek(0), ScriptLexicalException.LEXICAL_ERROR, start);
			Advance();
			t.xsVQ = zujZ.FIELD_REFERENCE;
			t.xuVQ = m_text.Substring(start, m_pos - start);
		}
		else
		{
			t.xsVQ = ReadOperator();
			if (t.xsVQ < 0)
				throw new ScriptLexicalException(false, t.xoVQ, t.xpVQ, string.Empty, c, ScriptLexicalException.LEXICAL_ERROR, start);
			t.xuVQ = m_text.Substring(start, m_pos - start);
		}
		t.EndLine = m_line;
		// The end column is that of the last character. For example, "ab" starting at column 1
		// leaves m_column at 3 and stores 2. The end token above keeps m_column unchanged.
		t.xBQ = m_column - 1;
		return t;
	}

	private int ReadNumber()
	{
		// "0x" counts as hex only when a hex digit follows. Otherwise only "0" is read here, and
		// "x..." is lexed next as an identifier.
		if (m_text[m_pos] == '0' && (Peek(1) == 'x' || Peek(1) == 'X') && Uri.IsHexDigit(Peek(2)))
		{
			Advance();
			Advance();
			while (m_pos < m_text.Length && Uri.IsHexDigit(m_text[m_pos]))
				Advance();
			return zujZ.INTEGER_LITERAL;
		}
		bool real = false;
		while (m_pos < m_text.Length && char.IsDigit(m_text[m_pos]))
			Advance();
		if (Peek(0) == '.' && char.IsDigit(Peek(1)))
		{
			real = true;
			Advance();
			while (m_pos < m_text.Length && char.IsDigit(m_text[m_pos]))
				Advance();
		}
		// The exponent is taken only when digits follow, optionally after a sign. "1e-3" is a
		// float, but "2e" gives the integer "2" followed by the identifier "e".
		if ((Peek(0) == 'e' || Peek(0) == 'E') && (char.IsDigit(Peek(1)) || ((Peek(1) == '+' || Peek(1) == '-') && char.IsDigit(Peek(2)))))
		{
			real = true;
			Advance();
			if (Peek(0) == '+' || Peek(0) == '-')
				Advance();
			while (m_pos < m_text.Length && char.IsDigit(m_text[m_pos]))
				Advance();
		}
		return real ? zujZ.FLOATING_POINT_LITERAL : zujZ.INTEGER_LITERAL;
	}

	/// <summary>
	/// Two-character operators come first so that "==" wins over "=". s_operatorKinds must stay
	/// index-for-index with this array.
	/// </summary>
	private static readonly string[] s_operators = new string[] {
		"::", "&&", "||", "==", "!=", "<=", ">=",
		";", ",", "(", ")", ":", "{", "}", "=", "+", "-", "*", "/", "%", "!", "&", "|", "^", "~", "<", ">" };
	private static readonly int[] s_operatorKinds = new int[] {
		17, 109, 110, 116, 117, 120, 121,
		13, 14, 15, 16, 18, 19, 20, 103, 104, 105, 106, 107, 108, 111, 112, 113, 114, 115, 118, 119 };

	private int ReadOperator()
	{
		for (int i = 0; i < s_operators.Length; i++)
		{
			string op = s_operators[i];
			if (string.CompareOrdinal(m_text, m_pos, op, 0, op.Length) == 0)
			{
				for (int j = 0; j < op.Length; j++)
					Advance();
				return s_operatorKinds[i];
			}
		}
		// No match returns -1, which X9rq turns into a lexical error on that character.
		return -1;
	}
}
