/*
 * Runs a menu-bar app whose square status item toggles a popover on left click and shows a
 * version-and-quit menu on right click. On construction it loads logging settings and gets the
 * database passphrase from the Keychain, creating and storing one on first run, and terminates if
 * none can be obtained. On launch it initializes the database, installs a notification delegate
 * and a mouse-down event monitor, and registers a login helper. The monitor runs only while the
 * popover is open. While IsViewLocked is set or a sheet is attached, the popover is not closed and
 * the menu is not built.
 */
using AppKit;
using CoreFoundation;
using Foundation;
using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Common.Utils;
using Secure.Auth.Suite.Mac.Data;
using Secure.Auth.Suite.Mac.Models;
using Secure.Auth.Suite.Mac.Utilities;
using Secure.Auth.Suite.Mac.Views;
using Security;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Secure.Auth.Suite.Mac
{
    [Register("AppDelegate")]
    public class AppDelegate : NSApplicationDelegate, INSMenuDelegate
    {
        private EventMonitor eventMonitor;
        private NLog.Logger log;

        private readonly NSPopover popover = new NSPopover();
        private readonly NSStatusItem statusItem = NSStatusBar.SystemStatusBar.CreateStatusItem(NSStatusItemLength.Square);

        /// <summary>
        /// Combines the short version and build number from Info.plist, so version 1.2 with build
        /// 34 gives "SAS v1.2(34)". The string is reused as the first menu item's title.
        /// </summary>
        private static readonly string APP_VERSION = $"SAS v{NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleShortVersionString")}" +
                                                     $"({NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleVersion")})";

        /// <summary>
        /// Assigned in DidFinishLaunching, so it is null while the constructor runs.
        /// </summary>
        public static AppDelegate INSTANCE { get; private set; }

        //Global
        internal bool IsViewLocked;
        /// <summary>
        /// Stays null or empty when the Keychain lookup fails, which makes the constructor request
        /// termination.
        /// </summary>
        internal string DbPassphrase;

        public AppDelegate()
        {
            SBUtils.__Global.SetLicenseKey(Encoding.UTF8.GetString(Constants.SbbName));
            InitLogger();
            log.Info($"Starting {APP_VERSION}");

            // check keychain for db passphrase
            DbPassphrase = GetDbPassphrase();

            // Termination is requested before DidFinishLaunching runs, so the database is never
            // opened without a passphrase.
            if (DbPassphrase.IsNullOrEmpty())
            {
                log.Info("Cannot retrieve db passphrase.\nApplicaiton will not launch.");
                NSApplication.SharedApplication.Terminate(this);
            }
            
        }

        [DllImport("/System/Library/Frameworks/ServiceManagement.framework/ServiceManagement",
            EntryPoint = "SMLoginItemSetEnabled")]
        private static extern bool SMLoginItemSetEnabled(IntPtr aId, bool aEnabled);

        public static bool StartAtLogin(bool enable)
        {
            // Uses the bundle identifier of the login helper and passes its CFString handle to the
            // native ServiceManagement call.
            return SMLoginItemSetEnabled(new CFString("com.lormetia.sas.mac.loginhelper").Handle, enable);
        }

        public override void DidFinishLaunching(NSNotification notification)
        {
            INSTANCE = this;
            // The context is disposed right after Init, so this block only prepares the database
            // at launch.
            using (var dbCtx = new AppDbContext(false))
                dbCtx.Init();
            log.Info("Application started");
            NSUserNotificationCenter.DefaultUserNotificationCenter.Delegate = new NotificationHandler();
            // HandleGlobalEvents receives left and right mouse downs, but only after ShowPopover
            // starts the monitor.
            eventMonitor = new EventMonitor(NSEventMask.LeftMouseDown | NSEventMask.RightMouseDown, HandleGlobalEvents);
            statusItem.Button.Image = NSImage.ImageNamed("MenubarIcon");
            // This selector must match the Export name on TogglePopover, or clicks on the status
            // button reach nothing.
            statusItem.Button.Action = new ObjCRuntime.Selector("togglePopover:");
            var mask = NSEventType.OtherMouseDragged;
            statusItem.Button.SendActionOn(mask);
            var vc = ParentViewController.NewInstance();
            popover.ContentViewController = vc;
            // Registration is requested on every launch, and the result is only logged.
            var startAtLogin = StartAtLogin(true);
            log.Debug($"Did helper start: {startAtLogin}");
        }


        public override void WillTerminate(NSNotification notification)
        {
        }

        [Export("togglePopover:")]
        private void TogglePopover(NSObject sender)
        {
            // Routes on the event that fired the action: a right click builds the menu and a left
            // click toggles the popover.
            var curEvent = NSApplication.SharedApplication.CurrentEvent;
            if (curEvent.Type == NSEventType.RightMouseDown
                || curEvent.Type == NSEventType.RightMouseUp)
            {
                ConstructMenu(sender);
            }
            else if (curEvent.Type == NSEventType.LeftMouseDown)
            {
                if (popover.Shown)
                {
                    ClosePopover(sender);
                }
                else
                {
                    ShowPopover(sender);
                }
            }
        }

        [Export("menuDidClose:")]
        public void MenuDidClose(NSMenu menu)
        {
            log.Debug("MenuDidClose");
            // While the status item has a menu, a click opens that menu instead of sending the
            // button action. Clearing it here lets the next left click reach TogglePopover again.
            statusItem.Menu = null;
        }

        public void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
        {
            log.Debug("MenuWillHighlightItem");
        }

        private void OnQuitClicked(object sender, EventArgs e)
        {
            QuitApplication(false);
        }

        private void OnVersionClicked(object sender, EventArgs e)
        {
            // This is just a label, so just close the menu.
            statusItem.Menu = null;
        }

        public NSWindow GetWindow()
        {
            return popover.ContentViewController.View.Window;
        }
        
        internal void QuitApplication(bool requireUserConfirmation)
        {
            if (requireUserConfirmation)
            {
                var alert = new NSAlert
                {
                    AlertStyle = NSAlertStyle.Warning,
                    InformativeText = Resources.QuitAlertMessage,
                    MessageText = Resources.QuitAlertTitle
                };
                alert.AddButton(Resources.Quit);
                alert.AddButton(Resources.Cancel);
                // The Quit button was added first, so it returns 1000 (the first-button response).
                // Cancel returns a different value and does nothing.
                alert.BeginSheetForResponse(GetWindow(), result =>
                {
                    if (result == 1000)
                    {
                        log.Info("Quitting application.");
                        NSApplication.SharedApplication.Terminate(NSApplication.SharedApplication);
                    }
                });
            }
            else
            {
                log.Info("Quitting application.");
                NSApplication.SharedApplication.Terminate(NSApplication.SharedApplication);
            }
        }

        private void InitLogger()
        {
            // Must run before the logger is fetched, because the constructor logs right after this
            // call.
            NLog.LogManager.Configuration = new NLog.Config.XmlLoggingConfiguration("NLog.config");
            log = NLog.LogManager.GetCurrentClassLogger();
        }

        private void ConstructMenu(NSObject sender)
        {
            // A locked view blocks the menu, and therefore the Quit item, entirely.
            if (!IsViewLocked)
            {
                // The popover is closed first so the menu does not open over it.
                ClosePopover(this);
                var menu = new NSMenu();
                menu.AddItem(new NSMenuItem(APP_VERSION, OnVersionClicked));
                menu.AddItem(new NSMenuItem(Resources.MenuQuit, OnQuitClicked));

                statusItem.Menu = menu;
                statusItem.Menu.Delegate = this;
                // The status item now has a menu, so this simulated click opens the menu rather
                // than calling TogglePopover.
                statusItem.Button?.PerformClick(sender);
            }
        }

        internal void ShowPopover(NSObject sender)
        {
            var item = statusItem.Button;
            popover.Show(item.Bounds, item, NSRectEdge.MinYEdge);
            // The monitor starts only while the popover is visible, so clicks elsewhere can close
            // it.
            eventMonitor?.Start();
        }

        internal void ClosePopover(NSObject sender)
        {
            // The popover stays open while the view is locked or while a sheet, such as the quit
            // alert, is attached to its window.
            if (!IsViewLocked)
            {
                if (GetWindow()?.AttachedSheet == null)
                {
                    popover.PerformClose(sender);
                    eventMonitor?.Stop();
                }
            }
        }

        internal ParentViewController GetParentVC()
        {
            // Returns null if the content controller is some other type.
            return (popover.ContentViewController as ParentViewController);
        }

        private void HandleGlobalEvents(NSEvent iEvent)
        {
            // Ignores mouse events while the popover is hidden. ClosePopover still applies its
            // lock and sheet checks.
            if (popover.Shown)
            {
                ClosePopover(iEvent);
            }
        }

        private string GetDbPassphrase()
        {
            log.Info("Retrieving db passphrase from Keychain");
            string passphrase = null;
            try
            {
                // Looks up a generic password by its label. On success the stored data is
                // converted straight to a string.
                var secRec = SecKeyChain.QueryAsRecord(new SecRecord(SecKind.GenericPassword)
                {
                    Label = "SAS-DB-KEY",
                }, out SecStatusCode code);

                if (code == SecStatusCode.Success)
                {
                    log.Info("Passphrase found in Keychain");
                    return secRec?.ValueData.ToString();
                }

                // Any other status code skips generation and falls through to return null.
                if (code == SecStatusCode.ItemNotFound)
                {
                    log.Info("Passphrase not found");
                    // On first run, a passphrase is derived from the vendor device identifier with
                    // PasswordHash.
                    passphrase = PasswordHash.CreateHash(SystemInformation.Instance.VendorDeviceId, 24, 1000);

                    var keyRec = new SecRecord(SecKind.GenericPassword)
                    {
                        Label = "SAS-DB-KEY",
                        ValueData = NSData.FromString(passphrase, NSStringEncoding.UTF8)
                    };

                    // WhenUnlocked lets the item be read only while the device is unlocked.
                    // UserPresence requires the user to confirm presence before it is read.
                    var flags = SecAccessControlCreateFlags.UserPresence;
                    var access = new SecAccessControl(SecAccessible.WhenUnlocked, flags);
                    keyRec.AccessControl = access;

                    log.Info("Saving passphrase to Keychain");
                    code = SecKeyChain.Add(keyRec);

                    // If saving fails, null is returned so the app does not go on with a
                    // passphrase it could not store.
                    if (code != SecStatusCode.Success)
                    {
                        passphrase = null;
                        log.Error($"Unable to save db passphrase to keychain: {code}");
                        return null;
                    }

                    log.Info("Db passphrase saved to Keychain successfully");
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Failed to get/generate keychain passphrase");
            }

            // This is the passphrase just generated and stored, or null when the lookup gave
            // neither success nor not-found.
            return passphrase;
        }

        internal void Navigate(ViewState state, object data = null)
        {
            (popover.ContentViewController as ParentViewController).Navigate(state, data);
        }
    }
}
