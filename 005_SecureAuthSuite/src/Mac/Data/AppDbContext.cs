/*
 * Provides an Entity Framework Core context over an encrypted SQLite file in the user's
 * Application Support folder, opened with the app delegate's passphrase. By default the
 * constructor opens the connection and Dispose closes it, so one connection serves the whole life
 * of a context. Init must run before the database is used: it sets up the SQLite provider and
 * migrates the schema. If migration fails on a database that has no recorded migrations, it marks
 * the initial migration as applied and migrates again.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Data.Sqlite;
using SQLitePCL;
using Secure.Auth.Suite.Common.Models.Data;
using Xamarin.Essentials;
using Attribute = Secure.Auth.Suite.Common.Models.Data.Attribute;

namespace Secure.Auth.Suite.Mac.Data
{
    public class AppDbContext : DbContext, IDisposable
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public DbSet<Account> Accounts { get; set; }
        public DbSet<Attribute> Attributes { get; set; }
        public DbSet<Certificate> Certificates { get; set; }
        public DbSet<Device> Devices { get; set; }
        public DbSet<Notification> Notifications { get; set; }
        public DbSet<Profile> Profiles { get; set; }
        public DbSet<TrustedAuthority> TrustedAuthorities { get; set; }

        /// <summary>
        /// When openConnection is true, the connection is held open until Dispose, because EF Core
        /// leaves a connection that was opened by hand open between queries.
        /// </summary>
        public AppDbContext(bool openConnection = true)
        {
            if (openConnection)
                Database.OpenConnection();
        }

        internal void Init()
        {
            // The native SQLite provider has to be registered before migration issues its first
            // SQLite call.
            Batteries_V2.Init();
            VerififyMigration();
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            base.OnConfiguring(optionsBuilder);

            var dbDir = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                "Library",
                "Application Support",
                AppInfo.Name);
            log.Debug($"Db path: {dbDir}");

            // On first run the folder does not exist yet, and SQLite cannot create the file
            // without it.
            if (!System.IO.Directory.Exists(dbDir))
                System.IO.Directory.CreateDirectory(dbDir);

            var dbPath = System.IO.Path.Combine(dbDir, "secure_auth_suite.db");

            // The passphrase from the app delegate is put in the connection string, so every
            // context opens the same file with the same key. No shared cache: the encrypting
            // SQLite can't open the read-only connection EF uses to check the file in a shared
            // cache ("malformed database schema").
            var connStrBuilder = new SqliteConnectionStringBuilder($"Data Source={dbPath}")
            {
                Mode = SqliteOpenMode.ReadWriteCreate,
                Password = AppDelegate.INSTANCE.DbPassphrase
            };

            optionsBuilder.UseSqlite(connStrBuilder.ToString());
        }

        /// <summary>
        /// Closes the connection opened in the constructor before the base context is torn down.
        /// </summary>
        public void Dispose()
        {
            Database.CloseConnection();
            base.Dispose();
        }

        private void VerififyMigration()
        {
            try
            {
                log.Info("Migrating database..");
                Database.Migrate();
                log.Info($"Database migrated successfully [{Database.GetAppliedMigrations().LastOrDefault()}].");
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to migrate database");

                log.Info("Checking for existing migration");

                // First check whether there is a migration already applied.
                var currentMigration = Database.GetAppliedMigrations().FirstOrDefault();
                // If any migration is already recorded, the original failure is only logged and
                // the schema stays as it is.
                if (currentMigration != null)
                {
                    log.Info($"Applied migration found [{currentMigration}], exiting.");
                    return;
                }

                log.Info("Manually updating the migration history to InitialCreate");

                // Current migration not found so we need to manually update the migration history.
                var migration = "20230320100646_InitialCreate";
                var version = "5.0.17";

                // The values are sent as parameters. Afterwards Migrate treats InitialCreate as
                // done and runs only the migrations that follow it, which fits a file whose tables
                // exist but whose history is empty.
                Database.ExecuteSqlInterpolated($"INSERT INTO __EFMigrationsHistory VALUES ({migration}, {version})");
                SaveChanges();
                
                log.Info("Retrying database migration..");

                // Ok now migrate.
                Database.Migrate();

                log.Info($"Database migrated successfully [{Database.GetAppliedMigrations().LastOrDefault()}].");
            }
        }
    }
}
