namespace oz.framework.cp.io
{
	using System.Collections;
	using System.IO;
	using System.Text;

	/// <summary>
	/// Splits CSV text into rows and columns. With quote processing on, a value in double quotes may
	/// hold column and row delimiters, and a doubled quote inside it stands for one quote.
	/// </summary>
	internal sealed class QuoteProcessTokenizer
	{
		private const char Quote = '"';

		private readonly TextReader m_reader;
		private bool m_quoteProcess;
		private string m_tokenCol = ",";
		// Null means a row ends at CR, LF or CRLF.
		private string m_tokenRow;

		public QuoteProcessTokenizer(TextReader reader)
		{
			m_reader = reader;
		}

		public void SetQuoteProcess(bool quoteProcess)
		{
			m_quoteProcess = quoteProcess;
		}

		public void SetTokenCol(string tokenCol)
		{
			m_tokenCol = string.IsNullOrEmpty(tokenCol) ? "," : tokenCol;
		}

		public void SetTokenRow(string tokenRow)
		{
			m_tokenRow = string.IsNullOrEmpty(tokenRow) ? null : tokenRow;
		}

		/// <summary>
		/// Clears result and fills it with the values of the next row. Returns false at end of data
		/// (result is then empty). An empty line gives one empty value.
		/// </summary>
		public bool ReadString(ArrayList result)
		{
			result.Clear();
			if (m_reader.Peek() == -1)
			{
				return false;
			}

			StringBuilder value = new StringBuilder();
			bool inQuote = false;
			bool wasQuoted = false;
			while (true)
			{
				int c = m_reader.Read();
				if (c == -1)
				{
					break;
				}
				char ch = (char)c;

				if (inQuote)
				{
					if (ch == Quote)
					{
						// A doubled quote is a literal quote; a single one closes the value.
						if (m_reader.Peek() == Quote)
						{
							m_reader.Read();
							value.Append(Quote);
						}
						else
						{
							inQuote = false;
						}
					}
					else
					{
						value.Append(ch);
					}
					continue;
				}

				if (m_quoteProcess && ch == Quote && value.Length == 0 && !wasQuoted)
				{
					inQuote = true;
					wasQuoted = true;
					continue;
				}

				if (matches(ch, m_tokenCol))
				{
					result.Add(value.ToString());
					value.Length = 0;
					wasQuoted = false;
					continue;
				}

				if (isRowEnd(ch))
				{
					break;
				}
				value.Append(ch);
			}
			result.Add(value.ToString());
			return true;
		}

		/// <summary>
		/// ch is the first character of token; the rest is consumed only when it all follows.
		/// </summary>
		private bool matches(char ch, string token)
		{
			if (ch != token[0])
			{
				return false;
			}
			for (int i = 1; i < token.Length; i++)
			{
				if (m_reader.Peek() != token[i])
				{
					// One character of lookahead: a delimiter of three or more characters that matches
					// only partly drops the characters already matched.
					return false;
				}
				m_reader.Read();
			}
			return true;
		}

		private bool isRowEnd(char ch)
		{
			if (m_tokenRow != null)
			{
				return matches(ch, m_tokenRow);
			}
			if (ch == '\r')
			{
				if (m_reader.Peek() == '\n')
				{
					m_reader.Read();
				}
				return true;
			}
			return ch == '\n';
		}
	}
}
