// Stand-in for the macOS API: the user notification centre and its delegate.
using System;

namespace Foundation
{
    public interface INSUserNotificationCenterDelegate
    {
    }

    public class NSUserNotificationCenterDelegate : NSObject, INSUserNotificationCenterDelegate
    {
        public virtual bool ShouldPresentNotification(NSUserNotificationCenter center, NSUserNotification notification)
        {
            return false;
        }
    }

    public class NSUserNotification : NSObject
    {
    }

    public class NSUserNotificationCenter : NSObject
    {
        static readonly NSUserNotificationCenter defaultCenter = new NSUserNotificationCenter();

        NSUserNotificationCenter() { }

        public static NSUserNotificationCenter DefaultUserNotificationCenter => defaultCenter;

        public INSUserNotificationCenterDelegate Delegate { get; set; }
    }
}
