/*
 * Runs a helper app that starts the main app if it is not already running and then quits itself.
 * Main hands control to the AppKit run loop, and HelperAppDelegate does all the work in
 * DidFinishLaunching, logging each step.
 */
using Foundation;
using AppKit;
using System.Linq;

namespace Secure.Auth.Suite.Mac.LoginHelper
{
    static class MainClass
    {
        static void Main(string[] args)
        {
            NSApplication.Init();
            NSApplication.Main(args);
        }
    }

    [Register("HelperAppDelegate")]
    public class HelperAppDelegate : NSApplicationDelegate
    {
        static readonly string TAG = "Secure Authentication Suite LoginHelper";

        public HelperAppDelegate()
        {
        }

        public override void DidFinishLaunching(NSNotification notification)
        {
            Log.NSLog($"[{TAG}]: starting");

            // Launch Secure Authentication Suite unless it is already running, then quit.
            if (!NSWorkspace.SharedWorkspace.RunningApplications.Any(a => a.BundleIdentifier == "com.lormetia.sas"))
            {
                Log.NSLog($"[{TAG}]: Secure Authentication Suite not found in running apps");

                // 1. Get the path to the parent app
                NSString path = new NSString(NSBundle.MainBundle.BundlePath).DeleteLastPathComponent().DeleteLastPathComponent().DeleteLastPathComponent().DeleteLastPathComponent();

                // 2. Create a path to the main app
                string mainAppPath = path + "/Contents/MacOS/Secure Authentication Suite";
                // The four removals climb from the helper bundle to the parent, so
                // X.app/Contents/Library/LoginItems/Helper.app becomes X.app.
                Log.NSLog($"[{TAG}]: path found: " + mainAppPath);

                // If launching the executable path fails, the parent bundle path itself is tried,
                // and that second result is not checked.
                if (NSWorkspace.SharedWorkspace.LaunchApplication(mainAppPath))
                {
                    Log.NSLog($"[{TAG}]: Secure Authentication Suite launched");
                }
                else
                {
                    NSWorkspace.SharedWorkspace.LaunchApplication(path);
                }
            }

            // Terminate runs whether or not a launch happened or succeeded, so the helper never
            // stays running; WillTerminate then logs.
            NSApplication.SharedApplication.Terminate(this);
        }

        public override void WillTerminate(NSNotification notification)
        {
            Log.NSLog($"[{TAG}]: terminating");
        }
    }
}
