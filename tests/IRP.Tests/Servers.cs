using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using IRP;
using IRP.Common;
using IRP.Common.Enumerator;
using IRP.Common.Interface;
using IrpServer;
using Xunit;

// IRP's message-name table is process-wide (MessageTypes.Init in the Client constructor), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IRP.Tests
{
    /// <summary>Trusts the TLS certificate of the stand-in when it chains to the stand-in's CA.</summary>
    public class CaTrust : ITrustValidation
    {
        private readonly X509Certificate2 _ca;

        public CaTrust(X509Certificate2 ca)
        {
            _ca = ca;
        }

        public bool ValidateTrust(X509Certificate2 cert)
        {
            using var chain = new X509Chain();
            chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
            chain.ChainPolicy.CustomTrustStore.Add(_ca);
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            return chain.Build(cert);
        }
    }

    /// <summary>Stand-in servers shared by the tests: one with every capability, others with some left out.</summary>
    public sealed class Servers : IDisposable
    {
        public const string Password = "s3cret";
        public readonly StandInServer Full;
        public readonly StandInServer NoEscrow;
        public readonly StandInServer NoRecovery;
        public readonly StandInServer NoTls;

        public Servers()
        {
            Full = Start(null);
            NoEscrow = Start("TLS,SCA,UPA");
            NoRecovery = Start("TLS,SCA,UPA,KEYESCROW");
            NoTls = Start("UPA");
        }

        private static StandInServer Start(string capabilities)
        {
            // The address comes from the stand-in's own setting (IRP_SERVER_HOST, default 127.0.0.1); the port is free.
            var settings = ServerSettings.Load(new[] { "--port", "0", "--quiet",
                "--user", "alice@example.com:" + Password, "--user", "bob@example.com:" + Password,
                "--user", "carol@example.com:" + Password + ":nolicense" }, Environment.GetEnvironmentVariable);
            if (capabilities != null)
                settings.Capabilities = new List<string>(capabilities.Split(','));
            var server = new StandInServer(settings);
            server.Start();
            return server;
        }

        public static Client NewClient(StandInServer server, ProtocolVersion version = ProtocolVersion.V1_3)
        {
            var ep = new IPEndPoint(IPAddress.Parse(server.Settings.Host), server.Port);
            return new Client(new List<IPEndPoint> { ep }, new CaTrust(server.Pki.Ca), version);
        }

        public static Client SignedIn(StandInServer server, string user = "alice@example.com", ProtocolVersion version = ProtocolVersion.V1_3)
        {
            var client = NewClient(server, version);
            client.Connect(new Credential { EntityId = user, Passphrase = Password });
            return client;
        }

        public static byte[] Csr(string subject, out RSA key, int bits = 2048)
        {
            key = RSA.Create(bits);
            var req = new CertificateRequest(subject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return Encoding.UTF8.GetBytes(req.CreateSigningRequestPem());
        }

        public static Node NewNode(string id, string mac = null)
        {
            return new Node
            {
                Id = id,
                Name = "host-" + id,
                MacId = mac ?? "02:00:00:" + id.GetHashCode().ToString("x6").Substring(0, 6),
                SerialNumber = "SN-" + id,
                Attributes = new List<IRP.Common.Attribute>
                {
                    new IRP.Common.Attribute { Name = "OS Name", Value = "Linux" },
                    new IRP.Common.Attribute { Name = "Model Name", Value = "Test Box" }
                }
            };
        }

        public void Dispose()
        {
            Full.Dispose();
            NoEscrow.Dispose();
            NoRecovery.Dispose();
            NoTls.Dispose();
        }
    }

    [CollectionDefinition("irp")]
    public class IrpCollection : ICollectionFixture<Servers>
    {
    }
}
