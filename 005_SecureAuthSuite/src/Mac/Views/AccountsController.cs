using System;
using AppKit;
using Foundation;
using Secure.Auth.Suite.Mac.Classes;
using Securely.SDK;
namespace Secure.Auth.Suite.Mac.Views {
	public partial class AccountsController : BaseController {
		#region Custom Properties
		#endregion

		#region Constructors
		/// <summary>
		/// Looks up the "AccountsCtrl" scene in the Main storyboard; the "as" cast yields null if
		/// that scene's controller is not an AccountsController.
		/// </summary>
		public static new AccountsController NewInstance() {
			return NSStoryboard.FromName("Main", null).InstantiateControllerWithIdentifier(
				"AccountsCtrl") as AccountsController;
		}

		// Called when created from unmanaged code
		public AccountsController(IntPtr handle) : base(handle) {
		}
		#endregion

		#region Override Methods
		public override void ViewDidLoad() {
			base.ViewDidLoad();
		}

		/// <summary>
		/// Ignores whatever data it is given.
		/// </summary>
		public override void SetData(object data) {

		}
		#endregion
	}
}
