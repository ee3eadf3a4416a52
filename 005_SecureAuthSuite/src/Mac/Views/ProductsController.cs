/*
 * An AppKit view controller that shows the signed-in account's name and id, plus a button, an
 * image and a status badge for each of three products. ViewDidLoad, and SetData once the view has
 * loaded, call LoadData. LoadData fills the account fields on the calling thread. It then opens an
 * AppDbContext on a thread-pool worker, lets CheckRenewalStatus move each active or expiring
 * session device to EXPIRING or EXPIRED from its latest certificate, and hands one SetStatus call
 * per device to RunOnUi. SetStatus hides all of a product's status boxes, sets its button and
 * image, then shows the single box matching the status.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using AppKit;
using Foundation;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mac.Data;
using Secure.Auth.Suite.Mac.Extensions;
using Secure.Auth.Suite.Mac.Models;

namespace Secure.Auth.Suite.Mac.Views
{
    /// <summary>
    /// Registers the class with the Objective-C runtime under this name, so a storyboard scene can
    /// name it as its custom class and have this managed type created for it.
    /// </summary>
    [Register ("ProductsController")]
    public class ProductsController : BaseController
    {
        #region Constructors

        /// <summary>
        /// Constructor the runtime uses when it wraps a native controller created from the
        /// storyboard; it only forwards the native handle to the base class.
        /// </summary>
        public ProductsController (IntPtr handle) : base (handle)
        {
        }

        #endregion

        #region Designer Outlets

        /// <summary>
        /// Each Outlet property is set from a storyboard connection when the view loads. Until then
        /// it is null, which is why SetData checks ViewLoaded before any outlet is touched.
        /// </summary>
        [Outlet]
        AppKit.NSButton BtnPasswordlessLogon { get; set; }

        [Outlet]
        AppKit.NSButton BtnSmartcardLogon { get; set; }

        [Outlet]
        AppKit.NSButton BtnStrongDeviceAuth { get; set; }

        /// <summary>
        /// The image next to each product button is swapped by SetStatus between a normal and a
        /// disabled picture.
        /// </summary>
        [Outlet]
        AppKit.NSImageView ImgPasswordlessLogon { get; set; }

        [Outlet]
        AppKit.NSImageView ImgSmartcardLogon { get; set; }

        [Outlet]
        AppKit.NSImageView ImgStrongDeviceAuth { get; set; }
        /// <summary>
        /// Filled with the session account's UserId by LoadData; the name field below takes
        /// Account.Name.
        /// </summary>
        [Outlet]
        AppKit.NSTextField TvActiveUserId { get; set; }

        [Outlet]
        AppKit.NSTextField TvActiveUserName { get; set; }

        /// <summary>
        /// Each product has nine status boxes, one per DeviceStatus value other than NONE.
        /// SetStatus keeps at most one of a product's nine visible at a time.
        /// </summary>
        [Outlet]
        AppKit.NSBox VStatusPasswordLessActive { get; set; }

        [Outlet]
        AppKit.NSBox VStatusPasswordLessApproved { get; set; }

        [Outlet]
        AppKit.NSBox VStatusPasswordLessBlocked { get; set; }

        [Outlet]
        AppKit.NSBox VStatusPasswordLessExpired { get; set; }

        [Outlet]
        AppKit.NSBox VStatusPasswordLessExpiring { get; set; }

        [Outlet]
        AppKit.NSBox VStatusPasswordLessInactive { get; set; }

        [Outlet]
        AppKit.NSBox VStatusPasswordLessPending { get; set; }

        [Outlet]
        AppKit.NSBox VStatusPasswordLessRejected { get; set; }

        [Outlet]
        AppKit.NSBox VStatusPasswordLessUnavailable { get; set; }

        [Outlet]
        AppKit.NSBox VStatusSmartCardActive { get; set; }

        [Outlet]
        AppKit.NSBox VStatusSmartCardApproved { get; set; }

        [Outlet]
        AppKit.NSBox VStatusSmartCardBlocked { get; set; }

        [Outlet]
        AppKit.NSBox VStatusSmartCardExpired { get; set; }

        [Outlet]
        AppKit.NSBox VStatusSmartCardExpiring { get; set; }

        [Outlet]
        AppKit.NSBox VStatusSmartCardInactive { get; set; }

        [Outlet]
        AppKit.NSBox VStatusSmartCardPending { get; set; }

        [Outlet]
        AppKit.NSBox VStatusSmartCardRejected { get; set; }

        [Outlet]
        AppKit.NSBox VStatusSmartCardUnavailable { get; set; }

        [Outlet]
        AppKit.NSBox VStatusStrongDeviceActive { get; set; }

        [Outlet]
        AppKit.NSBox VStatusStrongDeviceApproved { get; set; }

        [Outlet]
        AppKit.NSBox VStatusStrongDeviceBlocked { get; set; }

        [Outlet]
        AppKit.NSBox VStatusStrongDeviceExpired { get; set; }

        [Outlet]
        AppKit.NSBox VStatusStrongDeviceInactive { get; set; }

        [Outlet]
        AppKit.NSBox VStatusStrongDevicePending { get; set; }

        [Outlet]
        AppKit.NSBox VStatusStrongDeviceRejected { get; set; }

        [Outlet]
        AppKit.NSBox VStatusStrongDeviceUnavailable { get; set; }

        [Outlet]
        AppKit.NSBox VStatusStrongDeviceExpiring { get; set; }

        /// <summary>
        /// Disposes each connected outlet's managed wrapper and sets the property to null. The null
        /// checks skip outlets that were never connected, and a second call finds everything null
        /// and does nothing.
        /// </summary>
        void ReleaseDesignerOutlets ()
        {
            if (BtnPasswordlessLogon != null) {
                BtnPasswordlessLogon.Dispose ();
                BtnPasswordlessLogon = null;
            }

            if (BtnSmartcardLogon != null) {
                BtnSmartcardLogon.Dispose ();
                BtnSmartcardLogon = null;
            }

            if (BtnStrongDeviceAuth != null) {
                BtnStrongDeviceAuth.Dispose ();
                BtnStrongDeviceAuth = null;
            }

            if (ImgPasswordlessLogon != null) {
                ImgPasswordlessLogon.Dispose ();
                ImgPasswordlessLogon = null;
            }

            if (ImgSmartcardLogon != null) {
                ImgSmartcardLogon.Dispose ();
                ImgSmartcardLogon = null;
            }

            if (ImgStrongDeviceAuth != null) {
                ImgStrongDeviceAuth.Dispose ();
                ImgStrongDeviceAuth = null;
            }

            if (TvActiveUserId != null) {
                TvActiveUserId.Dispose ();
                TvActiveUserId = null;
            }

            if (TvActiveUserName != null) {
                TvActiveUserName.Dispose ();
                TvActiveUserName = null;
            }

            if (VStatusPasswordLessActive != null) {
                VStatusPasswordLessActive.Dispose ();
                VStatusPasswordLessActive = null;
            }

            if (VStatusPasswordLessApproved != null) {
                VStatusPasswordLessApproved.Dispose ();
                VStatusPasswordLessApproved = null;
            }

            if (VStatusPasswordLessBlocked != null) {
                VStatusPasswordLessBlocked.Dispose ();
                VStatusPasswordLessBlocked = null;
            }

            if (VStatusPasswordLessExpired != null) {
                VStatusPasswordLessExpired.Dispose ();
                VStatusPasswordLessExpired = null;
            }

            if (VStatusPasswordLessInactive != null) {
                VStatusPasswordLessInactive.Dispose ();
                VStatusPasswordLessInactive = null;
            }

            if (VStatusPasswordLessPending != null) {
                VStatusPasswordLessPending.Dispose ();
                VStatusPasswordLessPending = null;
            }

            if (VStatusPasswordLessRejected != null) {
                VStatusPasswordLessRejected.Dispose ();
                VStatusPasswordLessRejected = null;
            }

            if (VStatusPasswordLessUnavailable != null) {
                VStatusPasswordLessUnavailable.Dispose ();
                VStatusPasswordLessUnavailable = null;
            }

            if (VStatusSmartCardActive != null) {
                VStatusSmartCardActive.Dispose ();
                VStatusSmartCardActive = null;
            }

            if (VStatusSmartCardApproved != null) {
                VStatusSmartCardApproved.Dispose ();
                VStatusSmartCardApproved = null;
            }

            if (VStatusSmartCardBlocked != null) {
                VStatusSmartCardBlocked.Dispose ();
                VStatusSmartCardBlocked = null;
            }

            if (VStatusSmartCardExpired != null) {
                VStatusSmartCardExpired.Dispose ();
                VStatusSmartCardExpired = null;
            }

            if (VStatusSmartCardInactive != null) {
                VStatusSmartCardInactive.Dispose ();
                VStatusSmartCardInactive = null;
            }

            if (VStatusSmartCardPending != null) {
                VStatusSmartCardPending.Dispose ();
                VStatusSmartCardPending = null;
            }

            if (VStatusSmartCardRejected != null) {
                VStatusSmartCardRejected.Dispose ();
                VStatusSmartCardRejected = null;
            }

            if (VStatusSmartCardUnavailable != null) {
                VStatusSmartCardUnavailable.Dispose ();
                VStatusSmartCardUnavailable = null;
            }

            if (VStatusStrongDeviceActive != null) {
                VStatusStrongDeviceActive.Dispose ();
                VStatusStrongDeviceActive = null;
            }

            if (VStatusStrongDeviceApproved != null) {
                VStatusStrongDeviceApproved.Dispose ();
                VStatusStrongDeviceApproved = null;
            }

            if (VStatusStrongDeviceBlocked != null) {
                VStatusStrongDeviceBlocked.Dispose ();
                VStatusStrongDeviceBlocked = null;
            }

            if (VStatusStrongDeviceExpired != null) {
                VStatusStrongDeviceExpired.Dispose ();
                VStatusStrongDeviceExpired = null;
            }

            if (VStatusStrongDeviceInactive != null) {
                VStatusStrongDeviceInactive.Dispose ();
                VStatusStrongDeviceInactive = null;
            }

            if (VStatusStrongDevicePending != null) {
                VStatusStrongDevicePending.Dispose ();
                VStatusStrongDevicePending = null;
            }

            if (VStatusStrongDeviceRejected != null) {
                VStatusStrongDeviceRejected.Dispose ();
                VStatusStrongDeviceRejected = null;
            }

            if (VStatusStrongDeviceUnavailable != null) {
                VStatusStrongDeviceUnavailable.Dispose ();
                VStatusStrongDeviceUnavailable = null;
            }

            if (VStatusStrongDeviceExpiring != null) {
                VStatusStrongDeviceExpiring.Dispose ();
                VStatusStrongDeviceExpiring = null;
            }

            if (VStatusPasswordLessExpiring != null) {
                VStatusPasswordLessExpiring.Dispose ();
                VStatusPasswordLessExpiring = null;
            }

            if (VStatusSmartCardExpiring != null) {
                VStatusSmartCardExpiring.Dispose ();
                VStatusSmartCardExpiring = null;
            }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Builds a new instance from the "Main" storyboard scene with identifier "ProductsCtrl".
        /// The `as` cast returns null rather than throwing if that scene's controller is some other
        /// class.
        /// </summary>
        public static ProductsController NewInstance ()
        {
            return NSStoryboard.FromName ("Main", null).InstantiateControllerWithIdentifier ("ProductsCtrl") as ProductsController;
        }

        #endregion

        #region User Interface Actions

        /// <summary>
        /// Opens the settings view and passes no data with it.
        /// </summary>
        [Action ("OnOpenSettingsClicked:")]
        void OnOpenSettingsClicked (NSObject sender)
        {
            Navigate (ViewState.Settings, null);
        }

        /// <summary>
        /// Picks the next view from the status of the strong-device-authentication device.
        /// </summary>
        [Action ("OnOpenStrongDeviceAuthenticationClicked:")]
        void OnOpenStrongDeviceAuthenticationClicked (NSObject sender)
        {
            // Assumes the session user holds a device for this product, because its Status is read
            // with no null check.
            SessionDevice sessionDevice = _sharedActions.SessionUser.GetDevice (Product.STRONG_DEVICE_AUTHENTICATION);

            // Only INACTIVE goes to registration. Every other status, including PENDING, BLOCKED
            // or EXPIRING, opens the detail view for the same device. For EXPIRED and NONE,
            // SetStatus has already disabled this button.
            if (sessionDevice.Status == DeviceStatus.INACTIVE)
            {
                Navigate (ViewState.DeviceRegistration, sessionDevice);
                return;
            }

            Navigate (ViewState.DeviceDetail, sessionDevice);
        }

        #endregion

        #region View life cycle

        /// <summary>
        /// The base call runs first so the outlets are connected before LoadData writes into the
        /// text fields and status boxes.
        /// </summary>
        public override void ViewDidLoad ()
        {
            base.ViewDidLoad ();
            this.LoadData ();
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// The data argument is ignored; every call just reloads from the shared session. Before
        /// the view has loaded the outlets are still null, so nothing happens here, and ViewDidLoad
        /// does the first load later.
        /// </summary>
        public override void SetData (object data)
        {
            if (ViewLoaded)
            {
                LoadData ();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reloads the account labels and every product badge from the session user. It can be
        /// called several times; each call repeats the full hide-then-show cycle for each device.
        /// </summary>
        private void LoadData ()
        {
            // These two labels are set on the caller's thread, which is the UI thread for both
            // ViewDidLoad and an action-driven SetData.
            TvActiveUserName.SetText (_sharedActions.SessionUser.Account.Name);
            TvActiveUserId.SetText (_sharedActions.SessionUser.Account.UserId);

            // The database work and certificate checks run on a thread-pool thread, so the view
            // stays responsive while statuses are checked and updated.
            ThreadPool.QueueUserWorkItem (delegate
            {
                // One context is shared by all devices in the loop and disposed after the last
                // one. The true argument is passed as given.
                using (AppDbContext dbCtx = new AppDbContext (true))
                {
                    // A null device list is treated as empty, so no badge is updated and the boxes
                    // keep whatever state the storyboard or an earlier load left.
                    foreach (SessionDevice sessionDevice in _sharedActions.SessionUser.Devices ?? new List<SessionDevice> ())
                    {
                        // The renewal check runs before the UI update is queued, so a device that
                        // has just crossed into EXPIRING or EXPIRED shows its new badge in the
                        // same pass.
                        CheckRenewalStatus (dbCtx, sessionDevice);

                        // AppKit views must be changed on the main thread, so the update goes
                        // through RunOnUi rather than touching outlets from the worker. Since C# 5
                        // each foreach iteration has its own sessionDevice, so each queued lambda
                        // sees its own device and not the last one.
                        RunOnUi (() =>
                        {
                            SetStatus (sessionDevice.Device.Product, sessionDevice.Status);
                        });
                    }
                }
            });
        }
        /// <summary>
        /// Changes only devices that are ACTIVE or EXPIRING, and only toward EXPIRING or EXPIRED. A
        /// device with no certificate, or with time left beyond the threshold, keeps its status. An
        /// EXPIRING device is never moved back to ACTIVE here.
        /// </summary>
        private void CheckRenewalStatus (AppDbContext dbCtx, SessionDevice device)
        {
            if (device.Status != DeviceStatus.ACTIVE && device.Status != DeviceStatus.EXPIRING)
            {
                return;
            }

            // A null result means no certificate to judge by, so the status is left as it is.
            SessionCertificate certificate = device.GetLatestCertificate ();

            if (certificate != null)
            {
                Profile profile = certificate.Profile;
                // TimeSpan.Days truncates toward zero. A certificate ending in 2.9 days gives 2.
                // One ending in 0.5 days gives 0 and so counts as expired, and one that ended half
                // a day ago also gives 0.
                int daysLeft = (certificate.Certificate.ValidTo - DateTime.UtcNow).Days;

                // Expiry is checked before the renewal threshold, so a certificate with 0 or fewer
                // whole days left becomes EXPIRED even if the threshold is larger.
                if (daysLeft <= 0)
                {
                    // The new status is applied through the context opened in LoadData. Returning
                    // here skips the threshold check.
                    device.UpdateStatus (DeviceStatus.EXPIRED, dbCtx);
                    return;
                }

                // The threshold is inclusive. With a RenewalThreshold of 30, 30 or 12 days left
                // gives EXPIRING, while 31 or 45 days leaves the device as it is. An EXPIRING
                // device that is still in range is set to EXPIRING again.
                if (daysLeft <= profile.RenewalThreshold)
                {
                    device.UpdateStatus (DeviceStatus.EXPIRING, dbCtx);
                    return;
                }
            }
        }

        /// <summary>
        /// Handles three products; any other product value returns without changing the view. The
        /// three branches follow the same steps in the same order, each with its own outlets and
        /// image names.
        /// </summary>
        private void SetStatus (Product product, DeviceStatus status)
        {
            if (product == Product.STRONG_DEVICE_AUTHENTICATION)
            {
                // All nine boxes are hidden first, so the box for a previous status disappears
                // when the status changes. Without this, a reload could leave two badges showing
                // for one product.
                VStatusStrongDeviceInactive.Hide ();
                VStatusStrongDeviceActive.Hide ();
                VStatusStrongDevicePending.Hide ();
                VStatusStrongDeviceExpiring.Hide ();
                VStatusStrongDeviceApproved.Hide ();
                VStatusStrongDeviceExpired.Hide ();
                VStatusStrongDeviceBlocked.Hide ();
                VStatusStrongDeviceRejected.Hide ();
                VStatusStrongDeviceUnavailable.Hide ();

                // EXPIRED and NONE disable the product button and switch to the disabled image;
                // every other status, including BLOCKED and REJECTED, enables it.
                if (status == DeviceStatus.EXPIRED || status == DeviceStatus.NONE)
                {
                    BtnStrongDeviceAuth.Disable ();
                    ImgStrongDeviceAuth.Image = NSImage.ImageNamed ("StrongDeviceAuthDisabledImg");
                }
                else
                {
                    BtnStrongDeviceAuth.Enable ();
                    ImgStrongDeviceAuth.Image = NSImage.ImageNamed ("StrongDeviceAuthImg");
                }

                // NONE and any unlisted status fall to the default case, which leaves all nine
                // boxes hidden with the button disabled for NONE.
                switch (status)
                {
                    case DeviceStatus.INACTIVE:
                        VStatusStrongDeviceInactive.Show ();
                        break;
                    case DeviceStatus.ACTIVE:
                        VStatusStrongDeviceActive.Show ();
                        break;
                    case DeviceStatus.PENDING:
                        VStatusStrongDevicePending.Show ();
                        break;
                    case DeviceStatus.APPROVED:
                        VStatusStrongDeviceApproved.Show ();
                        break;
                    case DeviceStatus.EXPIRING:
                        VStatusStrongDeviceExpiring.Show ();
                        break;
                    case DeviceStatus.EXPIRED:
                        VStatusStrongDeviceExpired.Show ();
                        break;
                    case DeviceStatus.BLOCKED:
                        VStatusStrongDeviceBlocked.Show ();
                        break;
                    case DeviceStatus.REJECTED:
                        VStatusStrongDeviceRejected.Show ();
                        break;
                    case DeviceStatus.UNAVAILABLE:
                        VStatusStrongDeviceUnavailable.Show ();
                        break;
                    default:
                        break;
                }
                // The product branches are exclusive, so returning here ends the update for this
                // device.
                return;
            }

            // Same steps for the passwordless logon product: hide its nine boxes, set its button
            // and image, then show the matching box.
            if (product == Product.PASSWORDLESS_WORKSTATION_LOGON)
            {
                VStatusPasswordLessInactive.Hide ();
                VStatusPasswordLessActive.Hide ();
                VStatusPasswordLessPending.Hide ();
                VStatusPasswordLessExpiring.Hide ();
                VStatusPasswordLessApproved.Hide ();
                VStatusPasswordLessExpired.Hide ();
                VStatusPasswordLessBlocked.Hide ();
                VStatusPasswordLessRejected.Hide ();
                VStatusPasswordLessUnavailable.Hide ();

                // As for strong device authentication, only EXPIRED and NONE disable the
                // passwordless button.
                if (status == DeviceStatus.EXPIRED || status == DeviceStatus.NONE)
                {
                    BtnPasswordlessLogon.Disable ();
                    ImgPasswordlessLogon.Image = NSImage.ImageNamed ("PasswordlessLogonDisabledImg");
                }
                else
                {
                    BtnPasswordlessLogon.Enable ();
                    ImgPasswordlessLogon.Image = NSImage.ImageNamed ("PasswordlessLogonImg");
                }

                // Maps each status to its passwordless box; NONE leaves every box hidden.
                switch (status)
                {
                    case DeviceStatus.INACTIVE:
                        VStatusPasswordLessInactive.Show ();
                        break;
                    case DeviceStatus.ACTIVE:
                        VStatusPasswordLessActive.Show ();
                        break;
                    case DeviceStatus.PENDING:
                        VStatusPasswordLessPending.Show ();
                        break;
                    case DeviceStatus.APPROVED:
                        VStatusPasswordLessApproved.Show ();
                        break;
                    case DeviceStatus.EXPIRING:
                        VStatusPasswordLessExpiring.Show ();
                        break;
                    case DeviceStatus.EXPIRED:
                        VStatusPasswordLessExpired.Show ();
                        break;
                    case DeviceStatus.BLOCKED:
                        VStatusPasswordLessBlocked.Show ();
                        break;
                    case DeviceStatus.REJECTED:
                        VStatusPasswordLessRejected.Show ();
                        break;
                    case DeviceStatus.UNAVAILABLE:
                        VStatusPasswordLessUnavailable.Show ();
                        break;
                    default:
                        break;
                }
                return;
            }

            // Same steps for the smartcard logon product, using the SmartCard boxes and the
            // Smartcard button and images.
            if (product == Product.SMARTCARD_LOGON)
            {
                VStatusSmartCardInactive.Hide ();
                VStatusSmartCardActive.Hide ();
                VStatusSmartCardPending.Hide ();
                VStatusSmartCardExpiring.Hide ();
                VStatusSmartCardApproved.Hide ();
                VStatusSmartCardExpired.Hide ();
                VStatusSmartCardBlocked.Hide ();
                VStatusSmartCardRejected.Hide ();
                VStatusSmartCardUnavailable.Hide ();

                // EXPIRED or NONE disables the smartcard button and shows its disabled image.
                if (status == DeviceStatus.EXPIRED || status == DeviceStatus.NONE)
                {
                    BtnSmartcardLogon.Disable ();
                    ImgSmartcardLogon.Image = NSImage.ImageNamed ("SmartcardLogonDisabledImg");
                }
                else
                {
                    BtnSmartcardLogon.Enable ();
                    ImgSmartcardLogon.Image = NSImage.ImageNamed ("SmartcardLogonImg");
                }

                // Shows the one smartcard box for the status; NONE or any unlisted value leaves
                // all nine hidden.
                switch (status)
                {
                    case DeviceStatus.INACTIVE:
                        VStatusSmartCardInactive.Show ();
                        break;
                    case DeviceStatus.ACTIVE:
                        VStatusSmartCardActive.Show ();
                        break;
                    case DeviceStatus.PENDING:
                        VStatusSmartCardPending.Show ();
                        break;
                    case DeviceStatus.APPROVED:
                        VStatusSmartCardApproved.Show ();
                        break;
                    case DeviceStatus.EXPIRING:
                        VStatusSmartCardExpiring.Show ();
                        break;
                    case DeviceStatus.EXPIRED:
                        VStatusSmartCardExpired.Show ();
                        break;
                    case DeviceStatus.BLOCKED:
                        VStatusSmartCardBlocked.Show ();
                        break;
                    case DeviceStatus.REJECTED:
                        VStatusSmartCardRejected.Show ();
                        break;
                    case DeviceStatus.UNAVAILABLE:
                        VStatusSmartCardUnavailable.Show ();
                        break;
                    default:
                        break;
                }
                return;
            }
        }

        #endregion
    }
}
