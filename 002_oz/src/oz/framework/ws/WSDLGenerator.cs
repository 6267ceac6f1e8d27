/*
 * Produces the WSDL text for a requested web service and keeps each result in a static per-URL
 * cache. GenerateWSDL takes the part of the URL right of "/" as the service name, returns a cached
 * string on a hit, and otherwise dispatches to a builder, of which "ODIService" has the only one.
 * generateODIWSDL writes a fixed template line by line into a StringBuilder: two schemas that
 * import each other (tns1 for data types, impl for arrays and wrapper elements), then messages,
 * port type, SOAP binding and service. The URL is written into the service address, so the cache
 * is keyed on the whole URL rather than the service name.
 */
using System;
using System.IO ;
using System.Text ;
using System.Xml.Serialization ;
using System.Xml.Schema ;

using oz.util ;
using oz.framework.log ;
using oz.framework.errorcode ;

namespace oz.framework.ws
{
	/// <summary>
	/// All members are static; the only state is the cache, which lives for the whole process and
	/// has no removal path here, so each distinct URL adds one lasting entry.
	/// </summary>
	internal class WSDLGenerator
	{
		/// <summary>
		/// Default WSDL Cache. Cache the generated WSDL for client usage
		/// </summary>
		private static System.Collections.IDictionary wsdlCache = 
			new System.Collections.Hashtable() ;

		/// <summary>
		/// Generate the WSDL.
		/// </summary>
		/// <param name="url">The requested web service.</param>
		internal static string GenerateWSDL(string url)
		{
			// The switch below matches this name, so a URL whose text right of "/" is "ODIService"
			// selects the ODI builder; the name is computed before the cache lookup but only used
			// on a miss.
			string serviceName = OZString.ExtractRight(url,"/") ;
			// Keyed on the full URL because the generated text embeds it, so two URLs naming the
			// same service get separate entries. The read takes no lock, relying on Hashtable
			// allowing readers alongside one writer; a missing key yields null.
			string wsdl = wsdlCache[url] as string ;
			// A hit skips generation, so the template is built once per URL unless two threads
			// miss at the same moment.
			if ( wsdl != null )
			{
				return wsdl;
			}
			// Only names listed as cases can produce a WSDL; another service needs its own case
			// and builder. A null name also falls to default.
			switch ( serviceName )
			{	
				case "ODIService":
					wsdl = generateODIWSDL( url ) ;
					break ;
				default:
					// An unknown name throws a plain Exception before anything is cached, so every
					// later request for that name throws again.
					throw new Exception("Unknown service type; "+serviceName) ;
			}
			// Writes go under SyncRoot so only one thread changes the table at a time. Two threads
			// that missed together both build the same text for the same URL, and the second store
			// replaces the first with equal content.
			lock ( wsdlCache.SyncRoot )
			{
				// The indexer adds the entry or replaces an existing one, so a duplicate store
				// raises no error.
				wsdlCache[url] = wsdl ;
			}
			// Returns the same string instance that was just cached.
			return wsdl ;
		}

		/// <summary>
		/// The WSDL generator for the document service - ODIService.asmx
		/// </summary>
		private static string generateODIWSDL(string url)
		{
			// The StringWriter appends into this builder, whose 8192-character starting capacity
			// grows as needed; each WriteLine adds the writer's line terminator.
			System.Text.StringBuilder sb = new System.Text.StringBuilder(8192) ;
			System.IO.StringWriter writer = new System.IO.StringWriter( sb ) ;
			
			writer.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>") ;
			// The root declares the prefixes used throughout: impl and intf for the service
			// namespace, tns1 for the namespace holding the data types, plus wsdl, wsdlsoap and
			// xsd. Every type and message reference below depends on these prefixes, so renaming
			// one means renaming it everywhere.
			writer.WriteLine("<wsdl:definitions targetNamespace=\"http://ws.jaltalin.com\" xmlns:impl=\"http://ws.jaltalin.com\" xmlns:intf=\"http://ws.jaltalin.com\" xmlns:tns1=\"http://meta.ws.jaltalin.com\" xmlns:wsdl=\"http://schemas.xmlsoap.org/wsdl/\" xmlns:wsdlsoap=\"http://schemas.xmlsoap.org/wsdl/soap/\" xmlns:wsi=\"http://ws-i.org/profiles/basic/1.1/xsd\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">") ; 
			writer.WriteLine("<wsdl:types>") ;
			writer.WriteLine() ;
			// First schema: targets the tns1 namespace with XML Schema as default namespace, so
			// unprefixed schema and import tags are schema elements. It imports the impl namespace
			// because its types refer to impl:ArrayOf types from the second schema.
			writer.WriteLine("<schema targetNamespace=\"http://meta.ws.jaltalin.com\" xmlns=\"http://www.w3.org/2001/XMLSchema\" xmlns:impl=\"http://ws.jaltalin.com\" xmlns:wsdl=\"http://schemas.xmlsoap.org/wsdl/\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">") ;
			writer.WriteLine("<import namespace=\"http://ws.jaltalin.com\"/>") ;
			writer.WriteLine() ;

			// Name and value strings; these travel as items of ArrayOf_tns1_OZATTRIBUTE inside the
			// OZATTRIBUTES header element.
			writer.WriteLine("<xsd:complexType name=\"OZAttribute\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element name=\"NAME\" nillable=\"true\" type=\"xsd:string\"/>") ;
			writer.WriteLine("<xsd:element name=\"VALUE\" nillable=\"true\" type=\"xsd:string\" />") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine() ;

			// A named parameter: NAME must occur exactly once though it may be nil, while TYPE,
			// drawn from Const_FIELD, and VALUE may be left out. It is the item type of PARAM
			// lists and of a data action's S and D lists.
			writer.WriteLine("<xsd:complexType name=\"Param\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element name=\"NAME\" minOccurs=\"1\" maxOccurs=\"1\" nillable=\"true\" type=\"xsd:string\"/>") ;
			writer.WriteLine("<xsd:element name=\"TYPE\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"tns1:Const_FIELD\"/>") ;
			writer.WriteLine("<xsd:element name=\"VALUE\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"xsd:string\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
	
			
			// A data set named with optional integer MAXROW and NO; OZData uses it once as DATASET
			// and in lists as INVALIDSET and MAXROWSOFSET.
			writer.WriteLine("<xsd:complexType name=\"DataSet\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element name=\"NAME\" nillable=\"true\" type=\"xsd:string\"/>") ;
			writer.WriteLine("<xsd:element name=\"MAXROW\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"xsd:integer\"/>") ;
			writer.WriteLine("<xsd:element name=\"NO\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"xsd:integer\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			
			// Describes a data set's shape: its name, an optional MASTERSET name, and a FIELDINFO
			// list of Field entries.
			writer.WriteLine("<xsd:complexType name=\"DataSetInfo\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element name=\"NAME\" nillable=\"true\" type=\"xsd:string\"/>") ;
			writer.WriteLine("<xsd:element name=\"MASTERSET\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"xsd:string\"/>") ;
			writer.WriteLine("<xsd:element name=\"FIELDINFO\" nillable=\"true\" type=\"impl:ArrayOf_tns1_FIELD\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine() ;

			// One column: its name and a type from the Const_FIELD list.
			writer.WriteLine("<xsd:complexType name=\"Field\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element name=\"NAME\" nillable=\"true\" type=\"xsd:string\"/>") ;
			writer.WriteLine("<xsd:element name=\"TYPE\" nillable=\"true\" type=\"tns1:Const_FIELD\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine() ;

			// Result data: a named set whose RECORDS list holds Record items. Because a Record's
			// DETAILS is again a list of OZDataSet, the types are recursive and a record can nest
			// detail sets to any depth.
			writer.WriteLine("<xsd:complexType name=\"OZDataSet\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element name=\"NAME\" nillable=\"true\" type=\"xsd:string\"/>") ;
			writer.WriteLine("<xsd:element name=\"RECORDS\" nillable=\"true\" type=\"impl:ArrayOf_tns1_RECORD\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine() ;
			writer.WriteLine("<xsd:complexType name=\"Record\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			// COLS holds each column value as a plain string item, whatever the Field type says;
			// both COLS and DETAILS may be absent.
			writer.WriteLine("<xsd:element name=\"COLS\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"impl:ArrayOf_tns1_COL\" />") ;
			writer.WriteLine("<xsd:element name=\"DETAILS\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"impl:ArrayOf_tns1_OZDATASET\" />") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine() ;

			// A data action in which every element is optional. TYPE takes a Const_DAC value,
			// SOURCE and DESTINATION are Param lists with items named S and D, and
			// MASTERPARAMETERLIST is a list of Param lists.
			writer.WriteLine("<xsd:complexType name=\"DataActionInfo\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element name=\"SETNAME\" minOccurs=\"0\" maxOccurs=\"1\"  nillable=\"true\" type=\"xsd:string\"/>") ;
			writer.WriteLine("<xsd:element name=\"TYPE\" minOccurs=\"0\" maxOccurs=\"1\"  nillable=\"true\" type=\"tns1:Const_DAC\"/>") ;
			writer.WriteLine("<xsd:element name=\"EXTARG\" minOccurs=\"0\" maxOccurs=\"1\"  nillable=\"true\" type=\"xsd:string\"/>") ;
			writer.WriteLine("<xsd:element name=\"SOURCE\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"impl:ArrayOf_tns1_SOURCE\"/>") ;
			writer.WriteLine("<xsd:element name=\"DESTINATION\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"impl:ArrayOf_tns1_DESTINATION\"/>") ;
			writer.WriteLine("<xsd:element name=\"MASTERPARAMETERLIST\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"impl:ArrayOf_tns1_MASTERPARAMS\"/>") ;
			writer.WriteLine("<xsd:element name=\"MESSAGE\" minOccurs=\"0\" maxOccurs=\"1\"  nillable=\"true\" type=\"xsd:string\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine() ;

			// Allowed action kinds; under schema validation any other string in DataActionInfo
			// TYPE is invalid.
			writer.WriteLine("<xsd:simpleType name=\"Const_DAC\">") ;
			writer.WriteLine("<xsd:restriction base=\"xsd:string\">") ;
			writer.WriteLine("<xsd:enumeration value=\"Insert\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"RowUpdate\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"Delete\"/>") ;
			writer.WriteLine("</xsd:restriction>") ;
			writer.WriteLine("</xsd:simpleType>") ;
			writer.WriteLine() ;

			writer.WriteLine("<xsd:simpleType name=\"Const_DM\">") ;
			writer.WriteLine("<xsd:restriction base=\"xsd:string\">") ;
			writer.WriteLine("<xsd:enumeration value=\"FILE\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"MEMORY\"/>") ;
			writer.WriteLine("</xsd:restriction>") ;
			writer.WriteLine("</xsd:simpleType>") ;
			writer.WriteLine("<xsd:simpleType name=\"Const_FETCH\">") ;
			writer.WriteLine("<xsd:restriction base=\"xsd:string\">") ;
			writer.WriteLine("<xsd:enumeration value=\"PER_DATAMODULE\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"PER_DATASET\"/>") ;
			writer.WriteLine("</xsd:restriction>") ;
			writer.WriteLine("</xsd:simpleType>") ;
			// Column type names used by Param TYPE and Field TYPE; the list is closed, so a name
			// not listed here is invalid under this schema.
			writer.WriteLine("<xsd:simpleType name=\"Const_FIELD\">") ;
			writer.WriteLine("<xsd:restriction base=\"xsd:string\">") ;
			writer.WriteLine("<xsd:enumeration value=\"BIT\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"TINYINT\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"SMALLINT\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"INTEGER\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"INT\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"BIGINT\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"FLOAT\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"REAL\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"DOUBLE\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"NUMERIC\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"DECIMAL\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"CHAR\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"VARCHAR\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"LONGVARCHAR\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"DATE\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"TIME\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"TIMESTAMP\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"BINARY\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"VARBINARY\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"LONGVARBINARY\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"BLOB\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"CLOB\"/>") ;
			writer.WriteLine("<xsd:enumeration value=\"OTHER\"/>") ;
			writer.WriteLine("</xsd:restriction>") ;
			writer.WriteLine("</xsd:simpleType>") ;
			// The payload type behind every OZDATA element. All its children are optional; VER
			// alone is not nillable, so it is either present with a string or absent. DataModule
			// serializes this type as OZDATA under responseDataModule.
			writer.WriteLine("<xsd:complexType name=\"OZData\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element name=\"VER\" minOccurs=\"0\" maxOccurs=\"1\" type=\"xsd:string\"/>") ;
			writer.WriteLine("<xsd:element name=\"ODINAME\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"xsd:string\"/>") ;
			writer.WriteLine("<xsd:element name=\"CATEGORY\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"xsd:string\"/>") ;
			writer.WriteLine("<xsd:element name=\"REFRESH\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"xsd:boolean\"/>") ;
			writer.WriteLine("<xsd:element name=\"CACHEDMTYPE\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"tns1:Const_DM\"/>") ;
			writer.WriteLine("<xsd:element name=\"FETCHUNIT\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"tns1:Const_FETCH\"/>") ;
			
			// OZPARAMS is a PARAM list; DATASET next is a single DataSet, unlike INVALIDSET and
			// MAXROWSOFSET, which are lists of DataSet.
			writer.WriteLine("<xsd:element name=\"OZPARAMS\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"impl:ArrayOf_tns1_PARAM\"/>") ;
			writer.WriteLine("<xsd:element name=\"DATASET\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"tns1:DataSet\"/>") ;
			writer.WriteLine("<xsd:element name=\"INVALIDSET\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"impl:ArrayOf_tns1_DATASET\"/>") ;
			// An array of arrays: each MASTERPARAMETER item is itself a PARAM list, so several
			// parameter groups can be sent side by side.
			writer.WriteLine("<xsd:element name=\"MASTERPARAMETERLIST\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"impl:ArrayOf_tns1_MASTERPARAMS\"/>") ;
			writer.WriteLine("<xsd:element name=\"MAXROWSOFSET\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"impl:ArrayOf_tns1_DATASET\"/>") ;
			writer.WriteLine("<xsd:element name=\"OZDATASETINFOS\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"impl:ArrayOf_tns1_DATASETINFO\"/>") ;
			// OZDATARESULT carries result sets and OZDATAACTIONS the data actions, both as lists.
			writer.WriteLine("<xsd:element name=\"OZDATARESULT\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"impl:ArrayOf_tns1_OZDATASET\"/>") ;
			writer.WriteLine("<xsd:element name=\"OZDATAACTIONS\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\" type=\"impl:ArrayOf_tns1_DATAACTIONINFO\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			
			// Closes the first schema; the array types and wrapper elements follow in a second
			// one.
			writer.WriteLine("</schema>") ;
			// Second schema: targets the impl namespace and imports tns1, so its arrays can name
			// tns1 item types while the first schema names these arrays; the two schemas depend on
			// each other.
			writer.WriteLine("<schema targetNamespace=\"http://ws.jaltalin.com\" xmlns=\"http://www.w3.org/2001/XMLSchema\" xmlns:tns1=\"http://meta.ws.jaltalin.com\" xmlns:wsdl=\"http://schemas.xmlsoap.org/wsdl/\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">") ;
			writer.WriteLine("<import namespace=\"http://meta.ws.jaltalin.com\"/>") ;
			
			// Each ArrayOf type is a sequence of zero to unbounded nillable items under one
			// element name; here OZATTRIBUTE items of type OZAttribute.
			writer.WriteLine("<xsd:complexType name=\"ArrayOf_tns1_OZATTRIBUTE\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element maxOccurs=\"unbounded\" minOccurs=\"0\" name=\"OZATTRIBUTE\" nillable=\"true\" type=\"tns1:OZAttribute\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			// PARAM items; this array is also the item type of ArrayOf_tns1_MASTERPARAMS.
			writer.WriteLine("<xsd:complexType name=\"ArrayOf_tns1_PARAM\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element maxOccurs=\"unbounded\" minOccurs=\"0\" name=\"PARAM\" nillable=\"true\" type=\"tns1:Param\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine("<xsd:complexType name=\"ArrayOf_tns1_DATASET\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element maxOccurs=\"unbounded\" minOccurs=\"0\" name=\"DATASET\" nillable=\"true\" type=\"tns1:DataSet\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine("<xsd:complexType name=\"ArrayOf_tns1_MASTERPARAMS\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element maxOccurs=\"unbounded\" minOccurs=\"0\" name=\"MASTERPARAMETER\" nillable=\"true\" type=\"impl:ArrayOf_tns1_PARAM\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			// OZDATASET items, used both for OZDATARESULT and for a Record's DETAILS.
			writer.WriteLine("<xsd:complexType name=\"ArrayOf_tns1_OZDATASET\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element maxOccurs=\"unbounded\" minOccurs=\"0\" name=\"OZDATASET\" nillable=\"true\" type=\"tns1:OZDataSet\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine("<xsd:complexType name=\"ArrayOf_tns1_DATASETINFO\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element maxOccurs=\"unbounded\" minOccurs=\"0\" name=\"DATASETINFO\" nillable=\"true\" type=\"tns1:DataSetInfo\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine("<xsd:complexType name=\"ArrayOf_tns1_FIELD\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element maxOccurs=\"unbounded\" minOccurs=\"0\" name=\"FIELD\" nillable=\"true\" type=\"tns1:Field\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine("<xsd:complexType name=\"ArrayOf_tns1_RECORD\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element maxOccurs=\"unbounded\" minOccurs=\"0\" name=\"RECORD\" nillable=\"true\" type=\"tns1:Record\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			// COL items are xsd:string, so values of every column type travel as text.
			writer.WriteLine("<xsd:complexType name=\"ArrayOf_tns1_COL\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element maxOccurs=\"unbounded\" minOccurs=\"0\" name=\"COL\" nillable=\"true\" type=\"xsd:string\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine("<xsd:complexType name=\"ArrayOf_tns1_DATAACTIONINFO\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element maxOccurs=\"unbounded\" minOccurs=\"0\" name=\"DATAACTIONINFO\" nillable=\"true\" type=\"tns1:DataActionInfo\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			// SOURCE items are named S, and DESTINATION items D below; both hold Param.
			writer.WriteLine("<xsd:complexType name=\"ArrayOf_tns1_SOURCE\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element maxOccurs=\"unbounded\" minOccurs=\"0\" name=\"S\" nillable=\"true\" type=\"tns1:Param\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine("<xsd:complexType name=\"ArrayOf_tns1_DESTINATION\">") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element maxOccurs=\"unbounded\" minOccurs=\"0\" name=\"D\" nillable=\"true\" type=\"tns1:Param\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			// Top-level element used as the SOAP header part; it wraps one OZATTRIBUTE list of
			// name/value pairs.
			writer.WriteLine("<xsd:element name=\"OZATTRIBUTES\">") ;
			writer.WriteLine("<xsd:complexType>") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element name=\"OZATTRIBUTE\" nillable=\"true\" type=\"impl:ArrayOf_tns1_OZATTRIBUTE\" />") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine("</xsd:element>") ;
			// Six wrapper elements follow, one per request and response of the three operations;
			// each holds a single OZDATA child of type OZData, so all operations exchange the same
			// payload type.
			writer.WriteLine("<xsd:element name=\"requestDataModule\">") ;
			writer.WriteLine("<xsd:complexType>") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element name=\"OZDATA\" nillable=\"true\" type=\"tns1:OZData\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine("</xsd:element>") ;
			// Root name and OZDATA child match the XmlRoot and XmlElement attributes on
			// DataModule.
			writer.WriteLine("<xsd:element name=\"responseDataModule\">") ;
			writer.WriteLine("<xsd:complexType>") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element name=\"OZDATA\" nillable=\"true\" type=\"tns1:OZData\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine("</xsd:element>") ;
			// The DAC and DAC2 pairs repeat the same one-child shape under different names.
			writer.WriteLine("<xsd:element name=\"requestDAC\">") ;
			writer.WriteLine("<xsd:complexType>") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element name=\"OZDATA\" nillable=\"true\" type=\"tns1:OZData\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine("</xsd:element>") ;
			writer.WriteLine("<xsd:element name=\"responseDAC\">") ;
			writer.WriteLine("<xsd:complexType>") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element name=\"OZDATA\" nillable=\"true\" type=\"tns1:OZData\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine("</xsd:element>") ;
			writer.WriteLine("<xsd:element name=\"requestDAC2\">") ;
			writer.WriteLine("<xsd:complexType>") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element name=\"OZDATA\" nillable=\"true\" type=\"tns1:OZData\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine("</xsd:element>") ;
			writer.WriteLine("<xsd:element name=\"responseDAC2\">") ;
			writer.WriteLine("<xsd:complexType>") ;
			writer.WriteLine("<xsd:sequence>") ;
			writer.WriteLine("<xsd:element name=\"OZDATA\" nillable=\"true\" type=\"tns1:OZData\"/>") ;
			writer.WriteLine("</xsd:sequence>") ;
			writer.WriteLine("</xsd:complexType>") ;
			writer.WriteLine("</xsd:element>") ;
			writer.WriteLine("</schema>") ;
			writer.WriteLine("</wsdl:types>") ;
			// OZHeader has one part, OZSOAPHEADER, pointing at OZATTRIBUTES; the binding attaches
			// it to each operation's input.
			writer.WriteLine("<wsdl:message name=\"OZHeader\">") ;
			writer.WriteLine("<wsdl:part name=\"OZSOAPHEADER\" element=\"impl:OZATTRIBUTES\" />") ;
			writer.WriteLine("</wsdl:message>") ;
			// Each body message has a single part named parameters that references one wrapper
			// element, the document/literal wrapped layout.
			writer.WriteLine("<wsdl:message name=\"DataModuleRequest\">") ;
			writer.WriteLine("<wsdl:part element=\"impl:requestDataModule\" name=\"parameters\"/>") ;
			writer.WriteLine("</wsdl:message>") ;
			writer.WriteLine("<wsdl:message name=\"DataModuleResponse\">") ;
			writer.WriteLine("<wsdl:part element=\"impl:responseDataModule\" name=\"parameters\"/>") ;
			writer.WriteLine("</wsdl:message>") ;
			writer.WriteLine("<wsdl:message name=\"DACRequest\">") ;
			writer.WriteLine("<wsdl:part element=\"impl:requestDAC\" name=\"parameters\"/>") ;
			writer.WriteLine("</wsdl:message>") ;
			writer.WriteLine("<wsdl:message name=\"DACResponse\">") ;
			writer.WriteLine("<wsdl:part element=\"impl:responseDAC\" name=\"parameters\"/>") ;
			writer.WriteLine("</wsdl:message>") ;
			writer.WriteLine("<wsdl:message name=\"DAC2Request\">") ;
			writer.WriteLine("<wsdl:part element=\"impl:requestDAC2\" name=\"parameters\"/>") ;
			writer.WriteLine("</wsdl:message>") ;
			writer.WriteLine("<wsdl:message name=\"DAC2Response\">") ;
			writer.WriteLine("<wsdl:part element=\"impl:responseDAC2\" name=\"parameters\"/>") ;
			writer.WriteLine("</wsdl:message>") ;
			
			// Three operations, each pairing its Request and Response messages by name; the
			// binding below must use the same operation and input/output names.
			writer.WriteLine("<wsdl:portType name=\"ODIService\">") ;
			writer.WriteLine("<wsdl:operation name=\"requestDataModule\">") ;
			writer.WriteLine("<wsdl:input message=\"impl:DataModuleRequest\" name=\"DataModuleRequest\"/>") ;
			writer.WriteLine("<wsdl:output message=\"impl:DataModuleResponse\" name=\"DataModuleResponse\"/>") ;
			writer.WriteLine("</wsdl:operation>") ;
			writer.WriteLine("<wsdl:operation name=\"requestDAC\">") ;
			writer.WriteLine("<wsdl:input message=\"impl:DACRequest\" name=\"DACRequest\"/>") ;
			writer.WriteLine("<wsdl:output message=\"impl:DACResponse\" name=\"DACResponse\"/>") ;
			writer.WriteLine("</wsdl:operation>") ;
			writer.WriteLine("<wsdl:operation name=\"requestDAC2\">") ;
			writer.WriteLine("<wsdl:input message=\"impl:DAC2Request\" name=\"DAC2Request\"/>") ;
			writer.WriteLine("<wsdl:output message=\"impl:DAC2Response\" name=\"DAC2Response\"/>") ;
			writer.WriteLine("</wsdl:operation>") ;
			writer.WriteLine("</wsdl:portType>") ;
			
			// Document style over the SOAP HTTP transport; header and bodies are literal, so the
			// schema elements above appear as-is.
			writer.WriteLine("<wsdl:binding name=\"ODIServiceSoapBinding\" type=\"impl:ODIService\">") ;
			writer.WriteLine("<wsdlsoap:binding style=\"document\" transport=\"http://schemas.xmlsoap.org/soap/http\"/>") ;
			writer.WriteLine("<wsdl:operation name=\"requestDataModule\">") ;
			// soapAction is empty for every operation, so clients built from this WSDL send an
			// empty SOAPAction value.
			writer.WriteLine("<wsdlsoap:operation soapAction=\"\"/>") ;
			writer.WriteLine("<wsdl:input name=\"DataModuleRequest\">") ;
			// Only inputs carry the OZHeader header; outputs declare a body alone.
			writer.WriteLine("<wsdlsoap:header message=\"impl:OZHeader\" part=\"OZSOAPHEADER\" use=\"literal\" />") ;
			writer.WriteLine("<wsdlsoap:body use=\"literal\"/>") ;
			writer.WriteLine("</wsdl:input>") ;
			writer.WriteLine("<wsdl:output name=\"DataModuleResponse\">") ;
			writer.WriteLine("<wsdlsoap:body use=\"literal\"/>") ;
			writer.WriteLine("</wsdl:output>") ;
			writer.WriteLine("</wsdl:operation>") ;
			// requestDAC and requestDAC2 are bound exactly like requestDataModule.
			writer.WriteLine("<wsdl:operation name=\"requestDAC\">") ;
			writer.WriteLine("<wsdlsoap:operation soapAction=\"\"/>") ;
			writer.WriteLine("<wsdl:input name=\"DACRequest\">") ;
			writer.WriteLine("<wsdlsoap:header message=\"impl:OZHeader\" part=\"OZSOAPHEADER\" use=\"literal\" />") ;
			writer.WriteLine("<wsdlsoap:body use=\"literal\"/>") ;
			writer.WriteLine("</wsdl:input>") ;
			writer.WriteLine("<wsdl:output name=\"DACResponse\">") ;
			writer.WriteLine("<wsdlsoap:body use=\"literal\"/>") ;
			writer.WriteLine("</wsdl:output>") ;
			writer.WriteLine("</wsdl:operation>") ;
			writer.WriteLine("<wsdl:operation name=\"requestDAC2\">") ;
			writer.WriteLine("<wsdlsoap:operation soapAction=\"\"/>") ;
			writer.WriteLine("<wsdl:input name=\"DAC2Request\">") ;
			writer.WriteLine("<wsdlsoap:header message=\"impl:OZHeader\" part=\"OZSOAPHEADER\" use=\"literal\" />") ;
			writer.WriteLine("<wsdlsoap:body use=\"literal\"/>") ;
			writer.WriteLine("</wsdl:input>") ;
			writer.WriteLine("<wsdl:output name=\"DAC2Response\">") ;
			writer.WriteLine("<wsdlsoap:body use=\"literal\"/>") ;
			writer.WriteLine("</wsdl:output>") ;
			writer.WriteLine("</wsdl:operation>") ;
			writer.WriteLine("</wsdl:binding>") ;
			
			// One service with one port bound to ODIServiceSoapBinding.
			writer.WriteLine("<wsdl:service name=\"ODIServiceService\">") ;
			writer.WriteLine("<wsdl:port binding=\"impl:ODIServiceSoapBinding\" name=\"ODIService\">") ;
			// The requested URL becomes the endpoint address verbatim, so the returned text
			// belongs to that URL and is cached under it.
			writer.WriteLine("<wsdlsoap:address location=\"" + url + "\"/>") ;
			writer.WriteLine("</wsdl:port>") ;
			writer.WriteLine("</wsdl:service>") ;
			
			writer.WriteLine("</wsdl:definitions>") ;
			// Flush before reading the builder so every written line is in it; the returned string
			// is the whole WSDL.
			writer.Flush() ;
			return sb.ToString() ;
		}
	}
}
