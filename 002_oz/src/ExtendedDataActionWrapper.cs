/*
 * Parses the extended data action request once and builds both a DAC request and a data module
 * request from it, returning them in that order. The reply is built only from the data module
 * response, which is the second of exactly two responses.
 */
using System;
using System.Web.Services.Protocols;
using System.Xml;

using oz.framework.cp.message;
using oz.framework.errorcode;
using zwgZ = oz.framework.ws.WSResponse;
using zseZ = OZMessage;
using zCgZ = oz.framework.ws.OZWebServiceException;
using zMgZ = oz.framework.ws.impl.DataModuleWrapper;

sealed class ExtendedDataActionWrapper : DataActionWrapper {

    internal override OZCPRequest[] Wrap(XmlTextReader reader) {
        if (logger.IsDebugEnabled) {
            logger.Debug("Start to fetch ExtendedDataAction web service");
        }
        FrameworkRequestDAC request = OZFrameworkFactory.GetClass(typeof(FrameworkRequestDAC).FullName) as FrameworkRequestDAC;
        FrameworkRequestDataModule dmRequest = OZFrameworkFactory.GetClass(typeof(FrameworkRequestDataModule).FullName) as FrameworkRequestDataModule;

        try {
            // Because dmRequest is passed in, readParameters also sets the data module request's
            // fetch options, item name, category and parameters.
            readParameters(request, dmRequest, reader);
        } catch (SoapException) {
            throw;
        }
        catch (Exception e) {
            throw new SoapException(e.Message, SoapException.ClientFaultCode);
        }

        return new OZCPRequest[] {request, dmRequest};
    }

    internal override zwgZ Unwrap(zseZ[] responses) {
        // Exactly two responses must arrive, in request order. The DAC result at index 0 is not
        // used here.
        if (responses == null || responses.Length != 2) {
            string message = "Illegal message state. Message process result is'nt included";
            logger.Error(message);
            throw new zCgZ(OZErrorCode.WEBSERVICE_GENERAL_ERROR, message);
        }
        FrameworkResponseDataModule response = responses[1] as FrameworkResponseDataModule;
        if (response == null) {
            string message = "Illegal message state.";
            logger.Error(message);
            throw new zCgZ(OZErrorCode.WEBSERVICE_USER_ERROR, message);
        }
        return new oz.framework.ws.DataActionEx(zMgZ.BuildResult(response));
    }
}
