/*
 * Exposes an array of aliases and accepts a dictionary of connections through a setter.
 */
using System.Collections;

namespace oz.uds
{
	public interface IConnectionRef {
		string [] Aliases { get; }
		IDictionary Connections { set; }
	}
}
