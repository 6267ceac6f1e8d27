/*
 * Carries a cache lookup's outcome: a hit flag, the CacheConfig in effect, a CachePosition
 * (aliased z1cZ) and the data as a Stream. All four are plain settable properties with no
 * validation.
 */
using System.IO;
using z1cZ = CachePosition;

internal class CacheResult
{
	private bool m_cacheHit;
	private CacheConfig m_cacheInfo;
	private z1cZ m_cachePosition;
	private Stream m_cacheData;
	
	public CacheResult() { }

	public bool CacheHit 
	{
		get { return m_cacheHit; }
		set { m_cacheHit = value; }
	}

	public CacheConfig CacheInfo
	{
		get { return m_cacheInfo; }
		set { m_cacheInfo = value; }
	}

	public z1cZ CachePosition 
	{
		get { return m_cachePosition; }
		set { m_cachePosition = value; }
	}

	public Stream CacheData 
	{
		get { return m_cacheData; }
		set { m_cacheData = value; }
	}
}
