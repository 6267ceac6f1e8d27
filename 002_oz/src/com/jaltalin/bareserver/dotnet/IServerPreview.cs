using System.Runtime.InteropServices;

namespace com.jaltalin.bareserver.dotnet
{
	/// <summary>
	/// COM interface of the bare server loaders: starts a preview export on its own thread.
	/// </summary>
	[ComVisible(true)]
	public interface IServerPreview
	{
		void setExportBindingPreview(string param, string paramSep, string previewType, string tempPath, bool isIE);
	}
}
