using System.Runtime.InteropServices;

namespace com.jaltalin.bareserver.dotnet
{
	/// <summary>
	/// COM interface of the bare server loaders: a tracked preview export and its state.
	/// </summary>
	[ComVisible(true)]
	public interface IServerPreviewEx
	{
		string setExportBindingPreviewReturn(string param, string paramSep, string previewType, string tempPath, bool isIE);

		bool isAliveThread(string threadID);
	}
}
