/*
 * Sends request messages to a server over HTTP POST or a raw TCP socket and returns the typed
 * response message. Each Process call opens a fresh connection, writes a protocol version header
 * and the request, then reads a version header, a response class name and the response body,
 * releasing the connection by default. The static ConnectionInfoTable is shared by every instance
 * in the process and caches per-endpoint USL state under "USL:" keys and per-user login state
 * under "LOGIN:" keys. Construction detects the client IP, then optionally negotiates USL and then
 * logs in, in that order.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections;

using oz.util;
using oz.usl;
using oz.framework.cp;
using oz.framework.cp.io;
using oz.framework.cp.message;
using oz.framework.cp.message.docservice;
using oz.framework.cp.message.repository;
using oz.framework.api;
using zWcZ = oz.server.AssemblyConfiguration;
using zseZ = OZMessage;
using zXdZ = oz.framework.cp.message.OZEnvironment;
using zokZ = WebRequestHelper;

internal class ServerConnector
{
    private String m_ip;
    private int m_port;
    private String m_userName;
    private String m_password;
    private String m_url;
    private String m_clientIP;
    /// <summary>
    /// Set only in TCP mode, by connect; HTTP mode uses m_webRequest and m_webResponse instead.
    /// </summary>
    private TcpClient m_tcpClient;
    private Uri m_uri;
	/// <summary>
	/// Cleared only by the TCP constructor; it selects the transport in connect, send, receive and
	/// release.
	/// </summary>
	private bool m_useHttp = true; 
	/// <summary>
	/// Per-call HTTP state: the request is rebuilt by connect, and the response is set in receive
	/// and closed by release.
	/// </summary>
	private WebRequest m_webRequest;
    private WebResponse m_webResponse;
    public readonly static IDictionary ConnectionInfoTable = new Hashtable();

    /// <summary>
    ///  Constructor for HTTP create
    /// </summary>
    /// <param name="url">URL which connects to server.</param>
    /// <param name="userName">User Name.</param>
    /// <param name="password">Password.</param>
    /// <param name="autoLogin">true if perform auto login, otherwise do not perform.</param>
    /// <param name="isUSL">true if perform USL protocol, otherwise do not perform.</param>
    public ServerConnector(String url, String userName, String password, bool autoLogin, bool isUSL)
    {
        m_url = url;
        // A url that is not absolute throws UriFormatException here, before any network work.
        m_uri = new Uri(m_url);
 
        m_userName = userName;
        m_password = password;

        initialize(isUSL, autoLogin);
    }

    /// <summary>
    ///  Constructor for TCP create
    /// </summary>
    /// <param name="ip">IP which connects to server.</param>
    /// <param name="port">port number.</param>
    /// <param name="userName">User name.</param>
    /// <param name="password">Password.</param>
    /// <param name="autoLogin">true if perform auto login, otherwise do not perform.</param>
    /// <param name="isUSL">true if perform USL protocol, otherwise do not perform.</param>
    internal ServerConnector(String ip, int port, String userName, String password, bool autoLogin, bool isUSL)
    {
        m_useHttp = false;
        m_ip = ip;
        m_port = port;

        m_userName = userName;
        m_password = password;

        initialize(isUSL, autoLogin);
    }
    
    private void initialize(bool isUSL, bool autoLogin)
    {
        // acquire ip of this machine.
        try
        {
            // Uses the first address the local host name resolves to; if the list is empty,
            // m_clientIP stays null and requests carry a null client IP.
            IPAddress[] addresses = Dns.GetHostByName(Dns.GetHostName()).AddressList;

            if (!OZCollection.IsNullOrEmpty(addresses))
            {
                m_clientIP = addresses[0].ToString();
            }
        }
        catch (Exception e)
        {
            throw new oz.framework.api.OZAPIException("Cannot detect IP address of this machine. " + e.Message);
        }

        // USL negotiation runs before login, so the login request is already framed with the
        // cached USL version.
        if (isUSL)
        {
            GetUSL();
        }

        if (autoLogin)
        {
            Login();
        }
    }
    
    /// <summary>
    ///     preprocess
    /// </summary>
    /// <param name="request"></param>
    protected virtual void preprocess(OZCPRequest request)
    {
    }

    /// <summary>
    ///     postprocess
    /// </summary>
    /// <param name="response"></param>
    protected virtual void postprocess(zseZ response)
    {
    }

    internal void fillEssentialInformation(OZCPRequest message, Enum msgType)
    {
        // Stamps the credentials and client IP on every outgoing request; session fields are
        // filled later by send from the login cache.
        zXdZ e = message.Environment;
        e.UserName = m_userName;
        e.Password = m_password;
        e.ClientIP = m_clientIP;
        e.CurrentClientType = oz.framework.cp.io.ClientType.Etc;
        // The message code is the enum's underlying integer value.
        message.MessageCode = Convert.ToInt32(msgType);
    }

    /// <summary>
    /// 	Connect to server
    /// </summary>
    protected void connect()
    {
        if (m_useHttp)
        {
            // A new request object is built for each call, since a WebRequest can be sent only
            // once; HTTPS requests get the process's default credentials.
            m_webRequest = zokZ.CreateWebRequest(m_uri);
            //Set credentials
            if (m_webRequest.RequestUri.Scheme == Uri.UriSchemeHttps) 
                m_webRequest.Credentials = CredentialCache.DefaultCredentials;
        }
        else
        {
            // Opens a new socket for each call; this constructor connects immediately and throws
            // if the server cannot be reached.
            m_tcpClient = new TcpClient(m_ip, m_port);
        }
    }

    /// <summary>
    /// 	release connection to server.
    /// </summary>
    protected void release()
    {
        // Closes only what the current transport opened, and rethrows any failure as
        // OZAPIException.
        try
        {
            if (m_useHttp)
            {
                if (m_webResponse != null)
                    m_webResponse.Close();
            }
            else
            {
                if (m_tcpClient != null)
                    m_tcpClient.Close();
            }
        }
        catch (Exception e)
        {
            throw new oz.framework.api.OZAPIException("Failed to release; " + e.Message);
        }
    }

    /// <summary>
    /// verify ojserver's state.
    /// </summary>
    /// <returns>true if successful, otherwise false.</returns>
    public bool Ping()
    {
        // Any failure, from connecting to a server-side exception message, is caught and reported
        // as false.
        OZRepositoryRequestItem request = new OZRepositoryRequestItem();
	
        fillEssentialInformation(request, OZRepositoryMessage.PING);

		try
		{
			OZRepositoryResponseItem response = (OZRepositoryResponseItem)Process(request);
			release();
			return true;
		}
		catch (Exception)
		{
			return false;
		}
    }

    /// <summary>
    ///     construct OZCPRequest and generate send stream
    /// </summary>
    /// <param name="message">OZCPRequest</param>
    private void send(OZCPRequest message)
    {
        OZDataStream outStream = null;
		if (m_useHttp)
		{
			// The cast below requires the request created for m_uri to be an HttpWebRequest.
			m_webRequest.Method = "POST";
			m_webRequest.ContentType = "application/octet-stream";
			HttpWebRequest httpRequest = (HttpWebRequest)m_webRequest;
			httpRequest.UserAgent = "VALNOLIN/2.5";
			
            outStream = new OZDataStream(new System.IO.BufferedStream(m_webRequest.GetRequestStream()));
		}
		else
		{
			outStream = new OZDataStream(new System.IO.BufferedStream(m_tcpClient.GetStream()));
		}

        // With no USL entry the version is 0 and the plain header is used. Only a cached entry can
        // yield 30, so ci is non-null in that branch.
        IDictionary d = ConnectionInfoTable;
        zudZ ci = (zudZ)d["USL:" + m_ip + m_port + m_url] ;
        
        int uslVersion = 0;

		if (ci != null)
        {
        	uslVersion = ci.xArQ;
        }
        
        switch (uslVersion)
        {
            case 0:
                // Plain framing: only the version int precedes the message.
                outStream.WriteInt(oz.framework.cp.message.OZFrameworkConst.OZOLAP_CP_VERSION);
                break;
            case 30:
                // USL 30 framing writes the alternate version int and the cached server name in
                // clear; the rest goes through the USL client's secure stream.
                outStream.WriteInt(oz.framework.cp.message.OZFrameworkConst.OZOLAP_CP_VERSION_USL30);
                outStream.WriteString(ci.xCtQ);

                OZAttributeList serverData = new OZAttributeList();
                serverData["OZUSL_SERVER_URL"] = m_url;
                serverData["OZUSL_SERVER_IP"] = m_ip;
                serverData["OZUSL_CLIENT_TYPE"] = 65280 + "";

                OZDataStream stream = ci.xBtQ.CreateSecureOutputStream(outStream, serverData);
                // If the secure stream comes back null, the message is written unwrapped.
                if (stream != null)
                    outStream = stream;

                break;
            default:
                // Any other version cached by GetUSL aborts the send before the message is
                // written; Process still releases the connection in its finally block.
                throw new OZAPIException("Unknown usl version; " + uslVersion);
        }

        // The login key uses the request's user name. Without a cached login the request carries
        // UserID -1 and session -1905, the same session value that receive treats as invalid.
        zcdZ li = (zcdZ)ConnectionInfoTable["LOGIN:" + message.Environment.UserName + m_ip + m_port + m_url];
        
        if (li != null)
        {
            message.Environment.UserID = li.xFsQ;
            message.Environment.SessionID = li.xEsQ;
            message.Environment.CPYourVersion = li.xGsQ;
        }
        else
        {
        	message.Environment.UserID = -1;
        	message.Environment.SessionID = -1905;
	    	message.Environment.CPYourVersion = 20201209;
        }
        
		message.Write(outStream);
        outStream.Flush();
        
		// HTTP mode closes the output stream after the flush to end the request body. TCP mode
		// leaves it open because receive reads from the same client's stream.
		if (m_useHttp)
		{
		    outStream.Close();
		}
    }

    /// <summary>
    ///     receive OZCPResponse from server. it's a blocking method.
    /// </summary>
    /// <returns>responsed OZCPResponse.</returns>
    private zseZ receive()
    {
        OZDataStream inStream = null;
        if (m_useHttp)
        {
            m_webResponse = m_webRequest.GetResponse();
            inStream = new OZDataStream(new System.IO.BufferedStream(m_webResponse.GetResponseStream()));
        }
        else
        {
            inStream = new OZDataStream(new System.IO.BufferedStream(m_tcpClient.GetStream()));
        }
		
        // The first int must be one of the two protocol versions. USL 30 responses are unwrapped
        // through the cached USL client when one exists, and are otherwise read as they are.
        int version = inStream.ReadInt();

        if (version == (int)oz.framework.cp.message.OZFrameworkConst.OZOLAP_CP_VERSION_USL30)
        {
	    		IDictionary d2 = ConnectionInfoTable;
	    		zudZ ci = (zudZ)d2["USL:" + m_ip + m_port + m_url];
	    		
	    		if (ci != null && ci.xBtQ != null)
	    		{
	    			OZDataStream stream = ci.xBtQ.CreateSecureInputStream(
		    			inStream, new OZAttributeList());
	    		
                    if (stream != null)
                        inStream = stream;
	    		}
        }
        else if (version != (int)oz.framework.cp.message.OZFrameworkConst.OZOLAP_CP_VERSION)
        {
                throw new oz.framework.api.OZAPIException("Unknown usl version; " + version);
        }

                // The server names the response class. It is looked up only in the executing
                // assembly and must derive from zseZ, so an unknown or foreign name throws before
                // any instance is created.
                String className = inStream.ReadString();
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                Type responseType = className == null ? null : assembly.GetType(className);
                if (responseType == null || !typeof(zseZ).IsAssignableFrom(responseType))
                {
                    throw new oz.framework.api.OZAPIException("Unknown response type; " + className);
                }
                zseZ response =
                    (zseZ)assembly.CreateInstance(className);
                response.Read(inStream);

				// The login entry is found under the user name the response carries, and its
				// session and version are refreshed from every response.
				IDictionary d = ConnectionInfoTable;
				zcdZ li =
					(zcdZ)d["LOGIN:" + response.Environment.UserName + m_ip + m_port + m_url];

				if (li != null)
				{
					li.xEsQ = response.Environment.SessionID;
					li.xGsQ = response.Environment.CPYourVersion;
				
					// The cached entry is dropped before the throw, so the next call logs in again.
					if (-1905 == li.xEsQ)
					{
					   d.Remove("LOGIN:" + response.Environment.UserName + m_ip + m_port + m_url);
					   throw new OZAPIException("Session is invalid; " + response.Environment.UserName);
					}
				}

                // A server-side exception message becomes an OZAPIException, but only after the
                // session bookkeeping above has run.
                if (response is OZCPExceptionMessage)
                {
                    throw new oz.framework.api.OZAPIException(((OZCPExceptionMessage)response).Message);
                }

                return response;
    }

    /// <summary>
    ///     process OZCPRequest 
    /// </summary>
    /// <param name="request">send OZCPRequest.</param>
    /// <param name="disconnect">flag which indicates if disconnect after process</param>
    /// <returns>OZCPResponse</returns>
    internal zseZ Process(OZCPRequest request, bool disconnect)
    {
        // The order matters: send needs the request or socket made by connect, and receive reads
        // the reply to what send wrote. postprocess sees only successful responses.
        try
        {
            preprocess(request);

            connect();
            send(request);
            zseZ response = receive();

            postprocess(response);

            return response;
        }
        finally
        {
            // Runs on both success and failure; with disconnect false the caller owns the open
            // connection and must call release.
            if (disconnect) release();
        }
    }

    /// <summary>
    ///     process OZCPRequest 
    /// </summary>
    /// <param name="request">send OZCPRequest.</param>
    /// <returns>OZCPResponse</returns>
    internal zseZ Process(OZCPRequest request)
    {
        return Process(request, true);
    }
    
    /// <summary>
    ///     get USL plug-in class.
    /// </summary>
    public void GetUSL()
    {
        GetUSL(string.Empty, "/", new oz.util.OZParameter[0]);
    }

    /// <summary>
    ///     get USL plug-in class.
    /// </summary>
    /// <param name="formName"></param>
    /// <param name="categoryName"></param>
    /// <param name="parameters"></param>
    public void GetUSL(String formName, String categoryName, params oz.util.OZParameter[] parameters)
    {
        FrameworkRequestUSL request = new FrameworkRequestUSL();
        FrameworkResponseUSL response = null;

        // The request is filled before the cache check, but nothing is sent when an entry for this
        // endpoint already exists, so negotiation happens once per endpoint per process.
        fillEssentialInformation(request, OZFrameworkConst.GET_USL);
        request.ItemName = formName;
        request.CategoryName = categoryName;
    
        IDictionary d = ConnectionInfoTable;
        zudZ ci = (zudZ)d["USL:" + m_ip + m_port + m_url];
        if (ci != null) return;

        // No USL entry exists yet, so send frames this request with the plain version header.
        response = (FrameworkResponseUSL)Process(request);
        
        String serverName = response.ServerName;
        String clientName = response.ClientName + "API";
            
        ci = new zudZ();
	  	
	  	IDictionary d2 = ConnectionInfoTable;
	  	// The entry is cached before the client class loads and is removed again if loading fails,
	  	// so a later call retries.
	  	d2["USL:" + m_ip + m_port + m_url] = ci;
        ci.xCtQ = serverName;

        // An empty server name records version 0, so later requests to this endpoint use plain
        // framing.
        if (OZString.IsNullOrEmpty(serverName))
        {
            ci.xArQ = 0;
        }
        else
        {
            ci.xArQ = response.USLVersion;

            try
            {
                // The class name is the response's client name plus "API", loaded through
                // zWcZ.LoadFromCurrentDomain with no constructor arguments.
                ci.xBtQ = (OZUSLClient)zWcZ.LoadFromCurrentDomain(clientName, new object[0]);
            }
            catch (Exception e)
            {
                d2.Remove("USL:" + m_ip + m_port + m_url);
                throw new oz.framework.api.OZAPIException("Failed to load usl class; " + e.Message);
            }

			// The client gets the URL in HTTP mode and the IP in TCP mode.
			if (m_useHttp)
			{
				ci.xBtQ.ServerURL = m_url;
			}
			else
			{
				ci.xBtQ.ServerIP = m_ip;
			}
        }
    }
    
    /// <summary>
    /// 	Verify if USL 
    /// </summary>
    public bool USE_USL()
    {
        FrameworkRequestUSL request = new FrameworkRequestUSL();

        fillEssentialInformation(request, OZFrameworkConst.USE_USL);
        
        // Asks the server directly each time; unlike GetUSL, it caches nothing.
        FrameworkResponseUSL response = (FrameworkResponseUSL)Process(request);
        return response.USLCheck;
    }

    public bool Login()
    {
        // A cached login returns its stored flag without contacting the server. Only successful
        // logins are cached, so a failed login is retried on the next call.
        zcdZ info =
            (zcdZ)ConnectionInfoTable["LOGIN:" + m_userName + m_ip + m_port + m_url];
		if (info != null)
        {
        	return info.xDsQ;
        }

        OZRepositoryRequestUserLogin request = new OZRepositoryRequestUserLogin();

        fillEssentialInformation(request, OZRepositoryMessage.LOGIN_TO_SERVER);
        OZRepositoryResponseUserLogin response =
            (OZRepositoryResponseUserLogin)Process(request);

        if (response.CheckLogin)
        {
        	zXdZ env = response.Environment;
        	IDictionary d = ConnectionInfoTable;
        	// Stored under the connector's own user name, which fillEssentialInformation also
        	// stamps on each request, so send and receive find it. Changing UserName afterwards
        	// points at a different entry.
        	d["LOGIN:" + m_userName + m_ip + m_port + m_url] =
        		new zcdZ(response.CheckLogin,
        		env.SessionID, env.UserID, env.CPYourVersion);
        }

        return response.CheckLogin;
    }

    public void Logout()
    {
        OZRepositoryRequestUserLogin request = new OZRepositoryRequestUserLogin();

        fillEssentialInformation(request, OZRepositoryMessage.LOGOUT_USER);
        OZRepositoryResponseUserLogin response =
            (OZRepositoryResponseUserLogin)Process(request);

    	IDictionary d = ConnectionInfoTable;
    	// Removed only after Process returns; if the logout request throws, the cached login
    	// stays.
    	d.Remove("LOGIN:" + m_userName + m_ip + m_port + m_url);
    }
    
    internal zcdZ CurrentLoginInfo
    {
    	get
    	{
    		IDictionary d = ConnectionInfoTable;
    		// Returns null when this user and endpoint have no cached login.
    		return d["LOGIN:" + m_userName + m_ip + m_port + m_url] as zcdZ;
    	}
	}

		/// <summary>
        /// specify url of OLAP to which this connects
        /// </summary>
		public String ServerURL
		{
			get { return m_url; }
			set
			{
				m_url = value;
				// Changing the URL changes every table key, so cached USL and login entries for
				// the old URL are no longer found. In TCP mode m_uri is not rebuilt.
				if (m_useHttp) m_uri = new Uri(m_url);
			}
		}

		/// <summary>
        /// specify username of OLAP to which this connects
        /// </summary>
        public String UserName
        {
			get { return m_userName; }
			set { m_userName = value; }
		}

		/// <summary>
        /// specify password of OLAP to which this connects
        /// </summary>
		public String Password
		{
			get { return m_password; }
			set { m_password = value; }
		}

}
