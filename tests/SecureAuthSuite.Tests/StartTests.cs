using System.IO;
using System.Linq;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mac.Data;
using Xunit;

namespace SecureAuthSuite.Tests
{
    /// <summary>
    /// Start of the app: the database passphrase in the keychain, the encrypted database and its
    /// migration.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void Passphrase_IsCreatedAndSavedWhenNotFound_AndReadBackWhenFound()
        {
            using (var home = new AppHome())
            {
                var created = home.GetDbPassphrase();
                Assert.False(string.IsNullOrEmpty(created));
                Assert.Contains("SAS-DB-KEY", File.ReadAllText(Path.Combine(home.Home, ".macos-standin", "keychain.json")));

                Assert.Equal(created, home.GetDbPassphrase());
            }
        }

        [Fact]
        public void Passphrase_IsNullWhenTheKeychainCannotSaveIt()
        {
            using (var home = new AppHome())
            {
                // A folder where the keychain file belongs makes every save fail.
                Directory.CreateDirectory(Path.Combine(home.Home, ".macos-standin", "keychain.json"));

                Assert.Null(home.GetDbPassphrase());
            }
        }

        [Fact]
        public void Init_CreatesTheEncryptedDatabaseWithTheInitialMigration()
        {
            using (var home = new AppHome())
            {
                home.InitDatabase();

                using (var dbCtx = new AppDbContext())
                {
                    Assert.Equal(new[] { "20230320100646_InitialCreate" }, dbCtx.Database.GetAppliedMigrations().ToArray());
                    Assert.Equal(0, dbCtx.Accounts.Count());
                }
                var header = Encoding.ASCII.GetString(File.ReadAllBytes(home.DbPath), 0, 15);
                Assert.NotEqual("SQLite format 3", header);
            }
        }

        [Fact]
        public void Init_RecordsTheInitialMigrationForTablesMadeWithoutHistory()
        {
            using (var home = new AppHome())
            {
                using (var dbCtx = new AppDbContext(false))
                {
                    dbCtx.Database.EnsureCreated();
                    dbCtx.Accounts.Add(new Account { UserId = "kept@example.test", IsDefault = true });
                    dbCtx.SaveChanges();
                }

                home.InitDatabase();

                using (var dbCtx = new AppDbContext())
                {
                    Assert.Contains("20230320100646_InitialCreate", dbCtx.Database.GetAppliedMigrations());
                    Assert.Equal("kept@example.test", dbCtx.Accounts.Single().UserId);
                }
            }
        }
    }
}
