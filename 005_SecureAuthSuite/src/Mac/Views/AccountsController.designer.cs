using Foundation;
namespace Secure.Auth.Suite.Mac.Views {
	[Register("AccountsController")]
	partial class AccountsController {
		[Outlet]
		AppKit.NSTableView AccountsTable { get; set; }

		void ReleaseDesignerOutlets() {
			if (AccountsTable != null) {
				AccountsTable.Dispose();
				AccountsTable = null;
			}
		}
	}
}
