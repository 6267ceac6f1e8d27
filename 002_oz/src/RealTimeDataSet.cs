using System.Collections;

using oz.dm;
using oz.framework.cp.io;
using zzbZ = oz.dm.mid.ClientDataSet;

/// <summary>
/// Readers block in zxkZ.Wait on this object until a writer calls zxkZ.WakeUp with it.
/// </summary>
sealed class RealTimeDataSet : zzbZ
{
	private OZDataStream m_outputStream; 

    private bool m_hasData;

    public OZDataStream OutputStream
    {
        set
        {
            m_outputStream = value;
        }
    }

	internal RealTimeDataSet()
	{
		xNhQ = new ArrayList();
	}

	/// <summary>
	/// Each record increments x2dQ and wakes waiters, so a blocked IsEOF can see the new row.
	/// </summary>
	public void AddRecordInfo(int length, int position)
	{
		m_hasData = true;
		zGcZ rInfo = new zGcZ();
		rInfo.Length = length;
		rInfo.Position = position;

		xNhQ.Add(rInfo);
		x2dQ++;
		zxkZ.WakeUp(this);
	}

	public override int RowCount
	{
		get
		{
			while (!xVhQ)
			{
				zxkZ.Wait(this);
			}
			return base.RowCount;
		}
		set
		{
			base.RowCount = value;
			zxkZ.WakeUp(this);
		}
	}

	/// <summary>
	/// Rows of zero or below are ignored. Otherwise this blocks until xLhQ reaches row.
	/// </summary>
	public override void Move(int row)
	{
		if (row <= 0)
		{
			return;
		}
		while (xLhQ < row)
		{
			zxkZ.Wait(this);
		}

		xQhQ = row - 1;

		XQcq();

		xQhQ = row;
	}

	/// <summary>
	/// xVhQ and xLhQ are set before WakeUp, so woken waiters see the final count.
	/// </summary>
	public void Complete()
	{
		xVhQ = true;
		xLhQ = null == xNhQ ? 0 : xNhQ.Count;
		zskZ.Finalize(m_outputStream);
		zxkZ.WakeUp(this);
	}

	public void Write(byte[] data, int offset, int length)
	{
		m_outputStream.Write(data, offset, length);
	}

	/// <summary>
	/// Before xVhQ is set, each wake-up reports more data once xQhQ is below x2dQ. It reports EOF
	/// once xUhQ is set.
	/// </summary>
	public override bool IsEOF
	{
		get
		{
			if (xVhQ)
			{
				return xQhQ >= xLhQ;
			}

			do
			{
				zxkZ.Wait(this);
				if (xQhQ < x2dQ)
				{
					return false;
				}
				if (xVhQ)
				{
					return xQhQ >= xLhQ;
				}

			} while (!xUhQ);

			return true;
		}
	}

	public override bool ContainsData
	{
		get
		{
			while (!xVhQ && !m_hasData)
			{
				zxkZ.Wait(this);
			}
			
			return m_hasData;
		}
	}
}
