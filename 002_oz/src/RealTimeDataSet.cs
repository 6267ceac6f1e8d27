using System.Collections;

using oz.dm;
using oz.framework.cp.io;
using zzbZ = oz.dm.mid.ClientDataSet;
using zGcZ = RecordInfo;
using zskZ = IOUtil;
using zxkZ = MonitorHelper;

/// <summary>
/// Readers block in zxkZ.Wait on this object until a writer calls zxkZ.WakeUp with it.
/// </summary>
sealed class RealTimeDataSet : zzbZ
{
	private OZDataStream m_outputStream; 

    private bool m_hasData;

    private int m_receivedRows;

    public OZDataStream OutputStream
    {
        set
        {
            m_outputStream = value;
        }
    }

	internal RealTimeDataSet()
	{
		m_recordInfos = new ArrayList();
	}

	/// <summary>
	/// Each record increments m_receivedRows and wakes waiters, so a blocked IsEOF can see the new row.
	/// </summary>
	public void AddRecordInfo(int length, int position)
	{
		m_hasData = true;
		zGcZ rInfo = new zGcZ();
		rInfo.Length = length;
		rInfo.Position = position;

		m_recordInfos.Add(rInfo);
		m_receivedRows++;
		zxkZ.WakeUp(this);
	}

	public override int RowCount
	{
		get
		{
			while (!m_isCompleted)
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
	/// Rows of zero or below are ignored. Otherwise this blocks until m_rowCount reaches row.
	/// </summary>
	public override void Move(int row)
	{
		if (row <= 0)
		{
			return;
		}
		while (m_rowCount < row)
		{
			zxkZ.Wait(this);
		}

		m_currentRow = row - 1;

		ReadRow();

		m_currentRow = row;
	}

	/// <summary>
	/// m_isCompleted and m_rowCount are set before WakeUp, so woken waiters see the final count.
	/// </summary>
	public void Complete()
	{
		m_isCompleted = true;
		m_rowCount = null == m_recordInfos ? 0 : m_recordInfos.Count;
		zskZ.Finalize(m_outputStream);
		zxkZ.WakeUp(this);
	}

	public void Write(byte[] data, int offset, int length)
	{
		m_outputStream.Write(data, offset, length);
	}

	/// <summary>
	/// Before m_isCompleted is set, each wake-up reports more data once m_currentRow is below m_receivedRows. It reports EOF
	/// once m_threadFailure is set.
	/// </summary>
	public override bool IsEOF
	{
		get
		{
			if (m_isCompleted)
			{
				return m_currentRow >= m_rowCount;
			}

			do
			{
				zxkZ.Wait(this);
				if (m_currentRow < m_receivedRows)
				{
					return false;
				}
				if (m_isCompleted)
				{
					return m_currentRow >= m_rowCount;
				}

			} while (!m_threadFailure);

			return true;
		}
	}

	public override bool ContainsData
	{
		get
		{
			while (!m_isCompleted && !m_hasData)
			{
				zxkZ.Wait(this);
			}
			
			return m_hasData;
		}
	}
}
