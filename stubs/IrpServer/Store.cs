// Stand-in for the IRP management server: users, nodes, profiles, certificates and archives kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace IrpServer
{
    public static class NodeStatus
    {
        // Node_Status on the wire: INACTIVE until an administrator approves, then ALLOWED.
        public const int Inactive = 0, Allowed = 1, Provisioned = 2, Blocked = 3, Deactivated = 4;
    }

    public class UserRecord
    {
        public string Id;
        public string Password;
        public bool Licensed;
        public string Organization;
        public readonly HashSet<string> Capabilities = new HashSet<string>();

        public string Name => Id.Contains('@') ? Id.Substring(0, Id.IndexOf('@')) : Id;
        public string Email => Id.Contains('@') ? Id : null;
    }

    public class NodeRecord
    {
        public string Id;
        public string Owner;
        public string Name, MacId, SerialNo, OrgUnit, Organization, Locality, StateOrProvince, Country;
        public int Status;
        public List<KeyValuePair<string, string>> Attributes = new List<KeyValuePair<string, string>>();
        public DateTime Registered;
        public readonly HashSet<string> Capabilities = new HashSet<string>();
    }

    public class ProfileRecord
    {
        public string Name;
        public int CertType;
        public int RenewalDays;
        public int ValidationSeconds;
        public bool AllowRevocation;
        public int ValidityDays;
        public int KeyAlgorithm;
        public int HashAlgorithm;
        public int KeystoreType;
        public string KeystoreName;
        public bool KeystoreAuto;
    }

    public class CertRecord
    {
        public string Name;
        public string Created;
        public string Owner;
        public ProfileRecord Profile;
        public int CertType;
        public System.Security.Cryptography.X509Certificates.CertificateRequest PendingCsr;
        public X509Certificate2 Cert;
        public bool Published;
        public bool Retrieved;
    }

    public class ArchiveRecord
    {
        public string Owner;
        public string Name;
        public string Created;
        public byte[] Content;
        /// <summary>Set for escrowed archives (decrypted with the KEA key); null for plain PKCS#12 copies.</summary>
        public string Passphrase;
    }

    public class Store
    {
        public readonly object Lock = new object();
        public readonly Dictionary<string, UserRecord> Users = new Dictionary<string, UserRecord>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, NodeRecord> Nodes = new Dictionary<string, NodeRecord>(StringComparer.OrdinalIgnoreCase);
        public readonly List<ProfileRecord> Profiles = new List<ProfileRecord>();
        public readonly List<CertRecord> Certificates = new List<CertRecord>();
        public readonly List<ArchiveRecord> Archives = new List<ArchiveRecord>();

        public Store(ServerSettings settings)
        {
            foreach (var seed in settings.Users)
                Users[seed.Id] = new UserRecord { Id = seed.Id, Password = seed.Password, Licensed = seed.Licensed, Organization = settings.Organization };

            // Certificate profiles this server offers: device authentication (type 9) and TLS client authentication (type 1),
            // RSA 2048 / SHA-256, one year, renewal 30 days before expiry, validated daily, kept in the system store.
            Profiles.Add(new ProfileRecord
            {
                Name = "Device Authentication", CertType = 9, RenewalDays = 30, ValidationSeconds = 86400, AllowRevocation = true,
                ValidityDays = 365, KeyAlgorithm = 1, HashAlgorithm = 1, KeystoreType = 2, KeystoreName = "System", KeystoreAuto = true
            });
            Profiles.Add(new ProfileRecord
            {
                Name = "Client Authentication", CertType = 1, RenewalDays = 30, ValidationSeconds = 86400, AllowRevocation = true,
                ValidityDays = 365, KeyAlgorithm = 1, HashAlgorithm = 1, KeystoreType = 2, KeystoreName = "System", KeystoreAuto = true
            });
        }

        public CertRecord FindCertificate(string name, string created)
        {
            var byName = Certificates.Where(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
            return Wire.IsUnset(created)
                ? byName.OrderBy(c => c.Created, StringComparer.Ordinal).LastOrDefault()
                : byName.FirstOrDefault(c => c.Created == created);
        }

        public CertRecord FindBySerial(string serial) =>
            Certificates.FirstOrDefault(c => c.Cert != null && string.Equals(c.Cert.SerialNumber, serial, StringComparison.OrdinalIgnoreCase));
    }
}
