using System;
using AppKit;
using Foundation;

namespace Secure.Auth.Suite.Mac.Utilities
{
    /// <summary>
    /// Watches mouse events outside the app while started.
    /// </summary>
    internal class EventMonitor
    {
        private readonly NSEventMask mask;
        private readonly Action<NSEvent> handler;
        private NSObject monitor;

        internal EventMonitor(NSEventMask mask, Action<NSEvent> handler)
        {
            this.mask = mask;
            this.handler = handler;
        }

        internal void Start()
        {
            if (monitor == null)
                monitor = NSEvent.AddGlobalMonitorForEventsMatchingMask(mask, e => handler(e)) as NSObject;
        }

        internal void Stop()
        {
            if (monitor != null)
            {
                NSEvent.RemoveMonitor(monitor);
                monitor = null;
            }
        }
    }
}
