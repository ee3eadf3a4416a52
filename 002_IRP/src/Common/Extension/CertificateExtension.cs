/*
 * String extensions that turn PEM certificate text into DER bytes, and from there into an
 * X509Certificate2 or a Certificate wrapper. ParseXCertificate and the Certificate constructor
 * both decode through PemToDer with the CERTIFICATE label.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Schema;
using System.Xml.Serialization;
using IRP.Common.Enumerator;
namespace IRP.Common.Extension
{
    static class CertificateExtension
    {
        internal static X509Certificate2 ParseXCertificate(this string certContent, string passphrase = "", X509KeyStorageFlags flags = X509KeyStorageFlags.DefaultKeySet)
        {
            return new X509Certificate2(certContent.PemToDer(PemHeader.CERTIFICATE), passphrase, flags);
        }

        internal static Certificate ParseCertificate(this string certContent, string passphrase = "", X509KeyStorageFlags flags = X509KeyStorageFlags.DefaultKeySet)
        {
            return new Certificate(certContent, passphrase, flags);
        }

        /// <summary>
        /// Strips the BEGIN and END lines built from the label's description, along with line
        /// breaks, then Base64-decodes what is left. A block under a different label keeps its
        /// header lines, and their dashes make FromBase64String throw FormatException.
        /// </summary>
        internal static byte[] PemToDer(this string pemStr, PemHeader pemLabel)
        {
            var pemHeader = "-----BEGIN " + pemLabel.GetDescription() + "-----";
            var pemFooter = "-----END " + pemLabel.GetDescription() + "-----";
            return Convert.FromBase64String(pemStr.Replace(pemHeader, "")
                                                . Replace(pemFooter, "")
                                                . Replace("\r\n", "")
                                                . Replace("\n", "")
                                                . Trim());
        }
    }
}
