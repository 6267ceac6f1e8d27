/*
 * Connects to a network share through the Windows mpr.dll networking API with a given user name
 * and password. UseConnction fills a NETRESOURCE with the remote path and calls WNetUseConnection,
 * reporting success as a boolean; the matching cancel call for closing a connection is also
 * declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

public class zjkZ
{
    [DllImport("mpr.dll", CharSet = CharSet.Auto)]
    public static extern int WNetCancelConnection2(
    string lpName,
    uint dwFlags,
    bool fForce);

    //http://pinvoke.net/default.aspx/mpr.WNetUseConnection
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct NETRESOURCE
    {
        public uint dwScope;
        public uint dwType;
        public uint dwDisplayType;
        public uint dwUsage;
        public string lpLocalName;
        public string lpRemoteName;
        public string lpComment;
        public string lpProvider;
    }

    [DllImport("mpr.dll", CharSet = CharSet.Auto)]
    public static extern int WNetUseConnection(
    IntPtr hwndOwner,
    [MarshalAs(UnmanagedType.Struct)] ref NETRESOURCE lpNetResource,
    string lpPassword,
    string lpUserID,
    uint dwFlags,
    StringBuilder lpAccessName,
    ref int lpBufferSize,
    out uint lpResult);

    public static bool UseConnction(string networkPath, string networkUser, string networkPassword)
    {
        bool isok = false;
        // The C# literal holds a single backslash, so UNC paths like \\server\share qualify; an
        // empty user or password returns false without calling the API, and a null path throws.
        if (networkPath.StartsWith("\\") && !oz.util.OZString.IsNullOrEmpty(networkUser) && !oz.util.OZString.IsNullOrEmpty(networkPassword))
        {
            int capacity = 64;
            uint resultFlags = 0;
            // Connect without a drive letter
            uint connectFlags = 0x80;

            StringBuilder sb = new StringBuilder(capacity);
            NETRESOURCE nr = new NETRESOURCE();
            nr.dwType = 1;
            nr.lpLocalName = null;
            nr.lpRemoteName = networkPath;
            nr.lpProvider = null;

            // The capacity is passed by reference as the size of the access-name buffer; a return
            // value of zero from the API means the connection succeeded.
            int result = WNetUseConnection(IntPtr.Zero, ref nr, networkPassword, networkUser, connectFlags, sb, ref capacity, out resultFlags);

            isok = result == 0;
        }
        return isok;
    }
}
