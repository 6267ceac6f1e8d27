using System.Runtime.InteropServices;

namespace com.jaltalin.bareserver.dotnet
{
	/// <summary>
	/// COM interface of the bare server loaders: repository root and feature settings.
	/// </summary>
	[ComVisible(true)]
	public interface IManipulateRepository
	{
		string GetBareRepositoryRoot();

		void SetBareRepositoryRoot(string value);

		void SetEformSetting(bool isEform);

		void SetDialogueFlowSetting(bool isDialogueFlow);

		void SetHandWritingSetting(bool isHandWriting);

		void SetBrailleSetting(bool isBraille);
	}
}
