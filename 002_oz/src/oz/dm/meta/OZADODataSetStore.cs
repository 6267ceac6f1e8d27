/*
 * Holds the WSDL URL setting for web-service data sets. The WSDLURL property reads and writes the
 * attribute list directly, the Attribute setter also caches the value in m_wsdlUrl, and Init does
 * nothing.
 */
using OZCID = oz.dm.meta.OZClassID;
namespace oz.dm.meta
{
    public class OZADODataSetStore : OZDataStore
    {
        private string m_wsdlUrl;

        public string WSDLURL
        {
            get { return Attribute["WSDLURL"]; }
            set { Attribute["WSDLURL"] = value; }

        }

        public OZADODataSetStore()
        {
        }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public override void Init()
        {
        }

        internal override OZCID ClassID
        {
            get { return OZCID.ADODATASTORE; }
        }

        internal override oz.util.OZAttributeList Attribute
        {
            set
            {
                base.Attribute = value;

                m_wsdlUrl = value["WSDLURL"];
            }

        }
    }
}
