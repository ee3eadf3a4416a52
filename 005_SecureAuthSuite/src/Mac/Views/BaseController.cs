/*
 * Base class for view controllers that runs UI work on the main thread and reaches app-wide state
 * through the application delegate. ViewDidLoad takes the parent controller as the shared-actions
 * object. LockApp, UnlockApp and Navigate each queue their delegate calls through RunOnUi, so they
 * can be called from background threads. Subclasses must implement SetData to accept a data
 * object.
 */
using AppKit;

using Foundation;

using NLog;

using Secure.Auth.Suite.Mac.Models;

using System;

namespace Secure.Auth.Suite.Mac.Views
{
    public abstract class BaseController : NSViewController
    {
        /// <summary>
        /// Null until ViewDidLoad runs under a parent controller.
        /// </summary>
        internal ISharedActions _sharedActions;

        internal static readonly Logger log = LogManager.GetCurrentClassLogger();

        public BaseController(IntPtr handle) : base(handle)
        {
        }

        public abstract void SetData(object data);


        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            if (this.ParentViewController != null)
            {
                // The as-cast yields null if the parent is not a ParentViewController.
                _sharedActions = this.ParentViewController as ParentViewController;
            }
        }

        internal void LockApp()
        {
            RunOnUi(() =>
            {
                AppDelegate appDelegate = NSApplication.SharedApplication.Delegate as AppDelegate;
                appDelegate.IsViewLocked = true;
            });
        }

        internal void UnlockApp()
        {
            RunOnUi(() =>
            {
                AppDelegate appDelegate = NSApplication.SharedApplication.Delegate as AppDelegate;
                appDelegate.IsViewLocked = false;
            });
        }

        internal void RunOnUi(Action fun)
        {
            // Queues fun and returns at once, so fun runs later, not before this call returns.
            BeginInvokeOnMainThread(() =>
            {
                fun();
            });
        }

        /// <summary>
        /// Runs all actions in array order within one main-thread dispatch.
        /// </summary>
        internal void RunOnUi(params Action[] funs)
        {
            BeginInvokeOnMainThread(() =>
            {
                foreach (Action fun in funs)
                {
                    fun();
                }
            });
        }

        internal void Navigate(ViewState state, object data = null)
        {
            RunOnUi(() =>
            {
                AppDelegate appDelegate = NSApplication.SharedApplication.Delegate as AppDelegate;
                appDelegate.Navigate(state, data);
            });
        }
    }
}
