/*
 * Supplies the row count for the attribute table from the public Attributes list, giving zero
 * while the list is null.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;
using Secure.Auth.Suite.Common.Models.Data;
using Attribute = Secure.Auth.Suite.Common.Models.Data.Attribute;

namespace Secure.Auth.Suite.Mac.Views.Helpers {
    public class AttributesDataSource : NSTableViewDataSource
    {
        public List<Attribute> Attributes;

        public AttributesDataSource() : base() { }

        [Export("numberOfRowsInTableView:")]
		public override nint GetRowCount(NSTableView tableView)
		{
            return Attributes?.Count ?? 0;
		}
	}
}
