// Stand-in for the macOS API: views and controls (state kept in memory and shown as text by the "show" command).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
    public class NSView : NSObject
    {
        readonly List<NSView> subviews = new List<NSView>();
        internal NSWindow OwnWindow;

        /// <summary>The [Outlet] property this view fills, for showing and finding it by name.</summary>
        internal string OutletName;

        /// <summary>The controller whose root view this is.</summary>
        internal NSViewController Controller;

        public bool Hidden { get; set; }

        internal CGRect Frame { get; set; }

        public CGRect Bounds => new CGRect(0, 0, Frame.Width, Frame.Height);

        internal NSView Superview { get; private set; }

        public NSView[] Subviews => subviews.ToArray();

        public NSWindow Window => OwnWindow ?? Superview?.Window;

        public void AddSubview(NSView aView)
        {
            if (aView == null || aView == this)
                return;
            aView.RemoveFromSuperview();
            subviews.Add(aView);
            aView.Superview = this;
        }

        public void RemoveFromSuperview()
        {
            Superview?.subviews.Remove(this);
            Superview = null;
        }

        /// <summary>Not hidden itself and not inside a hidden view.</summary>
        internal bool Visible => !Hidden && (Superview == null || Superview.Visible);

        internal bool IsDescendantOf(NSView view)
        {
            for (var v = this; v != null; v = v.Superview)
                if (v == view)
                    return true;
            return false;
        }

        /// <summary>One line for the screen print-out; null for a plain container.</summary>
        internal virtual string Describe()
        {
            if (Controller != null)
                return $"[{Controller.GetType().Name}]";
            return OutletName != null ? "view" : null;
        }

        internal virtual IEnumerable<NSView> ShownChildren => subviews;
    }

    public class NSText : NSView
    {
        public NSRange SelectedRange { get; set; }
    }

    public class NSControl : NSView
    {
        public bool Enabled { get; set; } = true;

        public virtual string StringValue { get; set; } = "";

        public Selector Action { get; set; }

        internal NSObject Target { get; set; }

        public NSFont Font { get; set; } = NSFont.SystemFontOfSize(13);

        internal nint Tag { get; set; }

        /// <summary>Bits (1 &lt;&lt; NSEventType) of the mouse events that send the action; mouse up by default.</summary>
        internal ulong ActionMask = 1UL << (int)NSEventType.LeftMouseUp;

        public nint SendActionOn(NSEventType mask)
        {
            var previous = ActionMask;
            ActionMask = (ulong)mask;
            return (nint)previous;
        }

        /// <summary>Sends the action to the target, or else up the responder chain.</summary>
        internal bool SendAction(NSObject sender)
        {
            if (Action == null)
                return false;
            if (Target != null)
                return Runtime.SendAction(Target, Action.Name, sender);
            foreach (var responder in ResponderChain())
                if (Runtime.SendAction(responder, Action.Name, sender))
                    return true;
            Screen.Print($"[{Action.Name} found no target]");
            return false;
        }

        IEnumerable<object> ResponderChain()
        {
            for (var v = (NSView)this; v != null; v = v.Superview)
                for (var c = v.Controller; c != null; c = c.ParentViewController)
                    yield return c;
            var del = NSApplication.SharedApplication.Delegate;
            if (del != null)
                yield return del;
        }

        internal string State => (Enabled ? "" : " (disabled)");
    }

    public class NSTextFieldCell : NSObject
    {
        public NSAttributedString PlaceholderAttributedString { get; set; }

        internal string PlaceholderString { get; set; }
    }

    public class NSTextField : NSControl
    {
        NSAttributedString attributed;

        public override string StringValue
        {
            get => attributed?.Value ?? base.StringValue;
            set
            {
                attributed = null;
                base.StringValue = value ?? "";
            }
        }

        public NSAttributedString AttributedStringValue
        {
            get => attributed ?? new NSAttributedString(StringValue);
            set
            {
                base.StringValue = value?.Value ?? "";
                attributed = value;
            }
        }

        public NSTextFieldCell Cell { get; } = new NSTextFieldCell();

        public string PlaceholderString
        {
            get => Cell.PlaceholderString;
            set => Cell.PlaceholderString = value;
        }

        public NSColor TextColor { get; set; }

        internal bool Editable { get; set; }

        public bool Selectable { get; set; }

        public bool AllowsEditingTextAttributes { get; set; }

        /// <summary>The field editor while the field is being edited.</summary>
        public NSText CurrentEditor { get; private set; }

        public void SelectText(NSObject sender)
        {
            if (!Selectable && !Editable)
                return;
            CurrentEditor = new NSText { SelectedRange = new NSRange(0, StringValue.Length) };
        }

        internal override string Describe()
        {
            var text = $"\"{StringValue}\"";
            if (StringValue.Length == 0 && !string.IsNullOrEmpty(PlaceholderString))
                text += $" (placeholder \"{PlaceholderString}\")";
            var links = attributed?.Links().ToList();
            if (links != null && links.Count > 0)
                text += " [link " + string.Join(", ", links) + "]";
            return (OutletName != null ? OutletName + ": " : "") + text + State;
        }
    }

    /// <summary>A password field: its text is shown as bullets.</summary>
    public class NSSecureTextField : NSTextField
    {
        internal override string Describe()
        {
            var text = $"\"{new string('\u2022', StringValue.Length)}\"";
            if (StringValue.Length == 0 && !string.IsNullOrEmpty(PlaceholderString))
                text += $" (placeholder \"{PlaceholderString}\")";
            return (OutletName != null ? OutletName + ": " : "") + text + State;
        }
    }

    public class NSButton : NSControl
    {
        public string Title { get; set; } = "";

        public NSImage Image { get; set; }

        /// <summary>Clicks the button as the user does: a disabled button does nothing.</summary>
        public virtual void PerformClick(NSObject sender)
        {
            if (!Enabled)
                return;
            SendAction(this);
        }

        internal override string Describe()
        {
            return (OutletName != null ? OutletName + ": " : "") + $"button \"{Title}\"" + (Action != null ? $" -> {Action.Name}" : "") + State;
        }
    }

    public class NSImageView : NSControl
    {
        public NSImage Image { get; set; }

        internal override string Describe()
        {
            return (OutletName != null ? OutletName + ": " : "") + $"image {(Image != null ? Image.Name : "(none)")}";
        }
    }

    public class NSBox : NSView
    {
        internal string Title { get; set; } = "";

        public NSColor FillColor { get; set; }

        internal override string Describe()
        {
            return (OutletName != null ? OutletName + ": " : "") + "box" + (Title.Length > 0 ? $" \"{Title}\"" : "") + (FillColor != null ? $" fill {FillColor}" : "");
        }
    }

    public class NSProgressIndicator : NSView
    {
        internal bool Animating;

        public void StartAnimation(NSObject sender)
        {
            Animating = true;
        }

        public void StopAnimation(NSObject sender)
        {
            Animating = false;
        }

        internal override string Describe()
        {
            return (OutletName != null ? OutletName + ": " : "") + "progress" + (Animating ? " (animating)" : "");
        }
    }

    public class NSScrollView : NSView
    {
    }

    public enum NSTableViewSelectionHighlightStyle : long
    {
        None = -1,
        Regular = 0,
    }

    public class NSTableColumn : NSObject
    {
        internal NSTableColumn(string identifier)
        {
            Identifier = identifier;
        }

        internal string Identifier { get; }
    }

    public class NSTableViewDataSource : NSObject
    {
        public virtual nint GetRowCount(NSTableView tableView)
        {
            return 0;
        }
    }

    public class NSTableViewDelegate : NSObject
    {
        public virtual NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            return null;
        }
    }

    public class NSTableView : NSControl
    {
        readonly List<NSView> rows = new List<NSView>();
        bool loaded;

        internal NSTableColumn Column = new NSTableColumn("Column");

        public double RowHeight { get; set; } = 17;

        public NSColor BackgroundColor { get; set; }

        public NSTableViewSelectionHighlightStyle SelectionHighlightStyle { get; set; }

        public NSTableViewDataSource DataSource { get; set; }

        public NSTableViewDelegate Delegate { get; set; }

        /// <summary>Asks the data source for the row count and the delegate for each row's view.</summary>
        public void ReloadData()
        {
            foreach (var r in rows)
                r.RemoveFromSuperview();
            rows.Clear();
            loaded = true;
            if (DataSource == null)
                return;
            var count = DataSource.GetRowCount(this);
            for (nint i = 0; i < count; i++)
            {
                var view = Delegate?.GetViewForItem(this, Column, i);
                if (view != null)
                {
                    rows.Add(view);
                    AddSubview(view);
                }
            }
        }

        internal override IEnumerable<NSView> ShownChildren
        {
            get
            {
                if (!loaded && DataSource != null)
                    ReloadData();
                return rows;
            }
        }

        internal override string Describe()
        {
            return (OutletName != null ? OutletName + ": " : "") + $"table, {rows.Count} rows";
        }
    }

    public class NSImage : NSObject
    {
        internal NSImage(string name, string path)
        {
            Name = name;
            Path = path;
        }

        internal string Name { get; }

        internal string Path { get; }

        /// <summary>
        /// An image of the app's resources by name (a file "name.*", or an asset-catalog "name.imageset"
        /// folder); null when the app has none, as on macOS.
        /// </summary>
        public static NSImage ImageNamed(string name)
        {
            foreach (var dir in new[] { NSBundle.MainBundle.ResourcePath, NSBundle.ProgramDirectory }.Distinct())
            {
                if (!Directory.Exists(dir))
                    continue;
                var file = Directory.EnumerateFileSystemEntries(dir, name + ".*", SearchOption.AllDirectories)
                    .FirstOrDefault(f => System.IO.Path.GetFileNameWithoutExtension(f) == name);
                if (file != null)
                    return new NSImage(name, file);
            }
            return null;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class NSColor : NSObject
    {
        readonly string name;

        NSColor(double r, double g, double b, double a, string name = null)
        {
            Red = r;
            Green = g;
            Blue = b;
            Alpha = a;
            this.name = name;
        }

        internal double Red { get; }
        internal double Green { get; }
        internal double Blue { get; }
        internal double Alpha { get; }

        public static NSColor FromRgb(double red, double green, double blue)
        {
            return new NSColor(red, green, blue, 1);
        }

        public static NSColor Clear => new NSColor(0, 0, 0, 0, "clear");

        public static NSColor Text => new NSColor(0, 0, 0, 0.85, "text");

        public static NSColor LinkColor => new NSColor(0, 0.41, 0.85, 1, "link");

        public CGColor CGColor => new CGColor(Red, Green, Blue, Alpha);

        public override string ToString()
        {
            return name ?? $"#{(int)Math.Round(Red * 255):X2}{(int)Math.Round(Green * 255):X2}{(int)Math.Round(Blue * 255):X2}";
        }
    }

    public class NSFont : NSObject
    {
        NSFont(double size)
        {
            PointSize = size;
        }

        public double PointSize { get; }

        public static NSFont SystemFontOfSize(double fontSize)
        {
            return new NSFont(fontSize);
        }

        public override string ToString()
        {
            return $".AppleSystemUIFont {PointSize}pt";
        }
    }

    public static class NSStringAttributeKey
    {
        public static readonly NSString Link = new NSString("NSLink");
        public static readonly NSString ForegroundColor = new NSString("NSColor");
        public static readonly NSString Font = new NSString("NSFont");
    }
}
