/*
 * Exposes the bare server to COM callers through IServerLoader and IManipulateRepository. Each
 * Start call goes to OZServer.StartBareServer, which writes the port it actually opened back
 * through the ref parameter. Changing the repository root rewrites the path keys in
 * OZBareServerConfiguration.RepositoryEx and then asks OZServerContext to reload the repository.
 */
using oz.framework.log;
using oz.server;
using oz.util;
using System;
using System.Runtime.InteropServices;
using OZServerContext = zWjZ;

namespace com.jaltalin.bareserver.dotnet
{
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [ComVisibleAttribute(true)]
    [GuidAttribute("899E8218-2633-40cf-B8E4-58A2E27B5110")]
    public class OZBareServerLoader : IServerLoader, IManipulateRepository
    {
        static readonly OZLog log = OZLogManager.GetLogger("OZBareServerLoader");

        public OZBareServerLoader() { }

        public void Start(ref int preferredPort, bool leaveLog)
        {
            // StartBareServer may move to a higher port when the preferred one is busy, so the
            // caller's variable is overwritten with the port in use. A failed startup surfaces as
            // a COMException.
            preferredPort = oz.server.OZServer.StartBareServer(preferredPort, leaveLog, "", "");
        }

        public void Start(string bareservertype, ref int preferredPort, bool leaveLog, string tempPath = "")
        {
            preferredPort = oz.server.OZServer.StartBareServer(preferredPort, leaveLog, "", "");
        }

        public string GetBareRepositoryRoot()
        {
            return OZBareServerConfiguration.RepositoryEx["REPOSITORY_FILE_PATH"];
        }

        public void SetBareRepositoryRoot(string value)
        {
            // A trailing slash is added, so "D:/repo" is stored as "D:/repo/". A null value passes
            // through unchanged.
            if (value != null && !value.EndsWith("/")) value += '/';
            string oldValue = OZBareServerConfiguration.RepositoryEx["REPOSITORY_FILE_PATH"];
            // The comparison ignores case, so setting "D:/Repo/" when "d:/repo/" is stored counts
            // as no change and skips the reload.
            if (!OZString.EqualsIgnoreCase(oldValue, value))
            {
                log.Debug("Changing bare server repository root" + Environment.NewLine + oldValue + " -> " + value);
                OZBareServerConfiguration.RepositoryEx["REPOSITORY_FILE_PATH"] = value;
                // The temp directory is kept equal to the file path, and both keys are written
                // before ReloadRepository so the reload sees the new values.
                OZBareServerConfiguration.RepositoryEx["REPOSITORY_TEMP_DIRECTORY"] = value;
                OZServerContext.ReloadRepository();
            }
        }

        public void SetEformSetting(bool isEform)
        {
        }

        public void SetDialogueFlowSetting(bool isDialogueFlow)
        {
        }

        public void SetHandWritingSetting(bool isHandWriting)
        {
        }

        public void SetBrailleSetting(bool isBraille)
        {
        }
    }
}
