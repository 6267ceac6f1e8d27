/// <summary>
/// Repository failure sent to the client; the two-argument form adds an OZErrorCode.
/// </summary>
internal class RepositoryException : oz.framework.cp.OZCPException
{
    public RepositoryException(string msg)
        : base(msg)
    {
    }

    public RepositoryException(oz.framework.errorcode.OZErrorCode code, string msg)
        : base(code, msg)
    {
    }

    public RepositoryException(oz.framework.errorcode.OZErrorCode code, string msg, System.Exception inner)
        : base(code, msg, inner)
    {
    }

    /// <summary>
    /// Wraps a failure; a repository failure keeps its own code, any other becomes MNGR_REPOSITORY_GENERAL.
    /// </summary>
    internal static RepositoryException Create(string msg, System.Exception ex)
    {
        oz.framework.errorcode.OZErrorCode code = ex is oz.framework.cp.OZCPException ? ((oz.framework.cp.OZCPException)ex).ErrorCode : oz.framework.errorcode.OZErrorCode.MNGR_REPOSITORY_GENERAL;
        return new RepositoryException(code, msg + (ex == null ? string.Empty : ex.Message), ex);
    }

    /// <summary>
    /// Thrown by adapters for calls their storage does not support.
    /// </summary>
    internal static RepositoryException UnknownServiceException
    {
        get { return new RepositoryException(oz.framework.errorcode.OZErrorCode.MNGR_REPOSITORY_NOT_SUPPORTED, "Request service is not available in current repository. "); }
    }
}
