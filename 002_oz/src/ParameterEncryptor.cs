/*
 * Encrypts and decrypts strings with Rijndael in CBC mode with PKCS7 padding, using one static key
 * built from a fixed text. Each method derives the same 32-byte key and 16-byte IV from that key,
 * so Encrypt and Decrypt agree without sharing any runtime state. Encrypt renders the ciphertext
 * as two hex characters per byte, and Decrypt parses that hex back and reverses the cipher.
 * EncryptEx produces the same ciphertext as Base64, which Decrypt does not parse.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using oz.util;

/// <summary>
/// Server.conf에 설정된 암호키에 따라 암호화/복호화 수행
/// </summary>
public class ParameterEncryptor
{
	/// <summary>
	/// Server.conf에 설정된 key
	/// </summary>
	private static string cipherKeyText = "YOUR_32_CHARACTER_ENCRYPTION_KEY";
	/// <summary>
	/// 설정된 암호화 key
	/// </summary>
	private static byte[] cipherKey = System.Text.Encoding.UTF8.GetBytes( cipherKeyText );

	/// <summary>
	/// 입력된 평문을 암호화하여 반환
	/// </summary>
	/// <param name="plainText">
	/// 평문
	/// </param>
	/// <returns>coding된 hex string</returns>
	public static string Encrypt( string plainText )
	{
		// A key shorter than 32 bytes leaves the remaining bytes zero, and a longer one is cut to
		// 32 by the clamp below.
		byte[] keyBytes = new byte[32];
		int len = cipherKey.Length;
		
		if(len > keyBytes.Length)
		{
			len = keyBytes.Length;
		}

		byte[] vectorBytes = new byte[16];
		// The IV is the first 16 key bytes, so the key text must encode to at least 16 bytes or
		// this copy throws.
		Array.Copy(cipherKey, vectorBytes, 16);

		Array.Copy(cipherKey, keyBytes, len);

		byte[] encryptedBytes = null;
		using( RijndaelManaged alg = new RijndaelManaged() ) 
		{ 
			alg.Padding = PaddingMode.PKCS7;
			alg.Mode = CipherMode.CBC;
			alg.KeySize = 256;
			alg.BlockSize = 128;
			alg.Key = keyBytes;
			alg.IV = vectorBytes;

			ICryptoTransform encryptor = alg.CreateEncryptor(alg.Key, alg.IV);

			using (MemoryStream msEncrypt = new MemoryStream())
			{
				using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
				{
					using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
					{
						swEncrypt.Write(plainText);
					}

					// Disposing the writer closes the CryptoStream, which flushes the final padded
					// block, so the buffer is complete only at this point. For example, 5
					// plaintext bytes pad to one 16-byte block, which becomes 32 hex characters.
					encryptedBytes = msEncrypt.ToArray();
				}
			}
			
			alg.Clear();
		}

		StringBuilder sb = new StringBuilder( 256 );
		foreach( byte data in encryptedBytes )
		{
			int value;
			if ( data < 0 )
				value = ( ( data & 0x00ff ) | 0x80 );
			else
				value = data;

			string hex = OZString.ToHexString( value );
			// Keeps every byte at exactly two characters, which Decrypt's pairwise parsing depends
			// on.
			if ( hex.Length == 1 )
				hex = "0" + hex;

			sb.Append( hex );
		}

		return sb.ToString();
	}

	/// <summary>
	/// 입력된 평문을 base64 string으로 암호화하여 반환
	/// </summary>
	/// <param name="plainText">
	/// 평문
	/// </param>
	/// <returns>coding된 base64 string</returns>
	public static string EncryptEx( string plainText )
	{
		byte[] keyBytes = new byte[32];
		int len = cipherKey.Length;
		
		if(len > keyBytes.Length)
		{
			len = keyBytes.Length;
		}

		byte[] vectorBytes = new byte[16];
		Array.Copy(cipherKey, vectorBytes, 16);

		Array.Copy(cipherKey, keyBytes, len);
		byte[] encryptedBytes = null;
		using( RijndaelManaged alg = new RijndaelManaged() ) 
		{ 
			alg.Padding = PaddingMode.PKCS7;	
			alg.Mode = CipherMode.CBC;
			alg.KeySize = 256;
			alg.BlockSize = 128;
			alg.Key = keyBytes;
			alg.IV = vectorBytes;

			ICryptoTransform encryptor = alg.CreateEncryptor(alg.Key, alg.IV);

			using (MemoryStream msEncrypt = new MemoryStream())
			{
				using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
				{
					using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
					{
						swEncrypt.Write(plainText);
					}

					encryptedBytes = msEncrypt.ToArray();
				}
			}
			
			alg.Clear();
		}

		return Convert.ToBase64String(encryptedBytes);
	}
	
	/// <summary>
	/// 암호화된 인자를 복호화하여 반환한다.
	/// </summary>
	/// <param name="encryptedHex">암호화된 parameter</param>
	/// <returns>복호화된 string</returns>
	public static string Decrypt( string encryptedHex )
	{
		byte[] keyBytes = new byte[32];

		int len = cipherKey.Length;

		if(len > keyBytes.Length)
		{
			len = keyBytes.Length;
		}

		byte[] vectorBytes = new byte[16];
		Array.Copy(cipherKey, vectorBytes, 16);

		Array.Copy(cipherKey, keyBytes, len);

		string returnValue = null;
		// The input length must be even, because an odd final character makes Substring throw. For
		// example, 32 characters give 16 bytes.
		int count = encryptedHex.Length;
		byte[] encBytes = new byte[count/2];

		for(int i = 0; i < count; i+=2) 
		{
			encBytes[i/2] = Convert.ToByte("0x" + encryptedHex.Substring(i, 2), 16);
		}

		using( RijndaelManaged alg = new RijndaelManaged() ) 
		{ 
			alg.Padding = PaddingMode.PKCS7;
			alg.Mode = CipherMode.CBC;
			alg.KeySize = 256;
			alg.BlockSize = 128;
			alg.Key = keyBytes;
			alg.IV = vectorBytes;

			ICryptoTransform decryptor = alg.CreateDecryptor(alg.Key, alg.IV);

			using (MemoryStream msEncrypt = new MemoryStream(encBytes))
			{
				using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, decryptor, CryptoStreamMode.Read))
				{
					using (StreamReader swEncrypt = new StreamReader(csEncrypt))
					{
						// The CryptoStream removes the PKCS7 padding here, and a wrong key or
						// altered input raises a CryptographicException.
						returnValue = swEncrypt.ReadToEnd();
					}
				}
			}
			alg.Clear();
		}

		return returnValue;
	}
}
