// Stand-in for the macOS API: the application object, its delegate and events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
    public class NSApplicationDelegate : NSObject
    {
        public virtual void DidFinishLaunching(NSNotification notification)
        {
        }

        public virtual void WillTerminate(NSNotification notification)
        {
        }
    }

    public class NSApplication : NSObject
    {
        static NSApplication shared;
        bool terminating;

        NSApplication() { }

        public static NSApplication SharedApplication => shared ?? (shared = new NSApplication());

        public NSApplicationDelegate Delegate { get; set; }

        /// <summary>The event being handled (a status item click or a typed click).</summary>
        public NSEvent CurrentEvent { get; internal set; }

        /// <summary>
        /// Prepares the application; as the app launcher does, the current directory becomes the
        /// bundle's resources folder (the program's folder outside a bundle).
        /// </summary>
        public static void Init()
        {
            NativeBridge.Register();
            var _ = SharedApplication;
            var resources = NSBundle.MainBundle.ResourcePath;
            Environment.CurrentDirectory = System.IO.Directory.Exists(resources) ? resources : NSBundle.ProgramDirectory;
        }

        /// <summary>
        /// Creates the app delegate registered in the program, sends it DidFinishLaunching and runs the
        /// main loop: queued main-thread work and the commands typed on standard input (see "help").
        /// Returns when the application terminates or its input ends.
        /// </summary>
        public static void Main(string[] args)
        {
            Init();
            MainLoop.Start();
            RunningApps.RegisterSelf();
            try
            {
                var app = SharedApplication;
                var type = FindDelegateType();
                NSApplicationDelegate del = null;
                if (type != null)
                {
                    try
                    {
                        del = (NSApplicationDelegate)Activator.CreateInstance(type, true);
                    }
                    catch (TargetInvocationException ex) when (ex.InnerException != null)
                    {
                        ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    }
                }
                if (MainLoop.Stopped)
                    return;
                app.Delegate = del;
                del?.DidFinishLaunching(new NSNotification("NSApplicationDidFinishLaunchingNotification", app));
                if (MainLoop.Stopped)
                    return;
                Commands.StartReading();
                MainLoop.Run(null);
            }
            finally
            {
                RunningApps.UnregisterSelf();
            }
        }

        /// <summary>The [Register]ed NSApplicationDelegate of the program (the one Main.storyboard names, if several).</summary>
        static Type FindDelegateType()
        {
            var entry = Assembly.GetEntryAssembly();
            if (entry == null)
                return null;
            Type[] types;
            try { types = entry.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
            var candidates = types.Where(t => typeof(NSApplicationDelegate).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<RegisterAttribute>(false) != null).ToList();
            if (candidates.Count > 1 && NSStoryboard.Find("Main", NSBundle.MainBundle) != null)
            {
                var name = NSStoryboard.FromName("Main", null).ApplicationDelegateClass();
                var named = candidates.FirstOrDefault(t => (t.GetCustomAttribute<RegisterAttribute>(false).Name ?? t.Name) == name);
                if (named != null)
                    return named;
            }
            return candidates.FirstOrDefault();
        }

        /// <summary>Sends WillTerminate to the delegate and ends the main loop.</summary>
        public void Terminate(NSObject sender)
        {
            if (!MainLoop.IsMainThread && MainLoop.Running)
            {
                MainLoop.BeginInvoke(() => Terminate(sender));
                return;
            }
            if (terminating)
                return;
            terminating = true;
            Delegate?.WillTerminate(new NSNotification("NSApplicationWillTerminateNotification", this));
            MainLoop.Stop();
        }
    }

    public enum NSEventType : ulong
    {
        LeftMouseDown = 1,
        LeftMouseUp = 2,
        RightMouseDown = 3,
        RightMouseUp = 4,
        OtherMouseDragged = 27,
    }

    [Flags]
    public enum NSEventMask : ulong
    {
        LeftMouseDown = 1UL << 1,
        RightMouseDown = 1UL << 3,
    }

    public delegate void GlobalEventHandler(NSEvent theEvent);

    public class NSEvent : NSObject
    {
        static readonly List<(NSEventMask Mask, GlobalEventHandler Handler, NSObject Token)> globalMonitors = new List<(NSEventMask, GlobalEventHandler, NSObject)>();

        internal NSEvent(NSEventType type)
        {
            Type = type;
        }

        public NSEventType Type { get; }

        /// <summary>Events outside the app (the "outside" command) reach the handler.</summary>
        public static NSObject AddGlobalMonitorForEventsMatchingMask(NSEventMask mask, GlobalEventHandler handler)
        {
            var token = new NSObject();
            lock (globalMonitors) globalMonitors.Add((mask, handler, token));
            return token;
        }

        public static void RemoveMonitor(NSObject eventMonitor)
        {
            lock (globalMonitors) globalMonitors.RemoveAll(m => m.Token == eventMonitor);
        }

        internal static void DispatchGlobal(NSEvent e)
        {
            List<GlobalEventHandler> handlers;
            lock (globalMonitors) handlers = globalMonitors.Where(m => ((ulong)m.Mask & (1UL << (int)e.Type)) != 0).Select(m => m.Handler).ToList();
            foreach (var h in handlers)
                h(e);
        }
    }
}
