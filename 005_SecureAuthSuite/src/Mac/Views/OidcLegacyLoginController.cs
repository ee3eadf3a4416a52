using Foundation;

using System;

// Disable class is not CLS-compliant warning
#pragma warning disable CS3003

namespace Secure.Auth.Suite.Mac.Views
{
    [Register(nameof(OidcLegacyLoginController))]
    public class OidcLegacyLoginController : AppKit.NSWindowController
    {
        /// <summary>
        /// Returns null if the storyboard entry is not an OidcLegacyLoginController, because of the
        /// "as" cast.
        /// </summary>
        public static OidcLegacyLoginController NewInstance()
        {
            return AppKit.NSStoryboard.FromName("Main", null).InstantiateControllerWithIdentifier("OidcLegacyLoginCtrl") as OidcLegacyLoginController;
        }

        #region Page Lifecycle

        // Called when created from unmanaged code
        public OidcLegacyLoginController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public OidcLegacyLoginController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public OidcLegacyLoginController() : base("OidcLegacyLoginCtrl")
        {
        }

        // Shared initialization code
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }
        #endregion
    }
}
