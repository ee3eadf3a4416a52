/*
 * Tells the table how many account rows exist, reporting zero while Accounts is null.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;
using Secure.Auth.Suite.Common.Models.Data;

namespace Secure.Auth.Suite.Mac.Views.Helpers {
    public class AccountsDataSource : NSTableViewDataSource
    {
        public List<Account> Accounts;

        public AccountsDataSource() : base() { }

        [Export("numberOfRowsInTableView:")]
		public override nint GetRowCount(NSTableView tableView)
		{
            return Accounts?.Count ?? 0;
		}
	}
}
