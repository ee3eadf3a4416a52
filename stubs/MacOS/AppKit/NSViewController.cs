// Stand-in for the macOS API: view controllers, windows and their controllers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Foundation;

namespace AppKit
{
    public class NSViewController : NSObject
    {
        readonly List<NSViewController> children = new List<NSViewController>();
        NSView view;

        /// <summary>The storyboard scene the controller was made from; it builds the view.</summary>
        internal StoryboardScene Scene;

        public NSViewController()
        {
        }

        public NSViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>Reading the view loads it first (outlets connected, then ViewDidLoad).</summary>
        public NSView View
        {
            get
            {
                if (view == null)
                    LoadViewOnce();
                return view;
            }
            set
            {
                if (view != null && view.Controller == this)
                    view.Controller = null;
                view = value;
                if (view != null)
                    view.Controller = this;
            }
        }

        public bool ViewLoaded => view != null;

        public NSStoryboard Storyboard => Scene?.Storyboard;

        public NSViewController ParentViewController { get; private set; }

        public NSViewController[] ChildViewControllers => children.ToArray();

        public virtual NSObject RepresentedObject { get; set; }

        public string Title { get; set; }

        public virtual void LoadView()
        {
            View = Scene != null ? Scene.BuildView(this) : StoryboardScene.BuildDefaultView(this);
        }

        void LoadViewOnce()
        {
            LoadView();
            if (view == null)
                View = new NSView();
            ViewDidLoad();
        }

        public virtual void ViewDidLoad()
        {
        }

        public virtual void ViewWillAppear()
        {
        }

        public virtual void ViewDidAppear()
        {
        }

        public virtual void ViewWillDisappear()
        {
        }

        public virtual void ViewDidDisappear()
        {
        }

        public void AddChildViewController(NSViewController childViewController)
        {
            if (childViewController.ParentViewController == this)
                return;
            childViewController.RemoveFromParentViewController();
            children.Add(childViewController);
            childViewController.ParentViewController = this;
        }

        public void RemoveFromParentViewController()
        {
            ParentViewController?.children.Remove(this);
            ParentViewController = null;
        }
    }

    public class NSWindow : NSObject
    {
        NSViewController contentViewController;
        NSView contentView;

        public NSWindow()
        {
        }

        public string Title { get; set; } = "";

        public NSWindow AttachedSheet { get; internal set; }

        internal NSAlert Alert;

        internal bool Shown;

        public NSView ContentView
        {
            get => contentView;
            set
            {
                if (contentView != null && contentView.OwnWindow == this)
                    contentView.OwnWindow = null;
                contentView = value;
                if (value != null)
                    value.OwnWindow = this;
            }
        }

        public NSViewController ContentViewController
        {
            get => contentViewController;
            set
            {
                contentViewController = value;
                ContentView = value?.View;
            }
        }

        public void MakeKeyAndOrderFront(NSObject sender)
        {
            Shown = true;
            Screen.AddWindow(this);
        }

        public void OrderOut(NSObject sender)
        {
            Shown = false;
            Screen.RemoveWindow(this);
        }

        public void Close()
        {
            OrderOut(this);
        }
    }

    public class NSWindowController : NSObject
    {
        NSWindow window;

        internal StoryboardScene Scene;

        public NSWindowController()
        {
        }

        public NSWindowController(IntPtr handle) : base(handle)
        {
        }

        public NSWindowController(NSCoder coder)
        {
        }

        public NSWindowController(string windowNibName)
        {
            WindowNibName = windowNibName;
        }

        public string WindowNibName { get; }

        public NSWindow Window
        {
            get
            {
                if (window == null)
                {
                    window = Scene != null ? Scene.BuildWindow(this) : new NSWindow();
                    WindowDidLoad();
                }
                return window;
            }
            set => window = value;
        }

        public NSViewController ContentViewController
        {
            get => Window.ContentViewController;
            set => Window.ContentViewController = value;
        }

        public virtual void WindowDidLoad()
        {
        }

        public void ShowWindow(NSObject sender)
        {
            Window.MakeKeyAndOrderFront(sender);
        }

        public void Close()
        {
            window?.Close();
        }
    }
}
