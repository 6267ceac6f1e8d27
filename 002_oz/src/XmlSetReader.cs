/*
 * Streams an XML document through XmlTextReader as a forward-only data reader. Parse moves to the
 * first element inside the data set element. GetSchemaTable builds column types either from a
 * FIELDINFO block of FIELD NAME/TYPE entries or from the first record's child elements, and Read
 * fills a dictionary of element texts for each record. The calls must come in this order: node
 * names, Parse, GetSchemaTable, then Read. When the schema is inferred, the first record is
 * already consumed, and the next Read hands it back. RegisterField decides whether each column is
 * treated as binary, numeric or string text.
 */
using System;
using System.IO;
using System.Collections;
using System.Data;
using System.Xml;
using valnolin.util;
using oz.util;
using oz.framework.db;
using valnolin.framework.util;
using valnolin.framework.policy;
using oz.framework.policy;

using DataType = oz.framework.db.DataType;
using zskZ = IOUtil;

internal class XmlSetReader : DataReader { 
	private const string XmlSetTag = "XMLSET";
	private const string ReservedTag1 = "xvpQ";
	private const string ReservedTag2 = "xwpQ";
	private const string NameAttribute = "NAME";
	private const string TypeAttribute = "TYPE";
	/// <summary>
	/// Column categories that decide how Read stores an element's text.
	/// </summary>
	private const int BinaryField = 0;
	private const int NumberField = 1;
	private const int StringField = 2;
	private string dataSetNodeName;
	private string recordNodeName;
	private XmlTextReader reader;
	private static oz.framework.log.OZLog log = oz.framework.log.OZLogManager.GetLogger("XmlReader");
	/// <summary>
	/// Set when GetSchemaTable took the schema from a real record, so that the next Read returns
	/// that record without reading further.
	/// </summary>
	private bool firstRecordPending;
	private string readerName; 
	/// <summary>
	/// Maps element name to text for the current row; Read clears it unless the pending first
	/// record is being returned.
	/// </summary>
	private IDictionary currentRecord = new Hashtable();
	private string odiFileName;
	private string fileLocation;
	private IDictionary ordinals;
	private IDictionary fieldTypes;
	private int rowIndex;
	private IDictionary dataFieldTypes;
	private byte[] binaryData;
	private static readonly Type StringType = typeof(string);
	/// <summary>
	/// Read once per type; it picks which end tags close a record and which end reading in Read.
	/// </summary>
	private static bool fileStoreXmlDataSet = zWjZ.DataBindInfoManager.FileStoreXmlDataSet;

	public string ODIFileName { set { odiFileName = value; } }
	public string FileLocation { set { fileLocation = value; } }
 
	public XmlSetReader(string name) {
	  readerName = name;
	  ordinals = new Hashtable();
	  fieldTypes = new Hashtable();
	  dataFieldTypes = new Hashtable();
	}

	public XmlSetReader() : this("XMLSet") {
	}
  
	/// <summary>
	/// XML Set 으로 시작하는 엘리먼트 명.
	/// </summary>
	public string DataSetNodeName {
	  set { dataSetNodeName = value; }
	}
  
	/// <summary>
	/// 실제 데이터가 담긴 record 구분자.
	/// </summary>
	public string RecordNodeName {
	  set { recordNodeName = value; }
	}

	public void Parse(Stream input) {
	  reader = new XmlTextReader(input);
	  // With no resolver, the reader does not fetch external resources such as DTDs referenced by
	  // the input.
	  reader.XmlResolver = null;
	  MoveToDataSet();
	}

	private void MoveToDataSet() {
	  while (reader.Read()) {
		// Matches on local name only, so a namespace prefix on the data set element is ignored.
		if (reader.NodeType == XmlNodeType.Element && reader.LocalName == this.dataSetNodeName) {
		  MoveToFirstElement();

		  break;
		}
	  }
	}

	private void MoveToFirstElement() {
	  while (reader.Read()) {
		if (XmlNodeType.Element == reader.NodeType) {
		  break;
		}
	  }
	}

	public override void Close() {
	  reader.Close();
	}
  
	public override bool NextResult() {
	  return false;
	}
	public override object this[int i] {
	  get {throw new DataException("not supported operation");}
	}
   
	public override DataTable GetSchemaTable() {
	  OZOrderedDictionary typeMap = new OZOrderedDictionary();
	  // Container elements are skipped. Each FIELD element adds its NAME mapped to its TYPE
	  // attribute text. Any other element becomes a string column and its trimmed text is stored
	  // as a value of the first record. For example, <ROW><A> 1 </A></ROW> gives column A and the
	  // record {A:"1"}.
	  while (reader.Read()) {
		if (XmlNodeType.Element == reader.NodeType) {
		  if (XmlSetTag == reader.LocalName || (dataSetNodeName == reader.LocalName)
			 || (recordNodeName == reader.LocalName) || ("FIELDINFO" == reader.LocalName)) {
			continue;
		  }
		  if ("FIELD" == reader.LocalName) {
			typeMap[reader.GetAttribute (NameAttribute)] = reader.GetAttribute (TypeAttribute); // 필드명 - 필드타입명
		  }
		  else {
			typeMap[reader.LocalName] = StringType;
			currentRecord[reader.LocalName] = reader.ReadString().Trim();
		  }
		}
		else if (XmlNodeType.EndElement == reader.NodeType) {
		  if ("FIELDINFO" == reader.LocalName || recordNodeName == reader.LocalName) {
			break;
		  }
		}
	  }
	  // No FIELD entries and no record children means there is nothing to describe.
	  if (typeMap.Count == 0) {
		string message = "Can't extract field information. There's no data.";
		log.Error(message);
		throw new DataException(message);
	  }
	  firstRecordPending = (0 != this.currentRecord.Count);

	  if (log.IsDebugEnabled) {
		log.Debug((firstRecordPending) ? "Read first node to extract schema" : "Read field information node");
	  }

      return oz.util.OZData.CreateSimpleSchemaTable(typeMap);
	}
  
	public override bool Read() {
	  if (firstRecordPending) {
		firstRecordPending = false;
		return true;
	  }
	  currentRecord.Clear();

	  // ReadInnerXml already leaves the reader on the node after the field, so that node is
	  // examined without another Read.
	  bool positioned = false;
	  while (positioned || reader.Read()) {
		positioned = false;
		if (XmlNodeType.Element == reader.NodeType) {
		  // 레코드의 끝이면 loop을 벗어난다.
		  if (recordNodeName == reader.LocalName) {
			// An empty record element such as <ROW/> ends the record with no fields; a non-empty
			// one just proceeds into its children.
			if (true == reader.IsEmptyElement) break;
			continue;
		  }
		  else if (XmlSetTag == reader.LocalName
			|| ("FIELDINFO" == reader.LocalName)
			|| ("FIELD" == reader.LocalName)
			|| (dataSetNodeName == reader.LocalName)) {
			continue;
		  }
		  else { // 필드네임이면
			// Unregistered element names fall back to string handling.
			int type = this.GetFieldType (reader.LocalName);

			if (type == BinaryField) {
			  string columnName = reader.LocalName;
			  positioned = !reader.IsEmptyElement;
			  // ReadInnerXml keeps markup, so a CDATA section arrives with its wrapper; the value
			  // must then carry one of the accepted prefixes.
			  string fileName = positioned? reader.ReadInnerXml() : null;
			  if (OZString.IsNullOrEmpty(fileName)) {
				currentRecord[columnName] = fileName;
			  }
			  else {
				if (!fileName.StartsWith("data:application/x-gzip-compressed;base64,")
				  && !fileName.StartsWith("data:;base64,")
				  && !fileName.StartsWith("<![CDATA[")) {
					string msg = (this.rowIndex +1 ) +" row of the data is not a binary type";
					throw SecureLevelFactory.GetOZBindException(msg);
				}
				// A CDATA wrapper is dropped as 9 leading and 3 trailing characters:
				// "<![CDATA[abc]]>" (15 chars) gives Substring(9, 3) = "abc".
				currentRecord[columnName] = fileName.StartsWith("<![CDATA[") ? fileName.Substring (9, fileName.Length-12) : fileName;
			  }
			}
			else {
			  // Empty text is stored as null. Numeric text is trimmed, and carriage returns are
			  // removed from all non-binary text, so " 12\r\n" in a numeric column becomes "12".
			  string text = reader.IsEmptyElement? null : reader.ReadString();
			  if (text==null || text.Length==0) {
				text = null;
			  }
			  if (text!=null) {
				text = trim (type, text).Replace ("\r", "");
			  }
			  currentRecord[reader.LocalName] = text;
			}
		  }  // 필드네임이면
		}
		else if (XmlNodeType.EndElement == reader.NodeType) {
		  // Without the file-store setting, only the data set's end tag closes a record, and the
		  // XMLSET end tag stops reading. With it, each record's end tag closes a record, and the
		  // data set or XMLSET end tags stop reading.
		  if (!fileStoreXmlDataSet) {
			if (this.dataSetNodeName == reader.LocalName) {
			  break;
			}
		    // 시스템 테이블의 경우 그자리에서 끊어준다.
		    else if (XmlSetTag == reader.LocalName) {
			  return false;
		    }
		  }
		  else {
			if (recordNodeName == reader.LocalName) {
			  break;
			}
			else if (this.dataSetNodeName == reader.LocalName || XmlSetTag == reader.LocalName) {
			  return false;
			}
		  }
		}
	  }

	  // Running off the end of the stream leaves the loop without a usable row.
	  if (ReadState.Interactive != reader.ReadState) {
		return false;
	  }
	  ++rowIndex;
	  return true;
	}
   
	public override object this[string columnName]{
		  get{
		// Absent columns give DBNull, while fields stored as null come back as null.
		object result = currentRecord.Contains(columnName)? currentRecord[columnName] : System.DBNull.Value;
		return result;
		  }
	}
  
	public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset,
							int length) {
	  try {
		if (buffer == null) {
		  binaryData = null;
		  // RegisterField stores names under odd integer keys. With two fields, GetOrdinal gives 0
		  // and 2, and ordinals[1] and ordinals[3] hold the names, so i + 1 finds the name.
		  string txt = (string)this[(string)(ordinals[i + 1])];
		  if (txt == null) txt = string.Empty;
		  // The gzip data prefix is stripped, the rest is base64-decoded and passed to
		  // zskZ.DecompressGZip, whose stream becomes the cached bytes; without a prefix, the
		  // whole text is taken as base64.
		  if (txt.StartsWith("data:application/x-gzip-compressed;base64,")) {
			byte[] arr = Convert.FromBase64String (txt.Substring ("data:application/x-gzip-compressed;base64,".Length));
			binaryData = zskZ.DecompressGZip (new MemoryStream(arr)).ToArray();
		  }
		  else if (txt.StartsWith("data:;base64,")) {
			binaryData = Convert.FromBase64String (txt.Substring ("data:;base64,".Length));
		  }
		  else {
			binaryData = Convert.FromBase64String (txt);
		  }
		  return (binaryData == null) ? 0 : binaryData.Length;
		}
		else {
		  if (binaryData!=null) {
			Array.Copy (binaryData, fieldOffset, buffer, bufferOffset, length);
			return length;
		  }
		  return 0;
		}
	  }
	  catch (Exception) {
		string msg = rowIndex + " row of the data is not a binary type";
		throw SecureLevelFactory.GetOZBindException(msg);
	  }
	}

	public override int GetOrdinal(string name) {
	  if (ordinals.Contains(name)) {
		return (int)ordinals[name];
	  }
	  else {
		throw SecureLevelFactory.GetOZBindException("Cannot find such an element. " + name);
	  }
	}
  
	/// <param name="name">일반적으로는 필드명, XMLSets 쿼리에서만 FIELD@NAME</param>
	/// <param name="type">실제 테이블에 바인드되는 컬럼의 타입</param>
	internal void RegisterField(string name, object exp, DataType type) {
	  // Count grows between the two assignments. The first field gets name→0 and 1→name, and the
	  // second gets name→2 and 3→name.
	  ordinals[name] = ordinals.Count;
	  ordinals[ordinals.Count] = name;
	  fieldTypes[name] = type;
	  // The category is fixed at registration, so fields must be registered before Read for binary
	  // or numeric handling to apply.
	  dataFieldTypes[name] = GetDataFieldType(name);
	}
	private bool isBinary(string columnName) {
	  bool result = false;
	  if (fieldTypes[columnName] == null) return false;
	  if ((DataType)fieldTypes[columnName] == DataType.BINARY)  {
		result = true;
	   }
	  return result;
	}

	/// <summary>
	/// Binary SQL types map to BinaryField and numeric ones to NumberField; anything else, or no
	/// registered type, is a string.
	/// </summary>
	private int GetDataFieldType(string columnName) {
	  int type = StringField;
	  if (fieldTypes[columnName] == null) return type;
	  switch ((DataType)fieldTypes[columnName]){
	   case DataType.LONGVARBINARY:
	   case DataType.VARBINARY:
	   case DataType.BINARY:
		   type = BinaryField;
		 break;
	   case DataType.TINYINT:
	   case DataType.BIGINT:
	   case DataType.NUMERIC:
	   case DataType.DECIMAL:
	   case DataType.INTEGER:
	   case DataType.SMALLINT:
	   case DataType.FLOAT:
	   case DataType.REAL:
	   case DataType.DOUBLE:
		   type = NumberField;
			break;
	  default:
		type = StringField;
		break;
	  }

	  return type;
	}
	private int GetFieldType(string columnName) {
	  if (dataFieldTypes[columnName] == null) return StringField;
	  return (int)dataFieldTypes[columnName];
	}
	/// <summary>
	/// Only numeric text loses surrounding whitespace; string text keeps it.
	/// </summary>
	private string trim(int type, string str) {
	  if (type == NumberField) {
		return str.Trim();
	  }
	  else {
		return str;
	  }
	}
}
