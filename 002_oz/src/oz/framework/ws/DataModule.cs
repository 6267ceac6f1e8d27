/*
 * Wraps an OZData payload as a response that XmlSerializer writes as root element
 * responseDataModule with a qualified OZDATA child, the shape the generated ODIService WSDL
 * declares.
 */
using System.Xml.Serialization ;
using System.Xml ;
using System.Xml.Schema ;

using oz.framework.data ;
using oz.framework.dataprovider ;
using WSMessage = oz.framework.ws.WSResponse;

namespace oz.framework.ws
{
	[XmlType(Namespace="http://ws.jaltalin.com")]
    [System.Xml.Serialization.XmlRootAttribute("responseDataModule", Namespace="http://ws.jaltalin.com", IsNullable=false)]
	public class DataModule : WSMessage
	{
		[XmlElement(  "OZDATA" , typeof(OZData) , Form=XmlSchemaForm.Qualified )]
		public OZData Data ;
		
		public DataModule()
		{
		}
		public DataModule( OZData data )
		{
			this.Data = data ;
		}
	}
}
