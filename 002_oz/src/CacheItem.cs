/// <summary>
/// Pairs a cached byte array with a long time value; both are plain settable properties with no
/// checks.
/// </summary>
internal class CacheItem
{
    private long m_cacheDataTime;
	private byte[] m_cacheData;

    public CacheItem() { }

	public long CacheDataTime
	{
		get { return m_cacheDataTime; }
		set { m_cacheDataTime = value; }
	}

	public byte[] CacheData
	{
		get { return m_cacheData; }
		set { m_cacheData = value; }
	}
}
