/*
 * Checks a certificate's chain and revocation state and maps the outcome to CertificateStatus.
 * ValidateComplete runs Validate online first, and runs it again in offline mode only when
 * revocation could not be settled. The ref parameter carries back the chain status entry that
 * decided the result. GetX509Certificate2 turns a stored Certificate entity back into an
 * X509Certificate2.
 */
using Secure.Auth.Suite.Common.Models.Data;
using System;
using System.Security.Cryptography.X509Certificates;

namespace Secure.Auth.Suite.Common.Extensions
{
    public static class X509CertExtensions
    {
        /// <summary>
        /// The stored certificate (DER content) as an X509Certificate2.
        /// </summary>
        public static X509Certificate2 GetX509Certificate2(this Certificate certificate)
        {
            return certificate.Content.ToXCert();
        }

        private static CertificateStatus? Validate(this X509Certificate2 certificate,
            ref X509ChainStatus _statusFlag, bool offline = false)
        {
            // Revocation is checked for every certificate in the chain. Online mode waits at most
            // one second for each URL fetch, and verification uses the current local time.
            var chain = new X509Chain
            {
                ChainPolicy =
                {
                    RevocationMode = offline ? X509RevocationMode.Offline : X509RevocationMode.Online,
                    RevocationFlag = X509RevocationFlag.EntireChain,
                    UrlRetrievalTimeout = TimeSpan.FromMilliseconds(1000),
                    VerificationTime = DateTime.Now
                }
            };

            // The Boolean result of Build is ignored; the outcome is read entry by entry from
            // ChainStatus.
            chain.Build(certificate);

            // Precedence: Revoked returns at once. Any other error sets INVALID and overrides an
            // earlier unknown-revocation null. An unknown or offline revocation only turns VALID
            // into null. Example: the entries RevocationStatusUnknown and then NotTimeValid give
            // INVALID, with the NotTimeValid entry left in _statusFlag.
            CertificateStatus? result = CertificateStatus.VALID;
            foreach (var chainStatus in chain.ChainStatus)
            {
                if (chainStatus.Status == X509ChainStatusFlags.NoError) continue;
                if (chainStatus.Status == X509ChainStatusFlags.Revoked)
                {
                    _statusFlag = chainStatus;
                    return CertificateStatus.REVOKED;
                }
                if (chainStatus.Status == X509ChainStatusFlags.OfflineRevocation ||
                    chainStatus.Status == X509ChainStatusFlags.RevocationStatusUnknown)
                {
                    if (result == CertificateStatus.VALID)
                    {
                        _statusFlag = chainStatus;
                        result = null;
                    }
                    continue;
                }
                if (result != CertificateStatus.INVALID)
                {
                    _statusFlag = chainStatus;
                    result = CertificateStatus.INVALID;
                }
            }

            // With no errors, _statusFlag is left as the caller passed it.
            return result;
        }

        public static CertificateStatus ValidateComplete(this X509Certificate2 certificate,
            ref X509ChainStatus _statusFlag)
        {
            // A null from the online pass means revocation was undetermined. The offline pass then
            // uses locally available revocation data, and if that is also undetermined the
            // certificate is treated as VALID, so Value below never sees null.
            var result = certificate.Validate(ref _statusFlag);
            if (result == null)
            {
                result = certificate.Validate(ref _statusFlag, true);
                result = result == null ? CertificateStatus.VALID : result;
            }

            return result.Value;
        }
    }
}
