/*
 * Checks a license's attributes against two chained RSA signatures and a pinned chain of three
 * certificates, and derives SHA-1 hex keys for module files. The three PEM strings are static
 * state filled by certAppend, one per type name, and all three must be set before
 * certVerifyCheck70 runs, because LoadCertificates parses them on every call. Verification builds
 * a source string from the attribute values, checks the root, CA and issuer certificates in pairs,
 * verifies KEY1 with the issuer key and KEY2 with the CA key, and compares the root's key
 * identifier and serial number with fixed values. The GetSpecialKey methods hash a module file's
 * bytes followed by appended text.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using oz.util;
using z9jZ = oz.framework.license.OZLicenseInfo;
using zskZ = IOUtil;
internal class LicenseCertificateVerifier
{
	/// <summary>
	/// These three fields are set only by certAppend with "ROOT", "CA" and "ISSUER". Until then
	/// they are null, and LoadCertificates throws.
	/// </summary>
	private static string rootCertificatePem;
	private static string caCertificatePem;
	private static string issuerCertificatePem;
	/// <summary>
	/// Returns true when a, read from offsetA, and b, read from offsetB, have the same number of
	/// remaining bytes and match byte for byte. For example, 20 bytes at offset 0 against a 22-byte
	/// array at offset 2 compares 20 pairs. On a length mismatch num stays -1 and the result is
	/// false.
	/// </summary>
	private static bool equals(byte[] a, int offsetA, byte[] b, int offsetB)
	{
		int num = -1;
		if (a.Length - offsetA == b.Length - offsetB)
		{
			num = 0;
			while (num < a.Length && a[num + offsetA] == b[num + offsetB])
			{
				num++;
			}
		}
		return num == a.Length - offsetA;
	}
	/// <summary>
	/// Returns true when a equals b read backwards; for example, {1,2,3} matches {3,2,1}. It is
	/// applied to GetSerialNumber, which returns the serial bytes in little-endian order.
	/// </summary>
	private static bool equalsReverse(byte[] a, byte[] b)
	{
		int num = -1;
		if (a.Length == b.Length)
		{
			num = 0;
			while (num < a.Length && a[num] == b[b.Length - num - 1])
			{
				num++;
			}
		}
		return num == a.Length;
	}
	/// <summary>
	/// Returns true only when the root certificate carries a subject key identifier extension and
	/// the checks below pass. If the root has no such extension, the loop ends and the result is
	/// false without any signature being checked.
	/// </summary>
	public static bool certVerifyCheck70(z9jZ attrs, string KEY1, string KEY2)
	{
		string sourceString = LicenseCertificateVerifier.getSourceString(attrs);
		X509Certificate2[] array = LicenseCertificateVerifier.LoadCertificates();
		X509Certificate2 x509Certificate = array[0];
		X509Certificate2 x509Certificate2 = array[1];
		X509Certificate2 x509Certificate3 = array[2];
		X509ExtensionEnumerator enumerator = x509Certificate.Extensions.GetEnumerator();
		while (enumerator.MoveNext())
		{
			X509Extension current = enumerator.Current;
			if (current.Oid.Value.Equals("2.5.29.14"))
			{
				// Calls z6jZ.isValid on the pairs (root, root), (root, CA) and (CA, issuer), in
				// that order, stopping at the first false.
				bool flag = z6jZ.isValid(x509Certificate, x509Certificate) && z6jZ.isValid(x509Certificate, x509Certificate2) && z6jZ.isValid(x509Certificate2, x509Certificate3);
				// KEY1 must be a Base64 SHA-1 signature of the source string under the issuer key.
				// KEY2 must sign the source string plus "<<<" plus KEY1 under the CA key, so KEY2
				// is bound to KEY1. RawData is read from offset 2 to skip the DER OCTET STRING tag
				// and length bytes ahead of the identifier. The casts throw InvalidCastException
				// if a key is not RSA.
				bool flag2 = LicenseCertificateVerifier.verifySignature((RSACryptoServiceProvider)x509Certificate3.PublicKey.Key, sourceString, KEY1) && LicenseCertificateVerifier.verifySignature((RSACryptoServiceProvider)x509Certificate2.PublicKey.Key, sourceString + "<<<" + KEY1, KEY2) && LicenseCertificateVerifier.equals(Convert.FromBase64String("uRhNSfdUeaVpbcNdFMcrzWV9BB0="), 0, current.RawData, 2) && LicenseCertificateVerifier.equalsReverse(Convert.FromBase64String("K6cCSw=="), x509Certificate.GetSerialNumber());
				bool flag3 = OZSystem.OperatingSystemName.StartsWith("Windows Server 2003");
				bool result;
				// The signature and pinned-value checks in flag2 are required on every success
				// path. A failed chain check in flag is accepted only when flag3 holds for the
				// host's operating system name.
				if (flag && flag2)
				{
					result = true;
					return result;
				}
				if (!flag && flag2 && flag3)
				{
					result = true;
					return result;
				}
				result = false;
				return result;
			}
		}
		return false;
	}
	/// <summary>
	/// Wraps a Base64 body in PEM header and footer lines, each ending in a newline, and stores it
	/// in the field chosen by type. The type comparison is case-sensitive, any other type is
	/// ignored, and calling again with the same type replaces the earlier value.
	/// </summary>
	public static void certAppend(string type, string buff)
	{
		string text = "-----BEGIN CERTIFICATE-----";
		string text2 = "-----END CERTIFICATE-----";
		if ("ROOT".Equals(type))
		{
			LicenseCertificateVerifier.rootCertificatePem = text + "\n";
			LicenseCertificateVerifier.rootCertificatePem = LicenseCertificateVerifier.rootCertificatePem + buff + "\n";
			LicenseCertificateVerifier.rootCertificatePem = LicenseCertificateVerifier.rootCertificatePem + text2 + "\n";
			return;
		}
		if ("CA".Equals(type))
		{
			LicenseCertificateVerifier.caCertificatePem = text + "\n";
			LicenseCertificateVerifier.caCertificatePem = LicenseCertificateVerifier.caCertificatePem + buff + "\n";
			LicenseCertificateVerifier.caCertificatePem = LicenseCertificateVerifier.caCertificatePem + text2 + "\n";
			return;
		}
		if ("ISSUER".Equals(type))
		{
			LicenseCertificateVerifier.issuerCertificatePem = text + "\n";
			LicenseCertificateVerifier.issuerCertificatePem = LicenseCertificateVerifier.issuerCertificatePem + buff + "\n";
			LicenseCertificateVerifier.issuerCertificatePem = LicenseCertificateVerifier.issuerCertificatePem + text2 + "\n";
		}
	}
	/// <summary>
	/// Parses the stored PEM strings in the order root, CA, issuer, which matches the indexes
	/// certVerifyCheck70 reads. A null or malformed PEM makes the constructor throw, and the catch
	/// rethrows it.
	/// </summary>
	private static X509Certificate2[] LoadCertificates()
	{
		X509Certificate2[] result;
		try
		{
			X509Certificate2[] array = new X509Certificate2[3];
			array[0] = new X509Certificate2(Encoding.UTF8.GetBytes(LicenseCertificateVerifier.rootCertificatePem));
			array[1] = new X509Certificate2(Encoding.UTF8.GetBytes(LicenseCertificateVerifier.caCertificatePem));
			array[2] = new X509Certificate2(Encoding.UTF8.GetBytes(LicenseCertificateVerifier.issuerCertificatePem));
			result = array;
		}
		catch (Exception ex)
		{
			throw ex;
		}
		return result;
	}
	/// <summary>
	/// Verifies an RSA PKCS#1 signature over the UTF-8 bytes of plaintext using SHA-1. VerifyData
	/// returns false on a mismatch, while a signature that is not valid Base64 throws
	/// FormatException.
	/// </summary>
	private static bool verifySignature(RSACryptoServiceProvider publicKey, string plaintext, string base64_signature)
	{
		bool result;
		try
		{
			result = publicKey.VerifyData(Encoding.UTF8.GetBytes(plaintext), new SHA1CryptoServiceProvider(), Convert.FromBase64String(base64_signature));
		}
		catch (Exception ex)
		{
			throw ex;
		}
		return result;
	}
	/// <summary>
	/// Copies the whole module file into memory, appends a fixed UTF-8 suffix, and returns
	/// ToHexString of the SHA-1 hash in upper case. A change of any byte in the file therefore
	/// changes the key.
	/// </summary>
	public static string GetSpecialKey(string modulePath)
	{
		string result;
		using (MemoryStream memoryStream = new MemoryStream())
		{
			using (Stream stream = OZFile.OpenFile(modulePath))
			{
				zskZ.Transfer(stream, memoryStream);
				byte[] bytes = Encoding.UTF8.GetBytes("JALTALIN");
				memoryStream.Write(bytes, 0, bytes.Length);
				HashAlgorithm hashAlgorithm = new SHA1CryptoServiceProvider();
				result = OZString.ToHexString(hashAlgorithm.ComputeHash(memoryStream.ToArray())).ToUpper();
			}
		}
		return result;
	}
	/// <summary>
	/// Works like GetSpecialKey, but appends getSourceStringEx(attrs) instead of the fixed suffix,
	/// so the key also depends on the selected license attributes.
	/// </summary>
	public static string GetSpecialKeyEx(string modulePath, z9jZ attrs)
	{
		string result;
		using (MemoryStream memoryStream = new MemoryStream())
		{
			using (Stream stream = OZFile.OpenFile(modulePath))
			{
				zskZ.Transfer(stream, memoryStream);
				byte[] bytes = Encoding.UTF8.GetBytes(LicenseCertificateVerifier.getSourceStringEx(attrs));
				memoryStream.Write(bytes, 0, bytes.Length);
				HashAlgorithm hashAlgorithm = new SHA1CryptoServiceProvider();
				result = OZString.ToHexString(hashAlgorithm.ComputeHash(memoryStream.ToArray())).ToUpper();
			}
		}
		return result;
	}
	/// <summary>
	/// Joins each attribute value followed by ":" in the dictionary's enumeration order, then
	/// appends the fixed suffix; for example, values A and B give "A:B:" plus the suffix. Keys are
	/// left out, so the signed text depends on that enumeration order.
	/// </summary>
	private static string getSourceString(z9jZ attrs)
	{
		IDictionary attributes = attrs.Attributes;
		StringBuilder stringBuilder = new StringBuilder(256);
		foreach (DictionaryEntry dictionaryEntry in attributes)
		{
			stringBuilder.Append(dictionaryEntry.Value + ":");
		}
		stringBuilder.Append("JALTALIN");
		return stringBuilder.ToString();
	}
	private static string getSourceStringEx(z9jZ attrs)
	{
		IDictionary attributes = attrs.Attributes;
		StringBuilder stringBuilder = new StringBuilder(256);
		// 1000 is used when SPECIAL-VERSION is absent, and it is also the fallback passed to
		// ParseInt.
		int num = 1000;
		if (attributes.Contains("SPECIAL-VERSION"))
		{
			num = OZString.ParseInt(attributes["SPECIAL-VERSION"].ToString(), 1000);
		}
		// Version 1000 includes only four named keys, matched ignoring case, each as "key=value:";
		// for example, USE-WEBSERVICE=Y gives "USE-WEBSERVICE=Y:". Any other version includes
		// every key except PRODUCT-VERSION, MODULEPATH, SPECIAL-VERSION and KEY.
		if (num == 1000)
		{
			foreach (DictionaryEntry dictionaryEntry in attributes)
			{
				if (OZString.EqualsIgnoreCase(dictionaryEntry.Key.ToString(), "USE-WEBSERVICE") || OZString.EqualsIgnoreCase(dictionaryEntry.Key.ToString(), "USE-CLEARQUEST") || OZString.EqualsIgnoreCase(dictionaryEntry.Key.ToString(), "USE-SERVERBIND") || OZString.EqualsIgnoreCase(dictionaryEntry.Key.ToString(), "FOR-ALLOW"))
				{
					stringBuilder.Append(string.Concat(new object[]
					{
						dictionaryEntry.Key,
						"=",
						dictionaryEntry.Value,
						":"
					}));
				}
			}
		}
		else
		{
			foreach (DictionaryEntry dictionaryEntry2 in attributes)
			{
				if (!OZString.EqualsIgnoreCase(dictionaryEntry2.Key.ToString(), "PRODUCT-VERSION") && !OZString.EqualsIgnoreCase(dictionaryEntry2.Key.ToString(), "MODULEPATH") && !OZString.EqualsIgnoreCase(dictionaryEntry2.Key.ToString(), "SPECIAL-VERSION") && !OZString.EqualsIgnoreCase(dictionaryEntry2.Key.ToString(), "KEY"))
				{
					stringBuilder.Append(string.Concat(new object[]
					{
						dictionaryEntry2.Key,
						"=",
						dictionaryEntry2.Value,
						":"
					}));
				}
			}
		}
		stringBuilder.Append("JALTALIN");
		return stringBuilder.ToString();
	}
}
