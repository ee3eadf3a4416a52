/*
 * Classifies a certificate as VALID, EXPIRED, INVALID or REVOKED by running validators in a fixed
 * order. It also extracts messages from exceptions.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using IRP.Common.CustomException;
using NLog;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mac.CertValidation;

namespace Secure.Auth.Suite.Mac.Extensions {
    public static class ValidationExtensions {
        /// <summary>
        /// When trusted authorities are supplied, a non-VALID result from that validator is
        /// returned at once. Otherwise, or after it passes, the Apple validator decides. A null or
        /// empty collection skips the first pass.
        /// </summary>
        public static CertificateStatus GetStatus(this X509Certificate2 cert, int expiryOffset, X509Certificate2Collection trustedAuthorities) {
            if (trustedAuthorities?.Count > 0) {
                var status = ValidateInternal(new TrustedAuthoritiesCertValidator(cert, trustedAuthorities), expiryOffset);
                if (CertificateStatus.VALID != status) {
                    return status;
                }
            }

            return ValidateInternal(new AppleCertValidator(cert), expiryOffset);
        }

        /// <summary>
        /// Checks run expiry, then chain, then revocation, and the first failure wins. A
        /// certificate that is both expired and revoked reports EXPIRED.
        /// </summary>
        static CertificateStatus ValidateInternal(this ICertValidator iValidator, int expiryOffset) {
            if (!iValidator.ValidateExpiry(expiryOffset))
                return CertificateStatus.EXPIRED;

            if (!iValidator.ValidateChain())
                return CertificateStatus.INVALID;

            if (!iValidator.CheckRevocation(RevocationFlags.CheckAll))
                return CertificateStatus.REVOKED;

            return CertificateStatus.VALID;
        }

        public static void PrintIrpFailureInfo(this Exception e, Logger log)
        {
            // Logs only IrpExceptions that carry a non-null OriginalMessage, and ignores every
            // other exception.
            if (e is IrpException {OriginalMessage: { }} err)
            {
                log.Error(err.OriginalMessage);
            }
        }

        /// <summary>
        /// Prefers an IrpException's OriginalMessage, falling back to Message.
        /// </summary>
        public static string GetErrorMessage(this Exception e)
        {
            if (e is IrpException {OriginalMessage: { }} err)
            {
                return err.OriginalMessage;
            }
            return e.Message;
        }

        /// <summary>
        /// Only an IrpException's own message is shown; any other exception gets altMsg.
        /// </summary>
        public static string GetMsg(this Exception e, string altMsg)
        {
            if (e is IrpException)
            {
                return e.Message;
            }
            return altMsg;
        }
    }
}
