using System.Linq;
using System.Text.RegularExpressions;
using AppKit;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mac;
using Secure.Auth.Suite.Mac.Data;
using Secure.Auth.Suite.Mac.Extensions;
using Secure.Auth.Suite.Mac.Models;
using Secure.Auth.Suite.Mac.Views;
using Xunit;

namespace SecureAuthSuite.Tests
{
    /// <summary>
    /// The popover's parent screen from the storyboard: its first screen, and navigation handing
    /// a screen its data; the screens it shows (Accounts; Settings in the running app).
    /// </summary>
    public class ParentScreenTests
    {
        [Fact]
        public void FirstScreen_IsSignInWithoutAccount_AndProductsWithOne()
        {
            using (var home = new AppHome())
            {
                home.InitDatabase();
                var parent = ParentViewController.NewInstance();
                _ = parent.View;
                Assert.IsType<AuthenticationController>(Shown(parent));

                Save(new Account { UserId = "alice@example.test", Name = "alice", IsDefault = true });
                parent = ParentViewController.NewInstance();
                _ = parent.View;
                Assert.Equal("alice@example.test", parent.SessionUser.UserId);
                Assert.IsType<ProductsController>(Shown(parent));

                parent.Navigate(ViewState.Settings, null);
                Assert.IsType<SettingsController>(Shown(parent));
                Assert.Equal(2, parent.ChildViewControllers.Length);
            }
        }

        [Fact]
        public void Accounts_ListsTheStoredAccountsInItsTable()
        {
            using (var home = new AppHome())
            {
                home.InitDatabase();
                Save(new Account { UserId = "alice@example.test", Name = "Alice", IsDefault = true }, new Account { UserId = "bob@example.test", Name = "Bob" });
                var parent = ParentViewController.NewInstance();
                _ = parent.View;

                parent.Navigate(ViewState.Accounts, null);

                var table = Assert.IsType<AccountsController>(Shown(parent)).View.Subviews.OfType<NSTableView>().Single();
                var rows = table.Subviews.Select(row => string.Join(" ", row.Subviews.OfType<NSTextField>().Select(x => x.StringValue))).ToArray();
                Assert.Equal(2, rows.Length);
                Assert.Contains("Alice", rows[0]);
                Assert.Contains("Bob", rows[1]);
            }
        }

        [Fact]
        public void SettingsSendLogs_ComposesAnEmailToTheSupportContactWithTheLog()
        {
            using (var home = HomeWithAccount())
            {
                var output = home.RunApp("status", "click OnOpenSettingsClicked:", "click OnSendLogsClicked:");

                Assert.Contains("[e-mail compose]\nTo: support@example.test\n", output);
                Assert.Matches(Regex.Escape("Attachment: " + FileSystemExtensions.GetLogFilePath()) + @" \(\d+ bytes\)", output);
            }
        }

        [Fact]
        public void SettingsQuit_AsksToConfirm_AndCancelKeepsTheAppRunning()
        {
            using (var home = HomeWithAccount())
            {
                var output = home.RunApp("status", "click OnOpenSettingsClicked:", "click OnQuitApplicationClicked:", "alert Cancel", "show");

                var alert = output.IndexOf($"[alert sheet] {Resources.QuitAlertTitle} - {Resources.QuitAlertMessage}\n  1) Quit\n  2) Cancel");
                Assert.True(alert >= 0, output);
                Assert.Matches(@"\[SettingsController\][\s\S]*\[end of input: quitting\]", output.Substring(alert));
            }
        }

        /// <summary>
        /// A home as the app leaves it after a sign-in: the database passphrase in the keychain and
        /// a default account with its support contact.
        /// </summary>
        private static AppHome HomeWithAccount()
        {
            var home = new AppHome();
            home.App.DbPassphrase = home.GetDbPassphrase();
            home.InitDatabase();
            Save(new Account { UserId = "alice@example.test", Name = "Alice", ContactEmail = "support@example.test", IsDefault = true });
            return home;
        }

        private static void Save(params Account[] accounts)
        {
            using (var dbCtx = new AppDbContext())
            {
                dbCtx.Accounts.AddRange(accounts);
                dbCtx.SaveChanges();
            }
        }

        private static AppKit.NSViewController Shown(ParentViewController parent)
        {
            return parent.ChildViewControllers.Single(x => parent.View.Subviews.Contains(x.View));
        }
    }
}
