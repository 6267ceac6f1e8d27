/*
 * A response with no fields: reading and writing it touch no stream data.
 */
using oz.framework.cp.io;
using oz.util;
using OZCPResponse = OZMessage;

namespace oz.framework.cp.message
{
	[DenyObfuscation]
	internal sealed class FrameworkResponseStop : OZCPResponse
	{		
		#region method
		internal override void ReadInternal(OZDataStream @in)
		{
		}

		internal override void WriteInternal(OZDataStream @out)
		{
		}
		#endregion
	}
}
