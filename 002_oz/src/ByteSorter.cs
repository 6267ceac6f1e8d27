using System;
using System.IO;

/// <summary>Base class for a sorter which sorts ozz file's entries, such like DataSorter, ParamSorter, etc.</summary>
class ByteSorter
{
	/// <summary>
	/// Checked by readers to recognise the format; written first in every header.
	/// </summary>
	protected const string SIGNATURE = "OZ";

	/// <summary>
	/// One byte each for Major, Minor, Build and Revision, as written by StreamSorter.Write.
	/// </summary>
	protected const int VERSION_SIZE = 4;

	protected const int LEVEL_SIZE = 1;

	protected const int LENGTH_SIZE = 4;

	protected const int HEADER_SIZE = 10;

	protected const int SIGNATURE_SIZE = 2;

	public SortVersion GetVersion()
	{
		return version;
	}

	/// <summary>Getting the security level which is integer. The greater the value, the complicated the sort.</summary>
	public int SecurityLevel
	{
		get
		{
			return securityLevel;
		}
	}

	/// <summary>
	/// Each level transforms the stream's buffer in place, so the caller's data is changed.
	/// </summary>
	protected void getLevel0Data(MemoryStream data)
	{
		reverseData(data);
	}

	protected void getLevel1Data(MemoryStream data)
	{
		negativeData(data);
	}

	protected void getLevel2Data(MemoryStream data)
	{
		negativeData(data);
		reverseData(data);
	}

	protected void reverseData(MemoryStream data)
	{
		// Only the first Length bytes are reversed; the buffer returned by GetBuffer can be
		// longer.
		Array.Reverse(data.GetBuffer(), 0, (int)data.Length);
	}

	protected void negativeData(MemoryStream data)
	{
		byte[] buf = data.GetBuffer();
		for (int i = 0; i < buf.Length; ++i)
		{
			// Two's-complement negation per byte: 0x01 becomes 0xFF, and 0x00 and 0x80 stay the
			// same.
			buf[i] = (byte)(-1 * buf[i]);
		}
	}

	protected SortVersion version = new SortVersion();

	protected int securityLevel = 2;
}
