/*
 * Wraps a PEM certificate string together with its DER bytes, the loaded X509Certificate2 and
 * status fields. The string constructor decodes and loads at once. The parameterless constructor
 * leaves everything empty, so Load has to be called after RawContent or CertContent has been
 * filled.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using IRP.Common.Enumerator;
using IRP.Common.Extension;

namespace IRP.Common
{
    public class Certificate
    {
        internal string CertContent;
        public string CertificateName;
        public X509Certificate2 XCert { get; private set; }
        public byte[] RawContent;
        public DateTime CreationTime;
        public CertificateStatus Status;
        public TimeSpan RetryAfter;

        public Certificate() { } // for Xml Serialization

        public Certificate(string certContent, string passphrase = "", X509KeyStorageFlags flags = X509KeyStorageFlags.DefaultKeySet)
        {
            CertContent = certContent;
            Load(passphrase, flags);
        }

        public void Load(string passphrase = "", X509KeyStorageFlags flags = X509KeyStorageFlags.DefaultKeySet)
        {
            // Decoding runs only when no DER bytes are present, so a RawContent set beforehand
            // wins over CertContent; if both are null the PemToDer call fails.
            if (RawContent == null)
                RawContent = CertContent.PemToDer(PemHeader.CERTIFICATE);

            XCert = new X509Certificate2(RawContent, passphrase, flags);
        }
    }

}
