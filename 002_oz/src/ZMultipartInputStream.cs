using System;
using System.IO;
using System.Text;

/// <summary>
/// Reads a multipart body (RFC 2046) part by part, after the pattern of commons-fileupload's
/// MultipartStream: SkipPreamble, then for each part ReadHeaders and ReadBodyData, then
/// ReadBoundary to learn whether another part follows. The boundary is given without the leading
/// "--".
/// </summary>
internal class ZMultipartInputStream
{
	private static readonly byte[] HeaderSeparator = { 13, 10, 13, 10 };

	private Stream m_input;
	private byte[] m_data;
	private int m_pos;
	// "\r\n--" + boundary; the first boundary may also start the body without the CRLF.
	private byte[] m_delimiter;

	internal ZMultipartInputStream(Stream input, byte[] boundary)
	{
		if (boundary == null || boundary.Length == 0)
			throw new ArgumentException("boundary");
		m_input = input;
		m_delimiter = new byte[boundary.Length + 4];
		m_delimiter[0] = 13;
		m_delimiter[1] = 10;
		m_delimiter[2] = (byte)'-';
		m_delimiter[3] = (byte)'-';
		Array.Copy(boundary, 0, m_delimiter, 4, boundary.Length);
	}

	private void load()
	{
		if (m_data != null)
			return;
		MemoryStream ms = new MemoryStream();
		byte[] buf = new byte[8192];
		int n;
		while ((n = m_input.Read(buf, 0, buf.Length)) > 0)
			ms.Write(buf, 0, n);
		// A leading CRLF lets a body that opens with "--boundary" match the full delimiter.
		m_data = new byte[ms.Length + 2];
		m_data[0] = 13;
		m_data[1] = 10;
		Array.Copy(ms.GetBuffer(), 0, m_data, 2, (int)ms.Length);
		m_pos = 0;
	}

	private int indexOf(byte[] pattern, int from)
	{
		for (int i = from; i <= m_data.Length - pattern.Length; i++)
		{
			int j = 0;
			while (j < pattern.Length && m_data[i + j] == pattern[j])
				j++;
			if (j == pattern.Length)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Skips everything before the first boundary and reads the boundary. False when the body
	/// holds no boundary.
	/// </summary>
	internal bool SkipPreamble()
	{
		load();
		int i = indexOf(m_delimiter, m_pos);
		if (i < 0)
		{
			m_pos = m_data.Length;
			return false;
		}
		m_pos = i + m_delimiter.Length;
		return ReadBoundaryTail();
	}

	/// <summary>
	/// The header lines of the current part, up to the empty line, as ISO-8859-1 text.
	/// </summary>
	internal string ReadHeaders()
	{
		load();
		int end = indexOf(HeaderSeparator, m_pos);
		if (end < 0)
			throw new IOException("Stream ended unexpectedly in part headers");
		string headers = Encoding.GetEncoding("ISO-8859-1").GetString(m_data, m_pos, end - m_pos + 2);
		m_pos = end + HeaderSeparator.Length;
		return headers;
	}

	/// <summary>
	/// Copies the body of the current part to output and stops before the next boundary.
	/// Returns the number of bytes copied.
	/// </summary>
	internal int ReadBodyData(Stream output)
	{
		load();
		int end = indexOf(m_delimiter, m_pos);
		if (end < 0)
			throw new IOException("Stream ended unexpectedly in part body");
		int length = end - m_pos;
		if (output != null && length > 0)
			output.Write(m_data, m_pos, length);
		m_pos = end;
		return length;
	}

	/// <summary>
	/// Reads the boundary after a body. True when another part follows, false after the closing
	/// "--boundary--".
	/// </summary>
	internal bool ReadBoundary()
	{
		load();
		if (m_pos + m_delimiter.Length > m_data.Length)
			throw new IOException("Stream ended unexpectedly at a boundary");
		for (int j = 0; j < m_delimiter.Length; j++)
		{
			if (m_data[m_pos + j] != m_delimiter[j])
				throw new IOException("Unexpected characters where a boundary should be");
		}
		m_pos += m_delimiter.Length;
		return ReadBoundaryTail();
	}

	private bool ReadBoundaryTail()
	{
		if (m_pos + 2 > m_data.Length)
			return false;
		byte a = m_data[m_pos];
		byte b = m_data[m_pos + 1];
		m_pos += 2;
		if (a == (byte)'-' && b == (byte)'-')
			return false;
		if (a == 13 && b == 10)
			return true;
		throw new IOException("Unexpected characters after a boundary");
	}
}
