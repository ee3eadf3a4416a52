using System;
using System.Security.Cryptography.X509Certificates;
using IRP.Common;
using IRP.Common.Enumerator;
using SBPKCS10;

namespace Secure.Auth.Suite.Common.Interfaces
{
    public interface ICertStorage : IDisposable
    {
        X509Certificate2 Cert { get; }
        bool InMemory { get; set; }
        byte[] Export(string passphrase);
        void Import(byte[] certBytes, string passphrase = "");
        TElCertificateRequest GenerateCSR(User user, int keyBits, CertificateType certType, string extraInfo);
        string GenerateCSR(X500DistinguishedName subjectName, int keyBits, string email, string upn, string generalName, X509NameType nameType, CertificateType certificateType);
    }
}
