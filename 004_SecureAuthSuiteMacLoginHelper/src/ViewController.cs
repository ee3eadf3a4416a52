/*
 * A view controller with no behavior of its own: it is built from a native handle and passes view
 * loading and the represented object straight to NSViewController.
 */
using System;

using AppKit;
using Foundation;

namespace Secure.Auth.Suite.Mac.LoginHelper
{
    [Register("ViewController")]
    public class ViewController : NSViewController
    {
        public ViewController(IntPtr handle) : base(handle)
        {
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // Do any additional setup after loading the view.
        }

        public override NSObject RepresentedObject
        {
            get
            {
                return base.RepresentedObject;
            }
            set
            {
                base.RepresentedObject = value;
                // Update the view, if already loaded.
            }
        }

        /// <summary>
        /// Empty, since there are no outlets to release.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
        }
    }
}
