using System.Xml;
using System.Xml.Serialization;

namespace oz.framework
{
	/// <summary>
	/// A SOAP 1.1 envelope that carries a fault, as returned by a failing SOAP service; read with
	/// Serializer.
	/// </summary>
	[XmlRoot("Envelope", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
	public class SoapFaultEnvelope
	{
		private static readonly XmlSerializer serializer = new XmlSerializer(typeof(SoapFaultEnvelope));

		[XmlElement("Body")]
		public FaultBody Body;

		public static XmlSerializer Serializer
		{
			get { return serializer; }
		}

		[XmlIgnore]
		public XmlQualifiedName FaultCode
		{
			get { return (Body == null || Body.Fault == null || Body.Fault.faultcode == null) ? XmlQualifiedName.Empty : Body.Fault.faultcode; }
		}

		[XmlIgnore]
		public string FaultString
		{
			get { return (Body == null || Body.Fault == null) ? null : Body.Fault.faultstring; }
		}

		/// <summary>soap:Body</summary>
		public class FaultBody
		{
			[XmlElement("Fault")]
			public FaultElement Fault;
		}

		/// <summary>soap:Fault; its children are unqualified</summary>
		public class FaultElement
		{
			[XmlElement(Namespace = "")]
			public XmlQualifiedName faultcode;

			[XmlElement(Namespace = "")]
			public string faultstring;

			[XmlElement(Namespace = "")]
			public string faultactor;
		}
	}
}
