// Stand-in for the macOS API: alerts (sheets and modal), answered with the typed "alert" command.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace AppKit
{
    public enum NSAlertStyle : ulong
    {
        Warning = 0,
    }

    public class NSAlert : NSObject
    {
        readonly List<NSButton> buttons = new List<NSButton>();
        internal nint? Response;
        internal NSWindow SheetParent;
        Action<nint> sheetHandler;

        public NSAlertStyle AlertStyle { get; set; }

        public string MessageText { get; set; } = "";

        public string InformativeText { get; set; } = "";

        internal NSButton[] Buttons => buttons.ToArray();

        internal NSWindow Window { get; } = new NSWindow();

        public NSButton AddButton(string title)
        {
            var b = new NSButton { Title = title, Tag = 1000 + buttons.Count };
            buttons.Add(b);
            return b;
        }

        /// <summary>Attaches the alert as a sheet of the window; the handler gets the answer later.</summary>
        public void BeginSheetForResponse(NSWindow sheetWindow, Action<nint> handler)
        {
            sheetHandler = handler;
            Present(sheetWindow);
        }

        /// <summary>Shows the alert as a sheet and waits (running the main loop) for the answer.</summary>
        public nint RunSheetModal(NSWindow sheetWindow)
        {
            Present(sheetWindow);
            MainLoop.Run(() => Response.HasValue);
            return Response ?? 0;
        }

        void Present(NSWindow sheetWindow)
        {
            if (buttons.Count == 0)
                AddButton("OK");
            Response = null;
            SheetParent = sheetWindow;
            if (sheetWindow != null)
                sheetWindow.AttachedSheet = Window;
            Screen.AddAlert(this);
            Screen.Print(Screen.DescribeAlert(this));
        }

        /// <summary>The user pressed the button with the given index (0 = first added).</summary>
        internal void Answer(int index)
        {
            var response = (nint)(1000 + index);
            if (SheetParent != null && SheetParent.AttachedSheet == Window)
                SheetParent.AttachedSheet = null;
            Screen.RemoveAlert(this);
            Response = response;
            var handler = sheetHandler;
            sheetHandler = null;
            handler?.Invoke(response);
        }
    }

    public interface INSSharingServiceDelegate
    {
    }

    public static class NSSharingServiceName
    {
        public static readonly NSString ComposeEmail = new NSString("com.apple.share.Mail.compose");
    }

    /// <summary>Sharing services; composing an e-mail prints the message the mail app would open.</summary>
    public class NSSharingService : NSObject
    {
        NSSharingService(NSString name)
        {
            Name = name;
        }

        internal NSString Name { get; }

        public static NSSharingService GetSharingService(NSString serviceName)
        {
            return serviceName != null && serviceName.Equals(NSSharingServiceName.ComposeEmail) ? new NSSharingService(serviceName) : null;
        }

        public NSString[] Recipients { get; set; }

        public string Subject { get; set; }

        public INSSharingServiceDelegate Delegate { get; set; }

        /// <summary>Text and file URLs can go into an e-mail.</summary>
        public bool CanPerformWithItems(NSObject[] items)
        {
            return items != null && items.Length > 0 && items.All(i => i is NSString || i is NSAttributedString || i is NSUrl);
        }

        public void PerformWithItems(NSObject[] items)
        {
            var lines = new List<string> { "[e-mail compose]" };
            lines.Add("To: " + string.Join(", ", (Recipients ?? new NSString[0]).Select(r => r.ToString())));
            lines.Add("Subject: " + Subject);
            foreach (var item in items)
            {
                if (item is NSUrl url && url.IsFileUrl)
                {
                    var info = new System.IO.FileInfo(url.Path);
                    lines.Add($"Attachment: {url.Path} ({(info.Exists ? info.Length + " bytes" : "missing")})");
                }
                else
                    lines.Add(item.ToString());
            }
            Screen.Print(string.Join(Environment.NewLine, lines));
            if (Delegate != null)
                ObjCRuntime.Runtime.SendAction2(Delegate, "sharingService:didShareItems:", this, new NSArray(items));
        }
    }
}
