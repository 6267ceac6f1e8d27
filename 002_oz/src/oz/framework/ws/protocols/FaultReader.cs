/*
 * Turns a SOAP 1.1 Fault element into a SOAPFault: faultcode as a qualified name, faultstring and
 * faultactor as text, and detail as an XML node.
 */
namespace oz.framework.ws.protocols
{
	using System.Xml;
	using System.Xml.Serialization;

	/// <summary>
	/// Reads a SOAP 1.1 Fault element into a SOAPFault (used by FaultSerializer).
	/// </summary>
	internal class FaultReader : XmlSerializationReader
	{
		internal object ReadRoot_Fault()
		{
			Reader.MoveToContent();
			if (Reader.NodeType != XmlNodeType.Element || Reader.LocalName != "Fault")
			{
				// Anything other than a Fault element at the root is rejected with the base class
				// exception.
				throw CreateUnknownNodeException();
			}
			SOAPFault fault = new SOAPFault();
			// An empty Fault yields a SOAPFault with every field unset.
			if (Reader.IsEmptyElement)
			{
				Reader.Skip();
				return fault;
			}
			Reader.ReadStartElement();
			Reader.MoveToContent();
			// Children match by local name only, in any order. Non-element nodes and unknown
			// elements are skipped, and the loop ends at the Fault end tag or the end of input.
			while (Reader.NodeType != XmlNodeType.EndElement && Reader.NodeType != XmlNodeType.None)
			{
				if (Reader.NodeType != XmlNodeType.Element)
				{
					Reader.Read();
				}
				else if (Reader.LocalName == "faultcode")
				{
					fault.faultcode = ReadElementQualifiedName();
				}
				else if (Reader.LocalName == "faultstring")
				{
					fault.faultstring = Reader.ReadElementString();
				}
				else if (Reader.LocalName == "faultactor")
				{
					fault.faultactor = Reader.ReadElementString();
				}
				else if (Reader.LocalName == "detail")
				{
					// detail is kept as a node built by the base Document and is not parsed
					// further.
					fault.detail = Document.ReadNode(Reader);
				}
				else
				{
					Reader.Skip();
				}
				Reader.MoveToContent();
			}
			ReadEndElement();
			return fault;
		}

		protected override void InitCallbacks()
		{
		}

		protected override void InitIDs()
		{
		}
	}
}
