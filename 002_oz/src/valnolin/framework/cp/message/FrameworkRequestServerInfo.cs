/*
 * Handles server-information requests in the framework message protocol: it checks permissions,
 * then builds a FrameworkResponseServerInfo whose content depends on the message code.
 * GET_VERSIONS and GET_HANDLER_COUNT are open to any session; every other code requires the
 * session's user to be an administrator. ReadInternal and WriteInternal carry no payload for any
 * supported code and throw on other codes, so the message code alone selects the action.
 */
using System;

using valnolin.framework.cp.exception;
using valnolin.framework.cp.io;
using valnolin.framework.db;
using oz.framework.cp.io;
using oz.framework.cp.message;
using valnolin.framework.monitor;
using oz.framework.monitor;
using valnolin.framework.log;
using valnolin.framework.service;
using valnolin.framework.util;
using oz.framework.log;
using valnolin.util;
using oz.util;
using OZRepositoryManager = zWjZ;
using OZServerLicenseManager = LicenseHandler;
using OZCPResponse = OZMessage;
using OZMessageException = OZServiceExceptions;
using OZLicenseConfig = oz.script.LicenseInfo;


namespace valnolin.framework.cp.message
{
    /// <summary>
	/// Server information
	/// 
	/// <pre>
	/// ** GET_MEMORYINFO : no more setting.
	/// 
	/// ** GET_HANDLER_COUNT : no more setting.
	/// </pre>
	/// </summary>
	public sealed class FrameworkRequestServerInfo : OZCPRequest
	{
		internal override OZCPResponse FetchMessage(OZDataStream out_Renamed, System.Web.HttpContext current, object session)
		{
			// The permission check runs before any work, so a denied request neither collects
			// garbage nor reads logs, memory or license state.
			switch((OZFrameworkConst)this.MessageCode)
			{
                case OZFrameworkConst.GET_VERSIONS:
                    break;

                case OZFrameworkConst.GET_HANDLER_COUNT:
					break;
				
                default:
                    if (!OZRepositoryManager.Repository2.User.IsAdministrator(session, OZRepositoryManager.Repository2.Repository.GetUserName(session)))
                        throw OZMessageException.NotPermissionException;
                    break;
            }

			// Copies the request's code and environment into the response before the code-specific
			// field is filled.
			FrameworkResponseServerInfo response = new FrameworkResponseServerInfo();
			
			response.MessageCode = this.MessageCode;
			this.Environment.CopyTo(response.Environment);

            // Each case fills at most one field. GET_LICENSE_INFO has no case here, so its
            // response carries only the code and the environment.
            switch((OZFrameworkConst)this.MessageCode)
			{
                case (OZFrameworkConst.GET_VERSIONS):
                    response.ServerInfo = new OZServerInfo();
                    break;

				case OZFrameworkConst.GARBAGE_COLLECT:
					// Forces a full collection on the request thread; the response has no extra
					// payload.
					System.GC.Collect();
					if(log.IsDebugEnabled)
					{
						log.Debug("Garbage collection finished");
					}
					break;
				
				case OZFrameworkConst.GET_MEMORYINFO:
					response.CurrentMemoryStatus = OZSystem.CurrentMemoryStatus;
					break;

                case OZFrameworkConst.DOWN_MONITOR_LOG:
                    response.LogFile = OZRepositoryManager.MonitorManager.Explorer.GetMainLogFile();
                    break;
				
				case OZFrameworkConst.GET_HANDLER_COUNT:
					response.ActiveHandlerCount = OZRepositoryManager.MonitorManager.ActiveHandlerCount;
					break;

                case OZFrameworkConst.SET_LICENSE:
                    // Checks the license against the configured file name, product name and
                    // version, with null as the last argument, and returns the result as
                    // LicenseError.
                    response.LicenseError = OZServerLicenseManager.CheckEx(
                        OZLicenseConfig.FileName, OZLicenseConfig.Productname,
                        OZLicenseConfig.Version, null);
                    break;
			}
			
			return response;
		}

		internal override System.Type MessageCodeType
		{
			get
			{
				return typeof(OZFrameworkConst);
			}		
		}

		internal override void ReadInternal(OZDataStream in_Renamed)
		{
			// Accepts the seven supported codes without reading any payload; any other code throws
			// UnknownServiceException.
			switch((OZFrameworkConst)this.MessageCode)
			{
			
				case OZFrameworkConst.GET_VERSIONS:
				case OZFrameworkConst.GARBAGE_COLLECT:
				case OZFrameworkConst.GET_MEMORYINFO:
				case OZFrameworkConst.GET_HANDLER_COUNT:
				case OZFrameworkConst.DOWN_MONITOR_LOG:
                case OZFrameworkConst.GET_LICENSE_INFO:
                case OZFrameworkConst.SET_LICENSE:
					break;
				
				default:
					throw OZMessageException.UnknownServiceException;
			}
		}

		internal override void WriteInternal(OZDataStream out_Renamed)
		{
			// Mirrors ReadInternal: nothing is written for supported codes, and unsupported ones
			// throw.
			switch((OZFrameworkConst)this.MessageCode)
			{
				
				case OZFrameworkConst.GET_VERSIONS:
				case OZFrameworkConst.GARBAGE_COLLECT:
				case OZFrameworkConst.GET_MEMORYINFO:
				case OZFrameworkConst.GET_HANDLER_COUNT:
            case OZFrameworkConst.DOWN_MONITOR_LOG:
                case OZFrameworkConst.GET_LICENSE_INFO:
                case OZFrameworkConst.SET_LICENSE:
					break;
				
				default:
					throw OZMessageException.UnknownServiceException;
				
			}
		}
	}
}
