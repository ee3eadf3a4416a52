using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using IrpServer;
using IRP.Common;
using IRP.Common.Enumerator;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Common.Models.IRP;
using Secure.Auth.Suite.Mac.Data;
using Secure.Auth.Suite.Mac.Extensions;
using Secure.Auth.Suite.Mac.Models;
using Secure.Auth.Suite.Mac.Utilities;
using Secure.Auth.Suite.Mac.Views;
using Xunit;

namespace SecureAuthSuite.Tests
{
    /// <summary>
    /// Sign-in, sync and this device's node against the IRP server stand-in, found through the
    /// app's server setting.
    /// </summary>
    public class IrpJobTests : IDisposable
    {
        private readonly AppHome home = new AppHome();
        private readonly StandInServer server;
        private readonly string previousServer = Environment.GetEnvironmentVariable(Constants.IrpServerVariable);

        public IrpJobTests()
        {
            var settings = new ServerSettings { Port = 0, CaFile = Path.Combine(home.Home, "irp-ca.pem"), Quiet = true };
            settings.Users.Add(new UserSeed { Id = "alice@example.test", Password = "secret" });
            server = new StandInServer(settings);
            server.Start();
            Environment.SetEnvironmentVariable(Constants.IrpServerVariable, $"127.0.0.1:{server.Port}");
            Environment.SetEnvironmentVariable("SAS_IRP_CA", settings.CaFile);
            home.InitDatabase();
        }

        public void Dispose()
        {
            server.Dispose();
            Environment.SetEnvironmentVariable(Constants.IrpServerVariable, previousServer);
            Environment.SetEnvironmentVariable("SAS_IRP_CA", null);
            home.Dispose();
        }

        private IrpClient SignedInClient()
        {
            var client = IrpClient.Create("example.test");
            client.Connect(new Credential { EntityId = "alice@example.test", Passphrase = "secret" });
            return client;
        }

        [Fact]
        public void SignIn_WrongPasswordIsRefused_ThenSyncFillsTheDatabase()
        {
            var wrong = IrpClient.Create("example.test");
            Assert.Throws<InvalidCredentialException>(() => wrong.Connect(new Credential { EntityId = "alice@example.test", Passphrase = "wrong" }));

            var client = SignedInClient();
            var parent = (ParentViewController)RuntimeHelpers.GetUninitializedObject(typeof(ParentViewController));
            parent.SignIn(client, "example.test", client.GetUser());
            Assert.True(parent.VerifyIrpConnection());

            string info = null;
            parent.SyncUserConfiguration(ref info);

            Assert.Null(info);
            using (var dbCtx = new AppDbContext())
            {
                var account = dbCtx.Accounts.Single();
                Assert.True(account.IsDefault);
                Assert.Equal("alice@example.test", account.UserId);
                Assert.Equal("example.test", account.Domain);
                Assert.False(string.IsNullOrEmpty(account.ContactName));
                Assert.Equal(new[] { Product.PASSWORDLESS_WORKSTATION_LOGON, Product.SMARTCARD_LOGON, Product.STRONG_DEVICE_AUTHENTICATION },
                             dbCtx.Devices.Select(x => x.Product).OrderBy(x => x).ToArray());
                Assert.All(dbCtx.Devices, x => Assert.Equal(DeviceStatus.INACTIVE, x.Status));
                Assert.Contains(dbCtx.TrustedAuthorities, x => x.CertType == CertType.kCARoot && x.SerialNumber == server.Pki.Ca.SerialNumber);
                Assert.NotEmpty(dbCtx.Profiles);
            }
            Assert.Equal(3, parent.SessionUser.Devices.Count);
        }

        [Fact]
        public void Node_RegisteredPendingThenApproved_WithoutCertificateNotInstalled()
        {
            var client = SignedInClient();
            var nodeId = SystemInformation.Instance.VendorDeviceId;

            client.RegisterNode();
            Assert.Equal(DeviceStatus.PENDING, client.GetNode(nodeId).Status.ToDbModel(DeviceStatus.INACTIVE));

            server.Approve(nodeId);
            Assert.Equal(DeviceStatus.APPROVED, client.GetNode(nodeId).Status.ToDbModel(DeviceStatus.PENDING));
            Assert.Equal("NotInstalled", client.GetCertificate(null, false).CertStatus);

        }

        [Fact]
        public void DeviceDetailSync_FollowsTheNode_AndAfterARestartWithoutSignInDoesNotThrow()
        {
            var client = SignedInClient();
            var parent = ParentViewController.NewInstance();
            _ = parent.View;
            parent.SignIn(client, "example.test", client.GetUser());
            string info = null;
            parent.SyncUserConfiguration(ref info);
            client.RegisterNode();

            Assert.Equal(DeviceStatus.PENDING, SyncDeviceDetail(parent));
            server.Approve(SystemInformation.Instance.VendorDeviceId);
            Assert.Equal(DeviceStatus.APPROVED, SyncDeviceDetail(parent));

            // A new start: no one has signed in, the server refuses the node request.
            parent = ParentViewController.NewInstance();
            _ = parent.View;
            Assert.Equal(DeviceStatus.APPROVED, SyncDeviceDetail(parent));
        }

        private static DeviceStatus SyncDeviceDetail(ParentViewController parent)
        {
            parent.Navigate(ViewState.DeviceDetail, null);
            var detail = parent.ChildViewControllers.OfType<DeviceDetailController>().Single();
            typeof(DeviceDetailController).GetMethod("SyncDeviceConfiguration", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(detail, null);
            using (var dbCtx = new AppDbContext())
                return dbCtx.Devices.Single(x => x.Product == Product.STRONG_DEVICE_AUTHENTICATION).Status;
        }
    }
}
