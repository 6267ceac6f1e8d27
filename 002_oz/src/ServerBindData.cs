using System;
using System.Collections;

/// <summary>
/// Holds the server-bind cache entries (serverbind.active in the cache settings): bound data by
/// key, with the second it was stored. Dispose drops every entry.
/// </summary>
internal class ServerBindData : IDisposable
{
	private Hashtable m_entries = Hashtable.Synchronized(new Hashtable());

	public ServerBindData()
	{
	}

	public void Dispose()
	{
		m_entries.Clear();
	}
}
