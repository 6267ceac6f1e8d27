using System;
using System.IO;

/// <summary>
/// Read-only stream over another stream that can look at the next byte without consuming it.
/// </summary>
internal class ReadableStream : Stream
{
	private readonly Stream m_inner;
	// -2 means no byte is held back.
	private int m_peeked = -2;

	public ReadableStream(Stream inner)
	{
		m_inner = inner;
	}

	/// <summary>
	/// Returns the next byte, or -1 at the end, and keeps it for the next read.
	/// </summary>
	public int PeekByte()
	{
		if (m_peeked == -2)
		{
			m_peeked = m_inner.ReadByte();
		}
		return m_peeked;
	}

	public override int ReadByte()
	{
		if (m_peeked != -2)
		{
			int b = m_peeked;
			m_peeked = -2;
			return b;
		}
		return m_inner.ReadByte();
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		if (count <= 0)
		{
			return 0;
		}
		if (m_peeked != -2)
		{
			if (m_peeked == -1)
			{
				return 0;
			}
			buffer[offset] = (byte)m_peeked;
			m_peeked = -2;
			return 1 + Math.Max(0, m_inner.Read(buffer, offset + 1, count - 1));
		}
		return m_inner.Read(buffer, offset, count);
	}

	public override bool CanRead { get { return true; } }
	public override bool CanSeek { get { return false; } }
	public override bool CanWrite { get { return false; } }
	public override long Length { get { throw new NotSupportedException(); } }

	public override long Position
	{
		get { throw new NotSupportedException(); }
		set { throw new NotSupportedException(); }
	}

	public override void Flush()
	{
	}

	public override long Seek(long offset, SeekOrigin origin)
	{
		throw new NotSupportedException();
	}

	public override void SetLength(long value)
	{
		throw new NotSupportedException();
	}

	public override void Write(byte[] buffer, int offset, int count)
	{
		throw new NotSupportedException();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			m_inner.Dispose();
		}
		base.Dispose(disposing);
	}
}
