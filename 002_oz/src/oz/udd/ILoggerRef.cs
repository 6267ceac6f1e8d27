/*
 * Write-only Log property through which an implementer is handed an OZLog.
 */
using oz.framework.log;

namespace oz.udd
{
	public interface ILoggerRef {
		OZLog Log { set; }
	}
}
