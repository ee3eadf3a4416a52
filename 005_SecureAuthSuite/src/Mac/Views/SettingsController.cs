/*
 * Shows the signed-in account's name, id and support contacts, the app version and a terms-policy
 * link, and handles going back, quitting, emailing logs and syncing the configuration. Details
 * come from _sharedActions.SessionUser, which BaseController.ViewDidLoad sets, so LoadDetails
 * depends on that base call having run. A sync disables the buttons, shows the spinner and locks
 * the app, then runs on a thread-pool worker. The worker syncs, disconnects IrpClient, shows a
 * toast, reloads the details on the UI thread and unlocks the app. SetData with a Client starts a
 * sync with a null sender, which skips the connection check.
 */
using System;
using System.Text;
using System.Threading;

using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Mac.Extensions;
using Secure.Auth.Suite.Mac.Models;
using Secure.Auth.Suite.Mac.Utilities;

using AppKit;

using Foundation;

using IRP;

using Xamarin.Essentials;

namespace Secure.Auth.Suite.Mac.Views
{
    public partial class SettingsController : BaseController, INSSharingServiceDelegate
    {
        /// <summary>
        /// Set once in ViewDidLoad and reused in the log email subject.
        /// </summary>
        private string _appVersion;


        public static SettingsController NewInstance()
        {
            return NSStoryboard.FromName("Main", null).InstantiateControllerWithIdentifier("SettingsCtrl") as SettingsController;
        }

        #region Page Lifecycle

        public SettingsController(IntPtr handle) : base(handle)
        {
        }

        public override void ViewDidLoad()
        {
            // Must run first because it sets _sharedActions, which LoadDetails reads.
            base.ViewDidLoad();

            this.TfSupportEmail.AllowsEditingTextAttributes = true;
            this.TfSupportEmail.Selectable = true;

            this.SetVersion();
            this.SetTermsPolicyLink();
            this.LoadDetails();
        }

        public override void SetData(object data)
        {
            // A null sender makes the sync worker skip VerifyIrpConnection.
            if (data is Client)
            {
                this.OnSyncConfigurationclicked(null);
                return;
            }

            // Outlets are only connected after the view loads, and ViewDidLoad calls LoadDetails
            // itself.
            if (this.ViewLoaded)
            {
                this.LoadDetails();
            }
        }

        #endregion


        #region Utilities

        private void SetVersion()
        {
            var version = NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleShortVersionString");
            var build = NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleVersion");
            // For example, version 2.1 with build 45 gives "v2.1(45)".
            _appVersion = $"v{version}({build})";
            TfAppVersion.SetText(_appVersion);
        }

        private void SetTermsPolicyLink()
        {
            this.TfTermsPolicy.AllowsEditingTextAttributes = true;
            this.TfTermsPolicy.Selectable = true;

            var keyword = Resources.TermsPolicyLinkKeyword;
            var val = this.TfTermsPolicy.StringValue;
            // idx is the length of the text before the first keyword. For example, "Read our
            // Privacy Policy" with keyword "Privacy Policy" gives idx 9 and link range (9, 14).
            var idx = val.Split(keyword)[0].Length;
            var link = NSUrl.FromString("https://lormetia.example/privacy-policy/");

            var convertedString = new NSMutableAttributedString(val);
            convertedString.BeginEditing();
            convertedString.AddAttribute(NSStringAttributeKey.Link, link, new NSRange(idx, keyword.Length));
            // The whole text is coloured first and the keyword range recoloured next, so the link
            // colour overrides the base colour only on the keyword.
            convertedString.AddAttribute(NSStringAttributeKey.ForegroundColor, NSColor.Text, new NSRange(0, val.Length));
            convertedString.AddAttribute(NSStringAttributeKey.ForegroundColor, NSColor.LinkColor, new NSRange(idx, keyword.Length));
            // Without a font attribute the attributed value would not keep the field's point size.
            convertedString.AddAttribute(NSStringAttributeKey.Font, NSFont.SystemFontOfSize(TfTermsPolicy.Font.PointSize), new NSRange(0, val.Length));
            convertedString.EndEditing();
            this.TfTermsPolicy.AttributedStringValue = convertedString;
        }


        private void LoadDetails()
        {
            TfUserName.SetText(this._sharedActions.SessionUser.Account.Name);
            TfUserId.SetText(this._sharedActions.SessionUser.Account.UserId);
            TfSupportName.SetSafeText(this._sharedActions.SessionUser.Account.ContactName);
            TfSupportEmail.SetSafeText(this._sharedActions.SessionUser.Account.ContactEmail);
            TfSupportMobile.SetSafeText(this._sharedActions.SessionUser.Account.ContactPhone);

            BtnBack.Enable();
            BtnSyncConfiguration.Enable();
            ImgLoading.Hide();

            // Set label text values with link
            var email = _sharedActions.SessionUser.Account.ContactEmail;
            // A mailto link is built only for a non-empty email; otherwise plain text is set.
            if (email.IsNotNullNorEmpty())
            {
                var link = NSUrl.FromString("mailto:" + email);

                var convertedString = new NSMutableAttributedString(email);
                var keys = new NSString[] { NSStringAttributeKey.Link, NSStringAttributeKey.Font };
                var vals = new NSObject[] { link, NSFont.SystemFontOfSize(TfSupportEmail.Font.PointSize) };
                var dictionary = new NSDictionary<NSString, NSObject>(keys, vals);
                // SetAttributes replaces any existing attributes on the range with just the link
                // and font.
                convertedString.SetAttributes(dictionary, new NSRange(0, email.Length));

                this.TfSupportEmail.AttributedStringValue = convertedString;
            }
            else
            {
                TfSupportEmail.SetSafeText(this._sharedActions.SessionUser.Account.ContactEmail);
            }
        }

        private void SyncUserConfiguration()
        {
            // SyncUserConfiguration fills info by ref. Null or empty means success; any other
            // value is the error detail shown in the toast.
            string info = null;
            this._sharedActions.SyncUserConfiguration(ref info);
            // Disconnects whether the sync succeeded or failed.
            this._sharedActions.IrpClient.Disconnect();

            if (info.IsNullOrEmpty())
                _sharedActions.DisplayToast(ToastType.SUCCESS, Resources.AccountSyncSuccess);
            else
                _sharedActions.DisplayToast(ToastType.ERROR, Resources.ErrAccountSync, info);

            // This runs on the worker thread, so LoadDetails is sent to the UI thread. LoadDetails
            // also re-enables the buttons and hides the spinner.
            RunOnUi(this.LoadDetails);
        }

        private void SendSystemLogs()
        {
            log.Info("Sending application logs...");
            try
            {
                // For example, "SAS v2.1(45) - device_log".
                string subject = $"SAS {_appVersion} - device_log";

                var logs = new StringBuilder();
                // Add system infomation
                logs.Append($"{Resources.SystemInformation}:\n");
                logs.Append($"{Resources.EmailDeviceName}: {SystemInformation.Instance.DeviceName}\n");
                logs.Append($"{Resources.EmailModelName}: {SystemInformation.Instance.ModelName}\n");
                logs.Append($"{Resources.EmailOSName}: {SystemInformation.Instance.OSVersion}\n");
                logs.Append($"{Resources.EmailProcessorDetails}: {SystemInformation.Instance.ProcessorDetails}\n");
                logs.Append($"{Resources.EmailStorageSize}: {SystemInformation.Instance.StorageSize}\n");

                var infoString = new NSString(logs.ToString());
                // The log file is attached as a file URL next to the system information text.
                var logfile = NSUrl.FromFilename(FileSystemExtensions.GetLogFilePath());
                var items = new NSObject[] { infoString, logfile };
                var sharingService = NSSharingService.GetSharingService(NSSharingServiceName.ComposeEmail);
                sharingService.Recipients = new NSString[] { new NSString(_sharedActions.SessionUser.Account.ContactEmail) };
                sharingService.Subject = subject;
                sharingService.Delegate = this;

                // When no mail handler accepts the items, a sheet alert is shown on the main
                // window.
                if (sharingService.CanPerformWithItems(items))
                {
                    sharingService.PerformWithItems(items);
                }
                else
                {
                    SettingsController.log.Error("Cannot send log email: No mail application found");

                    var alert = new NSAlert
                    {
                        MessageText = Resources.ErrSendLogsErrorTitle,
                        InformativeText = Resources.ErrSendLogsErrorMsg
                    };

                    alert.RunSheetModal(AppDelegate.INSTANCE.GetWindow());
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the user sees no message.
                SettingsController.log.Error(ex, "Unable to send application logs");
            }
        }

        #endregion


        #region Control Actions

        partial void OnBackClicked(NSObject sender)
        {
            Navigate(ViewState.Products);
        }

        partial void OnQuitApplicationClicked(NSObject sender)
        {
            AppDelegate.INSTANCE.QuitApplication(true);
        }

        partial void OnSendLogsClicked(NSObject sender)
        {
            this.SendSystemLogs();
        }

        partial void OnSyncConfigurationclicked(NSObject sender)
        {
            // These controls are re-enabled by LoadDetails once a sync finishes.
            BtnBack.Disable();
            BtnSyncConfiguration.Disable();
            ImgLoading.Show();
            LockApp();

            ThreadPool.QueueUserWorkItem(_ =>
            {
                // A non-null sender means a button click, which must pass the connection check. On
                // failure, the app is unlocked and navigates to Authentication with
                // ViewState.Settings as the data.
                if (sender != null && !_sharedActions.VerifyIrpConnection())
                {
                    UnlockApp();
                    Navigate(ViewState.Authentication, ViewState.Settings);
                    return;
                }

                this.SyncUserConfiguration();
                UnlockApp();
            });
        }

        partial void OnLearnMoreClicked(NSObject sender)
        {
            Launcher.OpenAsync(new Uri("https://lormetia.example/products/secureauthsuite/"));
        }

        #endregion
    }
}
