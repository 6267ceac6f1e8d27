/*
 * Holds one repository user's account data (name, numeric ID, group memberships, description,
 * password, direct and indirect authority, session and login state, allowed-IP text) and converts
 * it to and from a string-keyed attribute list carried on an OZDataStream. Write fills the list
 * and passes it to OZDictionary.Write. Read takes the list from OZDictionary.Read and parses each
 * key back, so the two methods must keep identical keys and encodings. Group memberships are
 * flattened into a count key plus numbered id/name pairs.
 */
using System;
using System.Collections;
using System.Text;

using oz.util;
using oz.framework.repository;

using oz.framework.cp.io;
using OZGroupInfo = NameNumber;

internal class OZRepositoryUserImpl : OZRepositoryUser, oz.util.ITransportable {

	private String m_name;
	private int m_id;
	/// <summary>
	/// Holds OZGroupInfo entries, each an ID and a name. The list is created in the constructor so
	/// AddGroup and Read can append to it straight away.
	/// </summary>
	private ArrayList m_groups; 
	private String m_description;
	private String m_password;
	private bool m_loggedIn;
	
	private int m_sessionID;
	private Authority m_directAuthority;
	private Authority m_indirectAuthority;
	private bool m_abletLogon;
	private string m_allowip;
	
	public OZRepositoryUserImpl() : base(){
		m_groups = new ArrayList();
	}
	
	public void AddGroup(int id, String name){
		m_groups.Add(new OZGroupInfo(id, name));
	}          	

	public String Name {
		get { return m_name; }
		set { m_name = value; }
	}
	
	public int ID {
		get { return m_id; }
		set { m_id = value; }
	}
	
	public String Description {
		get { return m_description; }
		set { m_description = value; }
	}
	
	public String Password {
		get { return m_password; }
		set { m_password = value; }
	}
	
	public Authority DirectPermission{
		get { return m_directAuthority; }
		set { m_directAuthority = value; }
	}
	
	public Authority IndirectPermission{
		get { return m_indirectAuthority; }
		set { m_indirectAuthority = value; }
	}
	
	/// <summary>
	/// Effective authority is the bitwise OR of the direct and indirect flags, so a right granted
	/// by either source is present.
	/// </summary>
	public Authority Permission{
		get { return m_directAuthority | m_indirectAuthority;}
	}
	
	public bool IsLoggedIn{
		get { return m_loggedIn; }
		set { m_loggedIn = value; }
	}
	
	public int SessionID{
		get { return m_sessionID; }
		set { m_sessionID = value; }
	}
	
	public bool IsAbleToLogin{
		get { return m_abletLogon; }
		set { m_abletLogon = value; }
	}
	
	/// <summary>
	/// Returns the list object itself, so a caller that adds or removes items changes this user's
	/// groups.
	/// </summary>
	public System.Collections.IList Groups {
		get { return m_groups; }
	}
	
	public string Allowip{
		get { return m_allowip; }
		set { m_allowip = value;}
	}
	
	/// <summary>
	/// Groups come from key g# (the count) and keys gid1/gname1 up to gidN/gnameN. For g# = 2 the
	/// loop reads gid1, gname1, gid2, gname2. The entries are appended to whatever m_groups already
	/// holds.
	/// </summary>
	public void Read(OZDataStream @in){
		OZAttributeList attributeList = new OZAttributeList();
		OZDictionary.Read(attributeList, @in);

		m_name = attributeList["n"];
		m_id = OZString.ParseInt(attributeList["u"]);

		int gc = OZString.ParseInt(attributeList["g#"]);
		for(int i = 1; i <= gc; i++){
			m_groups.Add(new OZGroupInfo(OZString.ParseInt(attributeList["gid" + i]), attributeList["gname" + i]));
		}

		m_description = attributeList["d"];
		m_password = attributeList["p"];

		// Authority values are written as decimal text of their int value and parsed back here as
		// a byte.
		m_directAuthority = (Authority) OZString.ParseByte(attributeList["dp"]);
		m_indirectAuthority = (Authority) OZString.ParseByte(attributeList["idp"]);

		m_sessionID = OZString.ParseInt(attributeList["s"]);
		// Only the exact text t means logged in; any other value reads as false.
		m_loggedIn = string.Equals(attributeList["i"], "t");
		m_allowip = attributeList["allowip"];
	}
	
	public void Write(OZDataStream @out)
	{
		OZAttributeList attributeList = new OZAttributeList();
		
		attributeList["n"] = m_name;
		attributeList["u"] = m_id.ToString();
		
		int groupCount = m_groups.Count;
		attributeList["g#"] = groupCount.ToString();
		
		OZGroupInfo groupInfo;
		// The loop is 1-based to match the key numbering Read expects, hence index i - 1 into the
		// 0-based list.
		for(int i = 1; i <= groupCount; i++){
			groupInfo = (OZGroupInfo) m_groups[i - 1];
			attributeList["gid" + i] = groupInfo.ID.ToString();
			attributeList["gname" + i] = groupInfo.Name;
		}

		attributeList["d"] = m_description;
		attributeList["p"] = m_password;
		attributeList["dp"] = ((int)m_directAuthority).ToString();
		attributeList["idp"] = ((int)m_indirectAuthority).ToString();

		attributeList["s"] = m_sessionID.ToString();
		attributeList["i"] = m_loggedIn ? "t" : "f";
		attributeList["allowip"] = m_allowip;

		OZDictionary.Write(attributeList, @out);
	}
	
	public override String ToString(){
		StringBuilder sbUserInfo = new StringBuilder(256);

		sbUserInfo.Append("Name : " + m_name + Environment.NewLine);
		sbUserInfo.Append("ID : " + m_id + Environment.NewLine);
		sbUserInfo.Append("Description : " + m_description + Environment.NewLine);
		sbUserInfo.Append("Is logged in : " + m_loggedIn);
		// Only the first group, if there is one, is printed.
		sbUserInfo.Append("Group : " + (m_groups.Count > 0 ? m_groups[0] : null));
		
		return sbUserInfo.ToString();
	}
}
