using System;
using System.IO;
using System.Text;

using oz.framework.cp.io;

/// <summary>
/// Decrypts values a client sent as "[encryptedforserver]." text. The plain form is hex of the
/// PC1 cipher (PC1Stream) keyed with the server's secret key (empty when none is set); the
/// "[oz1]." form is AES-256 as written by ParameterEncryptor.
/// </summary>
internal static class ServerCrypto
{
	/// <summary>
	/// Text decoded with the system default encoding.
	/// </summary>
	internal static string Decrypt(string hex)
	{
		return Decrypt(hex, false);
	}

	/// <summary>
	/// utf8 selects UTF-8 for the decrypted bytes ("[utf-8]." values).
	/// </summary>
	internal static string Decrypt(string hex, bool utf8)
	{
		if (hex == null)
			return null;
		if (hex.Length % 2 != 0)
			throw new FormatException("Encrypted text must be hex of even length.");
		byte[] cipher = new byte[hex.Length / 2];
		for (int i = 0; i < cipher.Length; i++)
			cipher[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);

		PC1Stream pc1 = new PC1Stream(new MemoryStream(cipher), Key);
		byte[] plain = new byte[cipher.Length];
		int read = 0;
		while (read < plain.Length)
		{
			int n = pc1.Read(plain, read, plain.Length - read);
			if (n <= 0)
				break;
			read += n;
		}
		return (utf8 ? Encoding.UTF8 : Encoding.Default).GetString(plain, 0, read);
	}

	internal static string DecryptAES256(string hex)
	{
		return ParameterEncryptor.Decrypt(hex);
	}

	private static byte[] Key
	{
		get
		{
			string secret = zWjZ.SecurityManager == null ? null : zWjZ.SecurityManager.SecretKey;
			return Encoding.UTF8.GetBytes(secret == null ? string.Empty : secret);
		}
	}
}
