/*
 * Keeps a data module's body as raw bytes in a memory-backed OZDataStream and moves it between
 * that buffer and files or streams. Read(string) opens a file, Read(FileStream) wraps it in a
 * buffer, and Read(OZDataStream) reads the address, header, body size, records and then exactly
 * that many body bytes. Write(OZDataStream) writes the same fields in the same order, so the two
 * must change together. Extra memory streams for hidden and shadow data sets are kept in
 * m_hiddenSetStream under the key "m_" plus the set name. ExtractParameters reads the same layout
 * but turns the first data set's field names and stored values into parameters.
 */
using System;
using System.IO;
using System.Collections;

using oz.util;
using oz.framework;
using oz.framework.cp.io;
using zxcZ = oz.dm.mid.RawField;
using zskZ = IOUtil;

internal class NormalData : oz.dm.mid.DataModule
{
	/// <summary>
	/// Buffer size in bytes for the BufferedStream that Read(FileStream) and Write(FileStream) put
	/// around the file.
	/// </summary>
	private const int BUFFER_SIZE = 2048;

	// constructor
	public NormalData()
	{
		// Starts with an empty, growable buffer; Write(byte[], int) and GetOutputStream(false,
		// ...) both append to it.
		m_rawData = new OZDataStream(new MemoryStream());
	}

	/// <summary>
	/// dataSize only sets the initial capacity; the stream still starts empty and grows past that
	/// size if needed.
	/// </summary>
	public NormalData(int dataSize)
	{
		m_rawData = new OZDataStream(new MemoryStream(dataSize));
	}

	// getter
	public override oz.dm.DataModuleType Type
	{
		get {return oz.dm.DataModuleType.Normal;}
	}

	public override Stream InputStream
	{
		get 
		{
			// Rewinds the underlying stream on every get, so a caller always reads the body from
			// its first byte.
			Stream ret = m_rawData.BaseStream;
			ret.Position = 0;
			return ret;
		}
	}

	#region public method
	public override void ReadBody(OZDataStream @in)
	{
		// Exactly the body size Write gave, so modules that follow on the stream can be read.
		byte[] body = new byte[m_bodySize];
		// m_bodySize must already hold the value Read took from the stream; a size of zero reads
		// nothing and appends nothing.
		@in.ReadFully(body);
		this.m_rawData.Write(body, 0, m_bodySize);
	}

	public override void WriteBody(OZDataStream @out)
	{
		Stream rawStream = m_rawData.BaseStream;
		
		// Passes offset 0 and the full Length, so the whole buffer is sent even if its position
		// was moved by InputStream or earlier writes.
		zskZ.Transfer(rawStream, @out, 0, rawStream.Length);
		@out.Flush();
	}
	
	public override void Read(string fileName)
	{
		using(FileStream fIn = OZFile.OpenFile(fileName))
		{
			this.Read(fIn);
		}
	}
	
	public override void Read(FileStream fileIn)
	{
		using(OZDataStream dIn = new OZDataStream(new BufferedStream(fileIn, BUFFER_SIZE)))
		{
			this.Read(dIn);
		}
	}

	public override void Write(FileStream fileOut)
	{
		using(OZDataStream dOut = new OZDataStream(new BufferedStream(fileOut, BUFFER_SIZE)))
		{
			Write(dOut);
		}
	}
	
	public override void Read(OZDataStream @in)
	{
		this.ReadAddress(@in);
		
		// read data-modules
		this.ReadHeader(@in);
		// Read here, before the records, and kept for ReadBody; it matches the int that Write puts
		// in the same place.
		m_bodySize = @in.ReadInt();
		this.ReadRecords(@in, oz.dm.BindingUnit.All);

		this.ReadBody(@in);
	}
	
	public override void Write(OZDataStream @out)
	{
		this.WriteAddress(@out);

		this.WriteHeader(@out);

		// This check runs after the address and header are already on @out, so a null buffer
		// leaves partial output behind.
		if(null == m_rawData)
		{
			throw new IOException("raw data is null");
		}
		// Written as an int, so Read gets back the same body length; for example a 300-byte buffer
		// writes 300, and ReadBody later takes 300 bytes.
		@out.WriteInt((int)m_rawData.Length);
		@out.Flush();

		this.WriteRecords(@out);
		this.WriteBody(@out);
	}
	
	public override void Write(OZDataStream @out, string dataSetName, int index)
	{
		WriteAddress(@out);
		
		WriteHeader(@out, dataSetName, index);
		
		// The lookup comes after the address and header are written, so an unknown set name throws
		// with those already on @out.
		oz.dm.mid.DataSetGroup group = GetDataSetGroup(dataSetName);
		if(null == group)
		{
			throw new IOException("there is no such a data set : " + dataSetName);
		}

		// The body-size slot holds 0 in this form; the group writes its own records and data for
		// the given index after it.
		@out.WriteInt(0);

		group.WriteRecords(@out, index);
		group.WriteData(@out, this.m_rawData, index);
	}

	public override void Close()
	{
		// Flushes before closing; after Close the buffer cannot be used by Write or WriteBody.
		this.m_rawData.Flush();
		this.m_rawData.Close();
	}

	public override OZDataStream OutputStream
	{
		// The assigned value is ignored.
		set {}
	}

	public override OZDataStream GetOutputStream(bool hidden, string dataSetName)
	{
		// Hidden sets get a fresh stream on each call, which replaces any earlier stream under the
		// same key; other sets share the main buffer.
		if(hidden)
		{
			string key = "m_" + dataSetName;
			OZDataStream stream = new OZDataStream(new MemoryStream());
			this.m_hiddenSetStream[key] = stream;
			return stream;
		}
		else
		{
			return this.m_rawData;
		}
	}

	public override OZDataStream GetShadowSourceStream(string dataSetName)
	{
		// Uses the same "m_" key as GetOutputStream(true, ...), so both calls fill the same slot
		// for a given set name.
		string key = this.getShadowStreamKey(dataSetName);
		OZDataStream stream = new OZDataStream(new MemoryStream());
		this.m_hiddenSetStream[key] = stream;
		return stream;
	}
	
	protected override string getShadowStreamKey(string dataSetName)
	{
		return "m_" + dataSetName;
	}
	
	public override void CleanShadowSourceStream(string dataSetName)
	{
		try
		{
			string key = "m_" + dataSetName;
			// The entry is removed and the stream disposed when the using ends; any exception is
			// logged at debug level only and not thrown.
			using(OZDataStream stream = (OZDataStream)this.m_hiddenSetStream[key])
			{
				this.m_hiddenSetStream.Remove(key);
			}
		}
		catch(Exception e)
		{
			if(oz.dm.mid.DataModule.log.IsDebugEnabled)
			{
				oz.dm.mid.DataModule.log.Debug("Failed to clean GDS source stream of " + dataSetName, e);
			}
		}
	}
	
	public override void WriteCachedDataToOutputStream(OZDataStream @out)
	{
		zskZ.Transfer(this.m_cachedInputStream, @out);
		@out.Flush();
	}

	public override void WriteCachedData(OZDataStream @out, oz.dm.BindingType fetchMode)
	{
		// Batch mode writes the full module through Write; any other mode sends only the real-time
		// buffer, which exists after SetConcurrentFlag.
		if(oz.dm.BindingType.Batch == fetchMode)
		{
			this.Write(@out);
			return;
		}		

		// write data
		Stream rawStream = this.m_rawRealTimeData.BaseStream;
		zskZ.Transfer(rawStream, @out, 0, rawStream.Length);
		@out.Flush();
	}

	public override void SetConcurrentFlag()
	{
		base.SetConcurrentFlag();

		// Each call replaces the real-time buffer with a new empty one.
		m_rawRealTimeData = new OZDataStream(new MemoryStream());
	}
	
	public override void Write(byte[] data, int length)
	{
		this.m_rawData.Write(data, 0, length);
	}
	#endregion

	
	#region for shell
	/// <summary>
	/// Reads the same layout as Read(OZDataStream) and returns one OZParameter per field name of
	/// the first data set, data fields before calculated fields.
	/// </summary>
	public oz.util.OZParameter[] ExtractParameters(OZDataStream @in)
	{
		this.ReadAddress(@in);

		int dataSetCount = @in.ReadInt();

		// read data-modules
		ArrayList names = new ArrayList();
		
		for(int i = 0; i < dataSetCount; i++)
		{
			oz.dm.mid.DataSetGroup group = new oz.dm.mid.DataSetGroup();
			group.ReadHeader(@in);
			
			// Only the first group's names are used; the other headers are still read so the
			// stream stays in step.
			if(0 == i)
			{
				zFcZ metaSet = group.MetaSet;

				foreach(zxcZ item in metaSet.DataFields)
				{
					names.Add(item.Name);
				}

				foreach(zxcZ item in metaSet.CalculatedFields)
				{
					names.Add(item.Name);
				}
			}
			
			m_dataSetGroupList.Add(group);
		}

		// Read to keep the stream position right before the records.
		m_bodySize = @in.ReadInt();
		
		this.ReadRecords(@in, oz.dm.BindingUnit.All);

		// read values
		int size = names.Count;
		
		OZParameter[] ret = new OZParameter[size];
		
		string name, value;
		
		for(int i = 0; i < size; i++)
		{
			name  = (string)names[i];
			value = null;
			
			// Each value has a flag before it: false means a UTF string follows, true means the
			// value is null. For names A and B, the input false, "x", true gives A="x" and B=null.
			if(!@in.ReadBoolean())
			{
				value = @in.ReadUTF();
			}
			
			ret[i] = new oz.util.OZParameter(name, value);
		}
		return ret;
	}
	#endregion
}
