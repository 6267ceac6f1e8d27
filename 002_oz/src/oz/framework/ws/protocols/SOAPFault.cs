/*
 * Holds the parts of a SOAP fault (code, string, actor and detail) for XML deserialization. Fault
 * bodies are read with the shared static FaultSerializer exposed through Serializer, and the
 * second constructor copies the same parts from a SoapException.
 */
namespace oz.framework.ws.protocols {
	using System.Xml;
	using System.Xml.Serialization;

	/// <remarks/>
	internal class SOAPFault {
		/// <summary>
		/// A single serializer serves every caller and is created once, when the class is first
		/// used.
		/// </summary>
		private static XmlSerializer serializer = new FaultSerializer();

		/// <remarks/>
		[System.Xml.Serialization.XmlElement(Namespace="")]
		public System.Xml.XmlQualifiedName faultcode;

		/// <remarks/>
		[System.Xml.Serialization.XmlElement(Namespace="")]
		public string faultstring;

		/// <remarks/>
		[System.Xml.Serialization.XmlElement(Namespace="")]
		public string faultactor;

		/// <remarks/>
		[System.Xml.Serialization.SoapIgnore]
		public System.Xml.XmlNode detail;

		/// <remarks/>
		internal readonly static SOAPFault Empty = new SOAPFault();
		
		/// <remarks/>
		public SOAPFault() {
		}
		
		/// <remarks/>
		public SOAPFault(System.Web.Services.Protocols.SoapException ex) {
			faultcode = ex.Code;
			faultstring = ex.Message;
			faultactor = ex.Actor;
			detail = ex.Detail;
		}

		public static XmlSerializer Serializer {
			get { return serializer; }
		}
	}
}
