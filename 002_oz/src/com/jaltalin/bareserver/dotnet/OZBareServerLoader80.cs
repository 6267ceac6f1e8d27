using oz.server;
using OZServerContext = zWjZ;

namespace com.jaltalin.bareserver.dotnet
{
	using ComVisibleClass = System.Runtime.InteropServices.ComVisibleAttribute;
	using ComClassGuid = System.Runtime.InteropServices.GuidAttribute;
	using ComClassInterfaceType = System.Runtime.InteropServices.ClassInterfaceType;
	using ComClassInterfaceAttr = System.Runtime.InteropServices.ClassInterfaceAttribute;
	/// <summary>
	/// OZ Bare Server Loader for common .NET 8.0.
	/// 
	/// <code>
	/// Set obj = CreateObject("com.jaltalin.bareserver.dotnet.OZBareServerLoader80")
	/// obj.Start
	/// </code>
	/// 
	/// @since 4.0.16
	/// </summary>
	[ComVisibleClass(true),
	 ComClassGuid("C34F5DCE-EC4D-4566-B74E-DDD0582DB1E4"),
	 ComClassInterfaceAttr(ComClassInterfaceType.None)]
	public class OZBareServerLoader80 : IServerLoader, IManipulateRepository, IServerPreview, IServerPreviewEx
	{
		/// <summary>
		/// OZ Bare server starter for common .NET 8.0.
		/// </summary>
		public OZBareServerLoader80()
		{
		}

		/// <summary>
		/// Starts the OZ bare server.
		/// </summary>
		/// <param name="preferredPort"> If user wants to use default server port,
		/// then 'preferredPort' must be set to '0' or '-1'.<br/>
		/// 'preferredPort' can have the port number which server has used previously
		/// if server is started, not restarted.
		/// </param>
		/// <param name="leaveLog"> if true, OZ server leaves log messages as unix file to the following path :
		/// "[your home*]/license/logs/2004_11_11_09_43_20_7777.log".<br/>
		/// "[your home*]/license/logs" directory must exist for system log.
		///  You can change this directory name.<p/>
		/// 
		/// *home : your home directory of OZ server. (OZ Server 설치폴더 또는 OZWinApp)
		/// </param>
		public void Start(ref int preferredPort, bool leaveLog)
		{
			// The port returned by StartBareServer is written back into preferredPort, so a COM
			// caller that passes 0 or -1 receives the port value the server returns.
			preferredPort = oz.server.OZServer.StartBareServer(preferredPort, leaveLog, "", "");
		}

        /// <summary>
        /// Overload that also passes a bare server type and a temp path; an omitted tempPath is an
        /// empty string, as in the other overload.
        /// </summary>
        public void Start(string bareservertype, ref int preferredPort, bool leaveLog, string tempPath = "")
        {
            // As in the other overload, the returned port replaces the caller's value.
            preferredPort = oz.server.OZServer.StartBareServer(preferredPort, leaveLog, bareservertype, tempPath);
        }

        /// <summary>
        /// Current root directory for bare server repository.
        /// </summary>
        public string GetBareRepositoryRoot()
        {
            // Reads the key that SetBareRepositoryRoot writes, so after a change the value ends
            // with "/".
            return OZBareServerConfiguration.RepositoryEx["REPOSITORY_FILE_PATH"];
        }

        /// <summary>
        /// Changes the root directory for bare server repository.
        /// 
        /// <example>
        /// Set obj = CreateObject("com.jaltalin.bareserver.dotnet.OZBareServerLoader80")
        /// obj.SetBareRepositoryRoot "..../samples/reports/"
        /// </example>
        /// </summary>
        public void SetBareRepositoryRoot(string value)
        {
            oz.framework.log.OZLogManager.GetLogger("OZBareServerLoader");
            // Appending "/" makes ".../reports" and ".../reports/" compare equal below. A null
            // value passes through unchanged.
            if (value != null && !value.EndsWith("/"))
            {
                value += "/";
            }
            string oldValue = OZBareServerConfiguration.RepositoryEx["REPOSITORY_FILE_PATH"];
            // The comparison ignores case, so a root that differs only in letter case, or repeats
            // the current one, never triggers a reload.
            if (!oz.util.OZString.EqualsIgnoreCase(oldValue, value))
            {
                log.Debug("Changing bare server repository root" + System.Environment.NewLine + oldValue + " -> " + value);
                // The file path and the temp directory always get the same root here.
                OZBareServerConfiguration.RepositoryEx["REPOSITORY_FILE_PATH"] = value;
                OZBareServerConfiguration.RepositoryEx["REPOSITORY_TEMP_DIRECTORY"] = value;
                // The reload runs only after both keys hold the new root.
                OZServerContext.ReloadRepository();
            }
        }

        public void SetEformSetting(bool isEform)
        {
            // Outside bare-server mode the call is ignored and nothing is logged.
            if (oz.util.OZSystem.IsBareServer)
            {
                OZService.UseEform = isEform;
				// Only the e-form setter raises SettingChangedFlag. The other feature setters
				// leave it unchanged.
				OZService.SettingChangedFlag = 1;
                log.Debug("Changing E-Form setting : " + isEform);
            }
        }

        public void SetDialogueFlowSetting(bool isDialogueFlow)
        {
            if (oz.util.OZSystem.IsBareServer)
            {
                OZService.UseDialogueFlow = isDialogueFlow;
                log.Debug("Changing DialogueFlow setting : " + isDialogueFlow);
            }
        }

        public void SetHandWritingSetting(bool isHandWriting)
        {
            if (oz.util.OZSystem.IsBareServer)
            {
                OZService.UseHandWriting = isHandWriting;
                log.Debug("Changing HandWriting setting : " + isHandWriting);
            }
        }

        public void SetBrailleSetting(bool isBraille)
        {
            if (oz.util.OZSystem.IsBareServer)
            {
                OZService.UseBraille = isBraille;
                log.Debug("Changing Braille) setting : " + isBraille);
            }
        }

        public void SetMutilScteenChatSetting(bool isMultiScreenChat)
        {
            if (oz.util.OZSystem.IsBareServer)
            {
                OZService.UseMultiScreenChat = isMultiScreenChat;
                log.Debug("Changing MultiScreenChat) setting : " + isMultiScreenChat);
            }
        }

        public void setExportBindingPreview(string param, string paramSep, string previewType, string tempPath, bool isIE)
        {
            // These three methods forward straight to OZServer, with none of the bare-server check
            // the feature setters make.
            oz.server.OZServer.setExportBindingPreview(param, paramSep, previewType, tempPath, isIE);       
        }

        public string setExportBindingPreviewReturn(string param, string paramSep, string previewType, string tempPath, bool isIE)
        {
            return oz.server.OZServer.setExportBindingPreviewReturn(param, paramSep, previewType, tempPath, isIE);
        }

        public bool isAliveThread(string threadID)
        {
            return oz.server.OZServer.isAliveThread(threadID);
        }

        /// <summary>
        /// One static logger shared by every instance. The setters above write to it.
        /// </summary>
        private static readonly oz.framework.log.OZLog log = oz.framework.log.OZLogManager.GetLogger("OZBareServerLoader");
    }
}
