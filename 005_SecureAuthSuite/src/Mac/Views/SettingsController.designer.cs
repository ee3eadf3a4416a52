using Foundation;

namespace Secure.Auth.Suite.Mac.Views
{
    [Register("SettingsController")]
    partial class SettingsController
    {
        [Outlet]
        AppKit.NSButton BtnBack { get; set; }

        [Outlet]
        AppKit.NSButton BtnSyncConfiguration { get; set; }

        [Outlet]
        AppKit.NSImageView ImgLoading { get; set; }

        [Outlet]
        AppKit.NSTextField TfAppVersion { get; set; }

        [Outlet]
        AppKit.NSTextField TfSupportEmail { get; set; }

        [Outlet]
        AppKit.NSTextField TfSupportMobile { get; set; }

        [Outlet]
        AppKit.NSTextField TfSupportName { get; set; }

        [Outlet]
        AppKit.NSTextField TfTermsPolicy { get; set; }

        [Outlet]
        AppKit.NSTextField TfUserId { get; set; }

        [Outlet]
        AppKit.NSTextField TfUserName { get; set; }

        [Action("OnBackClicked:")]
        partial void OnBackClicked(NSObject sender);

        [Action("OnLearnMoreClicked:")]
        partial void OnLearnMoreClicked(NSObject sender);

        [Action("OnQuitApplicationClicked:")]
        partial void OnQuitApplicationClicked(NSObject sender);

        [Action("OnSendLogsClicked:")]
        partial void OnSendLogsClicked(NSObject sender);

        [Action("OnSyncConfigurationclicked:")]
        partial void OnSyncConfigurationclicked(NSObject sender);

        void ReleaseDesignerOutlets()
        {
            if (BtnBack != null)
            {
                BtnBack.Dispose();
                BtnBack = null;
            }

            if (BtnSyncConfiguration != null)
            {
                BtnSyncConfiguration.Dispose();
                BtnSyncConfiguration = null;
            }

            if (ImgLoading != null)
            {
                ImgLoading.Dispose();
                ImgLoading = null;
            }

            if (TfAppVersion != null)
            {
                TfAppVersion.Dispose();
                TfAppVersion = null;
            }

            if (TfSupportEmail != null)
            {
                TfSupportEmail.Dispose();
                TfSupportEmail = null;
            }

            if (TfSupportMobile != null)
            {
                TfSupportMobile.Dispose();
                TfSupportMobile = null;
            }

            if (TfSupportName != null)
            {
                TfSupportName.Dispose();
                TfSupportName = null;
            }

            if (TfTermsPolicy != null)
            {
                TfTermsPolicy.Dispose();
                TfTermsPolicy = null;
            }

            if (TfUserId != null)
            {
                TfUserId.Dispose();
                TfUserId = null;
            }

            if (TfUserName != null)
            {
                TfUserName.Dispose();
                TfUserName = null;
            }
        }
    }
}
