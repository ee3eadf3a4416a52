using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using AppKit;
using Foundation;
using IRP.Common;
using IRP.Common.CustomException;
using IRP.Common.Enumerator;
using NLog;
using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Common.Models.IRP;
using Secure.Auth.Suite.Mac.Data;
using Secure.Auth.Suite.Mac.Extensions;
using Secure.Auth.Suite.Mac.Models;
using Secure.Auth.Suite.Mac.Utilities;
using CertificateStatus = Secure.Auth.Suite.Common.Models.Data.CertificateStatus;
using Profile = Secure.Auth.Suite.Common.Models.Data.Profile;

namespace Secure.Auth.Suite.Mac.Views
{
    /// <summary>
    /// Content of the popover: shows one screen at a time as its child and offers the screens the
    /// signed-in user, the IRP connection and the toast.
    /// </summary>
    [Register("ParentViewController")]
    public class ParentViewController : NSViewController, ISharedActions
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Storyboard identifier of each screen.
        /// </summary>
        private static readonly Dictionary<ViewState, string> screenIds = new Dictionary<ViewState, string>
        {
            { ViewState.Products, "ProductsCtrl" },
            { ViewState.Settings, "SettingsCtrl" },
            { ViewState.DeviceDetail, "DeviceDetailCtrl" },
            { ViewState.DeviceRegistration, "DeviceRegistrationCtrl" },
            { ViewState.Accounts, "AccountsCtrl" },
            { ViewState.Authentication, "AuthenticationCtrl" }
        };

        private readonly Dictionary<ViewState, BaseController> screens = new Dictionary<ViewState, BaseController>();
        private BaseController currentScreen;

        public SessionUser SessionUser { get; private set; }

        public IrpClient IrpClient { get; private set; }

        [Outlet]
        NSBox VToast { get; set; }

        [Outlet]
        NSTextField TfToastTitle { get; set; }

        [Outlet]
        NSTextField TfToastMessage { get; set; }

        public static ParentViewController NewInstance()
        {
            return NSStoryboard.FromName("Main", null).InstantiateControllerWithIdentifier("ParentCtrl") as ParentViewController;
        }

        public ParentViewController(IntPtr handle) : base(handle)
        {
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            VToast.Hide();

            // Without a default account the user signs in first; the sign-in returns to Settings,
            // which syncs the new account (its products' devices, profiles and authorities).
            SessionUser = SessionUser.Build();
            if (SessionUser == null)
                Navigate(ViewState.Authentication, ViewState.Settings);
            else
                Navigate(ViewState.Products, null);
        }

        /// <summary>
        /// Shows the screen of the state, created on first use and kept, and hands it the data.
        /// </summary>
        internal void Navigate(ViewState state, object data)
        {
            log.Debug($"Navigate to {state}");
            if (!screens.TryGetValue(state, out var screen))
            {
                screen = NSStoryboard.FromName("Main", null).InstantiateControllerWithIdentifier(screenIds[state]) as BaseController;
                if (screen == null)
                {
                    log.Error($"Screen {state} is not available");
                    return;
                }
                screens[state] = screen;
                AddChildViewController(screen);
                // Loaded before it gets its data, so that its outlets are connected.
                _ = screen.View;
            }

            VToast.Hide();
            screen.SetData(data);
            if (currentScreen != screen)
            {
                currentScreen?.View.RemoveFromSuperview();
                View.AddSubview(screen.View);
                currentScreen = screen;
            }
        }

        /// <summary>
        /// Keeps the signed-in client and stores its account as the default one.
        /// </summary>
        internal void SignIn(IrpClient client, string domain, User user)
        {
            using (var dbCtx = new AppDbContext())
            {
                var date = DateTime.UtcNow;
                foreach (var other in dbCtx.Accounts.Where(x => x.IsDefault))
                    other.IsDefault = false;

                var account = dbCtx.Accounts.FirstOrDefault(x => x.UserId == client.Credential.EntityId && x.Domain == domain);
                if (account == null)
                {
                    account = new Account { UserId = client.Credential.EntityId, Domain = domain, CreatedTime = date };
                    dbCtx.Accounts.Add(account);
                }

                account.Name = user.Name;
                account.Email = user.EmailAddress;
                account.Organization = user.Organization;
                account.Status = AccountStatus.ACTIVE;
                account.IsDefault = true;
                account.ModifiedTime = date;
                dbCtx.SaveChanges();
                log.Info($"Signed in as {account.UserId} ({domain})");
            }

            IrpClient = client;
            SessionUser = SessionUser.Build();
        }

        #region ISharedActions

        /// <summary>
        /// The client the screens use. Until a sign-in in this run (e.g. after a restart) there is
        /// none, so it is opened without signing in, as Device registration does.
        /// </summary>
        IrpClient ISharedActions.IrpClient
        {
            get
            {
                if (IrpClient == null)
                    OpenIRPConnection(false);
                return IrpClient;
            }
        }

        public void OpenIRPConnection(bool authenticate)
        {
            var credential = IrpClient?.Credential;
            IrpClient = IrpClient.Create(SessionUser.Account.Domain);
            if (authenticate && credential != null)
                IrpClient.Connect(credential);
            else
                IrpClient.TryConnect();
        }

        public bool VerifyIrpConnection()
        {
            // The password is only kept for this run, so after a restart the user signs in again.
            if (IrpClient?.Credential == null)
                return false;

            try
            {
                IrpClient.GetUser(null, true);
                return true;
            }
            catch (Exception e)
            {
                log.Warn(e, "IRP connection could not be verified");
                return false;
            }
        }

        public void SyncUserConfiguration(ref string info)
        {
            log.Info("Syncing user configuration...");
            try
            {
                using (var dbCtx = new AppDbContext())
                {
                    var date = DateTime.UtcNow;
                    var account = dbCtx.Accounts.First(x => x.Id == SessionUser.Id);

                    var user = IrpClient.GetUser();
                    account.Name = user.Name;
                    account.Email = user.EmailAddress;
                    account.Organization = user.Organization;

                    var hierarchy = IrpClient.GetHierarchy();
                    account.ContactName = hierarchy.ContactName;
                    account.ContactEmail = hierarchy.ContactEmail;
                    account.ContactPhone = hierarchy.ContactPhone;
                    account.ModifiedTime = date;
                    foreach (var caCert in hierarchy.CaCertificates ?? new List<X509Certificate2>())
                        AddTrustedAuthority(dbCtx, hierarchy.Name, caCert, date);

                    foreach (var capability in new[] { EntityCapabilities.DEVICE, EntityCapabilities.SECUREAUTHENTICATION, EntityCapabilities.HARDWARETOKEN })
                        SyncProduct(dbCtx, account, capability, date);

                    foreach (var irpProfile in IrpClient.GetProfile(ProfileType.CERTIFICATE))
                        SyncProfile(dbCtx, account, irpProfile, date);

                    dbCtx.SaveChanges();

                    // The node of this machine gives the strong device status and attributes.
                    SessionUser = SessionUser.Build(dbCtx);
                    var sessionDevice = SessionUser.GetDevice(Product.STRONG_DEVICE_AUTHENTICATION);
                    if (sessionDevice != null && sessionDevice.Status != DeviceStatus.UNAVAILABLE)
                    {
                        try
                        {
                            var node = IrpClient.GetNode(sessionDevice.DeviceId);
                            var status = node.Status.ToDbModel(sessionDevice.Status);
                            if (status != sessionDevice.Status)
                                sessionDevice.UpdateStatus(status, dbCtx);
                            sessionDevice.AddOrUpdateAttributes(node.Attributes ?? new List<IRP.Common.Attribute>(), dbCtx);
                        }
                        catch (ObjectNotFoundException)
                        {
                            log.Info($"Node {sessionDevice.DeviceId} is not registered yet");
                        }
                    }
                }

                log.Info("User configuration synced");
            }
            catch (Exception e)
            {
                e.PrintIrpFailureInfo(log);
                log.Error(e, "Unable to sync user configuration");
                info = e.GetErrorMessage();
            }
        }

        public void DisplayToast(ToastType type, string title, string message = null)
        {
            log.Info($"Toast {type}: {title} {message}");
            BeginInvokeOnMainThread(() =>
            {
                TfToastTitle.SetText(title);
                TfToastMessage.SetText(message);
                VToast.FillColor = (type == ToastType.SUCCESS ? 0x79E869 : 0xF8D7DA).ToNSColor();
                VToast.Show();
            });
        }

        #endregion

        private static void AddTrustedAuthority(AppDbContext dbCtx, string hierarchyName, X509Certificate2 caCert, DateTime date)
        {
            var subjectDNHash = caCert.ComputeDNHash();
            if (dbCtx.TrustedAuthorities.Any(x => x.SubjectDNHash == subjectDNHash && x.SerialNumber == caCert.SerialNumber))
                return;

            var issuerDNHash = caCert.ComputeDNHash(true);
            dbCtx.TrustedAuthorities.Add(new TrustedAuthority
            {
                HierarchyName = hierarchyName,
                SerialNumber = caCert.SerialNumber,
                SubjectDNHash = subjectDNHash,
                IssuerDNHash = issuerDNHash,
                Content = caCert.RawData,
                ValidFrom = caCert.NotBefore.ToUniversalTime(),
                ValidTo = caCert.NotAfter.ToUniversalTime(),
                Status = CertificateStatus.VALID,
                CertType = subjectDNHash == issuerDNHash ? CertType.kCARoot : CertType.kCAIntermediate,
                CreatedTime = date,
                ModifiedTime = date
            });
        }

        /// <summary>
        /// A product is offered when the user holds its capability, or may take it, with a licence
        /// in force; its device record is created inactive, or set unavailable otherwise.
        /// </summary>
        private void SyncProduct(AppDbContext dbCtx, Account account, EntityCapabilities capability, DateTime date)
        {
            var product = capability.ToDbModel();
            string token = null;
            bool available;
            try
            {
                var entityCap = IrpClient.GetEntityCapability(capability, account.UserId);
                token = entityCap.Token;
                available = token.IsNotNullNorEmpty()
                    ? new LicenseModel(token) is { } licence && licence.Status != LicenseStatus.INVALID && licence.ExpiresOn > DateTime.Now
                    : entityCap.Status != EntityCapStatus.INVALID;
            }
            catch (IrpException e)
            {
                log.Info($"{capability} is not available: {e.GetErrorMessage()}");
                available = false;
            }

            var device = dbCtx.Devices.FirstOrDefault(x => x.UserId == account.Id && x.Product == product);
            if (device == null)
            {
                device = new Device
                {
                    DeviceId = SystemInformation.Instance.VendorDeviceId,
                    DeviceName = SystemInformation.Instance.DeviceName,
                    UserId = account.Id,
                    Product = product,
                    Status = DeviceStatus.INACTIVE,
                    CreatedTime = date
                };
                dbCtx.Devices.Add(device);
            }

            if (!available)
                device.Status = DeviceStatus.UNAVAILABLE;
            else if (device.Status == DeviceStatus.UNAVAILABLE)
                device.Status = DeviceStatus.INACTIVE;
            device.Token = token == null ? null : Encoding.ASCII.GetBytes(token);
            device.ModifiedTime = date;
        }

        private static void SyncProfile(AppDbContext dbCtx, Account account, IRP.Common.Profile irpProfile, DateTime date)
        {
            var profile = dbCtx.Profiles.FirstOrDefault(x => x.UserId == account.Id && x.ProfileName == irpProfile.ProfileName);
            if (profile == null)
            {
                profile = new Profile { UserId = account.Id, ProfileName = irpProfile.ProfileName, CreatedTime = date };
                dbCtx.Profiles.Add(profile);
            }

            profile.HierarchyName = irpProfile.HierarchyName;
            profile.CertificateType = irpProfile.CertType;
            profile.RenewalThreshold = (int)irpProfile.RenewalThreshold.TotalDays;
            profile.ValidationThreshold = (int)irpProfile.ValidationThreshold.TotalDays;
            profile.AllowRevocation = irpProfile.AllowRevocation;
            profile.ValidityDays = (int)irpProfile.Validity.TotalDays;
            profile.KeyAlgorithm = irpProfile.KeyAlgorithm;
            profile.HashAlgorithm = irpProfile.HashAlgorithm;
            profile.KeystoreType = irpProfile.KeyStoreType;
            profile.KeystoreName = irpProfile.KeyStoreName;
            profile.KeystoreAuto = irpProfile.KeyStoreAuto;
            profile.KeystorePath = irpProfile.KeyStorePath;
            profile.OtaUri = irpProfile.OtaUri;
            profile.ModifiedTime = date;
        }
    }
}
