/*
 * A data store backed by an XPathDocument. Subclasses build the document in createDocument, which
 * Init runs, and supply a namespace declaration string. GetXmlNamespaceManager parses that string
 * once into a cached XmlNamespaceManager. Dispose drops the document, and SourceDocument lets
 * callers read or replace it directly.
 */
using oz.framework.errorcode;
using oz.framework.log;
using oz.framework.policy;
using oz.util;
using System;
using System.Xml;
using System.Xml.XPath;
namespace oz.dm.meta
{
	public abstract class OZXPathStore : OZDataStore
	{
		private const string NameSpaceHeader = "xmlns:";
		private XmlNamespaceManager m_namespaceMngr;
		internal XPathDocument m_doc;
		protected abstract XPathDocument createDocument();
		protected abstract string Namespaces
		{
			get;
		}
		internal XmlNamespaceManager GetXmlNamespaceManager(XPathNavigator source)
		{
			try
			{
				// Built from the first caller's NameTable and cached; later calls ignore source
				// and return the same manager.
				if (this.m_namespaceMngr == null)
				{
					this.m_namespaceMngr = new XmlNamespaceManager(source.NameTable);
					if (!OZString.IsNullOrEmpty(this.Namespaces))
					{
						// Splits on space, quote and '=', so xmlns:a='urn:x' yields xmlns:a then
						// urn:x; the token after each prefix becomes its URI.
						OZStringTokenizer tokenizer = new OZStringTokenizer(this.Namespaces, " '=");
						while (tokenizer.HasMoreTokens())
						{
							string text = tokenizer.NextToken();
							if (text.StartsWith("xmlns:"))
							{
								text = text.Substring("xmlns:".Length);
								string text2 = tokenizer.NextToken();
								this.m_namespaceMngr.AddNamespace(text, text2);
								if (OZComponent.log.IsDebugEnabled)
								{
									OZComponent.log.Debug("put on namespace -> " + text + "='" + text2 + "'");
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				string text3 = "Fail to process namespace; " + this.Namespaces;
				OZComponent.log.Error(zikZ.CreateMessage(OZErrorCode.MDUL_DM_GENERAL, DataModule.ODIFileName, this.Name, text3), ex);
				throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL, this.Name, text3, ex);
			}
			return this.m_namespaceMngr;
		}
		public sealed override void Init()
		{
			this.m_doc = this.createDocument();
		}
		public override void Dispose()
		{
			this.m_doc = null;
		}
		internal XPathDocument SourceDocument
		{
			get
			{
				return this.m_doc;
			}
			set
			{
				this.m_doc = value;
			}
		}
	}
}
