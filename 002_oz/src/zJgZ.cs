using System.Xml;
using oz.framework.cp.message;
using oz.framework.errorcode;
using oz.util;
using zwgZ = oz.framework.ws.WSResponse;
using zseZ = OZMessage;

/// <summary>
/// Base for converters between a web service XML request and framework messages.
/// </summary>
internal abstract class zJgZ
{
    internal abstract OZCPRequest[] Wrap(XmlTextReader reader);
    internal abstract zwgZ Unwrap(zseZ[] responses);

    protected internal static oz.framework.log.OZLog logger = oz.framework.log.OZLogManager.GetLogger("OZWSRequest");
}
