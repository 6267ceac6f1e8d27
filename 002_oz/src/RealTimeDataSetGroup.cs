using System;

using oz.dm;
using oz.framework.cp.io;
using zHbZ = DataSetList;
using zzbZ = oz.dm.mid.ClientDataSet;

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
		result.DataSetName = xKhQ;
		result.DoSign = xgiQ;
		result.ProtocolType = xJhQ;
		result.MetaSet = xPhQ;
		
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
		this.xKhQ = @in.ReadUTF();
		string protocol = @in.ReadUTF();
		this.xiiQ = @in.ReadUTF();
		
        this.xJhQ = (ProtocolType) Enum.Parse(typeof(ProtocolType), protocol, true);
		this.xPhQ.Read(@in, this.xJhQ);

		@in.ReadInt();
	}

	/// <summary>
	/// A negative index gives null. Otherwise this waits until the set exists and is filled, then
	/// sets Lock to this group. It throws IOException(xGhQ) once xUhQ is set, and gives null past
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
			if ((xfiQ.Count > index))
			{
				zzbZ dataSet = ((zzbZ) (xfiQ[index]));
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
				if (xUhQ)
				{
					throw new System.IO.IOException(xGhQ);
				}
				if (xfiQ.Count > index)
				{
					zzbZ dataSet = ((zzbZ) (xfiQ[index]));
					dataSet.Lock = this;
					while (!(dataSet.IsFilled))
					{
						zxkZ.Wait(this);
					}
					return dataSet;
				}
			}
			while (OZBindingState.BOUND != xhiQ);
			if ((Size <= index))
			{
				return null;
			}
			else
			{
				return ((zzbZ) (xfiQ[index]));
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
			return ((zzbZ) (xfiQ[index]));
		}
	}

	public override int DataSetCount
	{
		get
		{
			while (OZBindingState.BOUND != xhiQ)
			{
				if (xUhQ)
				{
					throw new System.IO.IOException(xGhQ);
				}
				zxkZ.Wait(this);
			}
			return xfiQ.Count;
		}
	}

	public override void Init()
	{
		xliQ = -1;
	}

	/// <summary>
	/// Init sets xliQ to -1. Example: with Size 2 and state BOUND, calls return true for xliQ 0, 1
	/// and 2, then false at 3. NOT_BOUND always gives false.
	/// </summary>
	public override bool Next()
	{
		xliQ++;

		if (OZBindingState.NOT_BOUND == xhiQ)
		{
			return false;
		}
		if (OZBindingState.BOUND == xhiQ && xliQ > Size)
		{
			return false;
		}
		return true;
	}
}
