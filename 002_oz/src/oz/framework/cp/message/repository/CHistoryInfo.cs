/*
 * Carries one history entry of a repository item (its path, version, check-in user and time text)
 * and moves it through an OZAttributeList on an OZDataStream. Write and Read use the same four
 * keys, with the version as decimal text.
 */
using System;
using oz.framework.cp.io;
using oz.util;

namespace oz.framework.cp.message.repository
{
	/// <summary>
	/// Class CHistoryInfo
	/// </summary>
	internal class CHistoryInfo : oz.framework.repository.OZRepositoryHistory, ITransportable
	{
		private string m_filePath;
		private int m_version;
		private string m_accessTime;
		private string m_userName;

		public CHistoryInfo() { }

		public string ItemPath {
			get { return m_filePath; }
			set { m_filePath = value; }
		}

		public int ItemVersion {
			get { return m_version; }
			set { m_version = value; }
		}

		/// <summary>
		/// The time is kept as the string received; no date parsing happens here.
		/// </summary>
		public string Date {
			get { return m_accessTime; }
			set { m_accessTime = value; }
		}

		public string CheckInUser {
			get { return m_userName; }
			set { m_userName = value; }
		}

		public void Read(OZDataStream @in)
		{
			OZAttributeList attributes = new OZAttributeList();
			OZDictionary.Read(attributes, @in);

			m_filePath = attributes["f"];
			// Key f is the item path, v the version, u the user and d the time; Write must use the
			// same mapping.
			m_version = OZString.ParseInt(attributes["v"]);
			m_userName = attributes["u"];
			m_accessTime = attributes["d"];
		}

		public void Write(OZDataStream @out)
		{
			OZAttributeList attributes = new OZAttributeList();

			attributes["f"] = m_filePath;
			attributes["v"] = m_version.ToString();
			attributes["u"] = m_userName;
			attributes["d"] = m_accessTime;
			
			OZDictionary.Write(attributes, @out);
		}

		public override string ToString()
		{
			return "Full path : " + m_filePath + Environment.NewLine +
				   "Version : " + m_version + Environment.NewLine + 				   
				   "Checkin user name : " + m_userName + Environment.NewLine +
				   "Update time : " + m_accessTime;

		}
	}
}
