/*
 * Wraps another stream and reads and writes primitive values and strings in a fixed byte order:
 * big-endian for every typed method except the two internal little-endian writers. Plain stream
 * calls pass straight to the wrapped stream, while every write made through this wrapper also adds
 * to a running byte count that Length reports. Typed reads pull bytes one at a time into per-size
 * scratch arrays, flip them on a little-endian host and hand them to BitConverter, and typed
 * writes do the reverse. Strings carry a length prefix followed by encoded bytes, so each Read
 * method must be paired with the Write method of the same format.
 */
using System;
using System.IO;
using System.Text;

namespace oz.framework.cp.io
{
	/// <summary>
	/// utility stream which can handle data over preliminary types supported by .NET<br />
	/// always reading and writing with Big Endian manner.
	/// </summary>
	public class OZDataStream : System.IO.Stream, System.IDisposable
	{
		private System.IO.Stream _source;
		private long _written;
		private byte[][] _readBuffers;
		private bool _disposed;

		public OZDataStream(System.IO.Stream source) : base()
		{
			_source = source;
			_written = 0L;

			// Index n holds an n-byte scratch array reused by every typed read of that width, so
			// the array returned by read is overwritten by the next read of the same size and must
			// be converted at once; index 0 stays null.
			_readBuffers = new byte[9][];
			_readBuffers[1] = new byte[1];
			_readBuffers[2] = new byte[2];
			_readBuffers[3] = new byte[3];
			_readBuffers[4] = new byte[4];
			_readBuffers[5] = new byte[5];
			_readBuffers[6] = new byte[6];
			_readBuffers[7] = new byte[7];
			_readBuffers[8] = new byte[8];
		}

		// ==================================================
		// stream emulation
		// ==================================================
		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			return _source.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			_source.SetLength(value);
		}

		/// <summary>
		/// only available in this assembly to check underlying stream impl.
		/// </summary>
		internal System.IO.Stream BaseStream
		{
			get
			{
				return _source;
			}
		}

		public override bool CanRead
		{
			get
			{
				return _source.CanRead;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return _source.CanSeek;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return _source.CanWrite;
			}
		}

		public override long Length
		{
			get
			{
				// _written counts only bytes written through this wrapper and is not changed by
				// Seek or SetLength, so Length reports the source length only until the first
				// write.
				if (0L == _written)
				{
					return _source.Length;
				}
				return _written;
			}
		}

		public override long Position
		{
			get
			{
				return _source.Position;
			}
			set
			{
				_source.Position = value;
			}
		}

		public override int Read(byte[] buffer, int offset, int length)
		{
			return _source.Read(buffer, offset, length);
		}

		//-------------------------------------------------
		public void Write(byte[] buffer)
		{
			Write(buffer, 0, buffer.Length);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			_source.Write(buffer, offset, count);
			incrementLength(count);
		}

		public override void Flush()
		{
			_source.Flush();
		}

		public override void Close()
		{
			// The flag makes repeated Close or Dispose calls close the wrapped stream only once.
			if (!_disposed)
			{
				_source.Close();
			}
			_disposed = true;
		}

		// ==================================================
		// R/W emulation
		// ==================================================
		public void ReadFully(byte[] buffer)
		{
			int offset = 0;
			int read = 0;
			int length = buffer.Length;

			// Loops because a single Read may return fewer bytes than asked; a zero return before
			// the buffer is full means the stream ended, and EndOfStreamException is raised.
			while (offset < length)
			{
				read = _source.Read(buffer, offset, length - offset);
				if (read == 0)
				{
					throw new System.IO.EndOfStreamException();
				}
				offset += read;
			}
		}

		//-------------------------------------------------
		private byte[] read(byte[] buffer, bool throwErrorOnUnexpectedFinale)
		{
			// Reads exactly buffer.Length bytes one by one, and at end of stream either throws or
			// returns null after any earlier bytes of the value were already consumed. The
			// reversal turns stream order into host order, so on a little-endian host the int
			// bytes 00 00 01 02 reach BitConverter as 02 01 00 00 and yield 258.
			int length = buffer.Length;

			for (int i = 0; i < length; i++)
			{
				int temp = _source.ReadByte();
				if (-1 == temp)
				{
					if (throwErrorOnUnexpectedFinale)
					{
						throw new System.IO.EndOfStreamException();
					}
					return null;
				}
				buffer[i] = (byte)temp;
			}

			if (BitConverter.IsLittleEndian)
			{
				System.Array.Reverse(buffer);
			}
			return buffer;
		}

		private byte[] read(byte[] buffer)
		{
			return read(buffer, true);
		}

		public bool ReadBoolean()
		{
			return 0 != read(_readBuffers[1])[0];
		}

		public override int ReadByte()
		{
			// Goes through the strict read, so at end of stream this throws EndOfStreamException
			// instead of returning -1.
			return read(_readBuffers[1])[0];
		}

		public short ReadShort()
		{
			return System.BitConverter.ToInt16(read(_readBuffers[2]), 0);
		}

		internal ushort ReadUShort()
		{
			return System.BitConverter.ToUInt16(read(_readBuffers[2]), 0);
		}

		/// <summary>
		/// throws EOFException if end of stream is detected.<br/>
		/// can be used when all the stream has read.
		/// </summary>
		public int ReadInt()
		{
			return System.BitConverter.ToInt32(read(_readBuffers[4]), 0);
		}

		/// <summary>
		/// returns 0 without no EOFException is detected.<br/>
		/// developer should obtain the flag value.
		/// </summary>
		/// <param name="endOfStream">flag value is set when no more byte is returned</param>
		public int ReadInt(out bool endOfStream)
		{
			// The lenient read reports end of stream through the flag with a result of 0; a stream
			// that ends part-way through the four bytes also reports end, and those bytes are
			// consumed.
			byte[] buffer = read(_readBuffers[4], false);
			endOfStream = (null == buffer);
			if (endOfStream)
			{
				return 0;
			}
			return System.BitConverter.ToInt32(buffer, 0);
		}

		public long ReadLong()
		{
			return System.BitConverter.ToInt64(read(_readBuffers[8]), 0);
		}

		public float ReadFloat()
		{
			// The big-endian int is turned back into native-order bytes so ToSingle reinterprets
			// the same bit pattern instead of converting the integer value.
			return System.BitConverter.ToSingle(System.BitConverter.GetBytes(ReadInt()), 0);
		}

		public double ReadDouble()
		{
			return System.BitConverter.Int64BitsToDouble(ReadLong());
		}

		public string ReadString()
		{
			// The int prefix counts UTF-16 code units, not bytes, so "AB" is stored as 00 00 00 02
			// followed by 00 41 00 42.
			byte[] buffer = new byte[ReadInt() * 2];
			ReadFully(buffer);
			return System.Text.Encoding.BigEndianUnicode.GetString(buffer);
		}

		/// <summary>
		/// read utf8 string.
		/// the byte length is read as int if the short length is 0xFFFF
		/// </summary>
		public string ReadUTF()
		{
			// Lengths below 0xFFFF fit the two-byte prefix; 0xFFFF itself marks that a four-byte
			// length follows.
			int byteLength = ReadUShort();
			if (0xFFFF == byteLength)
			{
				byteLength = ReadInt();
			}
			byte[] buffer = new byte[byteLength];
			ReadFully(buffer);
			return System.Text.Encoding.UTF8.GetString(buffer);
		}

		// ==================================================
		private void incrementLength(int written)
		{
			_written += written;
		}

		//-------------------------------------------------
		private void write(byte[] bytes)
		{
			// Reverses the caller's array in place, which the typed writers allow because each
			// passes a fresh array from GetBytes.
			if (System.BitConverter.IsLittleEndian)
			{
				System.Array.Reverse(bytes);
			}
			_source.Write(bytes, 0, bytes.Length);
			incrementLength(bytes.Length);
		}

		//-------------------------------------------------
		public void WriteBoolean(bool value)
		{
			_source.WriteByte(value ? (byte)1 : (byte)0);
			incrementLength(1);
		}

		public override void WriteByte(byte value)
		{
			_source.WriteByte(value);
			incrementLength(1);
		}

		/// <summary>
		/// Only the low byte of each char is written, so a character above U+00FF loses its high
		/// byte; the count grows by the character count.
		/// </summary>
		public void WriteBytes(string value)
		{
			char c;
			foreach (char __c in value)
			{
				c = __c;
				_source.WriteByte((byte)c);
			}
			incrementLength(value.Length);
		}

		/// <summary>
		/// 문자열을 UTF-16LE로 인코딩합니다.
		/// </summary>
		internal void WriteStringLE(string value)
		{
			byte[] bytes = System.Text.Encoding.Unicode.GetBytes(value);
			_source.Write(bytes, 0, bytes.Length);
			incrementLength(bytes.Length);
		}

		/// <summary>
		/// 32bits의 정수값을 little endian 방식으로 인코딩한다.
		/// </summary>
		internal void WriteIntLE(int value)
		{
			// GetBytes gives host order, so the bytes are reversed only on a big-endian host to
			// keep the output little-endian; 1 is written as 01 00 00 00.
			byte[] bytes = System.BitConverter.GetBytes(value);
			if (!BitConverter.IsLittleEndian)
			{
				System.Array.Reverse(bytes);
			}
			_source.Write(bytes, 0, bytes.Length);
			incrementLength(bytes.Length);
		}

		public void WriteDouble(double value)
		{
			WriteLong(System.BitConverter.DoubleToInt64Bits(value));
		}

		public void WriteFloat(float value)
		{
			WriteInt(System.BitConverter.ToInt32(System.BitConverter.GetBytes(value), 0));
		}

		public void WriteInt(int value)
		{
			write(System.BitConverter.GetBytes(value));
		}

		public void WriteLong(long value)
		{
			write(System.BitConverter.GetBytes(value));
		}

		public void WriteShort(short value)
		{
			write(System.BitConverter.GetBytes(value));
		}

		internal void WriteUShort(ushort value)
		{
			write(System.BitConverter.GetBytes(value));
		} // WriteUShort

		public int WriteString(string str)
		{
			byte[] b = System.Text.Encoding.BigEndianUnicode.GetBytes(str != null ? str : string.Empty);
			// Halving the byte length gives the code-unit count that ReadString doubles again; the
			// returned value is the byte count without the four-byte prefix.
			WriteInt(b.Length / 2);

			_source.Write(b, 0, b.Length);
			incrementLength(b.Length);
			return b.Length;
		}

		/// <summary>
		/// UTF로 문자열을 기록한다.
		/// </summary>
		public void WriteUTF(string str)
		{
			byte[] b = System.Text.Encoding.UTF8.GetBytes(str != null ? str : string.Empty);
			// A 70000-byte string is written as FF FF, then 00 01 11 70, then its bytes, while a
			// 5-byte string gets just 00 05.
			if (b.Length >= 0xFFFF)
			{
				WriteUShort(0xFFFF);
				WriteInt(b.Length);
			}
			else
			{
				WriteUShort((ushort)b.Length);
			}

			_source.Write(b, 0, b.Length);
			incrementLength(b.Length);
		} // WriteUTF

		// ==================================================
		internal void WriteInt(System.Enum code)
		{
			WriteInt(System.Convert.ToInt32(code));
		}

		internal void WriteByte(System.Enum code)
		{
			WriteByte(System.Convert.ToByte(code));
		}

		//--------------------------------------------------
		/// <summary>
		/// same as the Close method.
		/// </summary>
		public void Dispose()
		{
			Close();
		}
	}
}
