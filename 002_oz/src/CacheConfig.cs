/*
 * Holds one cache section's settings. Configure reads them from a string dictionary, and they are
 * written back either as key=value lines or as name/value string pairs, each name prefixed with
 * the section key. UseCache is derived once, in Configure, and has no setter, so changing the
 * other properties afterwards does not update it.
 */
using System;
using oz.util;
using oz.framework.cp;
using oz.framework.cp.io;

internal class CacheConfig
{
	private bool m_active;
	private String m_key = String.Empty;
	private int m_memoryValidTime;
	private int m_diskValidTime;
	/// <summary>
	/// 100 is also the default read in Configure, and on its own it keeps memory caching off.
	/// </summary>
	private int m_memoryThreshold = 100;
	private bool m_useCache;

	public CacheConfig() { }

	// configure

	public void Configure(String key, IStringDictionary props)
	{
		m_key = key;
		m_active = OZString.ParseBool(props["active"], false);
		m_memoryValidTime = OZString.ParseInt(props["memoryCacheValidTime"], 0);
		m_diskValidTime = OZString.ParseInt(props["diskCacheValidTime"], 0);
		m_memoryThreshold = OZString.ParseInt(props["freeMemoryPercentage"], 100);

		if (true == m_active)
		{
			// Caching is on when memory caching has a positive valid time and a threshold below
			// 100, or when disk caching has a positive valid time. For example, active with
			// memoryCacheValidTime 60, freeMemoryPercentage 100 and diskCacheValidTime 0 stays
			// off, while freeMemoryPercentage 80 turns it on.
			if ((0 < m_memoryValidTime && 100 > m_memoryThreshold) || 0 < m_diskValidTime)
			{
				m_useCache = true;
			}
		}
	}

	public bool Active
	{
		get { return m_active; }
		set { m_active = value; }
	}

	public int MemoryValidTime
	{
		get { return m_memoryValidTime; }
		set { m_memoryValidTime = value; }
	}

	public int DiskValidTime
	{
		get { return m_diskValidTime; }
		set { m_diskValidTime = value; }
	}

	public int MemoryThreshold
	{
		get { return m_memoryThreshold; }
		set { m_memoryThreshold = value; }
	}

	public bool UseCache
	{
		get { return m_useCache; }
	}

	public void Save(System.IO.StreamWriter sw)
	{
		// With key "report" the lines come out as report.active=...,
		// report.memoryCacheValidTime=... and so on.
		String prelude = m_key + "."; //to separate threshold properties

		sw.WriteLine(prelude + "active=" + m_active);
		sw.WriteLine(prelude + "memoryCacheValidTime=" + m_memoryValidTime);
		sw.WriteLine(prelude + "diskCacheValidTime=" + m_diskValidTime);
		sw.WriteLine(prelude + "freeMemoryPercentage=" + m_memoryThreshold);
	}

	public void Write(OZDataStream @out)
	{
		String prelude = m_key + "."; //to separate threshold properties

		// Each setting is written as two strings, the prefixed name and then the value text, in
		// the same order as Save.
		@out.WriteString(prelude + "active");
		@out.WriteString(m_active + "");

		@out.WriteString(prelude + "memoryCacheValidTime");
		@out.WriteString(m_memoryValidTime + "");

		@out.WriteString(prelude + "diskCacheValidTime");
		@out.WriteString(m_diskValidTime + "");

		@out.WriteString(prelude + "freeMemoryPercentage");
		@out.WriteString(m_memoryThreshold + "");
	}
}
