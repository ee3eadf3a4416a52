/*
 * Controller for one attribute row in a table, instantiated from the Main storyboard. NewInstance
 * stores the attribute first, and ViewDidLoad fills the name and value fields from it. Reading
 * View before NewInstance has set the attribute would leave ViewDidLoad without data. Null or
 * empty name or value shows as an empty field.
 */
using System;
using AppKit;
using Foundation;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mac.Extensions;
using Attribute = Secure.Auth.Suite.Common.Models.Data.Attribute;

namespace Secure.Auth.Suite.Mac.Views.ChildItemViews {
    [Register("AttributeListItemController")]
    public class AttributeListItemController : NSViewController
    {
        private Attribute attribute;

		public static AttributeListItemController NewInstance(Attribute attribute) {
			var instance = NSStoryboard.FromName("Main", null).InstantiateControllerWithIdentifier("AttributeListItemCtrl") as AttributeListItemController;
            instance.attribute = attribute;
            return instance;
		}

        /// <summary>
        /// Used by the runtime when the storyboard creates the native controller.
        /// </summary>
        public AttributeListItemController(IntPtr handle) : base(handle)
        {
        }

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
            TfAttributeName.SetText(attribute.Name);
            TfAttributeValue.SetText(attribute.Value);
        }

        [Outlet]
        private NSTextField TfAttributeName { get; set; }

        [Outlet]
        private NSTextField TfAttributeValue { get; set; }

        /// <summary>
        /// Disposes each connected outlet and clears it, skipping null ones.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (TfAttributeName != null)
            {
                TfAttributeName.Dispose();
                TfAttributeName = null;
            }

            if (TfAttributeValue != null)
            {
                TfAttributeValue.Dispose();
                TfAttributeValue = null;
            }
        }
	}
}
