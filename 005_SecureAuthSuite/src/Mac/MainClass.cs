/*
 * Starts the macOS app: Init must come before Main, which runs the AppKit event loop.
 */
using AppKit;

namespace Secure.Auth.Suite.Mac
{
    static class MainClass
    {
        static void Main(string[] args)
        {
            NSApplication.Init();
            NSApplication.Main(args);
        }
    }
}
