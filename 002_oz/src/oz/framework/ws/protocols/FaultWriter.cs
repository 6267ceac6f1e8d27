/*
 * Writes a SOAPFault as a SOAP 1.1 Fault element. faultstring is always written, and faultcode,
 * faultactor and detail only when set. Any object that is not a SOAPFault becomes a null Fault
 * tag.
 */
namespace oz.framework.ws.protocols
{
	using System.Xml;
	using System.Xml.Serialization;

	/// <summary>
	/// Writes a SOAPFault as a SOAP 1.1 Fault element (used by FaultSerializer).
	/// </summary>
	internal class FaultWriter : XmlSerializationWriter
	{
		internal const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

		internal void WriteRoot_Fault(object o)
		{
			WriteStartDocument();
			SOAPFault fault = o as SOAPFault;
			if (fault == null)
			{
				WriteNullTagLiteral("Fault", SoapNamespace);
				return;
			}
			TopLevelElement();
			WriteStartElement("Fault", SoapNamespace, o, false);
			// A null or empty qualified name leaves faultcode out.
			if (fault.faultcode != null && !fault.faultcode.IsEmpty)
			{
				WriteElementQualifiedName("faultcode", "", fault.faultcode);
			}
			WriteElementString("faultstring", "", fault.faultstring);
			if (fault.faultactor != null && fault.faultactor.Length > 0)
			{
				WriteElementString("faultactor", "", fault.faultactor);
			}
			if (fault.detail != null)
			{
				// detail is copied as it stands, keeping its own element name and namespaces.
				fault.detail.WriteTo(Writer);
			}
			WriteEndElement(o);
		}

		protected override void InitCallbacks()
		{
		}
	}
}
