using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Norlevio.Tests
{
    /// <summary>
    /// Starts the three companion programs as a user does. One class, so the tests that share the
    /// App Paths registry value run one at a time; each restores the value it found.
    /// </summary>
    public class CompanionProgramsTests : IDisposable
    {
        const string AppKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\norlevio.exe";
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string Stubs = Path.GetFullPath(Path.Combine(Bin, "../../../../stubs"));
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "norlevio-" + Guid.NewGuid().ToString("N"))).FullName;
        readonly string app;
        readonly string createdKey; // topmost part of AppKey that did not exist before the test
        readonly object oldExe, oldPath;

        public CompanionProgramsTests()
        {
            // a private copy of the started-app stand-in, so each test reads its own record
            app = Path.Combine(dir, "NorleVio.exe");
            File.Copy(Path.Combine(Stubs, "NorleVio.exe"), app);
            string key = null;
            foreach (string part in AppKey.Split('\\'))
            {
                key = key == null ? part : key + "\\" + part;
                using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key))
                    if (k == null) { createdKey = key; return; }
            }
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(AppKey))
            {
                oldExe = k.GetValue("");
                oldPath = k.GetValue("Path");
            }
        }

        public void Dispose()
        {
            if (createdKey != null)
                Registry.LocalMachine.DeleteSubKeyTree(createdKey, false);
            else
                SetValues(oldExe, oldPath);
            Directory.Delete(dir, true);
        }

        /// <summary>Registers the app as an installer does: the executable in the default value, its folder in "Path".</summary>
        void Register() => SetValues(app, dir);

        /// <summary>Sets the default and "Path" values; a null value is deleted.</summary>
        static void SetValues(object exe, object folder)
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(AppKey))
            {
                foreach (var (name, value) in new[] { ("", exe), ("Path", folder) })
                    if (value != null) k.SetValue(name, value); else k.DeleteValue(name, false);
                k.Flush(); // Mono writes its registry files on Flush, else seconds later
            }
        }

        /// <summary>What the started-app stand-in recorded, or null when it was not started within the wait.</summary>
        string Started(int waitMs = 10000)
        {
            string log = Path.Combine(dir, "norlevio-args.log");
            for (int i = 0; i < waitMs / 100 && !File.Exists(log); i++)
                Thread.Sleep(100);
            return File.Exists(log) ? File.ReadAllText(log).Trim() : null;
        }

        /// <summary>Runs a program with stubs/ on PATH and no display; returns its exit code.</summary>
        int Run(string file, string args, string registryStore = null)
        {
            var psi = new ProcessStartInfo(file, args) { UseShellExecute = false, WorkingDirectory = dir };
            psi.EnvironmentVariables["PATH"] = Stubs + ":" + psi.EnvironmentVariables["PATH"];
            psi.EnvironmentVariables.Remove("DISPLAY");
            if (registryStore != null)
                psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = registryStore;
            using (Process p = Process.Start(psi))
            {
                Assert.True(p.WaitForExit(60000), file + " did not exit");
                return p.ExitCode;
            }
        }

        [Fact]
        public void CmdLauncherStartsTheRegisteredProgram()
        {
            Register();
            Assert.Equal(0, Run("mono", $"\"{Path.Combine(Bin, "CmdLauncher.exe")}\""));
            Assert.Equal("started with:", Started());
        }

        [Fact]
        public void CmdLauncherWithoutTheKeyStartsNothing()
        {
            // an empty registry store of its own: the key is absent
            Assert.Equal(0, Run("mono", $"\"{Path.Combine(Bin, "CmdLauncher.exe")}\"", Directory.CreateDirectory(Path.Combine(dir, "registry")).FullName));
        }

        [Fact]
        public void LauncherSilentStartsTheProgramWithoutAWindow()
        {
            Register();
            // no DISPLAY: a window would make it fail
            Assert.Equal(0, Run("mono", $"\"{Path.Combine(Bin, "NorlevioLauncher.exe")}\" /silent"));
            Assert.Equal("started with:", Started());
        }

        [Fact]
        public void LauncherWindowShowsTheArgumentsAndItsButtonStartsTheProgram()
        {
            Register();
            string shown = null;
            MethodInfo main = typeof(NorlevioLauncher.LauncherForm).Assembly.GetType("NorlevioLauncher.Program")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            var ui = new Thread(() =>
            {
                EventHandler idle = null;
                idle = (s, e) =>
                {
                    Application.Idle -= idle;
                    Form form = Application.OpenForms[0];
                    shown = form.Controls.OfType<Label>().Single().Text;
                    form.Controls.OfType<Button>().Single().PerformClick();
                };
                Application.Idle += idle;
                main.Invoke(null, new object[] { new[] { "a", "b" } });
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(60000), "the window did not close");
            Assert.Equal("arg 0:a arg 1:b", shown);
            Assert.Equal("started with:", Started());
        }

        /// <summary>
        /// Runs upgradeapp through a private copy of the Mono runtime named upgradeapp beside it: under Mono
        /// its "own exe" is the runtime binary, which RunUpgrade renames.
        /// </summary>
        string RunUpgradeapp(string args)
        {
            foreach (string f in new[] { "upgradeapp.exe", "upgradeapp.exe.config" })
                File.Copy(Path.Combine(Bin, f), Path.Combine(dir, f));
            File.Copy(Process.GetCurrentProcess().MainModule.FileName, Path.Combine(dir, "upgradeapp"));
            Register();
            Assert.Equal(0, Run(Path.Combine(dir, "upgradeapp"), $"\"{Path.Combine(dir, "upgradeapp.exe")}\" {args}"));
            Assert.Null(Started(1000));
            Assert.False(File.Exists(Path.Combine(dir, "install.log")), "msiexec ran");
            return File.ReadAllText(Path.Combine(dir, "upgradeapp.log"));
        }

        [Fact]
        public void UpgradeappWithTooFewArgumentsLogsTheUsage()
        {
            string log = RunUpgradeapp("NorleVio");
            Assert.Contains("Current Version 3-28-2024 12:18pm", log);
            Assert.Contains("Usage: upgradeapp <ProcessToKill> <UpgradeExecutablePath>  /Silent", log);
        }

        [Fact]
        public void UpgradeappRejectsAnInstallerThatFailsValidation()
        {
            string package = Path.Combine(dir, "setup.msi");
            File.WriteAllText(package, "not a signed package");
            Assert.Contains("Installer failed validation.", RunUpgradeapp($"NorleVio \"{package}\""));
        }
    }
}
