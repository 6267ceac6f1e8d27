using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Web.Services.Protocols;
using oz.framework.ws;

namespace oz.framework.ws.modules
{
	/// <summary>
	/// Reads and writes SOAP 1.1 envelopes for the web-service front end (WSHandler) without the
	/// ASP.NET web-service runtime.
	/// </summary>
	internal sealed class OZServerHelper
	{
		internal const string SoapEnvelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
		internal const string HeaderNamespace = "http://ws.jaltalin.com";

		private static readonly XmlSerializer headerSerializer = new XmlSerializer(typeof(OZWSHeader));

		private OZServerHelper()
		{
		}

		/// <summary>
		/// Splits a Content-Type such as "text/xml; charset=utf-8" into the media type and the
		/// encoding. Without a (known) charset the encoding is UTF-8.
		/// </summary>
		internal static Encoding GetContentEncoding(string contentType, out string mediaType)
		{
			Encoding encoding = new UTF8Encoding(false);
			mediaType = "text/xml";
			if (contentType == null || contentType.Trim().Length == 0)
				return encoding;

			string[] parts = contentType.Split(';');
			if (parts[0].Trim().Length > 0)
				mediaType = parts[0].Trim();
			for (int i = 1; i < parts.Length; i++)
			{
				string part = parts[i].Trim();
				int eq = part.IndexOf('=');
				if (eq < 0 || string.Compare(part.Substring(0, eq).Trim(), "charset", true) != 0)
					continue;
				string charset = part.Substring(eq + 1).Trim().Trim('"', '\'');
				try
				{
					encoding = Encoding.GetEncoding(charset);
				}
				catch (ArgumentException)
				{
					// unknown charset: keep UTF-8
				}
			}
			return encoding;
		}

		/// <summary>
		/// Reads the envelope start and its headers and leaves the reader on the first element
		/// inside Body (the request element). OZATTRIBUTES headers become OZWSHeader objects, any
		/// other header a SoapUnknownHeader. page is the ASP.NET page the request came through.
		/// </summary>
		internal static void ReadSoapMessage(XmlTextReader reader, out SoapHeaderCollection headers, object page)
		{
			headers = new SoapHeaderCollection();

			reader.MoveToContent();
			reader.ReadStartElement("Envelope", SoapEnvelopeNamespace);
			reader.MoveToContent();

			while (reader.NodeType == XmlNodeType.Element
				&& !(reader.LocalName == "Body" && reader.NamespaceURI == SoapEnvelopeNamespace))
			{
				if (reader.LocalName == "Header" && reader.NamespaceURI == SoapEnvelopeNamespace)
				{
					if (reader.IsEmptyElement)
					{
						reader.Skip();
					}
					else
					{
						reader.ReadStartElement();
						reader.MoveToContent();
						while (reader.NodeType == XmlNodeType.Element)
						{
							headers.Add(readHeader(reader));
							reader.MoveToContent();
						}
						reader.ReadEndElement();
					}
				}
				else
				{
					reader.Skip();
				}
				reader.MoveToContent();
			}

			reader.ReadStartElement("Body", SoapEnvelopeNamespace);
			reader.MoveToContent();
		}

		private static SoapHeader readHeader(XmlTextReader reader)
		{
			if (reader.LocalName == "OZATTRIBUTES" && reader.NamespaceURI == HeaderNamespace)
			{
				return (SoapHeader)headerSerializer.Deserialize(reader);
			}
			XmlDocument doc = new XmlDocument();
			SoapUnknownHeader header = new SoapUnknownHeader();
			header.Element = (XmlElement)doc.ReadNode(reader);
			return header;
		}

		/// <summary>
		/// UTF-8 (no byte-order mark) writer over the response stream.
		/// </summary>
		internal static XmlTextWriter CreateXmlWriter(Stream stream)
		{
			XmlTextWriter writer = new XmlTextWriter(stream, new UTF8Encoding(false));
			writer.Formatting = Formatting.None;
			return writer;
		}

		/// <summary>
		/// Writes a whole envelope: the headers that can be serialized, then body with serializer.
		/// </summary>
		internal static void WriteSoapMessage(XmlTextWriter writer, XmlSerializer serializer, object body, SoapHeaderCollection headers)
		{
			writer.WriteStartDocument();
			writer.WriteStartElement("soap", "Envelope", SoapEnvelopeNamespace);
			writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
			writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");

			if (headers != null && headers.Count > 0)
			{
				writer.WriteStartElement("Header", SoapEnvelopeNamespace);
				foreach (SoapHeader header in headers)
				{
					SoapUnknownHeader unknown = header as SoapUnknownHeader;
					if (unknown != null)
					{
						if (unknown.Element != null)
							unknown.Element.WriteTo(writer);
					}
					else if (header is OZWSHeader)
					{
						headerSerializer.Serialize(writer, header);
					}
				}
				writer.WriteEndElement();
			}

			writer.WriteStartElement("Body", SoapEnvelopeNamespace);
			if (body != null)
			{
				serializer.Serialize(writer, body);
			}
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndDocument();
		}
	}
}
