/*
 * Builds a sorted stream: a header of signature, header size, four version bytes, security level
 * and original length, followed by the payload transformed in place according to the level. Sort
 * wraps Write around a new MemoryStream and returns null on null input or on any exception.
 */
using System;
using System.IO;
using oz.framework.cp.io;
using zskZ = IOUtil;

class StreamSorter : ByteSorter
{
	public StreamSorter()
	{
	}

	public StreamSorter(int secLevel)
	{
		version = new SortVersion(1, 1, 1, 1);
		SetSecurityLevel(secLevel);
	}

	/// <summary>
	/// Values above 2 are ignored, so the previous level stays in effect; that is 2 unless it was
	/// changed.
	/// </summary>
	public void SetSecurityLevel(int level)
	{
		if (level <= 2)
		{
			securityLevel = level;
		}
	}


	public MemoryStream Sort(MemoryStream data)
	{
		if (null == data)
		{
			return null;
		}
		try
		{
			MemoryStream newData = new MemoryStream((int)data.Length);
			Write(newData, data);
			return newData;
		}
		catch (Exception)
		{
			return null;
		}
	}
	
	
	public void Write(System.IO.Stream output, MemoryStream data)
	{

		try
		{
			//Create a OZOutStream from OutputStream
			OZDataStream outStream = new OZDataStream(output);

			outStream.WriteBytes(SIGNATURE);

			((Stream)outStream).WriteByte((byte)HEADER_SIZE);
			((Stream)outStream).WriteByte((byte)version.Major);
			((Stream)outStream).WriteByte((byte)version.Minor);
			((Stream)outStream).WriteByte((byte)version.Build);
			((Stream)outStream).WriteByte((byte)version.Revision);
			((Stream)outStream).WriteByte((byte)securityLevel);

			// オリジナルデータのサイズ(4バイト)
			outStream.WriteInt((int)data.Length);

			// Flushed before the payload is written straight to output, so the header bytes come
			// first.
			outStream.Flush();

			zskZ.Transfer(getEncodedData(data), output);

			output.Flush();
		}
		catch (Exception )
		{
			return;
		}

	}

	/// <summary>
	/// Modifies the caller's buffer and returns the same stream. Levels 0, 1 and 2 reverse, negate,
	/// or negate then reverse the bytes, and any other value is treated as 2.
	/// </summary>
	private MemoryStream getEncodedData(MemoryStream data)
	{
		switch (securityLevel)
		{
			case 0:
				getLevel0Data(data);
				break;
			case 1:
				getLevel1Data(data);
				break;
			case 2:
				getLevel2Data(data);
				break;
			default:
				getLevel2Data(data);
				break;
		}
		return data;
	}

}
