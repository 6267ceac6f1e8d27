/*
 * Write-only Parameter property through which an implementer is handed a dictionary.
 */
using System.Collections;

namespace oz.udd
{
	public interface IParameterRef {
		IDictionary Parameter { set; }
	}
}
