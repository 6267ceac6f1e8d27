/*
 * Holds one shared OZCPException per service failure, built once in the static constructor and
 * handed out by properties. It also maps any exception to an error code, with a fallback the
 * caller chooses.
 */
using System;

using oz.framework.cp;
using oz.framework.errorcode;

class OZServiceExceptions
{
    private static OZCPException s_unknownService;

    private static OZCPException s_notImplemented;

    private static OZCPException s_notSupportedMethod;

    private static OZCPException s_notSupportedRepositoryService;

    private static OZCPException s_notPermission;
    /// <summary>
    /// Four of the five share COMMON_PROTOCOL_UNKNOWN_SERVICE and differ only by message; only the
    /// permission one has its own code, MNGR_SECURITY_PERM_ADMINONLY.
    /// </summary>
    static OZServiceExceptions()
    {
        s_unknownService = new OZCPException(OZErrorCode.COMMON_PROTOCOL_UNKNOWN_SERVICE, oz.util.OZString.GetDescription(OZErrorCode.COMMON_PROTOCOL_UNKNOWN_SERVICE));

        s_notImplemented = new OZCPException(OZErrorCode.COMMON_PROTOCOL_UNKNOWN_SERVICE, "Requested service is not implemented currently");

        s_notSupportedMethod = new OZCPException(OZErrorCode.COMMON_PROTOCOL_UNKNOWN_SERVICE, "Requested service is using not supported method");

        s_notSupportedRepositoryService = new OZCPException(OZErrorCode.COMMON_PROTOCOL_UNKNOWN_SERVICE, "Request service is not available in current repository. ");

        s_notPermission = new OZCPException(OZErrorCode.MNGR_SECURITY_PERM_ADMINONLY, "Check your user permission.");


    }

    private OZServiceExceptions()
    {
    }

    /// <summary>
    /// Throws the shared instance, so every call raises the same object.
    /// </summary>
    public static void ThrowUnknownServiceException()
    {
        throw s_unknownService;
    }

    public static OZCPException UnknownServiceException
    {
        get
        {
            return s_unknownService;
        }
    }

    public static OZCPException NotImplementedException
    {
        get
        {
            return s_notImplemented;
        }
    }

    public static OZCPException NotSupportedMethodException
    {
        get
        {
            return s_notSupportedMethod;
        }
    }

    public static OZCPException NotSupportedRepositoryServiceException
    {
        get
        {
            return s_notSupportedRepositoryService;
        }
    }

    public static OZCPException NotPermissionException
    {
        get
        {
            return s_notPermission;
        }
    }
    internal static OZErrorCode GetErrorCode(Exception e, OZErrorCode @default)
    {
        // An exception that is not an OZCPException keeps UNDEFINED here, so it always ends up at
        // the fallback.
        OZErrorCode result = OZErrorCode.UNDEFINED;

        if (e is OZCPException)
        {
            result = ((OZCPException)e).ErrorCode;
        }

        // A code of 0 or UNDEFINED counts as unset. Example: an OZCPException carrying UNDEFINED
        // with @default COMMON_PROTOCOL_UNKNOWN_SERVICE returns COMMON_PROTOCOL_UNKNOWN_SERVICE,
        // while one carrying MNGR_SECURITY_PERM_ADMINONLY returns that code.
        if (0 == result || OZErrorCode.UNDEFINED == result)
        {
            result = @default;
        }

        return result;
    }
    /// <summary>
    /// With UNDEFINED as the fallback, this returns either the exception's own code or UNDEFINED.
    /// </summary>
    internal static OZErrorCode GetErrorCode(Exception e)
    {
        return GetErrorCode(e, OZErrorCode.UNDEFINED);
    }
}
