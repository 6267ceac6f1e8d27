/*
 * Holds one repository group's record and moves it across an OZDataStream as a flat attribute
 * dictionary with short string keys. Read and Write use the same keys, so a record written by one
 * side is read back field for field by the other. Administrators are flattened into a count under
 * "u#" plus pairs "uN"/"unN" numbered from 1. Permission merges the direct and indirect values
 * with a bitwise OR. Read adds administrators to the current list without clearing it, so each
 * read needs a fresh instance.
 */
using System;
using System.Collections;
using oz.framework.cp.io;
using oz.util;
using oz.framework.repository;
using OZGroupAdministrator = NameNumber;

internal class OZRepositoryGroupInfo : OZRepositoryGroup, ITransportable {
	
	private string m_name;
	private int m_id;
	private int m_parentID;
	private Authority m_directPermission;
	private Authority m_indirectPermission;
	private string m_description;
	private string m_fullPath;


	/// <summary>
	/// Filled by AddGroupAdministrator and by Read; Administrators returns this same list, so
	/// changes made through it change the record.
	/// </summary>
	private ArrayList m_administrators;
	
	
	public OZRepositoryGroupInfo () {
		m_administrators = new ArrayList();
	}
	
	
	public void AddGroupAdministrator (int id, string name) {
		m_administrators.Add(new OZGroupAdministrator(id, name));
	}
	
	
	public IList Administrators {
		
		get {
			return m_administrators;
		}
	}
	
	
	public string Name {
	
		get {
			return m_name;
		}
		
		set {
			m_name = value;
		}
	}
	
	
	public int ID {
	
		get {
			return m_id;
		}
		
		set {
			m_id = value;
		}
	}
	
	
	/// <returns>ParentGroup Id</returns>
	public int ParentID {
	
		get {
			return m_parentID;
		}
		
		set {
			m_parentID = value;
		}
	}
	
	
	public Authority DirectPermission {
	
		get {
			return m_directPermission;
		}
		
		set {
			m_directPermission = value;
		}
	}
	
	
	public Authority IndirectPermission {
	
		get {
			return m_indirectPermission;
		}
		
		set {
			m_indirectPermission = value;
		}
	}
	
	
	public string FullPath {
	
		get {
			return m_fullPath;
		}
		
		set {
			m_fullPath = value;
		}
	}
	
	
	public string Description {
	
		get {
			return m_description;
		}
		
		set {
			m_description = value;
		}
	}
	
	
	/// <summary>
	/// Union of both permission sets: if the direct value holds only bit 1 and the indirect value
	/// only bit 2, the result holds both bits, numerically 3.
	/// </summary>
	public Authority Permission {
	
		get {
			return m_directPermission | m_indirectPermission;
		}
	}
	
	
	/// <summary>
	/// 그룹 정보를 읽어들인다.
	/// 그룹의 관리자 정보도 읽어들인다.
	/// </summary>
	public void Read (OZDataStream @in) {
		OZAttributeList info = new OZAttributeList();
		OZDictionary.Read(info, @in);
		
		m_name = info["n"];
		m_id = OZString.ParseInt(info["g"]);
		m_parentID = OZString.ParseInt(info["pg"]);
		
		// The loop is 1-based to match the key numbering, so "u#" = 2 reads u1/un1 and then
		// u2/un2; a count of 0 adds no entries.
		int i = OZString.ParseInt(info["u#"]);
		for(int x = 1; x <= i; x++) {
		    m_administrators.Add(new OZGroupAdministrator(
		    	OZString.ParseInt(info["u" + x]),
		    	info["un" + x]
		    ));
		}
		
		// Both permissions come back through ParseByte before the cast, while Write stores them as
		// decimal int strings, so a value survives the round trip only if it fits in a byte.
		m_directPermission = (Authority) OZString.ParseByte(info["dp"]);
		m_indirectPermission = (Authority) OZString.ParseByte(info["idp"]);
		m_description = info["d"];
		m_fullPath = info["f"];
	}
	
	
	/// <summary>
	/// 그룹 정보와 그룹 관리자 정보를 OutputStream에 기록한다.
	/// </summary>
	public void Write (OZDataStream @out) {
		OZAttributeList info =  new OZAttributeList();
		info["n"] = m_name;
		info["g"] = m_id.ToString();
		info["pg"] = m_parentID.ToString();
		
        int i = m_administrators.Count;
		info["u#"] = i.ToString();
		
		OZGroupAdministrator admin;
		for(int x = 1; x <= i; x++) {
		    // Keys run from 1 while the list index runs from 0, hence x - 1: with two
		    // administrators, index 0 goes to u1/un1 and index 1 to u2/un2.
		    admin = (OZGroupAdministrator) m_administrators[x - 1];
		    info["u" + x] = admin.ID.ToString();
		    info["un" + x] = admin.Name;
		}
		
		info["dp"] = ((int) m_directPermission).ToString();
		info["idp"] = ((int) m_indirectPermission).ToString();
		info["d"] = m_description;
		info["f"] = m_fullPath;
		OZDictionary.Write(info, @out);
	}

	/// <summary>
	/// Shows only the name, id and parent id; permissions, path and administrators are left out.
	/// </summary>
	public override string ToString() {
		return
			"Name : " + m_name + System.Environment.NewLine +
			"ID : " + m_id + System.Environment.NewLine +
			"Parent group ID : " + m_parentID;
	}
}
