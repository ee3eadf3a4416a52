using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Secure.Auth.Suite.Mac;
using Secure.Auth.Suite.Mac.Data;
using Xunit;

// The app keeps its state under HOME (keychain, database), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SecureAuthSuite.Tests
{
    /// <summary>
    /// A fresh home folder for the app and an app delegate holding a database passphrase, as the
    /// app has after its start. The delegate is made without its constructor, which would set the
    /// crypto library's licence and start the app.
    /// </summary>
    public class AppHome : IDisposable
    {
        public readonly string Home;
        private readonly string previousHome;
        public readonly AppDelegate App;

        public AppHome()
        {
            previousHome = Environment.GetEnvironmentVariable("HOME");
            Home = Path.Combine(Path.GetTempPath(), "sas-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);

            App = (AppDelegate)RuntimeHelpers.GetUninitializedObject(typeof(AppDelegate));
            typeof(AppDelegate).GetField("log", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(App, NLog.LogManager.GetLogger("tests"));
            App.DbPassphrase = "test-passphrase";
            typeof(AppDelegate).GetProperty(nameof(AppDelegate.INSTANCE)).SetValue(null, App);
        }

        public string DbPath => Path.Combine(Home, "Library", "Application Support", Xamarin.Essentials.AppInfo.Name, "secure_auth_suite.db");

        /// <summary>
        /// The database created and migrated as at the app's start.
        /// </summary>
        public void InitDatabase()
        {
            using (var dbCtx = new AppDbContext(false))
                dbCtx.Init();
        }

        public string GetDbPassphrase()
        {
            return (string)typeof(AppDelegate).GetMethod("GetDbPassphrase", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(App, null);
        }

        /// <summary>
        /// Runs the app as a program on this home (its database made with the passphrase that the
        /// keychain holds), the typed commands on its input; returns what it printed.
        /// </summary>
        public string RunApp(params string[] commands)
        {
            var psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "SecureAuthSuite.dll"));
            psi.Environment["HOME"] = Home;
            using (var p = Process.Start(psi))
            {
                var output = p.StandardOutput.ReadToEndAsync();
                var errors = p.StandardError.ReadToEndAsync();
                p.StandardInput.WriteLine(string.Join("\n", commands));
                p.StandardInput.Close();
                if (!p.WaitForExit(60000))
                    p.Kill(true);
                return output.Result + errors.Result;
            }
        }

        public void Dispose()
        {
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            Environment.SetEnvironmentVariable("HOME", previousHome);
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
