/*
 * Builds a fresh account item controller for each row the table asks for, and returns its view. It
 * indexes the data source's Accounts list by row, so that list must match the count the table was
 * given.
 */
using System;
using AppKit;
using Foundation;
using Secure.Auth.Suite.Mac.Views.ChildItemViews;

namespace Secure.Auth.Suite.Mac.Views.Helpers {
    public class AccountsTableDelegate : NSTableViewDelegate
    {
        private readonly AccountsDataSource  dataSource;

        public AccountsTableDelegate (AccountsDataSource dataSource)
        {
            this.dataSource = dataSource;
        }

        [Export("tableView:viewForTableColumn:row:")]
		public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			return AccountListItemController.NewInstance(dataSource.Accounts[Convert.ToInt32(row)]).View;
		}
	}
}
