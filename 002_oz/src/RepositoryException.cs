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
}
