/*
 * Checks one certificate against the macOS trust store using the Security framework: revocation,
 * chain trust, expiry and a match on the S/MIME email address. Each check builds a SecTrust for
 * the certificate with its own policy. On macOS 10.14 and later it uses the error-returning
 * Evaluate, and on older systems it uses the result-code Evaluate. Every check overwrites
 * _lastError with a message and logs it, so GetLastError reports only the most recent check.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using Foundation;
using NLog;
using Security;

namespace Secure.Auth.Suite.Mac.CertValidation
{
    public class AppleCertValidator : ICertValidator
    {
        private readonly X509Certificate2 iCert;
        /// <summary>
        /// Computed once in the constructor. It selects which evaluation API each check uses.
        /// </summary>
        private readonly bool isMojaveOrLater;
        private string _lastError = string.Empty;

        internal static readonly Logger log = LogManager.GetCurrentClassLogger();

        public AppleCertValidator(X509Certificate2 iCert)
        {
            this.iCert = iCert;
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


            // This trust carries only the revocation policy built from revocationFlag.
            var iTrust = new SecTrust(cert, policy);
            SecTrustResult outResult;
            bool retValue;

            // On newer systems a true return is success, and the message is the NSError text
            // combined with the trust result.
            if (isMojaveOrLater)
            {
                NSError outError;
                retValue = iTrust.Evaluate(out outError);
                outResult = iTrust.GetTrustResult();
                _lastError = retValue ? "Success" : $"{outError?.ToString()} - {outResult}";
                outError?.Dispose();
            }
            else
            {
                outResult = iTrust.Evaluate();
                _lastError = $"{outResult}\n{iTrust.GetResult()}";
                // The legacy API counts as trusted only Unspecified, meaning trusted by system
                // settings, or Proceed, meaning trusted by the user. Every other result is false.
                retValue = (outResult == SecTrustResult.Unspecified || outResult == SecTrustResult.Proceed);
            }

            log.Info($"Revocation check result for {iCert.SerialNumber}: {_lastError}");

            return retValue;
        }

        public bool ValidateChain()
        {
            var cert = new SecCertificate(iCert.RawData);
            // Revocation checking is turned off by passing a None revocation policy into the basic
            // X.509 policy. Chain validity is therefore judged without CRL or OCSP.
            var noRevocation = SecPolicy.CreateRevocationPolicy(SecRevocation.None);
            var dict = new NSDictionary(SecPolicyPropertyKey.RevocationFlags, noRevocation);
            var policy = SecPolicy.CreatePolicy(SecPolicyIdentifier.AppleX509Basic, dict);

            // Allows the evaluation to download intermediate certificates that the chain is
            // missing.
            var iTrust = new SecTrust(cert, policy) { NetworkFetchAllowed = true };

            SecTrustResult outResult;
            bool retValue;

            if (isMojaveOrLater)
            {
                NSError outError;
                retValue = iTrust.Evaluate(out outError);
                outResult = iTrust.GetTrustResult();
                _lastError = retValue ? "Success" : $"{outError?.ToString()} - {outResult}";
                outError?.Dispose();
            }
            else
            {
                outResult = iTrust.Evaluate();
                _lastError = $"{outResult}\n{iTrust.GetResult()}";
                retValue = (outResult == SecTrustResult.Unspecified || outResult == SecTrustResult.Proceed);
            }

            log.Info($"Chain validation result for {iCert.SerialNumber}: {_lastError}");

            return retValue;
        }

        public bool ValidateExpiry(int offset)
        {
            // A positive offset moves the deadline earlier. For example, with offset 30, a
            // certificate expiring in 20 days already fails. An offset of zero or less compares
            // against NotAfter itself.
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
            // A null email throws. A certificate without an email name gives an empty subject, so
            // the check fails.
            var retValue = email.Equals(subject, options);
            _lastError = retValue ? "Success" : $"Email Id does not match with certificate emailId {subject}";
            log.Info($"SMIME validation result for {iCert.SerialNumber}: {_lastError}");

            return retValue;
        }

        /// <summary>
        /// With the default false, which is how ValidateExpiry calls it, this returns the local
        /// clock.
        /// </summary>
        private DateTime GetCurrentTime(bool validateOnline = false)
        {
            var currentTime = DateTime.Now;

            if (!validateOnline)
            {
                return currentTime;
            }

            var timeServers = new[] { "time-c.nist.gov", "time-d.nist.gov", "nist1-macon.macon.ga.us", "wolfnisttime.com"
            , "nist.netservicesgroup.com", "nisttime.carsoncity.k12.mi.us", "nist1-lnk.binary.net", "wwv.nist.gov", "time.nist.gov",
                "utcnist.colorado.edu", "utcnist2.colorado.edu", "nist-time-server.eoni.com", "nist-time-server.eoni.com" };

            var rnd = new Random();
            // The servers are shuffled and up to nine are tried in turn. Each gets 300 ms to
            // accept a connection on port 13 before the next one is tried.
            var randomServers = timeServers.OrderBy(x => rnd.NextDouble()).Take(9);
            foreach (var randomServer in randomServers)
            {
                try
                {
                    var dateTimeStr = string.Empty;
                    var client = new TcpClient();
                    
                    if(client.ConnectAsync(randomServer, 13).Wait(300))
                    {
                        using (var streamReader = new System.IO.StreamReader(client.GetStream()))
                        {
                            dateTimeStr = streamReader.ReadToEnd();
                        }
                    }

                    if (!string.IsNullOrEmpty(dateTimeStr))
                    {
                        //"jjjjj YY-MM-DD HH:MM:SS zz 0 0 0 UTC(NIST) *";
                        var dateTime = dateTimeStr.Split(' ');
                        // Splitting the reply on spaces puts the date in field 1 and the time in
                        // field 2. The sixth field must be "0" before the time is used. The
                        // two-digit year is offset by 2000, and the parsed value is treated as UTC
                        // and converted to local time.
                        if (dateTime.Length >= 6 && dateTime[5] == "0")
                        {
                            //Time OK
                            var utcDate = dateTime[1].Split('-');
                            var utcTime = dateTime[2].Split(':');
                            var utcDateTime = new DateTime(Convert.ToInt32(utcDate[0]) + 2000, Convert.ToInt32(utcDate[1]), Convert.ToInt32(utcDate[2]) ,
                                Convert.ToInt32(utcTime[0]), Convert.ToInt32(utcTime[1]), Convert.ToInt32(utcTime[2]));
                            currentTime = utcDateTime.ToLocalTime();
                            return currentTime;
                        }
                    }
                }
                catch { }
            }

            return currentTime;
        }

        private SecPolicy GetPolicyFlags(RevocationFlags revocationFlag)
        {
            // CRL, OCSP or both are required, and RequirePositiveResponse makes the check fail
            // unless a positive revocation response is obtained. Any other flag turns revocation
            // checking off.
            switch(revocationFlag)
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
