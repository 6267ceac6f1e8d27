/*
 * Presents the nodes of an XPath node iterator as rows of a forward-only data reader, where each
 * registered field is an XPath expression evaluated against the current row node. RegisterField is
 * called once per column and SourceData is set before the first Read. Each Read moves to the next
 * node, and column values are computed only when they are asked for. Binary columns arrive as
 * base64 text and are decoded by GetBytes.
 */
using System;
using System.Xml.XPath;
using System.Collections;
using System.Data;

using valnolin.util;
using oz.util;
using oz.framework.db;
using valnolin.framework.util;
using valnolin.framework.policy;
using oz.framework.policy;

internal class XmlExReader:  DataReader {
	private static oz.framework.log.OZLog log = oz.framework.log.OZLogManager.GetLogger("XmlExReader");
	private XPathNodeIterator sourceData;
	private XPathNavigator currentNode;
	private string readerName;
	private IDictionary expressions;
	private IDictionary ordinals;
	private IDictionary fieldTypes;
	private byte[] binaryData;

	public XmlExReader(string name) {
	  readerName = name;
	  expressions = new Hashtable();
	  ordinals = new Hashtable();
	  fieldTypes = new OZOrderedDictionary();
	}

	// Stream - 현재 DB 를 사용하지 않는 이진필드가 있으므로 문자열로 들어온다.
	internal void RegisterField(string name, XPathExpression exp, DataType type) {
	  // Ordinals follow registration order, and the dictionary maps both ways: registering A then
	  // B stores A→0, 0→A, B→1 and 1→B.
	  ordinals[name] = expressions.Count;
	  ordinals[expressions.Count] = name;
	  expressions[name] = exp;
	  fieldTypes[name] = type;
	}

	internal XPathNodeIterator SourceData {
	  set { sourceData = value; }
	}

	internal XPathNavigator CurrentNode {
	  get { return currentNode; }
	}
	public override void Close() { // NO-OP
	}
	  
	public override bool NextResult() {
	  return false;
	}
	public override object this[int i] {
	  get {return this[ordinals[i] as string];}
	}
	public override DataTable GetSchemaTable() {
	  return OZData.CreateSimpleSchemaTable (fieldTypes);
	}
	public override bool Read() {
	  // SourceData must already be set; Read returns false once the iterator is exhausted.
	  if (!sourceData.MoveNext())  return false;
	  currentNode = sourceData.Current;
	  return true;
	}
	public override object this[string columnName]{
	  get{
		string result = null;
		if (expressions.Contains(columnName)) {
			try {
			  // Only the first matching node counts, and its string value becomes the column
			  // value.
			  XPathNodeIterator xni = currentNode.Select (expressions[columnName] as XPathExpression);
			  result = xni.MoveNext() ? xni.Current.Value : null;
			}
			catch (Exception ex) {
			  string message = "Invalid XPath; " + ex.Message;
			  log.Warn(message);
			}
	    }
		// An unregistered column, an expression with no match, or a failing expression all give
		// DBNull.
		return result == null ? (object)DBNull.Value : (object)result;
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
	public override bool IsDBNull(int i) {
	  return this[i] is DBNull;
	}
	public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset,
							int length) {
	  // This works in two steps. A call with a null buffer decodes the field, caches the bytes and
	  // returns their length. Later calls with a buffer copy from that cache.
	  if (buffer == null) {
		binaryData = null;
		// The expression must yield a node set, because the result is cast to an iterator; only
		// the first node is decoded.
		XPathNodeIterator xni = (XPathNodeIterator)(currentNode.Evaluate(expressions[ordinals[i]] as XPathExpression));
		if (xni.MoveNext()) {
		  binaryData = Convert.FromBase64String (xni.Current.Value);
		}
		return (binaryData == null) ? 0 : binaryData.Length;
	  }
	  // NB: 이진 객체를 읽어들이는 경우.
	  else {
		if (binaryData!=null) {
		  Array.Copy (binaryData, fieldOffset, buffer, bufferOffset, length);
		  return length;
		}
		return 0;
	  }
	}
}
