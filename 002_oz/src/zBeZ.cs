using System;
using System.IO;
using System.Text;

using oz.framework.cp.io;

/// <summary>
/// Text cipher for viewer tokens and form passwords: the UTF-8 bytes of the text go through the
/// PC1 cipher (PC1Stream) under the given key, and the result travels as upper-case hex.
/// </summary>
internal static class zBeZ
{
	public static string Encrypt(byte[] key, string text)
	{
		if (text == null)
			return null;
		MemoryStream ms = new MemoryStream();
		PC1Stream pc1 = new PC1Stream(ms, key);
		byte[] plain = Encoding.UTF8.GetBytes(text);
		pc1.Write(plain, 0, plain.Length);
		byte[] cipher = ms.ToArray();
		StringBuilder sb = new StringBuilder(cipher.Length * 2);
		foreach (byte b in cipher)
			sb.Append(b.ToString("X2"));
		return sb.ToString();
	}

	/// <summary>
	/// Reverses Encrypt. Text that is not hex of even length throws FormatException.
	/// </summary>
	public static string Decrypt(byte[] key, string hex)
	{
		if (hex == null)
			return null;
		if (hex.Length % 2 != 0)
			throw new FormatException("Encrypted text must be hex of even length.");
		byte[] cipher = new byte[hex.Length / 2];
		for (int i = 0; i < cipher.Length; i++)
			cipher[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
		PC1Stream pc1 = new PC1Stream(new MemoryStream(cipher), key);
		byte[] plain = new byte[cipher.Length];
		int read = 0;
		while (read < plain.Length)
		{
			int n = pc1.Read(plain, read, plain.Length - read);
			if (n <= 0)
				break;
			read += n;
		}
		return Encoding.UTF8.GetString(plain, 0, read);
	}

	/// <summary>
	/// Big-endian bytes of value, e.g. 0x01020304 gives {1, 2, 3, 4}.
	/// </summary>
	public static byte[] intToByteArray(int value)
	{
		return new byte[] {
			(byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
	}
}
