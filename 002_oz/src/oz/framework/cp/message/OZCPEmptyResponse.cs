/*
 * A response with no fields: ReadInternal and WriteInternal read and write nothing.
 */
using oz.framework.cp.io;
using OZCPResponse = OZMessage;

namespace oz.framework.cp.message
{
	internal sealed class OZCPEmptyResponse : OZCPResponse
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
