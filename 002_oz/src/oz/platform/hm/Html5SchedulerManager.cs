using System;
using System.Collections;

using oz.util;

namespace oz.platform.hm
{
	/// <summary>
	/// The HTML5 managers known to this server, in configuration order. XEpq hands them out in
	/// turn (round robin over the active ones), so a caller that gets a connection error can ask
	/// again for the next one until it is back at the first. Methods lock the instance, as
	/// Html5ManagerEnvironment does while saving.
	/// </summary>
	internal class Html5SchedulerManager
	{
		private ArrayList m_infos;
		private int m_next = 0;

		internal Html5SchedulerManager(ArrayList infos)
		{
			m_infos = (infos == null) ? new ArrayList() : new ArrayList(infos);
		}

		internal int Length
		{
			get { lock (this) { return m_infos.Count; } }
		}

		internal Html5SchedulerInfo GetSchedulerInfo(int index)
		{
			lock (this)
			{
				return (Html5SchedulerInfo)m_infos[index];
			}
		}

		/// <summary>
		/// Throws when no manager has the alias.
		/// </summary>
		internal Html5SchedulerInfo GetSchedulerInfo(string alias)
		{
			Html5SchedulerInfo info = GetSchedulerInfo(alias, true);
			if (info == null)
				throw new ArgumentException("HTML5 manager alias is not found; " + alias);
			return info;
		}

		/// <summary>
		/// With nullIfAbsent set, an unknown alias gives null instead of an exception.
		/// </summary>
		internal Html5SchedulerInfo GetSchedulerInfo(string alias, bool nullIfAbsent)
		{
			lock (this)
			{
				int i = indexOf(alias);
				if (i >= 0)
					return (Html5SchedulerInfo)m_infos[i];
			}
			if (nullIfAbsent)
				return null;
			throw new ArgumentException("HTML5 manager alias is not found; " + alias);
		}

		/// <summary>
		/// The next active manager after the one handed out last, or null when none is active.
		/// </summary>
		internal Html5SchedulerInfo XEpq()
		{
			lock (this)
			{
				int count = m_infos.Count;
				for (int n = 0; n < count; n++)
				{
					int i = (m_next + n) % count;
					Html5SchedulerInfo info = (Html5SchedulerInfo)m_infos[i];
					if (info.Active)
					{
						m_next = (i + 1) % count;
						return info;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Registers an alias from its settings (html5manager_ip, html5manager_port, serverURL,
		/// active). Inactive or incomplete settings are not registered.
		/// </summary>
		internal void Add(string alias, IStringDictionary props)
		{
			lock (this)
			{
				if (indexOf(alias) >= 0)
					throw new ArgumentException("HTML5 manager alias already exists; " + alias);
				Html5SchedulerInfo info = create(alias, props);
				if (info != null)
					m_infos.Add(info);
			}
		}

		/// <summary>
		/// Replaces an alias. existProperties tells that the alias is in the settings file though
		/// not registered (an inactive one).
		/// </summary>
		internal void Modify(string alias, string newAlias, IStringDictionary props, bool existProperties)
		{
			lock (this)
			{
				int i = indexOf(alias);
				if (i < 0 && !existProperties)
					throw new ArgumentException("HTML5 manager alias is not found; " + alias);
				if (newAlias != alias && indexOf(newAlias) >= 0)
					throw new ArgumentException("HTML5 manager alias already exists; " + newAlias);

				Html5SchedulerInfo info = create(newAlias, props);
				if (i >= 0)
				{
					if (info != null)
						m_infos[i] = info;
					else
						m_infos.RemoveAt(i);
				}
				else if (info != null)
				{
					m_infos.Add(info);
				}
				if (m_infos.Count == 0 || m_next >= m_infos.Count)
					m_next = 0;
			}
		}

		internal void Remove(string alias, bool existProperties)
		{
			lock (this)
			{
				int i = indexOf(alias);
				if (i < 0)
				{
					if (!existProperties)
						throw new ArgumentException("HTML5 manager alias is not found; " + alias);
					return;
				}
				m_infos.RemoveAt(i);
				if (m_next >= m_infos.Count)
					m_next = 0;
			}
		}

		private int indexOf(string alias)
		{
			for (int i = 0; i < m_infos.Count; i++)
			{
				if (((Html5SchedulerInfo)m_infos[i]).Alias == alias)
					return i;
			}
			return -1;
		}

		private static Html5SchedulerInfo create(string alias, IStringDictionary props)
		{
			string ip = props["html5manager_ip"];
			string port = props["html5manager_port"];
			string active = props["active"];
			if (!OZString.IsNullOrEmpty(active) && OZString.EqualsIgnoreCase(active, "false"))
				return null;
			if (OZString.IsNullOrEmpty(ip) || OZString.IsNullOrEmpty(port))
				return null;
			return new Html5SchedulerInfo(ip, OZString.ParseInt(port, 9521), alias, props["serverURL"]);
		}
	}
}
