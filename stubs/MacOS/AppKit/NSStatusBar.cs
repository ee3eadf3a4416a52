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
        Variable = -1,
        Square = -2,
    }

    public enum NSRectEdge : ulong
    {
        MinXEdge = 0,
        MinYEdge = 1,
        MaxXEdge = 2,
        MaxYEdge = 3,
    }

    public class NSStatusBar : NSObject
    {
        static readonly NSStatusBar system = new NSStatusBar();
        internal readonly List<NSStatusItem> Items = new List<NSStatusItem>();

        NSStatusBar() { }

        public static NSStatusBar SystemStatusBar => system;

        public NSStatusItem CreateStatusItem(NSStatusItemLength length)
        {
            var item = new NSStatusItem(length);
            lock (Items) Items.Add(item);
            return item;
        }

        public void RemoveStatusItem(NSStatusItem item)
        {
            lock (Items) Items.Remove(item);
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
        internal NSStatusItem(NSStatusItemLength length)
        {
            Length = length;
            Button = new NSStatusBarButton { Item = this };
        }

        public NSStatusItemLength Length { get; }

        public NSStatusBarButton Button { get; }

        public NSMenu Menu { get; set; }
    }

    public interface INSMenuDelegate
    {
    }

    public class NSMenu : NSObject
    {
        readonly List<NSMenuItem> items = new List<NSMenuItem>();

        public NSMenu()
        {
        }

        public NSMenu(string title)
        {
            Title = title;
        }

        public string Title { get; set; } = "";

        public INSMenuDelegate Delegate { get; set; }

        public NSMenuItem[] Items => items.ToArray();

        public void AddItem(NSMenuItem newItem)
        {
            items.Add(newItem);
            newItem.Menu = this;
        }
    }

    public class NSMenuItem : NSObject
    {
        public NSMenuItem(string title)
        {
            Title = title;
        }

        public NSMenuItem(string title, EventHandler handler) : this(title)
        {
            Activated += handler;
        }

        public string Title { get; set; }

        public bool Enabled { get; set; } = true;

        public NSMenu Menu { get; internal set; }

        public event EventHandler Activated;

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

        public NSPopoverBehavior Behavior { get; set; }

        /// <summary>Shows the content controller's view (loading it first) in the popover's window.</summary>
        public void Show(CGRect relativePositioningRect, NSView positioningView, NSRectEdge preferredEdge)
        {
            if (Shown || ContentViewController == null)
                return;
            var controller = ContentViewController;
            var view = controller.View;
            window.ContentView = view;
            controller.ViewWillAppear();
            Shown = true;
            Screen.AddPopover(this);
            Screen.Print($"[popover shown: {controller.GetType().Name}]");
            controller.ViewDidAppear();
        }

        public void PerformClose(NSObject sender)
        {
            Close();
        }

        public void Close()
        {
            if (!Shown)
                return;
            var controller = ContentViewController;
            controller?.ViewWillDisappear();
            Shown = false;
            Screen.RemovePopover(this);
            Screen.Print("[popover closed]");
            controller?.ViewDidDisappear();
        }

        internal NSWindow Window => window;
    }

    public enum NSPopoverBehavior : long
    {
        ApplicationDefined = 0,
        Transient = 1,
        Semitransient = 2,
    }
}
