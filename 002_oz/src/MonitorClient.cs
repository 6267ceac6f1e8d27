/*
 * Fetches monitoring data from a server through the inherited connector. Each public method builds
 * a new FrameworkRequestServerInfo, marks it with one command constant through
 * fillEssentialInformation, sends it with Process, casts the reply to FrameworkResponseServerInfo
 * and returns one of its properties. The three methods differ only in that constant and in the
 * property they read.
 */
using System;
using oz.util;
using oz.framework.monitor;
using oz.framework.cp.message;
using ApiClientBase = ServerConnector;
using FrameworkRequestServerInfo = valnolin.framework.cp.message.FrameworkRequestServerInfo;

internal class MonitorClient:ApiClientBase
{
	#region Constructor
	public MonitorClient(String url, 
		String id, 
		String password, 
		bool autoLogin,
		bool useUSL):base(url, id, password, autoLogin, useUSL)
	{
	}


	internal MonitorClient(String ip, 
		int port, 
		String id, 
		String password,
		bool autoLogin,
		bool useUSL):base(ip, port, id, password, autoLogin, useUSL)
	{
	}
	#endregion

	#region Public methods

	/// <summary>
	/// See oz.framework.api.Monitor.GetMemoryInfo
	/// </summary>
	public MemoryStatus GetMemoryInfo()
	{
		FrameworkRequestServerInfo request= new FrameworkRequestServerInfo();

		// The command constant is the only thing that tells the three requests apart, so it must
		// be set before Process is called.
		fillEssentialInformation(request, OZFrameworkConst.GET_MEMORYINFO);

		FrameworkResponseServerInfo response;
		// The cast throws InvalidCastException if Process returns any other type.
		response = (FrameworkResponseServerInfo)Process(request);

		return response.CurrentMemoryStatus;
	}

	/// <summary>
	/// See oz.framework.api.Monitor.GetServerInfo
	/// </summary>
	public OZServerInfo GetServerInfo()
	{
		FrameworkRequestServerInfo request= new FrameworkRequestServerInfo();
		fillEssentialInformation(request, OZFrameworkConst.GET_VERSIONS);

		FrameworkResponseServerInfo response;
		response = (FrameworkResponseServerInfo)Process(request);

		return response.ServerInfo;
	}

	/// <summary>
	/// See oz.framework.api.Monitor.DownloadLog
	/// </summary>
	public System.IO.Stream DownloadLog()
	{
		FrameworkRequestServerInfo request= new FrameworkRequestServerInfo();
		fillEssentialInformation(request, OZFrameworkConst.DOWN_MONITOR_LOG);

		FrameworkResponseServerInfo response;
		response = (FrameworkResponseServerInfo)Process(request);

		return response.LogFile;
	}

	#endregion

}
