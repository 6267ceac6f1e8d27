using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

/// <summary>
/// Certificate link check for the licence chain: isValid(issuer, subject) is true when subject
/// names issuer as its issuer, is inside its validity period, and its signature verifies with the
/// issuer's RSA public key. A self-signed root passes isValid(root, root).
/// </summary>
internal sealed class z6jZ
{
	private z6jZ()
	{
	}

	public static bool isValid(X509Certificate2 issuer, X509Certificate2 subject)
	{
		if (issuer == null || subject == null)
		{
			return false;
		}
		try
		{
			if (!sameBytes(subject.IssuerName.RawData, issuer.SubjectName.RawData))
			{
				return false;
			}
			DateTime now = DateTime.Now;
			if (now < subject.NotBefore || now > subject.NotAfter)
			{
				return false;
			}

			byte[] tbs;
			string algorithm;
			byte[] signature;
			if (!split(subject.RawData, out tbs, out algorithm, out signature))
			{
				return false;
			}
			object hash = hashFor(algorithm);
			if (hash == null)
			{
				return false;
			}
			RSACryptoServiceProvider key = issuer.PublicKey.Key as RSACryptoServiceProvider;
			if (key == null)
			{
				return false;
			}
			return key.VerifyData(tbs, hash, signature);
		}
		catch (CryptographicException)
		{
			return false;
		}
	}

	private static bool sameBytes(byte[] a, byte[] b)
	{
		if (a.Length != b.Length)
		{
			return false;
		}
		for (int i = 0; i < a.Length; i++)
		{
			if (a[i] != b[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Certificate ::= SEQUENCE { tbsCertificate, signatureAlgorithm SEQUENCE { OID, ... },
	/// signatureValue BIT STRING }. tbs keeps its own tag and length, as signed.
	/// </summary>
	private static bool split(byte[] der, out byte[] tbs, out string algorithm, out byte[] signature)
	{
		tbs = null;
		algorithm = null;
		signature = null;

		int pos = 0;
		int len;
		if (!readHeader(der, ref pos, 0x30, out len))
		{
			return false;
		}

		int tbsStart = pos;
		if (!readHeader(der, ref pos, 0x30, out len))
		{
			return false;
		}
		pos += len;
		tbs = new byte[pos - tbsStart];
		Array.Copy(der, tbsStart, tbs, 0, tbs.Length);

		if (!readHeader(der, ref pos, 0x30, out len))
		{
			return false;
		}
		int algEnd = pos + len;
		if (!readHeader(der, ref pos, 0x06, out len))
		{
			return false;
		}
		algorithm = decodeOid(der, pos, len);
		pos = algEnd;

		if (!readHeader(der, ref pos, 0x03, out len) || len < 1)
		{
			return false;
		}
		// The first byte of a BIT STRING counts the unused bits; a signature has none.
		signature = new byte[len - 1];
		Array.Copy(der, pos + 1, signature, 0, len - 1);
		return true;
	}

	private static bool readHeader(byte[] der, ref int pos, int tag, out int len)
	{
		len = 0;
		if (pos + 2 > der.Length || der[pos] != tag)
		{
			return false;
		}
		pos++;
		int first = der[pos++];
		if (first < 0x80)
		{
			len = first;
		}
		else
		{
			int count = first & 0x7f;
			if (count == 0 || count > 3 || pos + count > der.Length)
			{
				return false;
			}
			for (int i = 0; i < count; i++)
			{
				len = (len << 8) | der[pos++];
			}
		}
		return pos + len <= der.Length;
	}

	private static string decodeOid(byte[] der, int pos, int len)
	{
		if (len < 1)
		{
			return string.Empty;
		}
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append(der[pos] / 40).Append('.').Append(der[pos] % 40);
		long value = 0;
		for (int i = pos + 1; i < pos + len; i++)
		{
			value = (value << 7) | (long)(der[i] & 0x7f);
			if ((der[i] & 0x80) == 0)
			{
				sb.Append('.').Append(value);
				value = 0;
			}
		}
		return sb.ToString();
	}

	private static object hashFor(string algorithm)
	{
		switch (algorithm)
		{
			case "1.2.840.113549.1.1.4":
				return new MD5CryptoServiceProvider();
			case "1.2.840.113549.1.1.5":
				return new SHA1CryptoServiceProvider();
			case "1.2.840.113549.1.1.11":
				return new SHA256Managed();
			case "1.2.840.113549.1.1.12":
				return new SHA384Managed();
			case "1.2.840.113549.1.1.13":
				return new SHA512Managed();
		}
		return null;
	}
}
