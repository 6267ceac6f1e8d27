using System;

namespace oz.util
{
	/// <summary>
	/// Computes an Adler-32 checksum
	/// </summary>
	internal sealed class Adler32 : IChecksum
	{

		/// <summary>
		/// 65521 is the largest prime below 2^16, the Adler-32 modulus.
		/// </summary>
		private static readonly uint Base = 65521;

		/// <summary>
		/// Current checksum
		/// </summary>
		private uint checksum;

		public long Value
		{
			get
			{
				return checksum;
			}

		}

		public Adler32()
		{
			Reset();
		}

		/// <summary>
		/// Resets the checksum to its initial value
		/// </summary>
		public void Reset()
		{
			// Starting at 1 means s1 = 1 and s2 = 0, as Adler-32 defines.
			checksum = 0x01;
		}

		/// <summary>
		/// Updates the current checksum with the specified byte
		/// </summary>
		public void Update(int bval)
		{
			uint s1 = checksum & 0xFFFF;
			uint s2 = checksum >> 0x10;

			// The single-byte path reduces on every call, so neither sum can overflow.
			s1 = (uint)(s1 + (bval & 0xFF)) % Base;
			s2 = (s1 + s2) % Base;
			checksum = (s2 << 0x10) + s1;
		}

		/// <summary>
		/// Updates the current checksum with the specified array of bytes
		/// </summary>
		public void Update(byte[] buffer)
		{
			Update(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Updates the current checksum with the specified array of bytes
		/// </summary>
		public void Update(byte[] buf, int off, int len)
		{
			if (buf == null)
			{
				throw new ArgumentNullException("buf");
			}

			if (off < 0 || len < 0 || off + len > buf.Length)
			{
				throw new ArgumentOutOfRangeException();
			}

			uint s1 = checksum & 0xFFFF;
			uint s2 = checksum >> 0x10;

			while (len > 0)
			{
				// Chunks of at most 3800 bytes stay under the 5552-byte bound past which s2 could
				// overflow 32 bits before the modulo.
				int n = 3800;

				if (n > len)
				{
					n = len;
				}

				len -= n;

				while ((n = n - 1) >= 0)
				{
					s1 += (uint)(buf[off++] & 0xFF);
					s2 += s1;
				}
				s1 %= Base;
				s2 %= Base;
			}
			checksum = (s2 << 0x10) | s1;
		}
	}
}
