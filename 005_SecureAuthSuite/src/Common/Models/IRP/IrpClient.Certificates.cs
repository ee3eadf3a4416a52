using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Foundation;
using IRP.Common;
using IRP.Common.Enumerator;
using SBX509;
using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mac.CertStorage;
using Secure.Auth.Suite.Mac.Data;
using Secure.Auth.Suite.Mac.Extensions;
using Secure.Auth.Suite.Mac.Utilities;
using Certificate = Secure.Auth.Suite.Common.Models.Data.Certificate;
using CertificateStatus = Secure.Auth.Suite.Common.Models.Data.CertificateStatus;

namespace Secure.Auth.Suite.Common.Models.IRP
{
    /// <summary>
    /// The certificate jobs of this device; they use the crypto library for the request and key.
    /// </summary>
    public partial class IrpClient
    {
        /// <summary>
        /// Requests a new certificate for the product with a fresh key from the storage, joins the
        /// key to the issued certificate and keeps both in the database and the keychain.
        /// </summary>
        public X509Certificate2 SaveCert(MemoryCertStorage storage, Product product, User user, bool forceConnect)
        {
            user ??= GetUser(null, forceConnect);
            var deviceId = SystemInformation.Instance.VendorDeviceId;

            using (var dbCtx = new AppDbContext())
            {
                var profile = dbCtx.Profiles.FirstOrDefault(x => (int)x.CertificateType == (int)product);
                var csr = storage.GenerateCSR(user, 2048, CertificateType.DEVICEAUTH, SystemInformation.Instance.DeviceName);
                var issued = RequestNewCertificate(csr.SaveToBufferPEM(), deviceId, profile?.ProfileName, CertificateType.DEVICEAUTH);
                if (issued?.RawContent == null)
                    throw new SasException($"Certificate for {deviceId} is {issued?.Status}");

                var elCert = new TElX509Certificate();
                elCert.LoadFromBuffer(issued.RawContent);
                var passphrase = CryptoExtensions.GenerateSecureRandom(8);
                var xCert = csr.ReassociateCertificate(elCert, passphrase);

                var device = dbCtx.Devices.First(x => x.DeviceId == deviceId && x.Product == product);
                var date = DateTime.UtcNow;
                dbCtx.Certificates.Add(new Certificate
                {
                    DeviceId = device.Id,
                    ProfileId = profile?.Id ?? 0,
                    SerialNumber = xCert.SerialNumber,
                    IssuerDNHash = xCert.ComputeDNHash(true),
                    Content = xCert.RawData,
                    ValidFrom = xCert.ValidFrom(),
                    ValidTo = xCert.ValidTo(),
                    Status = CertificateStatus.VALID,
                    CreatedTime = issued.CreationTime,
                    ModifiedTime = date
                });
                device.Status = DeviceStatus.ACTIVE;
                device.ModifiedTime = date;
                dbCtx.SaveChanges();

                var import = new PrivoDor.MacUtils().ImportPKCS12(NSData.FromArray(xCert.Export(X509ContentType.Pfx, passphrase)), passphrase, false);
                log.Info($"Certificate {xCert.SerialNumber} saved; keychain import: {import == 0}");
                return xCert;
            }
        }

        public X509Certificate2 SaveCert(Product product)
        {
            using (var storage = new MemoryCertStorage(log))
                return SaveCert(storage, product, null, false);
        }

        /// <summary>
        /// A certificate the server holds for this node can't be installed here without its key,
        /// so activating means a certificate with a key of this device is requested.
        /// </summary>
        public X509Certificate2 ActivateCertificate()
        {
            return SaveCert(Product.STRONG_DEVICE_AUTHENTICATION);
        }
    }
}
