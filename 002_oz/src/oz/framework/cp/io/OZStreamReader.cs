namespace oz.framework.cp.io
{
	using System.IO;
	using System.Text;
	
	using oz.util;

	/// <summary>
	/// Stream reader which supports a custom line delimiter.
	/// </summary>
	public class OZStreamReader : StreamReader 
	{
		private const int DefaultBufferSize = 1024*4; 

		private readonly bool m_isUseLineDelim;
		private readonly char[] m_lineDelim;
		private readonly char[] m_tempBuffer;
		private readonly StringBuilder m_buffer;
		private readonly int length;

		private int position;

		public OZStreamReader(Stream input, Encoding encoding, string lineDelimiter) : 
			base(new BufferedStream(input), encoding) 
		{

			position = 0;
			// True when no custom delimiter is given; in that case the standard StreamReader line
			// handling is used.
			this.m_isUseLineDelim = OZString.IsNullOrEmpty(lineDelimiter);
			if (!this.m_isUseLineDelim) 
			{
				this.m_lineDelim = lineDelimiter.ToCharArray();
				this.length = this.m_lineDelim.Length;
				this.m_buffer = new StringBuilder(DefaultBufferSize);
				this.m_tempBuffer = new char[DefaultBufferSize];
			}
		}

		private bool fill(ref int start) 
		{
			int n = this.ReadBlock(m_tempBuffer, 0, m_tempBuffer.Length);
			if (n == 0) 
			{
				return false;
			} 
			
			// The consumed prefix is dropped before appending, and position is set to the new
			// length, so the current line's data stays at index 0 of the buffer.
			if (start != 0) 
			{
				m_buffer.Remove(0, start);
				start = 0;
				position = m_buffer.Length;
			}
			m_buffer.Append(m_tempBuffer, 0, n);
			return true;
		}

		public override string ReadLine() 
		{
			if (this.m_isUseLineDelim) 
			{
				return base.ReadLine();
			}
			

			int start = position;
			int index = 0;
			int length = 0;
		
			while (position < m_buffer.Length || fill(ref start)) 
			{
				// A mismatch restarts matching one character after where the partial match began,
				// so the mismatching character is retested as a delimiter start.
				if(this.m_buffer[position++] != this.m_lineDelim[index++]) 
				{
					position -= index - 1;
					index = 0;
				}
				if (index >= this.length) 
				{
					// The delimiter is excluded from the returned line. With buffer "ab|cd" and
					// delimiter "|", position ends at 3, and length becomes -1 + 3 = 2, giving
					// "ab".
					length -= this.length;
					break;
				}
			}
			
			// ReadLine() of StreamReader returns null when length of stream is 0.
			if (start == m_buffer.Length) 
			{
				return null;
			}
		
			length += (position - start);
			return m_buffer.ToString(start, length);
		}
	}
}
