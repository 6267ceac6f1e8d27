/*
 * Holds one repository category's name, IDs, permissions, description, full path and administrator
 * list. It converts this data to and from an OZAttributeList dictionary on an OZDataStream. Write
 * stores each field under a short string key, with numbers as decimal text, and Read expects the
 * same keys and parses them back, so the two methods must keep the same key set. Administrators
 * are flattened into a count plus numbered key pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using oz.framework.repository;
using oz.framework.cp.io;
using oz.util;
using CUserInfo = NameNumber;


namespace oz.framework.cp.message.repository
{
	/// <summary>
	/// Class CCategoryInfo
	/// </summary>
    internal class CCategoryInfo : OZRepositoryCategory, ITransportable
	{
		private string m_categoryName;
		private int m_categoryID;
		private int m_parentID;
		private Authority m_directPermission;
		private Authority m_indirectPermission;
		private string m_description;
		private string m_fullPath;
		/// <summary>
		/// Holds CUserInfo entries; the constructor creates it empty, and AddCategoryAdministrator
		/// or Read fill it.
		/// </summary>
		private ArrayList m_categoryAdministrator;

		public CCategoryInfo() {
			m_categoryAdministrator = new ArrayList();
		}

		public void AddCategoryAdministrator(int id, string name) {
			m_categoryAdministrator.Add(new CUserInfo(id, name));
		}

		public string Name {
			get { return m_categoryName; }
			set { m_categoryName = value; }
		}

		public int ID {
			get { return m_categoryID; }
			set { m_categoryID = value; }
		}

		public int ParentID {
			get { return m_parentID; }
			set { m_parentID = value; }
		}

		public Authority DirectPermission {
			get { return m_directPermission; }
			set { m_directPermission = value; }
		}

		public Authority IndirectPermission {
			get { return m_indirectPermission; }
			set { m_indirectPermission = value; }
		}

		/// <summary>
		/// The effective permission is the bitwise OR of the direct and indirect flags, so a flag
		/// granted either way shows here.
		/// </summary>
		public Authority Permission {
			get { return m_directPermission | m_indirectPermission; }
		}

		public string Description {
			get { return m_description; }
			set { m_description = value; }
		}

		public string FullPath {
			get { return m_fullPath; }
			set { m_fullPath = value; }
		}

		/// <summary>
		/// Returns the field itself, so changes made through it are what Write later serializes.
		/// </summary>
		public IList Administrators
		{
			get { return m_categoryAdministrator; }
		}

		#region ITransportable Members

		public void Read(OZDataStream @in)
		{
			OZAttributeList attributes = new OZAttributeList();
			OZDictionary.Read(attributes, @in);

			m_categoryName = attributes["n"];
			m_categoryID = OZString.ParseInt(attributes["c"]);
			m_parentID = OZString.ParseInt(attributes["pc"]);

			// Administrator keys are 1-based: with u#=2 the loop reads u1/un1 and then u2/un2.
			// Entries are appended to whatever the list already holds.
			int categoryCount = OZString.ParseInt(attributes["u#"]);
			for (int i = 1; i <= categoryCount; i++) {
				m_categoryAdministrator.Add(new CUserInfo(OZString.ParseInt(attributes["u" + i]), attributes["un" + i]));
			}

			// Both permissions are parsed as bytes and then cast to Authority.
			m_directPermission = (Authority)OZString.ParseByte(attributes["dp"]); 
			m_indirectPermission = (Authority)OZString.ParseByte(attributes["idp"]);
			m_description = attributes["d"];
			m_fullPath = attributes["f"];
		}

		public void Write(OZDataStream @out)
		{
			OZAttributeList attributes = new OZAttributeList();
			attributes["n"] = m_categoryName;
			attributes["c"] = m_categoryID.ToString();
			attributes["pc"] = m_parentID.ToString();

			int count = m_categoryAdministrator.Count;
			attributes["u#"] = count.ToString();
			// Index i is 1-based for the keys while the list is 0-based, hence i - 1; three
			// administrators produce u#=3, u1..u3 and un1..un3.
			for (int i = 1; i <= count; i++) {
				CUserInfo info = (CUserInfo)m_categoryAdministrator[i - 1];
				attributes["u" + i] = info.ID.ToString();
				attributes["un" + i] = info.Name;
			}

			attributes["dp"] = ((int)m_directPermission).ToString();
			attributes["idp"] = ((int)m_indirectPermission).ToString();
			attributes["d"] = m_description;
			attributes["f"] = m_fullPath;

			OZDictionary.Write(attributes, @out);
		}

		#endregion

		public override string ToString()
		{
			return "Name : " + m_categoryName + Environment.NewLine +
				   "ID : " + m_categoryID + Environment.NewLine + 
				   "Parent ID : " + m_parentID;
		}
	}
}
