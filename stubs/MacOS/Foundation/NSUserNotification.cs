// Stand-in for the macOS API: user notifications, printed to standard output where macOS would show them.
using System;
using System.Collections.Generic;

namespace Foundation
{
    public interface INSUserNotificationCenterDelegate
    {
    }

    public class NSUserNotificationCenterDelegate : NSObject, INSUserNotificationCenterDelegate
    {
        public virtual void DidDeliverNotification(NSUserNotificationCenter center, NSUserNotification notification)
        {
        }

        public virtual void DidActivateNotification(NSUserNotificationCenter center, NSUserNotification notification)
        {
        }

        public virtual bool ShouldPresentNotification(NSUserNotificationCenter center, NSUserNotification notification)
        {
            return false;
        }
    }

    public class NSUserNotification : NSObject
    {
        public static readonly string NSUserNotificationDefaultSoundName = "DefaultSoundName";

        public string Title { get; set; }

        public string Subtitle { get; set; }

        public string InformativeText { get; set; }

        public string SoundName { get; set; }

        public string Identifier { get; set; }

        public NSDictionary UserInfo { get; set; }

        public NSDate DeliveryDate { get; internal set; }

        public bool Presented { get; internal set; }
    }

    public class NSDate : NSObject
    {
        internal NSDate(DateTime value)
        {
            Value = value;
        }

        internal DateTime Value { get; }

        public override string ToString()
        {
            return Value.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss +0000");
        }
    }

    public class NSUserNotificationCenter : NSObject
    {
        static readonly NSUserNotificationCenter defaultCenter = new NSUserNotificationCenter();
        readonly List<NSUserNotification> delivered = new List<NSUserNotification>();

        NSUserNotificationCenter() { }

        public static NSUserNotificationCenter DefaultUserNotificationCenter => defaultCenter;

        public INSUserNotificationCenterDelegate Delegate { get; set; }

        public NSUserNotification[] DeliveredNotifications
        {
            get { lock (delivered) return delivered.ToArray(); }
        }

        /// <summary>
        /// Delivers at once and prints the banner macOS would show (a menu-bar app is not the
        /// frontmost app, so its banners are shown).
        /// </summary>
        public void DeliverNotification(NSUserNotification notification)
        {
            notification.DeliveryDate = new NSDate(DateTime.Now);
            lock (delivered) delivered.Add(notification);
            var d = Delegate as NSUserNotificationCenterDelegate;
            notification.Presented = true;
            AppKit.Screen.Print($"[notification] {notification.Title}" +
                                (string.IsNullOrEmpty(notification.Subtitle) ? "" : " - " + notification.Subtitle) +
                                (string.IsNullOrEmpty(notification.InformativeText) ? "" : ": " + notification.InformativeText));
            d?.DidDeliverNotification(this, notification);
        }

        public void RemoveDeliveredNotification(NSUserNotification notification)
        {
            lock (delivered) delivered.Remove(notification);
        }

        public void RemoveAllDeliveredNotifications()
        {
            lock (delivered) delivered.Clear();
        }
    }
}
