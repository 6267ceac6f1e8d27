/*
 * Orders FileInfo objects oldest first by last write time, breaking ties by creation time.
 * Arguments of any other type fail the cast.
 */
using System;
using System.Collections;
using System.IO;
using oz.framework.log;
internal class OZFileTimeComparer : IComparer
{
	public int Compare(object x, object y)
	{
		FileInfo first = (FileInfo)x;
		FileInfo second = (FileInfo)y;
		int result = first.LastWriteTime.CompareTo(second.LastWriteTime);
		if (result == 0)
		{
			result = first.CreationTime.CompareTo(second.CreationTime);
		}
		return result;
	}
}
