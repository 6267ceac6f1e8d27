/*
 * Tells whether statement parameters are bound by name or by position.
 */
using oz.util;

namespace oz.framework.db {
	[DenyObfuscation]
	internal enum ParameterStyle {
		Named,
		Positional
	}
}
