using System.Runtime.InteropServices;

namespace com.jaltalin.bareserver.dotnet
{
	/// <summary>
	/// COM interface of the bare server loaders: starts the server and hands back the bound port.
	/// </summary>
	[ComVisible(true)]
	public interface IServerLoader
	{
		void Start(ref int preferredPort, bool leaveLog);

		void Start(string bareservertype, ref int preferredPort, bool leaveLog, string tempPath = "");
	}
}
