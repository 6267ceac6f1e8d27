/*
 * Holds the metadata of one repository entry (name, ID, type, description, checkout state, update
 * time, direct and inherited permissions, administrators and categories) and converts it to and
 * from a keyed attribute list on an OZDataStream. Write fills an OZAttributeList with short string
 * keys and passes it to OZDictionary.Write. Read does the reverse with the same keys, so the two
 * must change together. Administrators and categories are flattened into a count key plus numbered
 * key pairs that start at 1.
 */
using System;
using System.Collections;

using oz.framework.repository;
using oz.framework.cp.io;
using oz.util;

internal class WebFolder : ITransportable, OZRepositoryItem {

	// ID and Name
	private string m_itemName;
	private int m_itemID;

	// Load
	private OZItemType m_itemType;
	private string m_description = string.Empty;
	private int m_checkOut_userID;
	private string m_checkOut_userName;
	private string m_checkOut_folder;
	private string m_UpdateTime;
	internal int m_ver = 0;

	// Copy 액션일때 적용하는 Time
	private long m_UpdateTimeL;

	// Permission
	private Authority m_auth;
	private Authority m_authInherited;

	// Administrator
	private ArrayList m_adminList = new ArrayList();

	// Category
	private ArrayList m_categoryList = new ArrayList();

	public string Name  {
		get {
			return m_itemName;
		}
		set {
			m_itemName = value;
		}
	}

	public int ID  {
		get {
			return m_itemID;
		}
		set {
			m_itemID = value;
		}
	}

	public OZItemType Type {
		get { return m_itemType; }
		set { m_itemType = value; }
	}

	public string Description {
		get {
			return m_description;
		}
		set {
			m_description = value;
		}
	}

	public int CheckOutUserID  {
		get {
			return m_checkOut_userID;
		}
		set {
			m_checkOut_userID = value;
		}
	}

	public string CheckOutUserName {
		get { return m_checkOut_userName; }
		set { m_checkOut_userName = value; }
	}

	public string CheckOutFolder {
		get { return m_checkOut_folder; }
		set { m_checkOut_folder = value; }
	}

	public string UpdateTime {
		get { return m_UpdateTime; }
		set { m_UpdateTime = value; }
	}

	public long UpdateTimeL {
		get { return m_UpdateTimeL; }
		set { m_UpdateTimeL = value; }
	}

	/// <summary>
	/// A checkout user ID of -1 means no one holds the checkout; any other value, including 0,
	/// counts as checked out.
	/// </summary>
	public bool IsCheckedOut {
		get { return !(-1 == m_checkOut_userID); }
	}
	
	public Authority DirectPermission {
		get { return m_auth; }
		set { m_auth = value; }
	}

	public Authority IndirectPermission {
		get { return m_authInherited; }
		set { m_authInherited = value; }
	}

	/// <summary>
	/// Returns the live list, so changes by callers are what Write serializes; Write casts each
	/// entry to NameNumber.
	/// </summary>
	public IList Administrators {
		get { return m_adminList; }
	}

	public IList Categories {
		get { return m_categoryList; }
	}

	internal int Version {
		get {
			return m_ver;
		}
		set {
			m_ver = value;
		}
	}

	public void AddCategory(int id, string path) {
		m_categoryList.Add(new CategoryPath(id, path));
	}

	public void AddAdministrator(int id, string name) {
		m_adminList.Add(new NameNumber(id, name));
	}

	/// <summary>
	/// Fills every field from one attribute list, parsing numbers through OZString. Administrators
	/// and categories are appended to the existing lists rather than replacing them, so reading
	/// into an object that already holds entries keeps the old ones ahead of the new.
	/// </summary>
	public void Read(OZDataStream @in) {
		OZAttributeList m_header = new OZAttributeList();
		OZDictionary.Read(m_header, @in);

		m_itemName = m_header["n"];
		m_itemID = OZString.ParseInt(m_header["i"]);
		m_itemType = (OZItemType)OZString.ParseInt(m_header["t"]);
		m_description = m_header["d"];
		m_checkOut_userID = OZString.ParseInt(m_header["ci"]);
		m_checkOut_folder = m_header["f"];
		m_UpdateTime = m_header["u"];
		// Write stores permissions as an int string, but they are parsed back here as a byte.
		m_auth = (Authority)OZString.ParseByte(m_header["p"]);
		m_authInherited = (Authority)OZString.ParseByte(m_header["ip"]);
		m_checkOut_userName = m_header["cu"];

		int adminCount;
		int tempID;
		string tempName;

		// Keys are numbered from 1: with two admins the list holds a#=2, ai1, an1, ai2, an2. A
		// count of 0 adds nothing.
		adminCount = OZString.ParseInt(m_header["a#"]);
		for(int i = 1; i <= adminCount; ++i) {
			tempID = OZString.ParseInt(m_header["ai" + i]);
			tempName = m_header["an" + i];

			m_adminList.Add(new NameNumber(tempID, tempName));
		}

		// category
		int categoryCount;
		int tempCID;
		string tempCPath;

		categoryCount = OZString.ParseInt(m_header["c#"]);
		for(int i = 1; i <= categoryCount; ++i) {
			// The numbered keys ci1, ci2 and so on are separate from the plain ci key that holds
			// the checkout user ID.
			tempCID = OZString.ParseInt(m_header["ci" + i]);
			tempCPath = m_header["cn" + i];

			m_categoryList.Add(new CategoryPath(tempCID, tempCPath));
		}
	}

	/// <summary>
	/// Builds the attribute list with the keys Read expects and writes it in one call; UpdateTimeL
	/// and Version are not included.
	/// </summary>
	public void Write(OZDataStream @out) {
		OZAttributeList m_header = new OZAttributeList();
		
		m_header["n"] = m_itemName;
		m_header["i"] = m_itemID.ToString();
		m_header["t"] = ((int)m_itemType).ToString();
		m_header["d"] = m_description;
		m_header["ci"] = m_checkOut_userID.ToString();
		m_header["f"] = m_checkOut_folder;
		m_header["u"] = m_UpdateTime;
		m_header["p"] = ((int)m_auth).ToString();
		m_header["ip"] = ((int)m_authInherited).ToString();
		m_header["cu"] = m_checkOut_userName;

		int adminCount;
		NameNumber tempNameNumber;

		adminCount = m_adminList.Count;
		m_header["a#"] = adminCount.ToString();
		for(int i = 1; i <= adminCount; ++i) {
			// Key numbers are 1-based, so the list entry is at i - 1.
			tempNameNumber = (NameNumber)m_adminList[i - 1];
			m_header["ai" + i] = tempNameNumber.ID.ToString();
			m_header["an" + i] = tempNameNumber.Name;
		}

		int categoryCount;
		CategoryPath tempCategoryPath;

		categoryCount = m_categoryList.Count;
		m_header["c#"] = categoryCount.ToString();
		for(int i = 1; i <= categoryCount; ++i) {
			tempCategoryPath = (CategoryPath)m_categoryList[i - 1];
			m_header["ci" + i] = tempCategoryPath.ID.ToString();
			m_header["cn" + i] = tempCategoryPath.FullPath;
		}

		OZDictionary.Write(m_header, @out);
	}

	/// <summary>
	/// Text dump for display only; permissions, administrators and categories are left out.
	/// </summary>
	public override string ToString() {
		System.Text.StringBuilder buf = new System.Text.StringBuilder(512);

		buf.Append("Name : " + m_itemName + Environment.NewLine);
		buf.Append("ID : " + m_itemID + Environment.NewLine);
		buf.Append("Type : " + m_itemType + Environment.NewLine);
		buf.Append("Description : " + m_description + Environment.NewLine);
		buf.Append("Checkout user ID : " + m_checkOut_userID + Environment.NewLine);
		buf.Append("Checkout user name : " + m_checkOut_userName + Environment.NewLine);
		buf.Append("Checkout folder : " + m_checkOut_folder + Environment.NewLine);
		buf.Append("Update time : " + m_UpdateTime + Environment.NewLine);
		return buf.ToString();
	}
}
