// Stand-in for the macOS API: view controllers, windows and window controllers.
using System;
using System.Collections.Generic;
using Foundation;

namespace AppKit
{
    public class NSViewController : NSObject
    {
        readonly List<NSViewController> children = new List<NSViewController>();
        NSView view;

        /// <summary>The storyboard scene the controller was made from; it builds the view.</summary>
        internal StoryboardScene Scene;

        public NSViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>Reading the view loads it first (outlets connected, then ViewDidLoad).</summary>
        public NSView View
        {
            get
            {
                if (view == null)
                {
                    SetView(Scene != null ? Scene.BuildView(this) : StoryboardScene.BuildDefaultView(this));
                    ViewDidLoad();
                }
                return view;
            }
        }

        void SetView(NSView value)
        {
            view = value;
            view.Controller = this;
        }

        public bool ViewLoaded => view != null;

        public NSViewController ParentViewController { get; private set; }

        public NSViewController[] ChildViewControllers => children.ToArray();

        public virtual NSObject RepresentedObject { get; set; }

        public virtual void ViewDidLoad()
        {
        }

        public void AddChildViewController(NSViewController childViewController)
        {
            if (childViewController.ParentViewController == this)
                return;
            childViewController.ParentViewController?.children.Remove(childViewController);
            children.Add(childViewController);
            childViewController.ParentViewController = this;
        }
    }

    public class NSWindow : NSObject
    {
        NSView contentView;

        internal NSWindow()
        {
        }

        public NSWindow AttachedSheet { get; internal set; }

        internal NSView ContentView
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
    }

    public class NSWindowController : NSObject
    {
        public NSWindowController(IntPtr handle) : base(handle)
        {
        }

        public NSWindowController(NSCoder coder)
        {
        }

        public NSWindowController(string windowNibName)
        {
        }
    }
}
