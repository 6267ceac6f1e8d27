/*
 * Turns the text of an in-memory SELECT into tokens that the parser reads one at a time. nextToken
 * does all the scanning and leaves its result in token and type. GetString, AssertToken, Name and
 * GetValue each call it, and the Was* and Type properties then describe that same last token until
 * the next read. Restore must come right after a read. Whitespace and comments are skipped, and
 * the constructor consumes a leading SELECT keyword.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using oz.sql;
using oz.framework.db;

namespace oz.sql.query
{
	/// <summary>
	/// Splits the text of an in-memory SELECT into tokens for SelectFilter. Names keep their case;
	/// keywords are recognised ignoring case. Restore pushes the last token back once, so the next
	/// GetString returns it again.
	/// </summary>
	internal class SelectTokenizer
	{
		/// <summary>
		/// Type of the empty token given at the end of the text, and the state before the first
		/// read.
		/// </summary>
		private const int NoType = 0;

		/// <summary>
		/// The table is case-insensitive, so select and SELECT both count as keywords. It is shared
		/// by every instance and filled once by the static constructor.
		/// </summary>
		private static IDictionary keywords;

		private string command;
		private int length;
		private int index;
		private int tokenStart;
		/// <summary>
		/// Position just past the current token. Restore puts the scan back here, so the text after
		/// a repeated token is read correctly.
		/// </summary>
		private int nextTokenIndex;
		/// <summary>
		/// Set by Restore; the next nextToken clears it and returns the unchanged token.
		/// </summary>
		private bool wait;

		private string token = String.Empty;
		private int type = NoType;
		private string longNameFirst;
		private string longNameLast;

		static SelectTokenizer()
		{
			keywords = CollectionsUtil.CreateCaseInsensitiveHashtable();
			string[] words = {
				"AND", "ALL", "AS", "AVG", "BETWEEN", "BY", "CAST", "CONCAT", "COUNT", "DISTINCT",
				"FALSE", "FROM", "GROUP", "HAVING", "IN", "INNER", "IS", "JOIN", "LEFT", "LIKE",
				"LIMIT", "MAX", "MIN", "NOT", "NULL", "ON", "OR", "ORDER", "OUTER", "RIGHT",
				"SELECT", "SUM", "TOP", "TRUE", "UNION", "WHERE" };
			foreach (string word in words)
			{
				keywords[word] = word;
			}
		}

		internal SelectTokenizer(string query)
		{
			command = query == null ? String.Empty : query;
			length = command.Length;
			index = 0;
			// The merge set's text is a whole SELECT; the parser starts at the select list.
			nextToken();
			// Only an unquoted leading SELECT is skipped; any other first token is rescanned from
			// position 0. A first character the tokenizer cannot read already throws DataException
			// here.
			if (String.Compare(token, "SELECT", true) != 0 || type != (int)TokenType.Name)
			{
				index = 0;
			}
			// The skipped token is cleared so that the Was* properties report nothing before the
			// first real read.
			token = String.Empty;
			type = NoType;
		}

		/// <summary>
		/// Pushes the current token back: the next GetString returns it again.
		/// </summary>
		internal void Restore()
		{
			// Calling this twice without a read in between acts like calling it once, since it
			// only sets a flag.
			wait = true;
		}

		/// <summary>
		/// Next token text; an empty string at the end of the text.
		/// </summary>
		internal string GetString()
		{
			nextToken();
			return token;
		}

		/// <summary>
		/// Reads the next token, which must be match (ignoring case).
		/// </summary>
		internal void AssertToken(string match)
		{
			nextToken();
			if (String.Compare(token, match, true) != 0)
			{
				throw new System.Data.DataException("Unexpected token; " + token + ", expected " + match);
			}
		}

		/// <summary>
		/// Reads the next token, which must be a name (not a keyword).
		/// </summary>
		internal string Name
		{
			get
			{
				nextToken();
				// Throws DataException for a keyword, a dotted name, a value or the end of the
				// text; the token has been consumed either way.
				if (!WasName)
				{
					throw new System.Data.DataException("Unexpected token; " + token);
				}
				return token;
			}
		}

		internal bool WasQuotedIdentifier
		{
			get { return type == (int)TokenType.QuotedIdentifier; }
		}

		internal bool WasLongName
		{
			get { return type == (int)TokenType.LongName; }
		}

		internal bool WasName
		{
			get
			{
				if (type == (int)TokenType.QuotedIdentifier)
					return true;
				if (type != (int)TokenType.Name)
					return false;
				// A quoted identifier is a name even when its text is a keyword, so [FROM] passes.
				// A plain name counts only when it is not a keyword.
				return !keywords.Contains(token);
			}
		}

		internal bool WasValue
		{
			get
			{
				switch (type)
				{
					case (int)TokenType.String:
					case (int)TokenType.Number:
					case (int)TokenType.Long:
					case (int)TokenType.Float:
					case (int)TokenType.Decimal:
						return true;
				}
				if (type != (int)TokenType.Name)
					return false;
				// NULL, TRUE and FALSE are scanned as names and only become values here.
				return String.Compare(token, "NULL", true) == 0
					|| String.Compare(token, "TRUE", true) == 0
					|| String.Compare(token, "FALSE", true) == 0;
			}
		}

		/// <summary>
		/// "a" of a dotted name "a.b".
		/// </summary>
		internal string FirstLongName
		{
			get { return longNameFirst; }
		}

		/// <summary>
		/// "b" of a dotted name "a.b".
		/// </summary>
		internal string LastLongName
		{
			get { return longNameLast; }
		}

		/// <summary>
		/// Data type of the last value token.
		/// </summary>
		internal DataType Type
		{
			get
			{
				switch (type)
				{
					case (int)TokenType.String:
						return DataType.VARCHAR;
					case (int)TokenType.Number:
						return DataType.INTEGER;
					case (int)TokenType.Long:
						return DataType.BIGINT;
					case (int)TokenType.Float:
						return DataType.DOUBLE;
					case (int)TokenType.Decimal:
						return DataType.DECIMAL;
				}
				if (String.Compare(token, "TRUE", true) == 0 || String.Compare(token, "FALSE", true) == 0)
					return DataType.BIT;
				return DataType.NULL;
			}
		}

		/// <summary>
		/// Value of the last value token: string, int, long, double, decimal, bool or null (NULL).
		/// </summary>
		internal object GetValue()
		{
			if (!WasValue)
			{
				throw new System.Data.DataException("Unexpected token; " + token);
			}
			switch (type)
			{
				case (int)TokenType.String:
					return token;
				case (int)TokenType.Number:
					return Int32.Parse(token, CultureInfo.InvariantCulture);
				case (int)TokenType.Long:
					return Int64.Parse(token, CultureInfo.InvariantCulture);
				case (int)TokenType.Float:
					return Double.Parse(token, NumberStyles.Float, CultureInfo.InvariantCulture);
				case (int)TokenType.Decimal:
					return Decimal.Parse(token, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			if (String.Compare(token, "TRUE", true) == 0)
				return true;
			if (String.Compare(token, "FALSE", true) == 0)
				return false;
			return null;
		}

		private void nextToken()
		{
			// On the Restore path, index jumps back to just past the token, and token, type and
			// the dotted-name parts stay as they were.
			if (wait)
			{
				wait = false;
				index = nextTokenIndex;
				return;
			}

			while (index < length && Char.IsWhiteSpace(command[index]))
			{
				index++;
			}

			token = String.Empty;
			tokenStart = index;

			if (index >= length)
			{
				type = NoType;
				nextTokenIndex = index;
				return;
			}

			char c = command[index];
			bool point = false, digit = false, exp = false, afterExp = false;
			char first = '\0';

			if (Char.IsLetter(c) || c == '_' || c == '$')
			{
				type = (int)TokenType.Name;
			}
			else if (Char.IsDigit(c))
			{
				type = (int)TokenType.Number;
				digit = true;
			}
			else
			{
				switch (c)
				{
					case '(':
					case ')':
					case ',':
					case '*':
					case '=':
					case ';':
					case '+':
					case '%':
					case '?':
						// Each of these characters is a complete token at once, so == comes out as
						// two = tokens.
						type = (int)TokenType.Special;
						index++;
						token = c.ToString();
						nextTokenIndex = index;
						return;

					case '"':
					case '[':
						type = (int)TokenType.QuotedIdentifier;
						index++;
						// A [ closes with ] and a double quote closes with itself; the quotes are
						// dropped from the token. A dot right after the closing quote makes a
						// dotted name, e.g. [my table].col.
						token = readQuoted(c == '[' ? ']' : '"');
						if (index < length && command[index] == '.')
						{
							readLongName(token);
						}
						nextTokenIndex = index;
						return;

					case '\'':
						type = (int)TokenType.String;
						index++;
						// A string literal keeps only its inner text: 'it''s' gives it's.
						token = readQuoted('\'');
						nextTokenIndex = index;
						return;

					case '!':
					case '<':
					case '>':
					case '|':
					case '/':
					case '-':
						first = c;
						type = (int)TokenType.Special;
						break;

					case '.':
						// A leading dot starts a number such as .5; with no digit after it, the
						// dot is returned alone.
						type = (int)TokenType.Decimal;
						point = true;
						break;

					default:
						throw new System.Data.DataException("Unexpected token; " + c);
				}
			}

			int start = index++;
			while (true)
			{
				bool end = index >= length;
				c = end ? ' ' : command[index];

				switch (type)
				{
					case (int)TokenType.Name:
						if (!end && (Char.IsLetterOrDigit(c) || c == '_' || c == '$'))
							break;
						token = command.Substring(start, index - start);
						if (!end && c == '.')
						{
							readLongName(token);
						}
						nextTokenIndex = index;
						return;

					case (int)TokenType.RemarkLine:
						if (end)
						{
							type = NoType;
							token = String.Empty;
							nextTokenIndex = index;
							return;
						}
						if (c == '\r' || c == '\n')
						{
							// A line comment ends at the line break, and scanning restarts there,
							// so the read returns the token after the comment.
							nextToken();
							return;
						}
						break;

					case (int)TokenType.Remark:
						if (end)
						{
							type = NoType;
							token = String.Empty;
							nextTokenIndex = index;
							return;
						}
						if (c == '*' && index + 1 < length && command[index + 1] == '/')
						{
							index += 2;
							nextToken();
							return;
						}
						break;

					case (int)TokenType.Special:
						if (c == '-' && first == '-' && index == start + 1)
						{
							type = (int)TokenType.RemarkLine;
							break;
						}
						if (c == '*' && first == '/' && index == start + 1)
						{
							type = (int)TokenType.Remark;
							break;
						}
						// A second >, = or | joins a first !, <, > or |, giving tokens such as <>,
						// <=, >=, != and ||. After / or - the first character stands alone.
						if (!end && (c == '>' || c == '=' || c == '|') && index == start + 1 && first != '/' && first != '-')
							break;
						token = command.Substring(start, index - start);
						nextTokenIndex = index;
						return;

					case (int)TokenType.Number:
					case (int)TokenType.Float:
					case (int)TokenType.Decimal:
						if (!end && Char.IsDigit(c))
						{
							digit = true;
							afterExp = false;
						}
						else if (!end && c == '.')
						{
							if (point)
								throw new System.Data.DataException("Unexpected token; " + c);
							type = (int)TokenType.Decimal;
							point = true;
						}
						else if (!end && (c == 'E' || c == 'e'))
						{
							if (exp)
								throw new System.Data.DataException("Unexpected token; " + c);
							// An exponent makes the token a double, so 1e3 and 1.5E-2 are Float.
							type = (int)TokenType.Float;
							afterExp = true;
							point = true;
							exp = true;
						}
						else if (!end && (c == '-' || c == '+') && afterExp)
						{
							afterExp = false;
						}
						else
						{
							if (!digit)
							{
								// With no digit seen, a lone dot becomes the special token ".";
								// anything longer, such as .e, throws.
								if (point && start == index - 1)
								{
									token = ".";
									type = (int)TokenType.Special;
									nextTokenIndex = index;
									return;
								}
								throw new System.Data.DataException("Unexpected token; " + c);
							}
							token = command.Substring(start, index - start);
							// Integer text is widened by size: 123 stays Number, 3000000000
							// becomes Long, and text too large for a long becomes Decimal.
							if (type == (int)TokenType.Number)
							{
								long l;
								if (Int64.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)
									&& (l > Int32.MaxValue || l < Int32.MinValue))
									type = (int)TokenType.Long;
								else if (!Int64.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
									type = (int)TokenType.Decimal;
							}
							nextTokenIndex = index;
							return;
						}
						break;
				}
				index++;
			}
		}

		/// <summary>
		/// Reads a dotted name whose first part is already read; the index is on the dot.
		/// </summary>
		private void readLongName(string firstPart)
		{
			// Steps past the dot. For t.* the result is first t and last *, and the * is taken
			// directly instead of as a special token.
			index++;
			string savedFirst = firstPart;
			if (index < length && command[index] == '*')
			{
				index++;
				longNameFirst = savedFirst;
				longNameLast = "*";
			}
			else
			{
				// The part after the dot is scanned as a full token, so a.b.c nests and gives
				// first a and last b.c. The fields are set only after this call, because in the
				// nested case the call overwrites them.
				nextToken();
				longNameFirst = savedFirst;
				longNameLast = token;
			}
			type = (int)TokenType.LongName;
			// Type LongName makes WasLongName true and WasName false.
			token = longNameFirst + "." + longNameLast;
		}

		/// <summary>
		/// Text up to the closing quote; a doubled quote stands for one quote character.
		/// </summary>
		private string readQuoted(char quote)
		{
			StringBuilder buff = new StringBuilder();
			while (true)
			{
				if (index >= length)
				{
					throw new System.Data.DataException("Unexpected end of command; missing " + quote);
				}
				char c = command[index++];
				if (c == quote)
				{
					// A doubled closing character stands for one literal character, so ]] inside
					// brackets gives ].
					if (index < length && command[index] == quote)
					{
						buff.Append(quote);
						index++;
						continue;
					}
					break;
				}
				buff.Append(c);
			}
			return buff.ToString();
		}
	}
}
