using System.Linq;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mac.Data;
using Secure.Auth.Suite.Mac.Models;
using Secure.Auth.Suite.Mac.Views;
using Xunit;

namespace SecureAuthSuite.Tests
{
    /// <summary>
    /// The popover's parent screen from the storyboard: its first screen, and navigation handing
    /// a screen its data.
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

                using (var dbCtx = new AppDbContext())
                {
                    dbCtx.Accounts.Add(new Account { UserId = "alice@example.test", Name = "alice", IsDefault = true });
                    dbCtx.SaveChanges();
                }
                parent = ParentViewController.NewInstance();
                _ = parent.View;
                Assert.Equal("alice@example.test", parent.SessionUser.UserId);
                Assert.IsType<ProductsController>(Shown(parent));

                parent.Navigate(ViewState.Settings, null);
                Assert.IsType<SettingsController>(Shown(parent));
                Assert.Equal(2, parent.ChildViewControllers.Length);
            }
        }

        private static AppKit.NSViewController Shown(ParentViewController parent)
        {
            return parent.ChildViewControllers.Single(x => parent.View.Subviews.Contains(x.View));
        }
    }
}
