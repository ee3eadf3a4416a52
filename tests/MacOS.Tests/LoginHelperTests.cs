using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace MacOS.Tests
{
    /// <summary>
    /// 004: the login helper run as macOS runs it, from Contents/Library/LoginItems of the main app's
    /// bundle (built here in a temporary folder, with a script as the main app's program).
    /// </summary>
    public class LoginHelperTests : IDisposable
    {
        readonly string root = Directory.CreateTempSubdirectory("loginhelper").FullName;
        string App => Path.Combine(root, "Applications", "Secure Authentication Suite.app");
        string Marker => Path.Combine(root, "started");

        public void Dispose()
        {
            // End the main-app scripts these tests started (their ids are in the marker).
            if (File.Exists(Marker))
                foreach (var line in File.ReadAllLines(Marker))
                    if (int.TryParse(line, out var pid))
                        try { Process.GetProcessById(pid).Kill(); } catch (ArgumentException) { } catch (InvalidOperationException) { }
            Directory.Delete(root, true);
        }

        void MakeBundle(string programName, string infoExecutable)
        {
            var helper = Path.Combine(App, "Contents", "Library", "LoginItems", "SecureAuthSuiteMacLoginHelper.app", "Contents", "MacOS");
            Directory.CreateDirectory(helper);
            var bin = AppContext.BaseDirectory;
            foreach (var f in new[] { "SecureAuthSuiteMacLoginHelper.dll", "SecureAuthSuiteMacLoginHelper.runtimeconfig.json", "MacOS.dll", "libmacos_standin.so" })
                File.Copy(Path.Combine(bin, f), Path.Combine(helper, f));
            var macos = Path.Combine(App, "Contents", "MacOS");
            Directory.CreateDirectory(macos);
            File.WriteAllText(Path.Combine(App, "Contents", "Info.plist"),
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict>" +
                "<key>CFBundleIdentifier</key><string>com.lormetia.sas</string>" +
                (infoExecutable != null ? $"<key>CFBundleExecutable</key><string>{infoExecutable}</string>" : "") +
                "</dict></plist>");
            var program = Path.Combine(macos, programName);
            File.WriteAllText(program, $"#!/bin/sh\necho $$ >> \"{Marker}\"\nexec sleep 60 </dev/null >/dev/null 2>&1\n");
            File.SetUnixFileMode(program, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }

        string RunHelper()
        {
            var dll = Path.Combine(App, "Contents", "Library", "LoginItems", "SecureAuthSuiteMacLoginHelper.app", "Contents", "MacOS", "SecureAuthSuiteMacLoginHelper.dll");
            var psi = new ProcessStartInfo("dotnet") { RedirectStandardError = true, RedirectStandardInput = true, UseShellExecute = false };
            psi.ArgumentList.Add(dll);
            psi.Environment["HOME"] = root;
            using (var p = Process.Start(psi))
            {
                p.StandardInput.Close();
                var err = p.StandardError.ReadToEndAsync();
                Assert.True(p.WaitForExit(60000), "the helper did not quit");
                return err.Result;
            }
        }

        int[] Started()
        {
            for (int i = 0; i < 100 && !File.Exists(Marker); i++)
                Thread.Sleep(100);
            return File.Exists(Marker) ? File.ReadAllLines(Marker).Select(int.Parse).ToArray() : new int[0];
        }

        [Fact]
        public void LaunchesTheMainAppUnlessItRuns_ThenQuits()
        {
            MakeBundle("Secure Authentication Suite", null);

            var log = RunHelper();

            Assert.Contains("Secure Authentication Suite not found in running apps", log);
            Assert.Contains($"path found: {App}/Contents/MacOS/Secure Authentication Suite", log);
            Assert.Contains("Secure Authentication Suite launched", log);
            Assert.Contains("terminating", log);
            Assert.Single(Started());

            // The main app now runs: the helper only quits.
            log = RunHelper();

            Assert.DoesNotContain("not found in running apps", log);
            Assert.Contains("terminating", log);
            Thread.Sleep(300);
            Assert.Single(Started());
        }

        [Fact]
        public void ProgramPathNotLaunchable_FallsBackToTheBundle()
        {
            // The bundle's program has another name than the one the helper tries first.
            MakeBundle("sas", "sas");

            var log = RunHelper();

            Assert.DoesNotContain("Secure Authentication Suite launched", log);
            Assert.Contains("terminating", log);
            Assert.Single(Started());
        }
    }
}
