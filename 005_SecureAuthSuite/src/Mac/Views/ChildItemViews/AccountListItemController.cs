/*
 * Controller for one account row in a table, loaded from the Main storyboard. NewInstance stores
 * the account before the view loads, and ViewDidLoad then shows its name and contact email. The
 * account must be set before View is first read, or ViewDidLoad has no data.
 */
using System;
using AppKit;
using Foundation;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mac.Extensions;

namespace Secure.Auth.Suite.Mac.Views.ChildItemViews {
    [Register("AccountListItemController")]
    public class AccountListItemController : NSViewController
    {
        private Account account;

		public static AccountListItemController NewInstance(Account account) {
			var instance = NSStoryboard.FromName("Main", null).InstantiateControllerWithIdentifier("AccountListItemCtrl") as AccountListItemController;
            instance.account = account;
            return instance;
		}

        /// <summary>
        /// Used by the runtime when the storyboard creates the native controller.
        /// </summary>
        public AccountListItemController(IntPtr handle) : base(handle)
        {
        }

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
            TfUserName.SetText(account.Name);
            TfUserId.SetText(account.ContactEmail);
        }

        [Outlet]
        private NSTextField TfUserId { get; set; }

        [Outlet]
        private NSTextField TfUserName { get; set; }

        /// <summary>
        /// Disposes each connected outlet and clears it, skipping any that are already null.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (TfUserName != null)
            {
                TfUserName.Dispose();
                TfUserName = null;
            }

            if (TfUserId != null)
            {
                TfUserId.Dispose();
                TfUserId = null;
            }
        }
	}
}
