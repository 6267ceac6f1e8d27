/*
 * Write-only Logger property handing an implementer an OZLog; the udd variant names it Log.
 */
using oz.framework.log;

namespace oz.uds
{
	public interface ILoggerRef {
		OZLog Logger { set; }
	}
}
