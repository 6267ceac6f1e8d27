/// <summary>
/// Holds a removal flag and a read counter for one cache entry; it sets no values of its own.
/// </summary>
internal class CacheEntryStatus
{
	private bool m_needToBeRemoved;
	private int m_readCount;

	public bool NeedToBeRemoved
	{
		get { return m_needToBeRemoved; }
		set { m_needToBeRemoved = value; }
	}

	public int ReadCount
	{
		get { return m_readCount; }
		set { m_readCount = value; }
	}
} // end CacheEntryStatus
