/*
 * Extends IDelegate with a write-only setter for a System.Data IDbConnection.
 */
using System.Data;

namespace oz.udd {
	public interface IRDBDelegate : IDelegate {
		IDbConnection Connection { set; }
	}
}
