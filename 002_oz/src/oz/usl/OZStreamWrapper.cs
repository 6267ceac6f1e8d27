/*
 * Puts a pending header in front of the bytes written to another stream. A header set through
 * Header reaches the inner stream just before the next Write or Flush, and only once.
 */
using System;
using System.IO;

namespace oz.usl
{
	/// <summary>
	/// Write-only stream that puts Header on the inner stream before the first data or flush.
	/// </summary>
	internal class OZStreamWrapper : Stream
	{
		private Stream m_inner;
		private byte[] m_header;

		internal OZStreamWrapper(Stream inner)
		{
			m_inner = inner;
		}

		internal byte[] Header
		{
			get { return m_header; }
			set { m_header = value; }
		}

		private void writeHeader()
		{
			if (m_header != null)
			{
				m_inner.Write(m_header, 0, m_header.Length);
				// The header is cleared once written, so later writes go straight through; setting
				// Header again queues a new header for the next Write or Flush.
				m_header = null;
			}
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			writeHeader();
			m_inner.Write(buffer, offset, count);
		}

		public override void Flush()
		{
			// A flush with no data still writes a pending header.
			writeHeader();
			m_inner.Flush();
		}

		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return true; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
	}
}
