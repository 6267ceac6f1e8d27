/*
 * Write-only property through which an implementer is handed an HttpContext.
 */
using System.Web;

namespace oz.uds
{
	public interface IHttpContextRef {
		HttpContext HttpContext { set; }
	}
}
