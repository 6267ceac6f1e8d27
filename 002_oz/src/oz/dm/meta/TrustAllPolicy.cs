/*
 * Legacy ICertificatePolicy that accepts a server certificate only when the reported problem code
 * is zero.
 */
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace oz.dm.meta
{
    #region Certificate Policy for Https
    public sealed class TrustAllPolicy : ICertificatePolicy 
    {
        public bool CheckValidationResult(ServicePoint srvPoint,
			X509Certificate certificate, WebRequest request, int certificateProblem)
        {
            return certificateProblem == 0;
        }
    }
    #endregion
}
