// Stand-in for the macOS API: the menu bar's status items, menus and popovers.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
    public enum NSStatusItemLength
    {
        Square = -2,
    }

    public enum NSRectEdge : ulong
    {
        MinYEdge = 1,
    }

    public class NSStatusBar : NSObject
    {
        static readonly NSStatusBar system = new NSStatusBar();
        internal readonly List<NSStatusItem> Items = new List<NSStatusItem>();

        NSStatusBar() { }

        public static NSStatusBar SystemStatusBar => system;

        public NSStatusItem CreateStatusItem(NSStatusItemLength length)
        {
            var item = new NSStatusItem();
            lock (Items) Items.Add(item);
            return item;
        }
    }

    public class NSStatusBarButton : NSButton
    {
        internal NSStatusItem Item;

        internal NSStatusBarButton()
        {
            Frame = new CGRect(0, 0, 22, 22);
        }

        /// <summary>With a menu set on the status item, a click pops the menu up instead of sending the action.</summary>
        public override void PerformClick(NSObject sender)
        {
            if (Item?.Menu != null)
            {
                Screen.PopUpMenu(Item.Menu);
                return;
            }
            base.PerformClick(sender);
        }

        internal override string Describe()
        {
            return $"status item (image {(Image != null ? Image.Name : "none")})";
        }
    }

    public class NSStatusItem : NSObject
    {
        internal NSStatusItem()
        {
            Button = new NSStatusBarButton { Item = this };
        }

        public NSStatusBarButton Button { get; }

        public NSMenu Menu { get; set; }
    }

    public interface INSMenuDelegate
    {
    }

    public class NSMenu : NSObject
    {
        readonly List<NSMenuItem> items = new List<NSMenuItem>();

        public INSMenuDelegate Delegate { get; set; }

        internal NSMenuItem[] Items => items.ToArray();

        public void AddItem(NSMenuItem newItem)
        {
            items.Add(newItem);
        }
    }

    public class NSMenuItem : NSObject
    {
        public NSMenuItem(string title, EventHandler handler)
        {
            Title = title;
            Activated += handler;
        }

        internal string Title { get; }

        event EventHandler Activated;

        internal void Activate()
        {
            Activated?.Invoke(this, EventArgs.Empty);
        }
    }

    public class NSPopover : NSObject
    {
        readonly NSWindow window = new NSWindow();

        public NSViewController ContentViewController { get; set; }

        public bool Shown { get; private set; }

        /// <summary>Shows the content controller's view (loading it first) in the popover's window.</summary>
        public void Show(CGRect relativePositioningRect, NSView positioningView, NSRectEdge preferredEdge)
        {
            if (Shown || ContentViewController == null)
                return;
            var controller = ContentViewController;
            window.ContentView = controller.View;
            Shown = true;
            Screen.AddPopover(this);
            Screen.Print($"[popover shown: {controller.GetType().Name}]");
        }

        public void PerformClose(NSObject sender)
        {
            if (!Shown)
                return;
            Shown = false;
            Screen.RemovePopover(this);
            Screen.Print("[popover closed]");
        }

        internal NSWindow Window => window;
    }
}
