using System;

using oz.usl;
using oz.framework.cp;
using oz.framework.cp.io;
using oz.framework.cp.message;
using oz.framework.api;

namespace oz.framework.api
{

/**
 * Provides interface to the VALNOLIN services.
 * <p>
 * This class performs the generic management of services of VALNOLIN server.
 */
public class Service
{
    /// <summary>
    /// Every call delegates here; each request opens and releases its own connection.
    /// </summary>
    private ServiceConnector m_api;

	/// <summary>
	///     Construct a connector to VALNOLIN server. 
	/// </summary>
    /// <param name="url">url of VALNOLIN server</param>
    /// <param name="id">id to connect VALNOLIN server</param>
    /// <param name="password">password to connect VALNOLIN server</param>
    /// <param name="autoLogin">true if login to server automatically when connected</param>
    /// <param name="useUSL">true if perform USL protocol</param>
	public Service(String url, String id, String password, bool autoLogin,
               bool useUSL)
    {
	    // Contacts the server when autoLogin or useUSL is set, and throws OZAPIException on
	    // failure.
	    m_api = new ServiceConnector(url, id, password, autoLogin, useUSL);
    }

    /// <summary>
    ///     Construct a connector to VALNOLIN server. 
    /// </summary>
    /// <param name="ip">ip to connect VALNOLIN server</param>
    /// <param name="port">port to connect VALNOLIN server</param>
    /// <param name="id">id to connect VALNOLIN server</param>
    /// <param name="password">password to connect VALNOLIN server</param>
    /// <param name="autoLogin">true if login to server automatically when connected</param>
    /// <param name="useUSL">true if perform USL protocol</param>
    public Service(String ip, int port, String id, String password, bool autoLogin,
               bool useUSL)
    {
        m_api = new ServiceConnector(ip, port, id, password, autoLogin, useUSL);
    }
    
    /// <summary>
    /// 	Stop VALNOLIN server
    /// </summary>
    public void Stop()
    {
        // Throws OZAPIException if the server reports an error.
        m_api.Stop();
    }

    /// <summary>
    /// 	Restart VALNOLIN server
    /// </summary>
    public void Restart()
    {
        m_api.Restart();
    }
    
    /// <summary>
    /// 	get current thread count of oz server.
    /// </summary>
    /// <returns>thread count</returns>
    public int GetHandlerCount()
    {
        // Throws on failure, unlike Ping.
        return m_api.GetHandlerCount();
    }

    /// <summary>
    /// verify oz server's state.
    /// </summary>
    /// <returns>true if successful, otherwise false.</returns>
	public bool Ping()
    {
		// Returns false rather than throwing when the server is unreachable or replies with an
		// error.
		return m_api.Ping();
    }
    
    /// <summary>
    /// 	Forces release of unused objects.
    /// </summary>
    public void GarbageCollect()
    {
        m_api.GarbageCollect();
    }    
}
}
