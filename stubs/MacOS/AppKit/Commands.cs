// Stand-in for the macOS API: what the user sees (printed on request) and does (typed commands on standard input).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
    /// <summary>The windows, popovers, menu and alerts on screen, and their print-out.</summary>
    internal static class Screen
    {
        static readonly object sync = new object();
        static readonly List<NSPopover> popovers = new List<NSPopover>();
        static readonly List<NSAlert> alerts = new List<NSAlert>();
        internal static NSMenu OpenMenu;

        internal static void Print(string text)
        {
            lock (sync)
            {
                Console.Out.WriteLine(text);
                Console.Out.Flush();
            }
        }

        internal static void AddPopover(NSPopover p) { lock (sync) popovers.Add(p); }
        internal static void RemovePopover(NSPopover p) { lock (sync) popovers.Remove(p); }
        internal static void AddAlert(NSAlert a) { lock (sync) alerts.Add(a); }
        internal static void RemoveAlert(NSAlert a) { lock (sync) alerts.Remove(a); }
        internal static NSAlert TopAlert { get { lock (sync) return alerts.LastOrDefault(); } }

        /// <summary>The root views on screen: the open popovers' content.</summary>
        internal static List<NSView> Roots()
        {
            lock (sync)
                return popovers.Select(p => p.Window.ContentView).Where(v => v != null).ToList();
        }

        /// <summary>The controllers whose views are visible on screen, innermost first.</summary>
        internal static List<NSViewController> VisibleControllers()
        {
            var result = new List<NSViewController>();
            foreach (var root in Roots())
                Collect(root, result);
            result.Reverse();
            return result;
        }

        static void Collect(NSView view, List<NSViewController> into)
        {
            if (view.Hidden)
                return;
            if (view.Controller != null)
                into.Add(view.Controller);
            foreach (var child in view.Subviews)
                Collect(child, into);
        }

        /// <summary>Views of visible controllers that fill an outlet of that name, innermost first.</summary>
        internal static NSView FindOutlet(string name)
        {
            foreach (var c in VisibleControllers())
            {
                var v = FindIn(c.View, name);
                if (v != null)
                    return v;
            }
            return null;
        }

        static NSView FindIn(NSView view, string name)
        {
            if (view.OutletName == name)
                return view;
            foreach (var child in view.Subviews)
            {
                if (child.Controller != null && child != view)
                    continue;
                var v = FindIn(child, name);
                if (v != null)
                    return v;
            }
            return null;
        }

        internal static void PopUpMenu(NSMenu menu)
        {
            OpenMenu = menu;
            if (menu.Delegate != null)
                Runtime.SendAction(menu.Delegate, "menuWillOpen:", menu);
            Print(DescribeMenu(menu));
        }

        internal static void CloseMenu()
        {
            var menu = OpenMenu;
            if (menu == null)
                return;
            OpenMenu = null;
            if (menu.Delegate != null)
                Runtime.SendAction(menu.Delegate, "menuDidClose:", menu);
        }

        internal static string DescribeMenu(NSMenu menu)
        {
            var sb = new StringBuilder("[menu]");
            var i = 1;
            foreach (var item in menu.Items)
                sb.Append(Environment.NewLine).Append($"  {i++}) {item.Title}");
            return sb.ToString();
        }

        internal static string DescribeAlert(NSAlert alert)
        {
            var sb = new StringBuilder($"[alert{(alert.SheetParent != null ? " sheet" : "")}] {alert.MessageText}");
            if (!string.IsNullOrEmpty(alert.InformativeText))
                sb.Append(" - ").Append(alert.InformativeText);
            var i = 1;
            foreach (var b in alert.Buttons)
                sb.Append(Environment.NewLine).Append($"  {i++}) {b.Title}");
            return sb.ToString();
        }

        /// <summary>Everything on screen: status items, popovers and windows (view trees), menu, alerts.</summary>
        internal static string Describe()
        {
            var sb = new StringBuilder();
            lock (NSStatusBar.SystemStatusBar.Items)
                foreach (var item in NSStatusBar.SystemStatusBar.Items)
                    sb.AppendLine(item.Button.Describe());
            var roots = Roots();
            if (roots.Count == 0)
                sb.AppendLine("(no popover shown)");
            foreach (var root in roots)
            {
                sb.AppendLine("[popover]");
                DescribeTree(root, 1, sb);
            }
            if (OpenMenu != null)
                sb.AppendLine(DescribeMenu(OpenMenu));
            lock (sync)
                foreach (var a in alerts)
                    sb.AppendLine(DescribeAlert(a));
            return sb.ToString().TrimEnd();
        }

        static void DescribeTree(NSView view, int depth, StringBuilder sb)
        {
            var line = view.Describe();
            if (line != null)
            {
                sb.Append(new string(' ', 2 * depth)).Append(line);
                if (view.Hidden)
                    sb.Append(" (hidden)");
                sb.AppendLine();
                depth++;
            }
            if (view.Hidden)
                return;
            var rows = view is NSTableView;
            var row = 0;
            foreach (var child in view.ShownChildren)
            {
                if (rows)
                    sb.Append(new string(' ', 2 * depth)).AppendLine($"row {row++}:");
                DescribeTree(child, rows ? depth + 1 : depth, sb);
            }
        }
    }

    /// <summary>
    /// Reads the user's commands from standard input (one per line) and runs each on the main thread.
    /// The input ending ends the application, as the "quit" command does.
    /// </summary>
    internal static class Commands
    {
        internal const string Help =
@"commands:
  status [left|right]   click the status item (left by default)
  menu <n|title>        choose an item of the open menu
  click <name>          click a button of the shown screen by outlet name, or call its action (selector)
  type <field> <text>   put text into a text field of the shown screen (by outlet name)
  alert <n|title>       answer the open alert with its n-th button
  outside               click outside the app
  show                  print what is on screen
  sleep <ms>            wait before reading the next command
  quit                  quit the application
  help                  this list";

        internal static void StartReading()
        {
            var reader = new Thread(ReadLoop) { IsBackground = true, Name = "stdin commands" };
            reader.Start();
        }

        static void ReadLoop()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                var parts = line.Split(new[] { ' ' }, 2);
                var verb = parts[0].ToLowerInvariant();
                var arg = parts.Length > 1 ? parts[1].Trim() : "";
                if (verb == "sleep")
                {
                    int ms;
                    Thread.Sleep(int.TryParse(arg, out ms) ? ms : 1000);
                    continue;
                }
                // The next line is read once the command is done, or once it waits in a modal alert.
                using (var done = new ManualResetEventSlim())
                {
                    MainLoop.BeginInvoke(() =>
                    {
                        try { Run(verb, arg); }
                        finally { done.Set(); }
                    });
                    while (!done.Wait(50) && !MainLoop.InModal && !MainLoop.Stopped)
                    {
                    }
                }
                if (MainLoop.Stopped)
                    return;
            }
            MainLoop.BeginInvoke(() =>
            {
                Screen.Print("[end of input: quitting]");
                NSApplication.SharedApplication.Terminate(null);
            });
        }

        internal static void Run(string verb, string arg)
        {
            if (verb != "menu" && verb != "show" && verb != "help")
                Screen.CloseMenu();
            switch (verb)
            {
                case "status":
                    ClickStatusItem(arg.ToLowerInvariant() == "right");
                    break;
                case "menu":
                    ChooseMenuItem(arg);
                    break;
                case "click":
                    Click(arg);
                    break;
                case "type":
                    Type(arg);
                    break;
                case "alert":
                    AnswerAlert(arg);
                    break;
                case "outside":
                    NSEvent.DispatchGlobal(new NSEvent(NSEventType.LeftMouseDown));
                    break;
                case "show":
                    Screen.Print(Screen.Describe());
                    break;
                case "quit":
                    NSApplication.SharedApplication.Terminate(null);
                    break;
                case "help":
                    Screen.Print(Help);
                    break;
                default:
                    Screen.Print($"unknown command '{verb}' (try help)");
                    break;
            }
        }

        /// <summary>
        /// A mouse down and up on the status item; the button sends its action for each event its
        /// SendActionOn mask names. A menu popped up on the down event takes the up event.
        /// </summary>
        static void ClickStatusItem(bool right)
        {
            NSStatusItem item;
            lock (NSStatusBar.SystemStatusBar.Items)
                item = NSStatusBar.SystemStatusBar.Items.FirstOrDefault();
            if (item == null)
            {
                Screen.Print("no status item");
                return;
            }
            if (item.Menu != null)
            {
                Screen.PopUpMenu(item.Menu);
                return;
            }
            var button = item.Button;
            foreach (var type in right ? new[] { NSEventType.RightMouseDown, NSEventType.RightMouseUp } : new[] { NSEventType.LeftMouseDown, NSEventType.LeftMouseUp })
            {
                NSApplication.SharedApplication.CurrentEvent = new NSEvent(type);
                if (button.Enabled && (button.ActionMask & (1UL << (int)type)) != 0)
                    button.SendAction(button);
                if (Screen.OpenMenu != null)
                    break;
            }
        }

        static void ChooseMenuItem(string arg)
        {
            var menu = Screen.OpenMenu;
            if (menu == null)
            {
                Screen.Print("no menu is open");
                return;
            }
            var items = menu.Items;
            int n;
            var item = int.TryParse(arg, out n) && n >= 1 && n <= items.Length ? items[n - 1]
                : items.FirstOrDefault(i => string.Equals(i.Title, arg, StringComparison.OrdinalIgnoreCase));
            if (item == null)
            {
                Screen.Print($"no menu item '{arg}'");
                return;
            }
            Screen.CloseMenu();
            item.Activate();
        }

        /// <summary>
        /// Clicks a button (outlet name) of a visible screen, or calls an [Action]/[Export] method
        /// (selector, with or without ':') of the innermost visible screen that has it. A hidden or
        /// disabled button cannot be clicked, nor anything while an alert is open.
        /// </summary>
        static void Click(string name)
        {
            if (AlertOpen())
                return;
            var outlet = Screen.FindOutlet(name) as NSControl;
            if (outlet != null)
            {
                if (!ClickControl(outlet, name))
                    return;
                if (outlet.Action == null)
                    Screen.Print($"{name} has no action");
                else
                    outlet.SendAction(outlet);
                return;
            }
            var selector = name.EndsWith(":") ? name : name + ":";
            foreach (var controller in Screen.VisibleControllers())
            {
                var method = Runtime.FindExport(controller.GetType(), selector);
                if (method == null)
                    continue;
                var button = ButtonFor(controller.View, selector);
                if (button != null && !ClickControl(button, selector))
                    return;
                NSApplication.SharedApplication.CurrentEvent = new NSEvent(NSEventType.LeftMouseUp);
                Runtime.SendAction(controller, selector, button ?? new NSButton { Title = name });
                return;
            }
            Screen.Print($"nothing named '{name}' on screen");
        }

        static bool ClickControl(NSControl control, string name)
        {
            if (!control.Visible)
            {
                Screen.Print($"{name} is hidden");
                return false;
            }
            if (!control.Enabled)
            {
                Screen.Print($"{name} is disabled");
                return false;
            }
            return true;
        }

        static NSButton ButtonFor(NSView view, string selector)
        {
            if (view is NSButton b && b.Action?.Name == selector)
                return b;
            foreach (var child in view.Subviews)
            {
                var found = ButtonFor(child, selector);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>An open alert (modal, or a sheet on the app's window) takes the clicks and keys.</summary>
        static bool AlertOpen()
        {
            if (Screen.TopAlert == null)
                return false;
            Screen.Print("an alert is open: answer it first (alert <n>)");
            return true;
        }

        static void Type(string arg)
        {
            if (AlertOpen())
                return;
            var parts = arg.Split(new[] { ' ' }, 2);
            var field = Screen.FindOutlet(parts[0]) as NSTextField;
            if (field == null)
            {
                Screen.Print($"no text field '{parts[0]}' on screen");
                return;
            }
            if (!ClickControl(field, parts[0]))
                return;
            field.StringValue = parts.Length > 1 ? parts[1] : "";
        }

        static void AnswerAlert(string arg)
        {
            var alert = Screen.TopAlert;
            if (alert == null)
            {
                Screen.Print("no alert is open");
                return;
            }
            var buttons = alert.Buttons;
            int n;
            var index = int.TryParse(arg, out n) ? n - 1 : Array.FindIndex(buttons, b => string.Equals(b.Title, arg, StringComparison.OrdinalIgnoreCase));
            if (index < 0 || index >= buttons.Length)
            {
                Screen.Print($"the alert has no button '{arg}'");
                return;
            }
            alert.Answer(index);
        }
    }
}
