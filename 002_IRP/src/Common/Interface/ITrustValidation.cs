/*
 * Declares a single check that reports whether an X509Certificate2 passes trust validation.
 */
using System.Security.Cryptography.X509Certificates;

namespace IRP.Common.Interface
{
    public interface ITrustValidation
    {
        bool ValidateTrust(X509Certificate2 cert);
    }
}
