/*
 * Adds subject alternative name entries (email, user ID as an other-name, DNS name) to
 * SecureBlackbox certificate extensions. It also merges a certificate request's private key into
 * an issued certificate and loads the result as a PKCS#12 X509Certificate2. Each setter appends a
 * new entry and skips null or empty input, so calling a setter twice adds two entries.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using SBPKCS10;
using SBJSON;
using SBX509;
using SBX509Ext;
using static SBStrUtils.__Global;
using static SBASN1.__Global;

namespace Secure.Auth.Suite.Mac.Extensions {
    public static class TElCertificateRequestExtension
    {
        public static void SetRFC822Name(this TElCertificateExtensions elCertificateRequestExtensions, TElJsonObject userObj)
        {
            // Reads the "email" string from the JSON object and appends it as an RFC 822 name.
            if (!string.IsNullOrEmpty(userObj.GetStringValue("email")))
            {
                var alternativeNames = elCertificateRequestExtensions.SubjectAlternativeName.Content;
                var subjectAltNameIndex = alternativeNames.Add();
                var subjectAltName = alternativeNames.get_Names(subjectAltNameIndex);
                subjectAltName.NameType = TSBGeneralName.gnRFC822Name;
                subjectAltName.RFC822Name = userObj.GetStringValue("email");
            }
        }

        public static void SetRFC822Name(this TElCertificateExtensions elCertificateRequestExtensions, string email)
        {
            if (!string.IsNullOrEmpty(email))
            {
                var alternativeNames = elCertificateRequestExtensions.SubjectAlternativeName.Content;
                var subjectAltNameIndex = alternativeNames.Add();
                var subjectAltName = alternativeNames.get_Names(subjectAltNameIndex);
                subjectAltName.NameType = TSBGeneralName.gnRFC822Name;
                subjectAltName.RFC822Name = email;
            }
        }

        public static void SetUPN(this TElCertificateExtensions elCertificateRequestExtensions, string userId)
        {
            if (!string.IsNullOrEmpty(userId))
            {
                var alternativeNames = elCertificateRequestExtensions.SubjectAlternativeName.Content;
                var subjectAltNameIndex = alternativeNames.Add();
                var subjectAltName = alternativeNames.get_Names(subjectAltNameIndex);
                subjectAltName.NameType = TSBGeneralName.gnOtherName;
                var otherName = subjectAltName.OtherName;
                // Stores the user ID as a UTF-8 string in an other-name entry under this fixed
                // OID.
                otherName.OID = StrToOID("1.3.6.1.4.1.311.20.2.3");
                otherName.Value = WriteUTF8String(userId);
            }
        }

        public static void SetDNSName(this TElCertificateExtensions elCertificateRequestExtensions, string dnsName)
        {
            if (!string.IsNullOrEmpty(dnsName))
            {
                var alternativeNames = elCertificateRequestExtensions.SubjectAlternativeName.Content;
                var subjectAltNameIndex = alternativeNames.Add();
                var subjectAltName = alternativeNames.get_Names(subjectAltNameIndex);
                subjectAltName.NameType = TSBGeneralName.gnDNSName;
                subjectAltName.DNSName = dnsName;
            }
        }

        /// <summary>
        /// Throws when the request yields no private key. Otherwise it attaches that key to the
        /// user certificate and exports both as PFX protected by passphrase. MachineKeySet makes
        /// the loaded key go to the machine key store.
        /// </summary>
        public static X509Certificate2 ReassociateCertificate(this TElCertificateRequest _certRequest, TElX509Certificate _userCert, string passphrase = "")
        {
            if (!_certRequest.GetPrivateKey(out var privateKey))
            {
                throw new Exception("Failed to retrive private key from certificate request");
            }

            _userCert.LoadKeyFromBuffer(privateKey);

            var outputSize = 0;
            var output = new byte[outputSize];
            // The first call uses an empty buffer and sets outputSize. The buffer is then
            // allocated at that size and the export repeated to fill it.
            _userCert.SaveToBufferPFX(ref output, 0, ref outputSize, passphrase);
            output = new byte[outputSize];
            _userCert.SaveToBufferPFX(ref output, 0, ref outputSize, passphrase);
            return new X509Certificate2(output, passphrase ?? string.Empty, X509KeyStorageFlags.MachineKeySet);
        }

        /// <summary>
        /// Disposes the object when it implements IDisposable, and does nothing for null.
        /// </summary>
        public static void FreeAndNil(this object _obj)
        {
            var obj = _obj;
            if (obj != null)
            {
                _obj = null;
                if (obj is IDisposable)
                {
                    (obj as IDisposable).Dispose();
                }

                obj = null;
            }
        }
    }
}
