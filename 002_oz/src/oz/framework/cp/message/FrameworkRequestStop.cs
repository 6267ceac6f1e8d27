/*
 * Handles a request to stop or restart the service. FetchMessage refuses callers who are not
 * administrators, then acts on the message code and returns an empty response. The request carries
 * nothing beyond its code, so ReadInternal reads nothing and WriteInternal only throws for a code
 * other than stop or restart.
 */
using oz.framework.cp.io;
using oz.framework.repository;
using oz.framework.repository.service;
using Repository = zWjZ;
using ServiceError = OZServiceExceptions;
using System;
using System.Web;
using OZCPResponse = OZMessage;

namespace oz.framework.cp.message
{
    public sealed class FrameworkRequestStop : OZCPRequest
    {
        internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, Object session)
        {
            // The administrator check comes before the switch, so a refused caller triggers
            // neither action.
            if (!Repository.Repository2.User.IsAdministrator(session, Repository.Repository2.Repository.GetUserName(session)))
            {
                throw ServiceError.NotPermissionException;
            }

            // Any other code matches no case and still gets the empty response.
            switch ((OZFrameworkConst)MessageCode)
            {
                case OZFrameworkConst.SERVER_STOP: Repository.KillService(); break;
                case OZFrameworkConst.SERVER_RESTART: Repository.RestartService(); break;
            }

            return OZCPResponse.Null;
        }

        internal override Type MessageCodeType { get { return typeof(OZFrameworkConst); } }

        internal override void ReadInternal(OZDataStream @in) { }

        internal override void WriteInternal(OZDataStream @out)
        {
            switch ((OZFrameworkConst)MessageCode)
            {
                case OZFrameworkConst.SERVER_STOP:
                case OZFrameworkConst.SERVER_RESTART:
                    break;
                default:
                    throw ServiceError.UnknownServiceException;
            }
        }
    }
}
