using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Candidate int IDs for a repository row, derived from its full path: a stable hash of the path
/// and the numbers after it. The fixed IDs (root 0, dummy -1, admin 0x100000, guest 0x100001)
/// are never offered; OZRDB.GetUniqueID takes the first candidate not yet used.
/// </summary>
internal static class zzfZ
{
	private const int CandidateCount = 64;

	internal static int[] GetCandidateIDs(string fullPath)
	{
		byte[] hash;
		using (MD5 md5 = MD5.Create())
		{
			hash = md5.ComputeHash(Encoding.UTF8.GetBytes(fullPath ?? string.Empty));
		}
		int start = (BitConverter.ToInt32(hash, 0) & 0x3FFFFFFF) + 2;
		int[] ids = new int[CandidateCount];
		int n = 0;
		for (int id = start; n < CandidateCount; id++)
		{
			if (id == 0x100000 || id == 0x100001) continue;
			ids[n++] = id;
		}
		return ids;
	}
}
