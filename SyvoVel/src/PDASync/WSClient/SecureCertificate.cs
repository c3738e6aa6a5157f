using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace PDASync.WSClient
{
    /// <summary>
    /// Accepts a server certificate only when the platform reports no problem with it, as the
    /// validation callback in WS_PassbookPrinter does.
    /// </summary>
    public class SecureCertificate : ICertificatePolicy
    {
        public bool CheckValidationResult(ServicePoint srvPoint, X509Certificate certificate, WebRequest request, int certificateProblem)
        {
            return certificateProblem == 0;
        }
    }
}
