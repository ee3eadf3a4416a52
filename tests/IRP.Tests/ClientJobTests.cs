using System;
using System.Linq;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using IRP.Common;
using IRP.Common.Enumerator;
using Xunit;

namespace IRP.Tests
{
    /// <summary>One test per public IRP.Client job, against the IRP server stand-in.</summary>
    [Collection("irp")]
    public class ClientJobTests
    {
        private readonly Servers _servers;

        public ClientJobTests(Servers servers)
        {
            _servers = servers;
        }

        [Fact]
        public void TryConnect_ReadsCapabilitiesWithoutSigningIn()
        {
            var client = Servers.NewClient(_servers.Full);
            client.TryConnect();

            Assert.Equal(ConnectionState.CONNECTED, client.ConnectionState);
            Assert.False(client.IsAuthenticated());
            Assert.Equal(ServerCapabilities.TLS | ServerCapabilities.SCA | ServerCapabilities.UPA | ServerCapabilities.OIDC |
                         ServerCapabilities.KEYESCROW | ServerCapabilities.KEYRECOVERY, client.Capabilities);
            client.Disconnect();
        }

        [Fact]
        public void Connect_ByPassword_SignsInOverTls()
        {
            var client = Servers.SignedIn(_servers.Full);

            Assert.Equal(ConnectionState.AUTHENTICATED, client.ConnectionState);
            Assert.Equal("alice@example.com", client.ClientId);
            client.Disconnect();
        }

        [Fact]
        public void TcpClient_ByDefault_RefusesAServerCertificateItCannotTrust()
        {
            Servers.NewClient(_servers.Full);
            var tcp = new IRP.Net.TcpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(_servers.Full.Settings.Host), _servers.Full.Port));
            tcp.Connect();
            Assert.Equal(ResponseStatus.SUCCESS, new IRP.Message.Request.StartTls().Execute(tcp).Status);

            Assert.Throws<AuthenticationException>(() => tcp.StartTLS());
            Assert.False(tcp.Issecure);
        }

        [Fact]
        public void Connect_WrongPassword_ThrowsInvalidCredential()
        {
            var client = Servers.NewClient(_servers.Full);
            Assert.Throws<InvalidCredentialException>(() =>
                client.Connect(new Credential { EntityId = "alice@example.com", Passphrase = "wrong" }));
        }

        [Fact]
        public void Connect_ByClientCertificate_SignsInAsTheNode()
        {
            var alice = Servers.SignedIn(_servers.Full);
            alice.RegisterNode(Servers.NewNode("cert-node"));
            _servers.Full.Approve("cert-node");
            var issued = alice.RequestNewCertificate(Servers.Csr("CN=cert-node", out var key), "cert-node", "Device Authentication");
            alice.Disconnect();
            var pfx = issued.XCert.CopyWithPrivateKey(key).Export(X509ContentType.Pfx, "pfx-pass");

            var client = Servers.NewClient(_servers.Full);
            client.Connect(new Credential { EntityId = "cert-node", ClientCert = new Certificate(Convert.ToBase64String(pfx), "pfx-pass") });

            Assert.Equal(ConnectionState.STRONG_AUTHENTICATED, client.ConnectionState);
            Assert.Equal("cert-node", client.GetNode().Id);
            client.Disconnect();
        }

        [Fact]
        public void GetOidcParameters_ReturnsServerSettings()
        {
            var client = Servers.NewClient(_servers.Full);
            client.TryConnect();

            var oidc = client.GetOidcParameters();

            Assert.Equal(_servers.Full.Settings.OidcClientId, oidc.ClientId);
            Assert.Equal(_servers.Full.Settings.OidcIssuer, oidc.Issuer);
            client.Disconnect();
        }

        [Fact]
        public void GetProfile_ByTypeNameAndTypes()
        {
            var client = Servers.SignedIn(_servers.Full);

            var byType = client.GetProfile(ProfileType.CERTIFICATE);
            var byName = client.GetProfile("Device Authentication").Single();
            var byTypes = client.GetProfile(false, ProfileType.CERTIFICATE, ProfileType.FIRMWARE, ProfileType.CERTIFICATE);

            Assert.Equal(new[] { "Device Authentication", "Client Authentication" }, byType.Select(p => p.ProfileName));
            Assert.Equal(CertificateType.DEVICEAUTH, byName.CertType);
            Assert.Equal(KeyAlgorithm.RSA2048, byName.KeyAlgorithm);
            Assert.Equal(TimeSpan.FromDays(365), byName.Validity);
            Assert.Equal(TimeSpan.FromDays(30), byName.RenewalThreshold);
            Assert.Equal(KeyStoreType.SYSTEM_STORE, byName.KeyStoreType);
            Assert.Equal(2, byTypes.Count);
            client.Disconnect();
        }

        [Fact]
        public void GetProfile_Protocol1_2_ReadsProfilesFromHierarchy()
        {
            var client = Servers.SignedIn(_servers.Full, version: ProtocolVersion.V1_2);

            var profiles = client.GetProfile(ProfileType.CERTIFICATE);

            Assert.Equal(new[] { CertificateType.DEVICEAUTH, CertificateType.TLSCLIENTAUTH }, profiles.Select(p => p.CertType));
            Assert.All(profiles, p => Assert.Equal(TimeSpan.FromDays(365), p.Validity));
            client.Disconnect();
        }

        [Fact]
        public void GetHierarchy_CaCertificatesAlways_DetailsWhenSignedIn()
        {
            var anonymous = Servers.NewClient(_servers.Full);
            anonymous.TryConnect();
            var caOnly = anonymous.GetHierarchy();
            anonymous.Disconnect();

            var client = Servers.SignedIn(_servers.Full);
            var full = client.GetHierarchy(_servers.Full.Pki.HierarchyName);
            client.Disconnect();

            Assert.Equal(_servers.Full.Pki.Ca.Thumbprint, caOnly.CaCertificates.Single().Thumbprint);
            Assert.Null(caOnly.Name);
            Assert.Equal(_servers.Full.Pki.HierarchyName, full.Name);
            Assert.NotNull(full.ContactName);
        }

        [Fact]
        public void GetUser_CurrentAndNamed()
        {
            var client = Servers.SignedIn(_servers.Full);

            var me = client.GetUser();
            var bob = client.GetUser("bob@example.com");

            Assert.Equal("alice@example.com", me.Id);
            Assert.Equal("alice@example.com", me.EmailAddress);
            Assert.Equal("bob", bob.Name);
            client.Disconnect();
        }

        [Fact]
        public void GetEntityCapability_AssignsAndReturnsSignedToken()
        {
            var client = Servers.SignedIn(_servers.Full, "bob@example.com");
            client.RegisterNode(Servers.NewNode("cap-node"));

            var before = client.GetEntityCapability(EntityCapabilities.SECUREAUTHENTICATION);
            var assigned = client.GetEntityCapability(EntityCapabilities.SECUREAUTHENTICATION, assign: true);
            var node = client.GetEntityCapability(EntityCapabilities.DEVICE, "cap-node", EntityType.NODE, true);

            Assert.Equal("AVAILABLE", LicenseStatus(before.Token));
            Assert.Equal("VALID", LicenseStatus(assigned.Token));
            Assert.Equal(EntityCapabilities.SECUREAUTHENTICATION, assigned.Feature);
            Assert.Equal("VALID", LicenseStatus(node.Token));
            Assert.True(VerifiesWithCa(node.Token));
            client.Disconnect();
        }

        [Fact]
        public void Node_RegisterGetApproveUpdate()
        {
            var client = Servers.SignedIn(_servers.Full);
            var node = Servers.NewNode("node-1");

            client.RegisterNode(node);
            var pending = client.GetNode("node-1");
            _servers.Full.Approve("node-1");
            node.Name = "renamed";
            node.Attributes.Add(new IRP.Common.Attribute { Name = "OS Version", Value = "6.1" });
            client.UpdateNode(node);
            var updated = client.GetNode();

            Assert.Equal(NodeStatus.INACTIVE, pending.Status);
            Assert.Equal(node.MacId, pending.MacId);
            // The stand-in writes indented XML, so the Attributes block is read across whitespace.
            Assert.Equal(new[] { "OS Name", "Model Name" }, pending.Attributes.Select(a => a.Name));
            Assert.Equal(NodeStatus.ALLOWED, updated.Status);
            Assert.Equal("renamed", updated.Name);
            Assert.Equal("6.1", updated.Attributes.Single(a => a.Name == "OS Version").Value);
            client.Disconnect();
        }

        [Fact]
        public void RequestNewCertificate_SignedByServerCa_ThenGetCertificate()
        {
            var client = Servers.SignedIn(_servers.Full);

            var issued = client.RequestNewCertificate(Servers.Csr("CN=alice-device", out _), "alice-device", "Client Authentication",
                CertificateType.TLSCLIENTAUTH);
            var again = client.GetCertificate(issued.CreationTime, "alice-device");
            var latest = client.GetCertificate(default(DateTime), "alice-device");

            Assert.Equal("CN=alice-device", issued.XCert.Subject);
            Assert.Equal(_servers.Full.Pki.Ca.Subject, issued.XCert.Issuer);
            Assert.True(new CaTrust(_servers.Full.Pki.Ca).ValidateTrust(issued.XCert));
            Assert.Equal(CertificateStatus.ISSUED, issued.Status);
            Assert.Equal(issued.XCert.Thumbprint, again.XCert.Thumbprint);
            Assert.Equal(CertificateStatus.RETRIEVED, again.Status);
            Assert.Equal(issued.CreationTime, latest.CreationTime);
            client.Disconnect();
        }

        [Fact]
        public void RequestNewCertificate_ForUnapprovedNode_IsPendingUntilApproval()
        {
            var client = Servers.SignedIn(_servers.Full);
            client.RegisterNode(Servers.NewNode("pending-node"));

            var placeholder = client.RequestNewCertificate(Servers.Csr("CN=pending-node", out _), "pending-node");
            _servers.Full.Approve("pending-node");
            var cert = client.GetCertificate(placeholder.CreationTime, "pending-node");

            Assert.Equal(CertificateStatus.REQUESTED, placeholder.Status);
            Assert.Null(placeholder.XCert);
            Assert.Equal(TimeSpan.FromSeconds(30), placeholder.RetryAfter);
            Assert.Equal("CN=pending-node", cert.XCert.Subject);
            client.Disconnect();
        }

        [Fact]
        public void PublishCertificate_MakesItReadableByOthers()
        {
            var alice = Servers.SignedIn(_servers.Full);
            var issued = alice.RequestNewCertificate(Servers.Csr("CN=alice-mail", out _), "alice-mail", "Client Authentication");
            alice.Disconnect();
            var bob = Servers.SignedIn(_servers.Full, "bob@example.com");
            Assert.Throws<IRP.Common.CustomException.UnauthorizedAccessException>(() => bob.GetCertificate(issued.CreationTime, "alice-mail"));

            alice = Servers.SignedIn(_servers.Full);
            alice.PublishCertificate(issued, "Client Authentication", CertificateType.TLSCLIENTAUTH);
            alice.Disconnect();
            var published = bob.GetCertificate(issued.CreationTime, "alice-mail");

            Assert.Equal(issued.XCert.Thumbprint, published.XCert.Thumbprint);
            bob.Disconnect();
        }

        [Fact]
        public void EscrowKey_AndGetKeyArchive_WithKeyEscrow()
        {
            var client = Servers.SignedIn(_servers.Full);
            using var key = RSA.Create(2048);
            var cert = new CertificateRequest("CN=escrowed", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));

            client.EscrowKey(cert, "escrowed-key");
            var archive = client.GetKeyArchive("escrowed-key").Single();

            Assert.Equal("escrowed-key", archive.CertificateName);
            Assert.Equal(cert.Thumbprint, archive.XCert.Thumbprint);
            Assert.True(archive.XCert.HasPrivateKey);
            Assert.Equal(key.ExportParameters(false).Modulus, archive.XCert.GetRSAPrivateKey().ExportParameters(false).Modulus);
            client.Disconnect();
        }

        [Fact]
        public void EscrowKey_AndGetKeyArchive_WithoutKeyEscrow_UsePkcs12Copies()
        {
            var client = Servers.SignedIn(_servers.NoEscrow);
            var pfx = new CertificateRequest("CN=plain", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30)).Export(X509ContentType.Pfx, "pw");
            var created = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);

            client.EscrowKey(pfx, "plain-copy", "pw", created);
            var copies = client.GetKeyArchive("plain-copy");

            var copy = copies.Single();
            Assert.Equal(pfx, copy.RawContent);
            Assert.Equal(created, copy.CreationTime);
            Assert.Equal("plain-copy", copy.CertificateName);
            client.Disconnect();
        }

        [Fact]
        public void Disconnect_SendsQuitAndCloses()
        {
            var client = Servers.SignedIn(_servers.Full);

            client.Disconnect();

            Assert.Equal(ConnectionState.CLOSED, client.ConnectionState);
            Assert.False(client.IsAuthenticated());
        }

        [Fact]
        public void ShortProtocol1_3_RepliesPassTheVersionCheck()
        {
            var client = Servers.SignedIn(_servers.Full, version: ProtocolVersion.V1_3_Short);

            Assert.Equal("alice@example.com", client.GetUser().Id);
            client.Disconnect();
        }

        [Fact]
        public void TryConnect_ForcedReconnect_StaysUnauthenticated()
        {
            var client = Servers.NewClient(_servers.Full);
            client.TryConnect();

            var oidc = client.GetOidcParameters(forceConnect: true);

            Assert.Equal(_servers.Full.Settings.OidcClientId, oidc.ClientId);
            Assert.False(client.IsAuthenticated());
            client.Disconnect();
        }

        private static JsonElement Payload(string jwt)
        {
            var part = jwt.Split('.')[1].Replace('-', '+').Replace('_', '/');
            part = part.PadRight(part.Length + (4 - part.Length % 4) % 4, '=');
            return JsonDocument.Parse(Convert.FromBase64String(part)).RootElement;
        }

        private static string LicenseStatus(string jwt)
        {
            var license = JsonDocument.Parse(Payload(jwt).GetProperty("LICENSE_INFORMATION").GetString()).RootElement;
            return license.GetProperty("Status").GetString();
        }

        private bool VerifiesWithCa(string jwt)
        {
            var parts = jwt.Split('.');
            var sig = parts[2].Replace('-', '+').Replace('_', '/');
            sig = sig.PadRight(sig.Length + (4 - sig.Length % 4) % 4, '=');
            return _servers.Full.Pki.Ca.GetRSAPublicKey().VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]),
                Convert.FromBase64String(sig), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }
    }
}
