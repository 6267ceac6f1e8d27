using System.Xml;
using oz.framework.cp.message;
using oz.framework.errorcode;
using oz.util;
using zwgZ = oz.framework.ws.WSResponse;
using zseZ = OZMessage;

/// <summary>
/// Base for converters between a web service XML request and framework messages.
/// </summary>
internal abstract class WebServiceWrapper
{
    internal abstract OZCPRequest[] Wrap(XmlTextReader reader);
    internal abstract zwgZ Unwrap(zseZ[] responses);

    /// <summary>
    /// Restarts the set counter of every group. A module bound in this process leaves the counters
    /// where binding stopped, while the builders take each group's sets in order from the first.
    /// </summary>
    protected static oz.dm.mid.DataModule rewind(oz.dm.mid.DataModule dm)
    {
        for (int i = 0; i < dm.DataSetGroupSize; i++)
        {
            dm.GetDataSetGroup(i).ResetSetID();
        }
        return dm;
    }

    protected internal static oz.framework.log.OZLog logger = oz.framework.log.OZLogManager.GetLogger("OZWSRequest");
}
