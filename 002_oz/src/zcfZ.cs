using System.Threading;
using System.Web;
using oz.framework.cp;
using oz.util;
using z9eZ = ILogPacket;
/// <summary>
/// The server's start and stop notice: the log packet that zWjZ.Activate and zWjZ.Release hand to
/// the log manager's PrepareMail and SendMail. It names no service, and the mail filter lets it
/// through whatever the filter says; ServiceError carries a start failure.
/// </summary>
internal sealed class zcfZ : z9eZ
{
	public long StartTime { get; set; } = OZSystem.CurrentTimeInMillis;
	public string ClientIP { get; set; }
	public int ServiceCode { get { return 0; } }
	public string ServiceParameters { get { return null; } }
	public int ServiceStatus { get { return 0; } }
	public string DBSessionIDs { get { return null; } }
	public HttpContext HttpContext { get; set; }
	public HttpRequest HttpRequest { get; set; }
	public string UserName { get { return null; } }
	public long RecentLogTime { get; set; } = -1L;
	public int RecentLogOffset { get; set; } = -1;
	public OZCPException ServiceError { get; set; }
	public string ThreadName { get { return Thread.CurrentThread.Name; } }
	public string DBConns { get { return string.Empty; } }
}
