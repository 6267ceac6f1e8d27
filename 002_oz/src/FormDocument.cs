using System;
using System.IO;
using System.Collections;

/// <summary>
/// Holds form, data, modification and parameter bytes in dictionaries keyed by name, plus a list of
/// per-page dictionaries and a list of titles. Titles take no part in any stream.
/// </summary>
internal class FormDocument {
	private FormHeader header = new FormHeader();
	/// <summary>
	/// Hashtable enumerates in hash order, not insertion or key order. A stream built from several
	/// entries therefore concatenates them in an order the caller cannot set.
	/// </summary>
	private IDictionary forms = new Hashtable();
	private IDictionary data = new Hashtable();
	private IDictionary modifications = new Hashtable();
	private IDictionary parameters = new Hashtable();
	private IList pages = new ArrayList();
	private IList titles = new ArrayList();
	/// <summary>
	/// Header 를 반환하는 property
	/// </summary>
	public FormHeader Header {
		get {
			return this.header;
		}
		set {
			this.header = value;
		}
	}

	/// <summary>
	/// Document 파트 수정에 대한 메소드(for Form Editor)
	/// </summary>
	public void UpdateModificationHeader() {
	}

	/// <summary>
	/// setForm에 대한 byte[]를 get;에 대한 byte[] 객체로 반환하는 property
	/// </summary>
	public byte[] Form {
		get {			
			// Same slot as SetForm("a0", ...); returns null when nothing is stored under "a0".
			// Data, Modification and Parameter work the same way with "b0", "c0" and "d0".
			return (byte[])this.forms["a0"];
		}
		set {
			this.forms["a0"] = value; 
		}
	}

	/// <summary>
	/// setModification에 대한 byte[]를 get;에 대한 byte[] 객체로 반환하는 property
	/// </summary>
	public byte[] Modification {
		get {
			return (byte[])this.modifications["c0"];
		}
		set {
			this.modifications["c0"] = value;
		}
	}

	/// <summary>
	/// setData에 대한 byte[]를 get;에 대한 byte[] 객체로 반환하는 property
	/// </summary>
	public byte[] Data {
		get {
			return (byte[])this.data["b0"];
		}
		set {
			this.data["b0"] = value;
		}
	}


	/// <summary>
	/// 단일 문서(Single Document)에 대한 Form의 정보를 IDictionary에 byte[] 형태로 저장하는 메소드
	/// </summary>
	/// <param name="name">Form을 저장할 때 사용할 key 값</param>
	/// <param name="b">Form에 대한 정보를 byte[]타입으로 저장</param>
	public void SetForm(string name, byte[] b) {
		this.forms[name] = b;
	}

	/// <summary>
	/// getForm()으로 단일 문서(Single Document)에 대한 Form의 정보가 들어있는
	/// IDictionary 객체를 반환하는 메소드
	/// </summary>
	/// <returns>단일 문서(Single Document)에 대한 Form의 정보가 들어있는
	/// IDictionary 객체</returns>
	public IDictionary GetForm() {
		// Returns the live dictionary, so changes made through it change this document.
		return this.forms;
	}


	private MemoryStream extractBytes(IDictionary dict) {
		MemoryStream outs = new MemoryStream();
		this.extractBytes(dict, outs);
		// Rewound so the caller reads from the first byte. An empty dictionary gives a zero-length
		// stream.
		outs.Position = 0;
		return outs;
	}
	
	private void extractBytes(IDictionary dict, MemoryStream target) {
		foreach (DictionaryEntry entry in dict) {
			// Every value must be a byte[]: null throws NullReferenceException and any other type
			// throws InvalidCastException. Entries are written back to back with no length or
			// separator, so 3 and 5 bytes give 8.
			byte[] b = (byte[])entry.Value;
			target.Write(b, 0, b.Length);
		}
	}

	/// <summary>
	/// 단일 문서(Single Document)에 대한 Form 정보가 들어있는 IDictionary를 MemoryStream으로 반환하는 메소드
	/// </summary>
	/// <returns>단일 문서(Single Document)에 대한 Form 정보가 들어있는 IDictionary에 저장된 byte[바이트 배열]
	/// 을 MemoryStream으로 반환하는 메소드</returns>
	public MemoryStream GetFormStream() {
		return this.extractBytes(this.forms);
	}

	/// <summary>
	/// 단일 문서(Single Document)에 대한 출력물 수정 작업에 대한 정보를(CompactObject) IDictionary에 저장하기 위한
	/// 메소드.
	/// </summary>
	/// <param name="name">출력물 수정 작업이 발생한 step이름</param>
	/// <param name="b">출력물 수정 부분에 대한 정보를 byte[]타입으로 저장</param>
	public void SetModification(string name, byte[] b) {
		this.modifications[name] = b;
	}

	/// <summary>
	/// 단일 문서(Single Document)에 대한 출력물 수정 작업에 대한 정보를(CompactObject) IDictionary에 저장된 정보
	/// 객체(IDictionary)를 반환하는 메소드이다.
	/// </summary>
	/// <returns>단일 문서(Single Document)에 대한 출력물 수정 작업에 대한
	/// 정보를(CompactObject) IDictionary</returns>
	public IDictionary GetModification() {
		return this.modifications;
	}

	/// <summary>
	/// 출력물 수정 작업 정보가 들어있는 IDictionary를 MemoryStream으로 반환하는 메소드
	/// </summary>
	public MemoryStream GetModificationStream() {
		return this.extractBytes(this.modifications);
	}

	/// <summary>
	/// 단일 문서(Single Document)에 대한 Document 정보를 IDictionary에 저장하기 위한 메소드
	/// </summary>
	/// <param name="name">Document를 저장할 때 사용할 key 값</param>
	/// <param name="b">Document에 대한 정보를 byte[]타입으로 저장</param>
	public void SetData(string name, byte[] b) {
		this.data[name] = b;
	}

	/// <summary>
	/// getData()으로 단일 문서(Single Document)에 대한 Document 정보가 들어있는
	/// IDictionary 객체를 반환하는 메소드
	/// </summary>
	/// <returns>Document 정보가 들어있는 IDictionary</returns>
	public IDictionary GetData() {
		return this.data;
	}

	/// <summary>
	/// 단일 문서(Single Document)에 대한 Document 정보가 들어있는 IDictionary를 MemoryStream으로 반환하는 메소드
	/// </summary>
	/// <returns>
	/// Document 정보가 들어있는 IDictionary에 저장된 byte[바이트 배열]을 MemoryStream으로 반환하는 메소드
	/// </returns>
	public MemoryStream GetDataStream() {
		return this.extractBytes(this.data);
	}

	/// <summary>
	/// setParameter에 대한 byte[]를 get;에 대한 byte[] 객체로 반환하는 property
	/// </summary>
	public byte[] Parameter {
		get {
			return (byte[])this.parameters["d0"];
		}
		set {
			this.parameters["d0"] = value; 
		}
	}

	/// <summary>
	/// 단일 문서(Single Document)의 Parameter 정보가 들어있는 IDictionary를 반환하는 메소드
	/// </summary>
	public IDictionary GetParameter() {
		return this.parameters;
	}

	/// <summary>
	/// 단일 문서(Single Document)의 Parameter 정보가 들어있는 IDictionary를 MemoryStream으로 반환하는 메소드
	/// </summary>
	/// <returns>단일 문서(Single Document)의 Parameter 정보가 들어있는 IDictionary에 저장된
	/// byte[바이트 배열]을 MemoryStream으로 반환하는 메소드
	/// </returns>
	public MemoryStream GetParameterStream() {
		return this.extractBytes(this.parameters);
	}

	/// <summary>
	/// 문서(Document)하나의 페이지 수만큼 동적으로 생성하여 페이지 정보를 가진
	/// IDictionary를 IList에 넣는다. IList에는 출력할 문서(Document)의 페이지 수 만큼 IDictionary가 들어가게 된다.
	/// </summary>
	/// <param name="pages">페이지 정보를 IDictionaly로 받음.</param>
	public void InsertPages(IDictionary pages) {
		this.pages.Add(pages);
	}

	/// <summary>
	/// 문서(Document) 하나의 페이지 수만큼 생성된 IDictionary가 들어있는 IList를 반환하는 property
	/// IList에는 출력할 문서(Document)의 페이지 수 만큼 IDictionary가 들어가게 된다.
	/// </summary>
	public IList Pages {
		get {
			return this.pages;
		}
		set {
			// Setting null makes InsertPages and GetPagesStream throw NullReferenceException.
			this.pages=value;
		}
	}

	/// <summary>
	/// 문서(Document)의 항목 이름을 IList에 넣는다.
	/// </summary>
	/// <param name="title">항목 이름</param>
	public void InputTitle(string title) {
		this.titles.Add(title);
	}

	/// <summary>
	/// 문서(Document)의 항목이름의 수만큼 생성된 항목 이름이 들어있는 IList를 반환하는 property
	/// </summary>
	public IList Titles {
		get {
			return this.titles;
		}
		set {
			this.titles = value;
		}
	}

	/// <summary>
	/// page 정보가 들어있는 IList의 페이지 수만큼 MemoryStream으로 반환하는 메소드
	/// </summary>
	/// <returns>page 정보가 들어있는 IList의 페이지 수만큼의 MemoryStream 객체</returns>
	public MemoryStream GetPagesStream() {
		MemoryStream outs = new MemoryStream();
		// Pages are written in list order, each page's entries in hash order, all into one stream.
		// Each element must be an IDictionary, or the loop throws InvalidCastException.
		foreach (IDictionary o in pages) {
			this.extractBytes(o, outs);
		}

		outs.Position = 0;
		return outs;
	}
}
