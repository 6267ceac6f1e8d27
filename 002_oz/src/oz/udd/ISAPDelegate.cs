/*
 * Extends IDelegate with a write-only setter for a SAPConnection instance.
 */
using oz.framework.sap;

namespace oz.udd
{
	public interface ISAPDelegate : IDelegate {
		SAPConnection Connection { set ; }
	}
}
