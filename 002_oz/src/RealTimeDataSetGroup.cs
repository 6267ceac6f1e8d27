using System;

using oz.dm;
using oz.framework.cp.io;
using zHbZ = DataSetList;
using zzbZ = oz.dm.mid.ClientDataSet;
using zxkZ = MonitorHelper;

internal class RealTimeDataSetGroup : zHbZ
{
	public RealTimeDataSetGroup()
	{
	}

    public RealTimeDataSetGroup(string name)
        : base(name)
    {
    }

	/// <summary>
	/// The master set name is not copied, unlike the normal group.
	/// </summary>
	public override zHbZ CopyFrame()
	{
		zHbZ result = new RealTimeDataSetGroup();
		result.DataSetName = m_dataSetName;
		result.DoSign = m_doSign;
		result.ProtocolType = m_protocolType;
		result.MetaSet = m_meta;
		
		return result;
	}

	/// <summary>
	/// Adds the RealTimeBase flag to whatever type is passed in.
	/// </summary>
	public override DataModuleType GetType(DataModuleType moduleType)
	{
		return moduleType | DataModuleType.RealTimeBase;
	}

	/// <summary>
	/// Fields are read in this order: set name, protocol, master set name, meta set, then an int
	/// that is discarded. Protocol parsing ignores case, and an unknown name throws
	/// ArgumentException.
	/// </summary>
	public void ReadHeader(OZDataStream @in)
	{
		this.m_dataSetName = @in.ReadUTF();
		string protocol = @in.ReadUTF();
		this.m_masterSetName = @in.ReadUTF();
		
        this.m_protocolType = (ProtocolType) Enum.Parse(typeof(ProtocolType), protocol, true);
		this.m_meta.Read(@in, this.m_protocolType);

		@in.ReadInt();
	}

	/// <summary>
	/// A negative index gives null. Otherwise this waits until the set exists and is filled, then
	/// sets Lock to this group. It throws IOException("the error occurred in the read agent thread.") once m_threadFailure is set, and gives null past
	/// Size after BOUND.
	/// </summary>
	public override zzbZ this[int index]
	{
		get
		{
			if ((index < 0))
			{
				return null;
			}
			if ((m_dataSets.Count > index))
			{
				zzbZ dataSet = ((zzbZ) (m_dataSets[index]));
				dataSet.Lock = this;
				while (!(dataSet.IsFilled))
				{
					zxkZ.Wait(this);
				}
				return dataSet;
			}
			do 
			{
				zxkZ.Wait(this);
				if (m_threadFailure)
				{
					throw new System.IO.IOException("the error occurred in the read agent thread.");
				}
				if (m_dataSets.Count > index)
				{
					zzbZ dataSet = ((zzbZ) (m_dataSets[index]));
					dataSet.Lock = this;
					while (!(dataSet.IsFilled))
					{
						zxkZ.Wait(this);
					}
					return dataSet;
				}
			}
			while (OZBindingState.BOUND != m_bindingState);
			if ((Size <= index))
			{
				return null;
			}
			else
			{
				return ((zzbZ) (m_dataSets[index]));
			}
		}
	}

	/// <summary>
	/// Does not wait and does not set Lock. Returns null outside 0 to Size-1.
	/// </summary>
	public zzbZ GetDataSetWithoutCheck(int index)
	{
		if ((index < 0) || (Size <= index))
		{
			return null;
		}
		else
		{
			return ((zzbZ) (m_dataSets[index]));
		}
	}

	public override int DataSetCount
	{
		get
		{
			while (OZBindingState.BOUND != m_bindingState)
			{
				if (m_threadFailure)
				{
					throw new System.IO.IOException("the error occurred in the read agent thread.");
				}
				zxkZ.Wait(this);
			}
			return m_dataSets.Count;
		}
	}

	public override void Init()
	{
		m_cursor = -1;
	}

	/// <summary>
	/// Init sets m_cursor to -1. Example: with Size 2 and state BOUND, calls return true for m_cursor 0, 1
	/// and 2, then false at 3. NOT_BOUND always gives false.
	/// </summary>
	public override bool Next()
	{
		m_cursor++;

		if (OZBindingState.NOT_BOUND == m_bindingState)
		{
			return false;
		}
		if (OZBindingState.BOUND == m_bindingState && m_cursor > Size)
		{
			return false;
		}
		return true;
	}
}
