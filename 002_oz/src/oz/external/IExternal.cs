/*
 * Plug-in contract pairing Init and Release with two HandleMessage overloads, one for a raw Socket
 * and one for an HttpContext.
 */
using System.Net.Sockets;
using System.Web;
using oz.framework.log;
using oz.util;

namespace oz.external
{
    public interface IExternal
    {
        OZLog Logger { set; }
        void Init();
        bool HandleMessage(int version, Socket socket, IStringDictionary @params);
        bool HandleMessage(int version, HttpContext context, IStringDictionary @params);
        void Release();
    }
}
