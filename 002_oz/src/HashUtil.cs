/*
 * Computes digests with one shared static HashAlgorithm per supported zhkZ value, returning Base64
 * text for string input and raw bytes for byte input. Overloads without a type use zhkZ.x6YQ,
 * which createAlgorithm maps to SHA-1, and the Equals overloads rehash the input and compare the
 * Base64 results.
 */
using System;
using System.Security.Cryptography;
using oz.util;

class HashUtil
{
	public static string Hash(string inputText)
	{
		return computeHash(inputText, zhkZ.x6YQ);
	}

	public static byte[] Hash(byte[] input)
	{
		return computeHash(input, zhkZ.x6YQ);
	}

	public static string Hash(string inputText, zhkZ hashingType)
	{
		return computeHash(inputText, hashingType);
	}

	public static bool Equals(string inputText, string hashText)
	{
		// The comparison is an ordinal string match, so hashText must be Base64 text produced the
		// same way.
		return Hash(inputText) == hashText;
	}

	public static bool Equals(string inputText, string hashText, zhkZ hashingType)
	{
		return Hash(inputText, hashingType) == hashText;
	}

	private static string computeHash(string inputText, zhkZ hashingType)
	{
		HashAlgorithm hashAlgorithm = createAlgorithm(hashingType);
		byte[] array = OZString.ToUTF8ByteArray(inputText);
		byte[] hash;
		// The algorithm instances are static and shared by every caller, so the lock keeps
		// concurrent ComputeHash calls from interleaving on one object's internal state.
		lock (hashAlgorithm)
		{
			hash = hashAlgorithm.ComputeHash(array);
		}
		return Convert.ToBase64String(hash);
	}

	private static byte[] computeHash(byte[] input, zhkZ hashingType)
	{
		HashAlgorithm hashAlgorithm = createAlgorithm(hashingType);
		byte[] result;
		lock (hashAlgorithm)
		{
			result = hashAlgorithm.ComputeHash(input);
		}
		return result;
	}

	private static HashAlgorithm createAlgorithm(zhkZ hashingType)
	{
		zhkZ type = hashingType;
		switch (type)
		{
		case zhkZ.xaZQ:
			return md5;
		case zhkZ.x6YQ:
			return sha1;
		case zhkZ.x7YQ:
			return sha256;
		case zhkZ.x8YQ:
			return sha384;
		case zhkZ.x9YQ:
			return sha512;
		// Any value not listed above falls back to MD5.
		default:
			return md5;
		}
	}

	private static HashAlgorithm md5 = new MD5CryptoServiceProvider();

	private static HashAlgorithm sha1 = new SHA1CryptoServiceProvider();

	private static HashAlgorithm sha256 = new SHA256Managed();

	private static HashAlgorithm sha384 = new SHA384Managed();

	private static HashAlgorithm sha512 = new SHA512Managed();
}
