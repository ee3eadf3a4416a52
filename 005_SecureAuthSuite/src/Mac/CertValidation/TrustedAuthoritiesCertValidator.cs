/*
 * Validates one certificate against a caller-supplied set of trusted authorities instead of the
 * system trust store. The constructor converts the authorities into SecCertificate anchors once.
 * The revocation and chain checks then build a SecTrust that accepts only those anchors, and pick
 * the evaluation API by OS version. The expiry and S/MIME checks compare against the local clock
 * and the certificate's email name. Each check overwrites _lastError and logs it.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Foundation;
using NLog;
using Security;

namespace Secure.Auth.Suite.Mac.CertValidation
{
    public class TrustedAuthoritiesCertValidator : ICertValidator
    {
        private readonly X509Certificate2 iCert;
        private readonly List<SecCertificate> anchorCertificates;
        private readonly bool isMojaveOrLater;
        private string _lastError = string.Empty;

        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public TrustedAuthoritiesCertValidator(X509Certificate2 iCert, X509Certificate2Collection trustedAuthorities)
        {
            this.iCert = iCert;
            // The last element is taken as the root and put first in the anchor list. An empty
            // collection makes the index -1 and throws.
            var rootCert = trustedAuthorities[trustedAuthorities.Count - 1];

            anchorCertificates = new List<SecCertificate>();
            anchorCertificates.Add(new SecCertificate(rootCert.RawData));
            foreach (var cert in trustedAuthorities)
            {
                // The comparison is by reference, so only that one object is skipped. An equal
                // certificate held in another object is added again.
                if(!ReferenceEquals(cert, rootCert))
                {
                    anchorCertificates.Add(new SecCertificate(cert.RawData));
                }
            }

            isMojaveOrLater = NSProcessInfo.ProcessInfo.IsOperatingSystemAtLeastVersion(new NSOperatingSystemVersion(10, 14, 0));
        }

        public string GetLastError()
        {
            return _lastError;
        }

        public bool CheckRevocation(RevocationFlags revocationFlag)
        {
            var cert = new SecCertificate(iCert.RawData);
            var policy = GetPolicyFlags(revocationFlag);

            var secTrust = new SecTrust(cert, policy);
            // SetAnchorCertificatesOnly(true) limits trust to these anchors and ignores the system
            // roots.
            secTrust.SetAnchorCertificates(anchorCertificates.ToArray());
            secTrust.SetAnchorCertificatesOnly(true);
            // Network fetching is on here so that CRL or OCSP data can be retrieved for the
            // revocation policy.
            secTrust.NetworkFetchAllowed = true;
            SecTrustResult outResult;
            bool retValue;

            if (isMojaveOrLater)
            {
                NSError outError;
                retValue = secTrust.Evaluate(out outError);
                outResult = secTrust.GetTrustResult();
                _lastError = retValue ? "Success" : $"{outError?.ToString()} - {outResult}";
                outError?.Dispose();
            }
            else
            {
                outResult = secTrust.Evaluate();
                _lastError = $"{outResult}\n{secTrust.GetResult()}";
                retValue = (outResult == SecTrustResult.Unspecified || outResult == SecTrustResult.Proceed);
            }

            log.Info($"Revocation check result for {iCert.SerialNumber}: {_lastError}");

            return retValue;
        }

        public bool ValidateChain()
        {
            var cert = new SecCertificate(iCert.RawData);
            var noRevocation = SecPolicy.CreateRevocationPolicy(SecRevocation.None);
            var dict = new NSDictionary(SecPolicyPropertyKey.RevocationFlags, noRevocation);
            var policy = SecPolicy.CreatePolicy(SecPolicyIdentifier.AppleX509Basic, dict);

            var secTrust = new SecTrust(cert, policy);
            secTrust.SetAnchorCertificates(anchorCertificates.ToArray());
            secTrust.SetAnchorCertificatesOnly(true);
            // Chain validation runs offline. The path must be built from the certificate and the
            // supplied anchors only, with revocation turned off through the policy dictionary.
            secTrust.NetworkFetchAllowed = false;
            SecTrustResult outResult;
            bool retValue;

            if (isMojaveOrLater)
            {
                NSError outError;
                retValue = secTrust.Evaluate(out outError);
                outResult = secTrust.GetTrustResult();
                _lastError = retValue ? "Success" : $"{outError?.ToString()} - {outResult}";
                outError?.Dispose();
            }
            else
            {
                outResult = secTrust.Evaluate();
                _lastError = $"{outResult}\n{secTrust.GetResult()}";
                // On older systems, only Unspecified or Proceed count as success.
                retValue = (outResult == SecTrustResult.Unspecified || outResult == SecTrustResult.Proceed);
            }

            log.Info($"Chain validation result for {iCert.SerialNumber}: {_lastError}");

            return retValue;
        }

        public bool ValidateExpiry(int offset)
        {
            // Same rule as in the system-store validator: a positive offset moves the deadline
            // offset days before NotAfter.
            var dateToCheck = offset > 0 ? iCert.NotAfter.AddDays(-offset) : iCert.NotAfter;
            var retValue = GetCurrentTime() < dateToCheck;
            _lastError = retValue ? "Success" : "Verify time longer than certificate expiry";
            log.Info($"Expiry check result for {iCert.SerialNumber}: {_lastError}");

            return retValue;
        }

        public bool ValidateSMIME(string email)
        {
            var subject = iCert.GetNameInfo(X509NameType.EmailName, false);
            const StringComparison options = StringComparison.OrdinalIgnoreCase;
            // A null email throws. A missing email name in the certificate makes the comparison
            // fail.
            var retValue = email.Equals(subject, options);
            _lastError = retValue ? "Success" : $"Email Id does not match with certificate emailId {subject}";
            log.Info($"SMIME validation result for {iCert.SerialNumber}: {_lastError}");

            return retValue;
        }

        private DateTime GetCurrentTime(bool validateOnline = false)
        {
            // Always uses the local clock. The parameter has no effect.
            return DateTime.Now;
        }

        private SecPolicy GetPolicyFlags(RevocationFlags revocationFlag)
        {
            // Maps the flag to required CRL and/or OCSP checking with a mandatory positive
            // response. Anything else disables revocation.
            switch (revocationFlag)
            {
                case RevocationFlags.CRL:
                    return SecPolicy.CreateRevocationPolicy(SecRevocation.RequirePositiveResponse |
                                    SecRevocation.CRLMethod);
                case RevocationFlags.OCSP:
                    return SecPolicy.CreateRevocationPolicy(SecRevocation.RequirePositiveResponse |
                                    SecRevocation.OCSPMethod);
                case RevocationFlags.CRLOCSP:
                    return SecPolicy.CreateRevocationPolicy(SecRevocation.RequirePositiveResponse |
                                    SecRevocation.OCSPMethod | SecRevocation.CRLMethod);
                default:
                    return SecPolicy.CreateRevocationPolicy(SecRevocation.None);
            }
        }
    }
}
