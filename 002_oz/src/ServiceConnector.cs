using System;
using System.Net.Sockets;

using oz.framework.cp.message.repository;
using oz.framework.cp.message;
using oz.framework.cp.io;
using FrameworkRequestServerInfo = valnolin.framework.cp.message.FrameworkRequestServerInfo;

/// <summary>
/// Server management commands; each sends one request over a fresh connection that is released
/// afterwards.
/// </summary>
internal class ServiceConnector : ServerConnector
{

    /// <summary>
    ///  Constructor for HTTP create
    /// </summary>
    /// <param name="url">URL which connects to server.</param>
    /// <param name="id">User Name.</param>
    /// <param name="password">Password.</param>
    /// <param name="autoLogin">true if perform auto login, otherwise do not perform.</param>
    /// <param name="useUSL">true if perform USL protocol, otherwise do not perform.</param>
	public ServiceConnector(String url, String id, String password, bool autoLogin, bool useUSL)
        : base(url, id, password, autoLogin, useUSL)
    {
    }

    /// <summary>
    ///  Constructor for TCP create
    /// </summary>
    /// <param name="ip">IP which connects to server.</param>
    /// <param name="port">port number.</param>
    /// <param name="id">User name.</param>
    /// <param name="password">Password.</param>
    /// <param name="autoLogin">true if perform auto login, otherwise do not perform.</param>
    /// <param name="useUSL">true if perform USL protocol, otherwise do not perform.</param>
    internal ServiceConnector(String ip, int port, String id, String password, bool autoLogin, bool useUSL)
        : base(ip, port, id, password, autoLogin, useUSL)
    {
    }

    public void Stop()
    {
        FrameworkRequestStop request = new FrameworkRequestStop();
        fillEssentialInformation(request, OZFrameworkConst.SERVER_STOP);

        Process(request);
    }

    public void Restart()
    {
        // Uses the stop request type too; only the message code differs.
        FrameworkRequestStop request = new FrameworkRequestStop();
        fillEssentialInformation(request, OZFrameworkConst.SERVER_RESTART);

        Process(request);
    }

    public void GarbageCollect()
    {
        FrameworkRequestServerInfo request = new FrameworkRequestServerInfo();
        fillEssentialInformation(request, OZFrameworkConst.GARBAGE_COLLECT);

        Process(request);
    }

    public bool Ping()
    {
        try
        {
            // A version query serves as the probe; any exception, including a server error reply,
            // gives false.
            FrameworkRequestServerInfo request = new FrameworkRequestServerInfo();
            fillEssentialInformation(request, OZFrameworkConst.GET_VERSIONS);
            FrameworkResponseServerInfo response = (FrameworkResponseServerInfo)Process(request);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public int GetHandlerCount()
    {
        FrameworkRequestServerInfo request = new FrameworkRequestServerInfo();
        fillEssentialInformation(request, OZFrameworkConst.GET_HANDLER_COUNT);
        FrameworkResponseServerInfo response =
            (FrameworkResponseServerInfo)Process(request);
        
        // Active handler count taken from the server's reply.
        return response.ActiveHandlerCount;
    }
}
