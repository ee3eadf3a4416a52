using Foundation;

namespace Secure.Auth.Suite.Mac.Utilities
{
    /// <summary>
    /// Delegate of the user notification centre: notifications show even while the app is in
    /// front.
    /// </summary>
    internal class NotificationHandler : NSUserNotificationCenterDelegate
    {
        public override bool ShouldPresentNotification(NSUserNotificationCenter center, NSUserNotification notification)
        {
            return true;
        }
    }
}
