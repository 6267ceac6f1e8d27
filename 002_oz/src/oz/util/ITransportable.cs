/*
 * Implementers write themselves to an OZDataStream with Write and restore themselves with Read.
 */
using oz.framework.cp.io;

namespace oz.util
{
	public interface ITransportable
	{
		void Read(OZDataStream @in);
		void Write(OZDataStream @out);
	}
}
