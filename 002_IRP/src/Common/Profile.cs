/*
 * Settings of a certificate profile: its hierarchy, validity and renewal or validation thresholds
 * as TimeSpans, key and hash algorithms, certificate type, key-store placement, profile type and
 * an OTA URI.
 */
using System;
using IRP.Common.Enumerator;

namespace IRP.Common
{
    public class Profile
    {
        public string ProfileName;
        public string HierarchyName;
        public bool AllowRevocation;
        public TimeSpan Validity;
        public TimeSpan RenewalThreshold;
        public TimeSpan ValidationThreshold;
        public KeyAlgorithm KeyAlgorithm;
        public HashAlgorithm HashAlgorithm;
        public CertificateType CertType;
        public KeyStoreType KeyStoreType;
        public string KeyStoreName;
        public bool KeyStoreAuto;
        public string KeyStorePath;
        public ProfileType ProfileType;
        public string OtaUri;
    }
}
