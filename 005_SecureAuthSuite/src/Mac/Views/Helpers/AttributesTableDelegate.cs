/*
 * Creates a new attribute item controller for each row the table requests and returns its view. It
 * reads the shared Attributes list by row index, so the list must not change between the count and
 * these calls.
 */
using System;
using AppKit;
using Foundation;
using Secure.Auth.Suite.Mac.Views.ChildItemViews;

namespace Secure.Auth.Suite.Mac.Views.Helpers {
    public class AttributesTableDelegate : NSTableViewDelegate
    {
        private readonly AttributesDataSource dataSource;

        public AttributesTableDelegate (AttributesDataSource dataSource)
        {
            this.dataSource = dataSource;
        }

        [Export("tableView:viewForTableColumn:row:")]
		public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			return AttributeListItemController.NewInstance(dataSource.Attributes[Convert.ToInt32(row)]).View;
		}
	}
}
