/*
 * Lists stored accounts in a table. The controller comes from the "Main" storyboard; when its view
 * loads, it copies every account from the database into a data source, builds a table delegate
 * over that same source and attaches both to the AccountsTable outlet before reloading.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using Secure.Auth.Suite.Mac.Classes;
using Securely.SDK;
using Secure.Auth.Suite.Mac.Data;
using Secure.Auth.Suite.Mac.Views.Helpers;
namespace Secure.Auth.Suite.Mac.Views {
	public partial class AccountsController : BaseController {
		#region Custom Properties
		AccountsDataSource _accountsSource;
		AccountsTableDelegate _accountsDelegate;
		#endregion

		#region Constructors
		public static new AccountsController NewInstance() {
			// The `as` cast yields null if that identifier produces a different controller type.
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
			using (var dbCtx = new AppDbContext()) {
				// ToList loads the rows before the using block disposes the context, so the table
				// never reads from a disposed context.
				_accountsSource = new AccountsDataSource { Accounts = dbCtx.Accounts.ToList() };
			}
			// The delegate shares the data source instance, so both see the same account list.
			_accountsDelegate = new AccountsTableDelegate(_accountsSource);
			AccountsTable.DataSource = _accountsSource;
			AccountsTable.Delegate = _accountsDelegate;
			AccountsTable.ReloadData();
		}

		public override void SetData(object data) {

		}
		#endregion
	}
}
