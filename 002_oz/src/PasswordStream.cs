using System;
using System.IO;

/// <summary>
/// Read-only view of a password-protected (decrypting) item stream. It owns the inner stream
/// and closes it with itself; writing and seeking are not supported.
/// </summary>
internal class PasswordStream : Stream
{
	private Stream m_inner;
	private long m_position;

	internal PasswordStream(Stream inner)
	{
		if (inner == null)
			throw new ArgumentNullException("inner");
		m_inner = inner;
	}

	public override bool CanRead
	{
		get { return m_inner.CanRead; }
	}

	public override bool CanSeek
	{
		get { return false; }
	}

	public override bool CanWrite
	{
		get { return false; }
	}

	public override long Length
	{
		get { throw new NotSupportedException(); }
	}

	public override long Position
	{
		get { return m_position; }
		set { throw new NotSupportedException(); }
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		int n = m_inner.Read(buffer, offset, count);
		if (n > 0)
			m_position += n;
		return n;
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

	public override void Close()
	{
		m_inner.Close();
		base.Close();
	}
}
