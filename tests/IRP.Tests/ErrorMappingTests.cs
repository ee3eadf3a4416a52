using System;
using IRP.Common;
using IRP.Common.CustomException;
using IRP.Common.Enumerator;
using Xunit;

using UnauthorizedAccessException = IRP.Common.CustomException.UnauthorizedAccessException;

namespace IRP.Tests
{
    /// <summary>Server statuses and failure texts turned into the library's exceptions and messages.</summary>
    [Collection("irp")]
    public class ErrorMappingTests
    {
        private readonly Servers _servers;

        public ErrorMappingTests(Servers servers)
        {
            _servers = servers;
        }

        [Fact]
        public void AccessFailure_BecomesUnauthorizedAccess_WithServerText()
        {
            var client = Servers.NewClient(_servers.Full);
            client.TryConnect();

            var e = Assert.Throws<UnauthorizedAccessException>(() => client.GetUser("alice@example.com"));

            Assert.Equal("Not authorized (Policy deny rule)", e.Message);
            Assert.Equal("Authentication is required for this request", e.OriginalMessage);
            client.Disconnect();
        }

        [Fact]
        public void MissingObjects_BecomeObjectNotFound_WithTheLookupMessage()
        {
            var client = Servers.SignedIn(_servers.Full);

            Assert.Equal("User not found", Assert.Throws<ObjectNotFoundException>(() => client.GetUser("nobody@example.com")).Message);
            Assert.Equal("Node not found", Assert.Throws<ObjectNotFoundException>(() => client.GetNode("no-node")).Message);
            Assert.Equal("Certificate not found", Assert.Throws<ObjectNotFoundException>(() => client.GetCertificate(default(DateTime), "no-cert")).Message);
            Assert.Equal("Cannot get profiles due to invalid input or access permissions",
                Assert.Throws<ObjectNotFoundException>(() => client.GetProfile("No Such Profile")).Message);
            Assert.Equal("Failed to get hierarchy Other' chain certificates",
                Assert.Throws<ObjectNotFoundException>(() => client.GetHierarchy("Other")).Message);
            client.Disconnect();
        }

        [Fact]
        public void RegisterNode_Errors()
        {
            var alice = Servers.SignedIn(_servers.Full);
            alice.RegisterNode(Servers.NewNode("reg-node"));
            alice.RegisterNode(Servers.NewNode("blocked-node"));
            _servers.Full.Block("blocked-node");
            var carol = Servers.SignedIn(_servers.Full, "carol@example.com");

            var duplicate = Assert.Throws<IrpException>(() => alice.RegisterNode(Servers.NewNode("reg-node")));
            var blocked = Assert.Throws<UnauthorizedActionException>(() => alice.RegisterNode(Servers.NewNode("blocked-node")));
            var unlicensed = Assert.Throws<LicenseException>(() => carol.RegisterNode(Servers.NewNode("carol-node")));

            Assert.Equal("Failed to register node {0}", duplicate.Message);
            Assert.Equal("Node reg-node is already registered", duplicate.OriginalMessage);
            Assert.Equal("Device is blocked", blocked.Message);
            Assert.Equal("User has no valid license", unlicensed.Message);
            alice.Disconnect();
            carol.Disconnect();
        }

        [Fact]
        public void UpdateNode_Errors()
        {
            var bob = Servers.SignedIn(_servers.Full, "bob@example.com");
            bob.RegisterNode(Servers.NewNode("bob-node", "02:00:00:00:00:0b"));
            var alice = Servers.SignedIn(_servers.Full);
            alice.RegisterNode(Servers.NewNode("alice-node"));

            var missing = Assert.Throws<IrpException>(() => alice.UpdateNode(Servers.NewNode("never-registered")));
            var takenMac = Assert.Throws<DuplicateObjectException>(() => alice.UpdateNode(Servers.NewNode("alice-node", "02:00:00:00:00:0b")));
            var notOwner = Assert.Throws<UnauthorizedAccessException>(() => alice.UpdateNode(Servers.NewNode("bob-node")));

            Assert.Equal("Failed to update existing node {0}", missing.Message);
            Assert.Equal("Duplicate device, device already registered to other(s)", takenMac.Message);
            Assert.Equal("Not authorized to update node bob-node", notOwner.OriginalMessage);
            alice.Disconnect();
            bob.Disconnect();
        }

        [Fact]
        public void RequestNewCertificate_PolicyViolation_BecomesPutCsrFailure()
        {
            var client = Servers.SignedIn(_servers.Full);

            var e = Assert.Throws<IrpException>(() =>
                client.RequestNewCertificate(Servers.Csr("CN=weak", out _, 1024), "weak-key", "Device Authentication"));

            Assert.Equal("Failed to put new certificate request", e.Message);
            Assert.Contains("Policy violation", e.OriginalMessage);
            client.Disconnect();
        }

        [Fact]
        public void EntityCapability_WithoutLicense_BecomesEntityCapFailure()
        {
            var client = Servers.SignedIn(_servers.Full, "carol@example.com");

            var e = Assert.Throws<IrpException>(() => client.GetEntityCapability(EntityCapabilities.DEVICE, "carol@example.com"));

            Assert.Equal("Failed to get entity capability carol@example.com", e.Message);
            client.Disconnect();
        }

        [Fact]
        public void MissingServerCapabilities_FailBeforeTheRequest()
        {
            var noTls = Servers.NewClient(_servers.NoTls);
            var tls = Assert.Throws<IrpException>(() => noTls.Connect(new Credential { EntityId = "alice@example.com", Passphrase = Servers.Password }));

            var noRecovery = Servers.SignedIn(_servers.NoRecovery);
            var recovery = Assert.Throws<IrpException>(() => noRecovery.GetKeyArchive("anything"));

            Assert.Equal("Server do not support TLS protocol", tls.Message);
            Assert.StartsWith("You may have backup certificates", recovery.Message);
            noTls.Disconnect();
            noRecovery.Disconnect();
        }
    }
}
