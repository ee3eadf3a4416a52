// Stand-in for the macOS API: certificate trust evaluation (policies and SecTrust), done with X509Chain.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Foundation;

namespace Security
{
    public class SecCertificate
    {
        public SecCertificate(byte[] data)
        {
            Certificate = X509CertificateLoader.LoadCertificate(data);
        }

        internal X509Certificate2 Certificate { get; }

        internal string SubjectSummary => Certificate.GetNameInfo(X509NameType.SimpleName, false);
    }

    [Flags]
    public enum SecRevocation : ulong
    {
        None = 0,
        OCSPMethod = 1,
        CRLMethod = 2,
        RequirePositiveResponse = 8,
    }

    public static class SecPolicyIdentifier
    {
        public static readonly NSString AppleX509Basic = new NSString("1.2.840.113635.100.1.2");
        public static readonly NSString AppleRevocation = new NSString("1.2.840.113635.100.1.26");
    }

    public static class SecPolicyPropertyKey
    {
        public static readonly NSString RevocationFlags = new NSString("revocationFlags");
    }

    public class SecPolicy : NSObject
    {
        SecPolicy(NSString identifier, SecRevocation revocation)
        {
            Identifier = identifier;
            Revocation = revocation;
        }

        internal NSString Identifier { get; }

        internal SecRevocation Revocation { get; }

        public static SecPolicy CreateRevocationPolicy(SecRevocation revocationFlags)
        {
            return new SecPolicy(SecPolicyIdentifier.AppleRevocation, revocationFlags);
        }

        /// <summary>
        /// A policy of the given kind; its revocation flags come from the properties (a number, or a
        /// revocation policy whose flags are taken).
        /// </summary>
        public static SecPolicy CreatePolicy(NSString policyIdentifier, NSDictionary properties)
        {
            var revocation = SecRevocation.None;
            object value = null;
            if (properties != null && properties.Entries.TryGetValue(SecPolicyPropertyKey.RevocationFlags, out value))
            {
                if (value is SecPolicy p)
                    revocation = p.Revocation;
                else if (value != null && ulong.TryParse(value.ToString(), out var n))
                    revocation = (SecRevocation)n;
            }
            return new SecPolicy(policyIdentifier, revocation);
        }

        public override string ToString()
        {
            return $"<SecPolicy {Identifier} revocation={Revocation}>";
        }
    }

    public enum SecTrustResult
    {
        Invalid = 0,
        Proceed = 1,
        Unspecified = 4,
        RecoverableTrustFailure = 5,
        FatalTrustFailure = 6,
    }

    /// <summary>Evaluates the certificate's chain against the anchors (or the system's roots) with X509Chain.</summary>
    public class SecTrust : NSObject
    {
        readonly SecCertificate certificate;
        readonly SecPolicy policy;
        SecCertificate[] anchors;
        bool anchorsOnly;
        SecTrustResult result = SecTrustResult.Invalid;
        X509ChainStatus[] status = new X509ChainStatus[0];
        DateTime evaluated;

        public SecTrust(SecCertificate certificate, SecPolicy policy)
        {
            this.certificate = certificate ?? throw new ArgumentNullException(nameof(certificate));
            this.policy = policy;
        }

        public bool NetworkFetchAllowed { get; set; }

        /// <summary>Only these anchors are trusted until SetAnchorCertificatesOnly(false) adds the system's again.</summary>
        public SecStatusCode SetAnchorCertificates(SecCertificate[] array)
        {
            anchors = array;
            anchorsOnly = array != null;
            return SecStatusCode.Success;
        }

        public SecStatusCode SetAnchorCertificatesOnly(bool anchorCertificatesOnly)
        {
            anchorsOnly = anchorCertificatesOnly;
            return SecStatusCode.Success;
        }

        public bool Evaluate(out NSError error)
        {
            var r = Evaluate();
            var ok = r == SecTrustResult.Unspecified || r == SecTrustResult.Proceed;
            error = ok ? null : new NSError("NSOSStatusErrorDomain", -67843,
                $"\u201c{certificate.SubjectSummary}\u201d certificate is not trusted: " + string.Join("; ", status.Select(s => s.StatusInformation.Trim())));
            return ok;
        }

        public SecTrustResult Evaluate()
        {
            var revocation = policy?.Revocation ?? SecRevocation.None;
            var checkRevocation = (revocation & (SecRevocation.OCSPMethod | SecRevocation.CRLMethod)) != 0;
            var results = new List<X509ChainStatus[]>();
            var valid = Build(anchors != null && anchors.Length > 0, revocation, checkRevocation, results);
            if (!valid && anchors != null && !anchorsOnly)
                valid = Build(false, revocation, checkRevocation, results);
            status = valid ? new X509ChainStatus[0] : results.Last();
            evaluated = DateTime.UtcNow;
            if (valid)
                result = SecTrustResult.Unspecified;
            else if (status.Any(s => s.Status == X509ChainStatusFlags.Revoked))
                result = SecTrustResult.FatalTrustFailure;
            else
                result = SecTrustResult.RecoverableTrustFailure;
            return result;
        }

        bool Build(bool customRoots, SecRevocation revocation, bool checkRevocation, List<X509ChainStatus[]> results)
        {
            using (var chain = new X509Chain())
            {
                var p = chain.ChainPolicy;
                if (customRoots)
                {
                    p.TrustMode = X509ChainTrustMode.CustomRootTrust;
                    foreach (var a in anchors)
                    {
                        p.CustomTrustStore.Add(a.Certificate);
                        p.ExtraStore.Add(a.Certificate);
                    }
                }
                p.DisableCertificateDownloads = !NetworkFetchAllowed;
                p.RevocationMode = !checkRevocation ? X509RevocationMode.NoCheck
                    : NetworkFetchAllowed ? X509RevocationMode.Online : X509RevocationMode.Offline;
                p.RevocationFlag = X509RevocationFlag.ExcludeRoot;
                if ((revocation & SecRevocation.RequirePositiveResponse) == 0)
                    p.VerificationFlags |= X509VerificationFlags.IgnoreEndRevocationUnknown | X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown;
                var ok = chain.Build(certificate.Certificate);
                results.Add(chain.ChainStatus);
                return ok;
            }
        }

        public SecTrustResult GetTrustResult()
        {
            return result;
        }

        public NSDictionary GetResult()
        {
            var d = new Dictionary<object, object>
            {
                { new NSString("TrustResultValue"), new NSString(((int)result).ToString()) },
                { new NSString("TrustEvaluationDate"), new NSString(evaluated.ToString("yyyy-MM-dd HH:mm:ss +0000")) },
            };
            if (status.Length > 0)
                d[new NSString("TrustResultDetails")] = new NSString(string.Join("; ", status.Select(s => $"{s.Status}: {s.StatusInformation.Trim()}")));
            return new NSDictionary(d);
        }
    }
}
