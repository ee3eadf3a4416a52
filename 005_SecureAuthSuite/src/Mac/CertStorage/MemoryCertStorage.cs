/*
 * Holds one X.509 certificate and its RSA private key in memory, builds PKCS#10 certificate
 * requests for a user, imports the issued certificate and exports the pair as PKCS#12. Import
 * takes either a PKCS#12 blob that carries its own key, or a bare certificate that is paired with
 * a key already held in _keyInternal. Export needs both the certificate and the key to be present.
 * Only one certificate can be imported per instance. Dispose releases whatever was imported.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using AppKit;
using Foundation;
using Secure.Auth.Suite.Common;
using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Common.Interfaces;
using IRP.Common;
using IRP.Common.Enumerator;
using NLog;
using SBPKCS10;
using Secure.Auth.Suite.Mac.Extensions;
using Secure.Auth.Suite.Mac.Models;
using Secure.Auth.Suite.Mac.Utils;

namespace Secure.Auth.Suite.Mac.CertStorage
{
    public class MemoryCertStorage : ICertStorage
    {
        private const int CsrIncludedExtensions = 2116;

        /// <summary>
        /// Protected so derived storages share the same certificate and key. Import sets both,
        /// Export reads both and Dispose releases both.
        /// </summary>
        protected X509Certificate2 _certInternal;
        protected RSACryptoServiceProvider _keyInternal;
        /// <summary>
        /// Starts true. InMemory exposes it to callers.
        /// </summary>
        protected bool _inMemory = true;
        private readonly Logger _log;

        public MemoryCertStorage(Logger log)
        {
            _log = log;
        }

        public void Dispose()
        {
            // The null-conditional calls let Dispose run even when nothing was imported.
            _certInternal?.Dispose();
            _keyInternal?.Dispose();
        }

        public virtual X509Certificate2 Cert => _certInternal;

        public virtual bool InMemory
        {
            get => _inMemory;
            set => _inMemory = true;
        }

        /**
         * Export a certificate and private key
         */
        public byte[] Export(string passphrase)
        {
            // Both fields must be set, although only the certificate object is exported. The key
            // reaches the PKCS#12 output through the private key attached to that certificate.
            if (_certInternal == null || _keyInternal == null)
            {
                throw new Exception(Resources.ErrExpCertError);
            }

            // Produces a PKCS#12 blob protected by the given passphrase.
            var exportCert = _certInternal.Export(X509ContentType.Pkcs12, passphrase);
            return exportCert;
        }

        /**
        * Generate CSR from user to certificate request
        */
        public TElCertificateRequest GenerateCSR(User user, int keyBits, CertificateType certType, string extraInfo)
        {
            var csr = new CertRequestInternal();
            //Initialize certificate extension
            switch (certType)
            {
                // Each certificate type sets its own extended key usage and key usage bits, the
                // same Included value, and a subject alternative name holding the email address
                // and the UPN taken from user.Id. A type not matched here leaves the extensions
                // untouched, but the subject is still filled in below.
                case CertificateType.SMIMEDUAL:
                    csr.Extensions.ExtendedKeyUsage.EmailProtection = true;
                    csr.Extensions.KeyUsage.DigitalSignature = true;
                    csr.Extensions.KeyUsage.KeyEncipherment = true;
                    csr.Extensions.Included = CsrIncludedExtensions;
                    TElCertificateRequestExtension.SetRFC822Name(csr.Extensions, user.EmailAddress);
                    TElCertificateRequestExtension.SetUPN(csr.Extensions, user.Id);
                    break;
                case CertificateType.SMIMESIGNING:
                    csr.Extensions.ExtendedKeyUsage.EmailProtection = true;
                    csr.Extensions.KeyUsage.DigitalSignature = true;
                    csr.Extensions.KeyUsage.NonRepudiation = true;
                    csr.Extensions.Included = CsrIncludedExtensions;
                    //set SubjectAlternativeName extension
                    TElCertificateRequestExtension.SetRFC822Name(csr.Extensions, user.EmailAddress);
                    TElCertificateRequestExtension.SetUPN(csr.Extensions, user.Id);
                    break;
                case CertificateType.SMIMEENCRYPTION:
                    csr.Extensions.ExtendedKeyUsage.EmailProtection = true;
                    csr.Extensions.KeyUsage.KeyEncipherment = true;
                    csr.Extensions.Included = CsrIncludedExtensions;
                    //set SubjectAlternativeName extension
                    TElCertificateRequestExtension.SetRFC822Name(csr.Extensions, user.EmailAddress);
                    TElCertificateRequestExtension.SetUPN(csr.Extensions, user.Id);
                    break;
                // This is the only case that reads extraInfo, which becomes a DNS name in the
                // subject alternative name.
                case CertificateType.DEVICEAUTH:
                    csr.Extensions.ExtendedKeyUsage.ClientAuthentication = true;
                    csr.Extensions.KeyUsage.DigitalSignature = true;
                    csr.Extensions.Included = CsrIncludedExtensions;
                    //set SubjectAlternativeName extension
                    TElCertificateRequestExtension.SetRFC822Name(csr.Extensions, user.EmailAddress);
                    TElCertificateRequestExtension.SetUPN(csr.Extensions, user.Id);
                    TElCertificateRequestExtension.SetDNSName(csr.Extensions, extraInfo);
                    break;
            }

            // A subject attribute is added only when its field is non-empty, always in this order:
            // user id, common name, email, organization, unit, state, country. Each value is UTF-8
            // encoded.
            if(user.Id.IsNotNullNorEmpty())
                csr.Subject.Add(SBConstants.__Global.SB_CERT_OID_USER_ID, SBStrUtils.__Global.StrToUTF8(user.Id));
            if (user.Name.IsNotNullNorEmpty())
                csr.Subject.Add(SBConstants.__Global.SB_CERT_OID_COMMON_NAME, SBStrUtils.__Global.StrToUTF8(user.Name));
            if (user.EmailAddress.IsNotNullNorEmpty())
                csr.Subject.Add(SBConstants.__Global.SB_CERT_OID_EMAIL, SBStrUtils.__Global.StrToUTF8(user.EmailAddress));
            if (user.Organization.IsNotNullNorEmpty())
                csr.Subject.Add(SBConstants.__Global.SB_CERT_OID_ORGANIZATION, SBStrUtils.__Global.StrToUTF8(user.Organization));
            if (user.OrganizationUnit.IsNotNullNorEmpty())
                csr.Subject.Add(SBConstants.__Global.SB_CERT_OID_ORGANIZATION_UNIT, SBStrUtils.__Global.StrToUTF8(user.OrganizationUnit));
            if (user.StateOrProvince.IsNotNullNorEmpty())
                csr.Subject.Add(SBConstants.__Global.SB_CERT_OID_STATE_OR_PROVINCE, SBStrUtils.__Global.StrToUTF8(user.StateOrProvince));
            if (user.CountryCode.IsNotNullNorEmpty())
                csr.Subject.Add(SBConstants.__Global.SB_CERT_OID_COUNTRY, SBStrUtils.__Global.StrToUTF8(user.CountryCode));

            // Creates an RSA key of keyBits and the signed request. The key stays inside the
            // request object and is not copied into _keyInternal here.
            csr.Generate(SBConstants.__Global.SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION, keyBits, 8);
            return csr;
        }

        public string GenerateCSR(X500DistinguishedName subjectName, int keyBits, string email, string upn, string generalName, X509NameType nameType, CertificateType certificateType)
        {
            return string.Empty;
        }

        /**
         * Import a certificate, private key pair
         */
        public void Import(byte[] certBytes, string passphrase = "")
        {
            //import all certificate data to a class object without chain validation, no client side ca data are stored
            var respCert = new X509Certificate2(certBytes, passphrase, X509KeyStorageFlags.Exportable); 

            // The bytes are parsed before this check runs. A second Import throws whatever it is
            // given, and the first certificate is kept.
            if (_certInternal != null)
            {
                throw new Exception(Resources.ErrImportDuplicateCert);
            }

            // A PKCS#12 with a key supplies both the certificate and the key. The Exportable flag
            // above is what lets Export write that key out again.
            if (respCert.HasPrivateKey)
            {
                _certInternal = respCert;
                // The `as` cast yields null when the key is not an RSACryptoServiceProvider.
                _keyInternal = respCert.PrivateKey as RSACryptoServiceProvider;
            }
            else if (_keyInternal != null)
            {
                // For a certificate without a key, a fresh instance is built from the DER bytes
                // alone, and the held key is attached to it.
                var combinedCert = new X509Certificate2(respCert.RawData, ""); //Issue https://github.com/dotnet/runtime/issues/23544
                combinedCert.PrivateKey = _keyInternal;
                _certInternal = combinedCert;
            }
            else
            {
                // Neither the import nor the instance has a key, so nothing is stored and the call
                // throws.
                throw new InvalidOperationException(Resources.ErrNoValidPK);
            }
        }
    }
}
