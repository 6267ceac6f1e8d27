/*
 * Write-only Parameters property handing an implementer a dictionary; the udd variant names it
 * Parameter.
 */
using System.Collections;

namespace oz.uds
{
	public interface IParameterRef {
		IDictionary Parameters { set; }
	}
}
