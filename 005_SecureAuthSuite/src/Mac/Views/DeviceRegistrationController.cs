/*
 * Registers and activates this Mac as a device for the strong device authentication product
 * against the IRP service, showing one stage view at a time. Pressing Connect locks the app, shows
 * a registration or activation view, and then does the IRP and database work on a thread-pool
 * thread. That work looks up the remote node, registers or updates it, checks approval, handles
 * the certificate according to its reported status, and may request a new certificate. Results go
 * back to the main thread as a stage view or an error text. The state shared across these steps is
 * _currentDevice, loaded in ViewDidLoad and changed by the background work, and _verifyApproval,
 * which the verify-approval button sets to force an approval check.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using AppKit;
using Foundation;
using IRP.Common;
using IRP.Common.Enumerator;
using IRP.Common.CustomException;
using Secure.Auth.Suite.Common;
using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Common.Models.IRP;
using Secure.Auth.Suite.Mac.CertStorage;
using Secure.Auth.Suite.Mac.Data;
using Secure.Auth.Suite.Mac.Extensions;
using Secure.Auth.Suite.Mac.Models;
using Secure.Auth.Suite.Mac.Utilities;
using CertificateStatus = Secure.Auth.Suite.Common.Models.Data.CertificateStatus;

namespace Secure.Auth.Suite.Mac.Views
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name, so the storyboard can
    /// instantiate it.
    /// </summary>
    [Register("DeviceRegistrationController")]
    public class DeviceRegistrationController : BaseController
    {

        /// <summary>
        /// Once set by the verify-approval button, the connect flow treats the device as pending,
        /// so the node status is queried again.
        /// </summary>
        bool _verifyApproval;

        /// <summary>
        /// When true, the next SetData call starts the connect flow instead of redrawing the stage.
        /// It is cleared first, so the flow starts only once per setting.
        /// </summary>
        bool _authRequested;

        /// <summary>
        /// Receives certificates saved while replacing an expired or revoked one; it is disposed in
        /// the finally block of the connect work.
        /// </summary>
        MemoryCertStorage _requestCertStorage;

        /// <summary>
        /// The session user's device record for the product. It stays null if _sharedActions was
        /// null at load time, and then UpdateView falls back to the initial stage.
        /// </summary>
        Models.SessionDevice _currentDevice;

        public static DeviceRegistrationController NewInstance()
        {
            // The cast yields null if the identifier resolves to a controller of another type.
            return NSStoryboard.FromName("Main", null).InstantiateControllerWithIdentifier("DeviceRegistrationCtrl") as DeviceRegistrationController;
        }

        #region Constructors

        // Called when created in Xcode
        public DeviceRegistrationController(nint handle) : base(handle)
        {
        }


        #endregion

        #region Outlets

        [Outlet]
        NSImageView ImgDataLoadingProgress { get; set; }

        [Outlet]
        NSTextField TfActivationError { get; set; }

        [Outlet]
        NSTextField TfRegistrationError { get; set; }

        [Outlet]
        NSView VActivationErrorStage { get; set; }

        [Outlet]
        NSView VActivationStage { get; set; }

        [Outlet]
        NSView VInitialstage { get; set; }

        [Outlet]
        NSView VPendingApprovalStage { get; set; }

        [Outlet]
        NSView VRegistrationErrorStage { get; set; }

        [Outlet]
        NSView VRegistrationStage { get; set; }

        [Outlet]
        NSView VSuccessStage { get; set; }

        #endregion

        /// <summary>
        /// The device is loaded before the stage is chosen, because UpdateView reads its status.
        /// </summary>
        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            if (_sharedActions != null)
            {
                _currentDevice = _sharedActions.SessionUser.GetDevice(Common.Models.Data.Product.STRONG_DEVICE_AUTHENTICATION);
            }

            SetRegistrationStage();
        }

        /// <summary>
        /// The data argument is ignored. Before the view has loaded the outlets are not connected,
        /// so redrawing is skipped and ViewDidLoad draws the stage later.
        /// </summary>
        public override void SetData(object data)
        {
            if (_authRequested)
            {
                _authRequested = false;
                OnConnectClicked(null);
            }
            else if (ViewLoaded)
            {
                HideAllViews();
                SetRegistrationStage();
            }
        }

        #region IRP helpers

        /// <summary>
        /// Builds a node from local system information and sends it to IRP, as a new registration
        /// when create is true or as an update otherwise. It then marks the matching local device
        /// row as pending, so the approval check in OnConnectClicked runs. Changes are only tracked
        /// on dbCtx; the caller saves them.
        /// </summary>
        void RegisterDevice(AppDbContext dbCtx, bool create)
        {
            var nodeToReg = new Node
            {
                Status = NodeStatus.ALLOWED,
                Id = SystemInformation.Instance.VendorDeviceId,
                Name = SystemInformation.Instance.DeviceName,
                MacId = SystemInformation.Instance.MacAddress,
                SerialNumber = SystemInformation.Instance.SerialNumber
            };

            // These attributes repeat the identifying properties and add hardware and OS details,
            // keyed by display labels.
            nodeToReg.AddAttribute("Vendor Device Id", SystemInformation.Instance.VendorDeviceId);
            nodeToReg.AddAttribute("Serial Number", SystemInformation.Instance.SerialNumber);
            nodeToReg.AddAttribute("Processor Details", SystemInformation.Instance.ProcessorDetails);
            nodeToReg.AddAttribute("OS Version", SystemInformation.Instance.OSVersion);
            nodeToReg.AddAttribute("OS Name", SystemInformation.Instance.OSName);
            nodeToReg.AddAttribute("Model Name", SystemInformation.Instance.ModelName);
            nodeToReg.AddAttribute("Manufacturer Name", SystemInformation.Instance.ManufacturerName);
            nodeToReg.AddAttribute("MAC Address", SystemInformation.Instance.MacAddress);
            nodeToReg.AddAttribute("Storage Size", SystemInformation.Instance.StorageSize);
            nodeToReg.AddAttribute("Device Name", SystemInformation.Instance.DeviceName);

            if (create)
                _sharedActions.IrpClient.RegisterNode(nodeToReg, false);
            else
                _sharedActions.IrpClient.UpdateNode(nodeToReg, false);

            // Matching on device id, product and session user leaves other users' records for the
            // same Mac untouched. If no row matches, nothing local changes.
            var dbDevice = dbCtx.Devices
                                  .Where(x => x.DeviceId == SystemInformation.Instance.VendorDeviceId &&
                                              x.Product == Product.STRONG_DEVICE_AUTHENTICATION &&
                                              x.UserId == _sharedActions.SessionUser.Id)
                                  .FirstOrDefault();

            if (dbDevice != null)
            {
                dbDevice.Status = DeviceStatus.PENDING;
                dbDevice.ModifiedTime = DateTime.UtcNow;
                _currentDevice.UpdateDevice(dbDevice);
            }
        }

        /// <summary>
        /// Returns true when a new certificate must be requested: IRP has none, IRP's is not newer
        /// than the latest local one, it is within the renewal threshold of expiry, or it is
        /// revoked. Otherwise it may record IRP's certificate locally and returns false. Any
        /// exception is logged and also yields false.
        /// </summary>
        bool IsEligibleToRequestCertificate(AppDbContext dbCtx)
        {
            try
            {
                var dbCert = _currentDevice.GetLatestCertificate()?.Certificate;
                var nodeCert = _sharedActions.IrpClient.GetCertificate(DateTime.MinValue, _currentDevice.DeviceId, false);

                var x509Cert = nodeCert?.XCert;

                if (nodeCert == null || x509Cert == null)
                    return true;

                // Example: with a local certificate created on day 10, a node certificate created
                // on day 10 or earlier compares <= 0 and triggers a request. With no local
                // certificate, MinValue makes any node certificate count as newer.
                if (DateTime.Compare(nodeCert.CreationTime, dbCert?.CreatedTime ?? DateTime.MinValue) <= 0)
                    return true;

                var issuerDNHash = nodeCert.XCert.ComputeDNHash(true);

                // Days truncates toward zero, so 2.9 days left gives 2, and an already expired
                // certificate gives zero or less.
                var daysUntilExpiration = (nodeCert.XCert.ValidTo() - DateTime.UtcNow).Days;

                var profile = dbCtx.Profiles.Where(x => (int)x.CertificateType == (int)Product.STRONG_DEVICE_MONITORING).FirstOrDefault();
                var renewalThreshold = profile?.RenewalThreshold;
                var trustAuths = dbCtx.GetTrustedAuthorities(issuerDNHash);

                var status = x509Cert.GetStatus(0, trustAuths);
                // If the profile or its threshold is missing, renewalThreshold is null and the
                // lifted comparison is false, so only revocation triggers a request.
                if (daysUntilExpiration <= renewalThreshold || status == CertificateStatus.REVOKED)
                    return true;

                // The node certificate is stored locally only when both its serial number and its
                // issuer hash differ from the latest local certificate.
                if (nodeCert.XCert.SerialNumber != dbCert?.SerialNumber &&
                    issuerDNHash != dbCert?.IssuerDNHash)
                {
                    var date = DateTime.UtcNow;
                    var certToAdd = new Common.Models.Data.Certificate
                    {
                        DeviceId = _currentDevice.Id,
                        ProfileId = profile.Id,
                        SerialNumber = x509Cert.SerialNumber,
                        IssuerDNHash = issuerDNHash,
                        Content = x509Cert.GetRawCertData(),
                        ValidFrom = x509Cert.ValidFrom(),
                        ValidTo = x509Cert.ValidTo(),
                        Status = status,
                        CreatedTime = date,
                        ModifiedTime = date
                    };

                    _currentDevice.AddCertificate(certToAdd, dbCtx);
                }

            }
            catch (Exception e)
            {
                log.Error(e, "Failed to check if elegible to request new certificate");
            }

            return false;
        }


        #endregion


        /// <summary>
        /// Exports the certificate with its private key as PKCS#12 under a random password and
        /// imports that into the keychain; certificates without a private key are skipped. A result
        /// code of 0 is logged as success, and a failed import does not throw here.
        /// </summary>
        void AddCertToKeyChain(X509Certificate2 cert)
        {
            var password = CryptoExtensions.GenerateSecureRandom(8);

            if (cert.HasPrivateKey)
            {
                var exportCert = cert.Export(X509ContentType.Pfx, password);

                var success = new PrivoDor.MacUtils().ImportPKCS12(NSData.FromArray(exportCert), password, false) == 0;
                log.Info($"Import to keychain for {cert.SerialNumber}: {success}");
            }
        }

        /// <summary>
        /// Copies the IRP node's state into the local device. ToDbModel maps the node status with
        /// the current status as input, the status is written only when it changes, and attributes
        /// are added or updated. The caller saves.
        /// </summary>
        private void UpdateDeviceTodb(AppDbContext dbCtx, Node iDevice)
        {
            var status = iDevice.Status.ToDbModel(_currentDevice.Status);
            if (_currentDevice.Status != status)
            {
                _currentDevice.UpdateStatus(status, dbCtx);
            }

            _currentDevice.AddOrUpdateAttributes(iDevice.Attributes, dbCtx);
        }

        #region UI helpers

        void SetRegistrationStage()
        {
            // The loading image stays visible behind the stage view until Connect hides it.
            ImgDataLoadingProgress.Show();
            UpdateView();
        }

        /// <summary>
        /// Shows the stage the device is in: waiting for approval, or the start with Connect.
        /// </summary>
        void UpdateView()
        {
            HideAllViews();
            if (_currentDevice?.Status == DeviceStatus.PENDING)
                VPendingApprovalStage.Show();
            else
                VInitialstage.Show();
        }

        void LogErrorToConsole(Exception e, string message)
        {
            log.Error(e, message);
        }

        /// <summary>
        /// Reports the outcome of a step through the parent's toast; callable from any thread.
        /// </summary>
        void UpdateStatusbar(string status, bool success = true)
        {
            _sharedActions.DisplayToast(success ? ToastType.SUCCESS : ToastType.ERROR, status);
        }

        /// <summary>
        /// Hides every stage so the caller can then show a single one.
        /// </summary>
        void HideAllViews()
        {
            VInitialstage.Hide();
            VRegistrationStage.Hide();
            VRegistrationErrorStage.Hide();
            VPendingApprovalStage.Hide();
            VActivationStage.Hide();
            VActivationErrorStage.Hide();
            VSuccessStage.Hide();
        }
        #endregion

        #region Interface actions
        /// <summary>
        /// Also invoked from SetData and OnVerifyApprovalClicked. Only the view switches here run
        /// on the main thread. The IRP and database work runs on a thread-pool thread, and later UI
        /// changes are marshalled back with InvokeOnMainThread.
        /// </summary>
        [Action("OnConnectClicked:")]
        void OnConnectClicked(NSObject sender)
        {
            LockApp();

            ImgDataLoadingProgress.Hide();
            VInitialstage.Hide();

            // Pending or approved devices go straight to the activation view; the others show the
            // registration view first.
            if (_currentDevice.Status == DeviceStatus.PENDING || _currentDevice.Status == DeviceStatus.APPROVED)
                VActivationStage.Show();
            else
                VRegistrationStage.Show();

            ThreadPool.QueueUserWorkItem((obj) =>
            {
                try
                {
                    // A context for this background run; changes are committed with SaveChanges at
                    // the steps below.
                    var dbCtx = DatabaseExtensions.NewContext(App.ConnectionString);

                    var exists = false;

                    // The IRP connection is opened on demand and closed with Disconnect on the
                    // pending and success paths.
                    if (_sharedActions.IrpClient == null)
                        _sharedActions.OpenIRPConnection(false);

                    try
                    {
                        var iDevice = _sharedActions.IrpClient.GetNode();
                        if (iDevice != null)
                        {
                            // The node counts as this device only if id, serial number and MAC all
                            // match. Otherwise the remote node is unregistered and a new one
                            // registered, and exists stays false, so the device is registered
                            // again below.
                            if ((iDevice.Id == SystemInformation.Instance.VendorDeviceId) &&
                                (iDevice.SerialNumber == SystemInformation.Instance.SerialNumber) &&
                                (iDevice.MacId == SystemInformation.Instance.MacAddress))
                            {
                                exists = true;
                            }
                            else
                            {
                                _sharedActions.IrpClient.UnRegisterNode(iDevice.Id);
                                _sharedActions.IrpClient.RegisterNode();
                            }
                        }
                    }
                    catch (ObjectNotFoundException e)
                    {
                        // A missing node is not an error; the device will be registered as new.
                        log.Warn(e, "Device not found");
                        exists = false;
                    }
                    catch (Exception e)
                    {
                        // Any other lookup failure ends the run with an error on the registration
                        // view.
                        LogErrorToConsole(e, "Failed to request device details");
                        this.InvokeOnMainThread(() => TfRegistrationError.SetText(e.GetMsg(Resources.ErrGetNodeFailed)));
                        return;
                    }

                    // Inactive or pending devices, and devices whose node did not match, are sent
                    // to IRP: created when no node existed, updated otherwise.
                    if (_currentDevice.Status == DeviceStatus.INACTIVE ||
                        _currentDevice.Status == DeviceStatus.PENDING ||
                        !exists)
                    {
                        try
                        {
                            RegisterDevice(dbCtx, !exists);
                            dbCtx.SaveChanges();
                        }
                        catch (Exception e)
                        {
                            LogErrorToConsole(e, "Failed to register device");
                            this.InvokeOnMainThread(() => TfRegistrationError.SetText(e.GetMsg(Resources.ErrRegistrationFailed)));
                            return;
                        }
                    }

                    // A verify-approval request forces the approval check below even if the local
                    // status has moved on.
                    if (_verifyApproval)
                        _currentDevice.Status = DeviceStatus.PENDING;

                    if (_currentDevice.Status == DeviceStatus.PENDING)
                    {
                        // Approval comes from the node status in IRP; ALLOWED promotes the local
                        // status to approved.
                        var approveDevice = _sharedActions.IrpClient.GetNode();
                        if (approveDevice.Status == NodeStatus.ALLOWED)
                            _currentDevice.Status = DeviceStatus.APPROVED;
                    }

                    // Still pending: show the pending view, disconnect and stop. The user can
                    // check again with the verify-approval button.
                    if (_currentDevice.Status == DeviceStatus.PENDING)
                    {
                        this.InvokeOnMainThread(() =>
                        {
                            VRegistrationStage.Hide();
                            VPendingApprovalStage.Show();
                            _sharedActions.IrpClient.Disconnect();
                        });
                        UpdateStatusbar(Resources.ErrApprovalPending, false);
                        return;
                    }

                    if (_currentDevice.Status == DeviceStatus.APPROVED)
                        _currentDevice.Status = DeviceStatus.ACTIVE;

                    // Branches on the status string reported by IRP. Expired or revoked saves a
                    // new certificate into memory storage, and not installed or not activated
                    // triggers activation. An active certificate on an existing node refreshes the
                    // local device and puts its active certificate in the keychain. Other statuses
                    // fall through.
                    var cert = _sharedActions.IrpClient.GetCertificate(null, false);

                    if (cert.CertStatus == "Expired" || cert.CertStatus == "Revoked")
                    {
                        _requestCertStorage = new MemoryCertStorage(log);
                        _sharedActions.IrpClient.SaveCert(_requestCertStorage, Product.STRONG_DEVICE_AUTHENTICATION, null, false);
                    }
                    else if (cert.CertStatus == "NotInstalled" || cert.CertStatus == "NotActivated")
                    {
                        _sharedActions.IrpClient.ActivateCertificate();
                    }
                    else if (exists == true && (cert.CertStatus == "Active"))
                    {
                        var node = _sharedActions.IrpClient.GetNode();
                        UpdateDeviceTodb(dbCtx, node);
                        dbCtx.SaveChanges();

                        if (_currentDevice.ActiveCertificate != null)
                            AddCertToKeyChain(_currentDevice.ActiveCertificate.Certificate.GetX509Certificate2());
                    }

                    // Independently of the branch above, a new certificate is requested when the
                    // eligibility check says so.
                    if (IsEligibleToRequestCertificate(dbCtx))
                        _sharedActions.IrpClient.SaveCert(Product.STRONG_DEVICE_AUTHENTICATION);

                    // Success is reported from the background thread before the view switch.
                    UpdateStatusbar(status: Resources.LblOperationComplete);
                    this.InvokeOnMainThread(() =>
                    {
                        VActivationStage.Hide();
                        VSuccessStage.Show();
                    });
                    _sharedActions.IrpClient.Disconnect();
                }
                catch (Exception e)
                {
                    // Failures after the node lookup end here: they are logged, shown in the
                    // activation error field and reported through the toast.
                    LogErrorToConsole(e, "Activation error");
                    this.InvokeOnMainThread(() => TfActivationError.SetText(e.GetMsg(Resources.ErrActivationFailed)));
                    UpdateStatusbar(Resources.ErrActivationFailed);
                }
                finally
                {
                    // Disposes the memory storage only if one was created.
                    _requestCertStorage?.Dispose();
                }
            });
        }

        /// <summary>
        /// Devices still inactive or pending with no certificate go back to the product list, and
        /// the others go to the device detail view. Any open IRP connection is then closed.
        /// </summary>
        [Action("OnGoBackClicked:")]
        void OnGoBackClicked(NSObject sender)
        {
            UnlockApp();

            if ((_currentDevice.Status == DeviceStatus.INACTIVE ||
                 _currentDevice.Status == DeviceStatus.PENDING) &&
                _currentDevice.GetLatestCertificate() == null)
            {
                Navigate(ViewState.Products, null);
            }
            else
            {
                Navigate(ViewState.DeviceDetail, _currentDevice);
            }

            _sharedActions.IrpClient?.Disconnect();
        }

        [Action("OnSuccessDoneClicked:")]
        void OnSuccessDoneClicked(NSObject sender)
        {
            UnlockApp();
            // After success the app is unlocked and the detail view opens for this device.
            Navigate(ViewState.DeviceDetail, _currentDevice);
        }

        [Action("OnVerifyApprovalClicked:")]
        void OnVerifyApprovalClicked(NSObject sender)
        {
            // The flag makes the re-run connect flow query the node's approval status again.
            _verifyApproval = true;
            VPendingApprovalStage.Hide();
            OnConnectClicked(sender);
        }
        #endregion

        /// <summary>
        /// Disposes each connected outlet and clears its property, so a second call does nothing;
        /// outlets that were never connected are null and skipped.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (ImgDataLoadingProgress != null)
            {
                ImgDataLoadingProgress.Dispose();
                ImgDataLoadingProgress = null;
            }

            if (VActivationErrorStage != null)
            {
                VActivationErrorStage.Dispose();
                VActivationErrorStage = null;
            }

            if (VActivationStage != null)
            {
                VActivationStage.Dispose();
                VActivationStage = null;
            }

            if (VInitialstage != null)
            {
                VInitialstage.Dispose();
                VInitialstage = null;
            }

            if (VPendingApprovalStage != null)
            {
                VPendingApprovalStage.Dispose();
                VPendingApprovalStage = null;
            }

            if (VRegistrationErrorStage != null)
            {
                VRegistrationErrorStage.Dispose();
                VRegistrationErrorStage = null;
            }

            if (VRegistrationStage != null)
            {
                VRegistrationStage.Dispose();
                VRegistrationStage = null;
            }

            if (VSuccessStage != null)
            {
                VSuccessStage.Dispose();
                VSuccessStage = null;
            }

            if (TfActivationError != null)
            {
                TfActivationError.Dispose();
                TfActivationError = null;
            }

            if (TfRegistrationError != null)
            {
                TfRegistrationError.Dispose();
                TfRegistrationError = null;
            }
        }
    }
}
