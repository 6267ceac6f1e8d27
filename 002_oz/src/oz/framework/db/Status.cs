/*
 * Result codes for setting up a database connection: OK is 1 and each failure is negative, with
 * readable text in Description.
 */
using System.ComponentModel;

namespace oz.framework.db {
	public enum Status {
		[Description("OK")]                       OK               = 1,
		[Description("Fail to load or register JDBC driver")] DRIVER_ERROR     = -1,
		[Description("Fail to make initial connection")] CONNECTION_ERROR= -2,
	}
}
