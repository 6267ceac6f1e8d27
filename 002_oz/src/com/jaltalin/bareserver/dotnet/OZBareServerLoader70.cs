/*
 * Exposes the bare server to COM callers through a fixed GUID with no generated class interface,
 * and forwards each call to static server or configuration members. Start passes the requested
 * port to StartBareServer and writes the returned port back through the ref parameter, so the
 * caller reads the final port from the same variable. SetBareRepositoryRoot normalizes the path,
 * and only when it differs from the stored root does it update both repository keys and reload the
 * repository through zWjZ.
 */
using System;
using System.Web;
using System.Runtime.InteropServices;
using oz.framework.log;
using oz.framework.repositoryex.adapter;
using oz.framework.service;
using oz.server;
using oz.util;
using z4fZ = oz.server.OZService;

namespace com.jaltalin.bareserver.dotnet
{
	[ComVisible(true), 
     ClassInterface(ClassInterfaceType.None),
     Guid("A35FCE58-5975-41FE-9BAF-A5957DFA9D77")]
	public class OZBareServerLoader70 : IServerLoader, IManipulateRepository,IServerPreview,IServerPreviewEx
	{
		private static readonly OZLog log = OZLogManager.GetLogger("OZBareServerLoader");
		
		public OZBareServerLoader70()
		{
		}

		public void Start(ref int preferredPort, bool leaveLog)
		{
			preferredPort = oz.server.OZServer.StartBareServer(preferredPort, leaveLog, "","");
		}

		public void Start(string bareservertype, ref int preferredPort, bool leaveLog, string tempPath = "")
		{
			preferredPort = oz.server.OZServer.StartBareServer(preferredPort, leaveLog, "","");
		}

		public String GetBareRepositoryRoot()
		{
			return oz.server.OZBareServerConfiguration.RepositoryEx[ "REPOSITORY_FILE_PATH" ];
		}
		
		public void SetBareRepositoryRoot(String value)
		{
			OZLog log = oz.framework.log.OZLogManager.GetLogger("OZBareServerLoader");
			
			// A trailing slash is appended so a root given with or without one compares the same;
			// for example "C:/repo" becomes "C:/repo/".
			if(value != null && ! value.EndsWith("/") )
			{
				value += "/";
			}

			String current = oz.server.OZBareServerConfiguration.RepositoryEx[ "REPOSITORY_FILE_PATH" ];
			
			// The comparison ignores case, so changing only the letter case of the path writes
			// nothing and triggers no reload.
			if( ! OZString.EqualsIgnoreCase( current, value ) )
			{

				log.Debug( "Changing bare server repository root" + Environment.NewLine + current + " -> " + value);
				
				oz.server.OZBareServerConfiguration.RepositoryEx[ "REPOSITORY_FILE_PATH" ] = value;
				// The temp directory key gets the same path as the file path key.
				oz.server.OZBareServerConfiguration.RepositoryEx[ "REPOSITORY_TEMP_DIRECTORY" ] = value;

				// ReloadRepository releases and rebuilds the adapter and security managers, so it
				// runs after both keys are written.
				zWjZ.ReloadRepository();
			}
		}

		public void SetEformSetting(bool isEform)
		{
			// Outside the bare server the call is ignored and neither value changes.
			if(OZSystem.IsBareServer)
			{
				z4fZ.UseEform = isEform;

				// The flag is set to 1 together with the new E-Form value to mark that a setting
				// changed.
				z4fZ.SettingChangedFlag = 1;
				
				log.Debug("Changing E-Form setting : " + isEform);
			}
		}
		public void SetDialogueFlowSetting(bool isDialogueFlow)
		{
			return;
		}
		public void SetHandWritingSetting(bool isHandWriting)
		{
			return;
		}
		public void SetBrailleSetting(bool isBraille)
		{
			return;
		}

		public void setExportBindingPreview(String param, String paramSep, String previewType, String tempPath, bool isIE)
		{
			oz.server.OZServer.setExportBindingPreview(param, paramSep, previewType, tempPath, isIE);
		}
		
		public String setExportBindingPreviewReturn(String param, String paramSep, String previewType, String tempPath, bool isIE)
		{
			return oz.server.OZServer.setExportBindingPreviewReturn(param, paramSep, previewType, tempPath, isIE);
		}
		
		public bool isAliveThread(String threadID)
		{
			return oz.server.OZServer.isAliveThread(threadID);
		}
	}
}
