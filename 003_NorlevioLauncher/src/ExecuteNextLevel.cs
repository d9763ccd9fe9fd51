using System.Diagnostics;
using Microsoft.Win32;

namespace NorlevioLauncher
{
    /// <summary>
    /// Looks up an application registered under the App Paths registry key and starts it if the
    /// registered file exists.
    /// </summary>
    internal static class ExecuteNextLevel
    {
        public static bool RunNextLevel()
        {
            bool status = false;
            string executable = GetInstalledAppDirectory("norlevio");
            // A missing key or value leaves executable null, and File.Exists returns false for
            // null, so nothing is launched.
            if (System.IO.File.Exists(executable) == true)
            {
                System.Diagnostics.Process process = System.Diagnostics.Process.Start(executable);
                status = true;
            }
            return status;
        }

        private static string GetInstalledAppDirectory(string appName)
        {
            string installedDirectory = null;
            string key =
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + appName + ".exe";
            using (RegistryKey localMachineKey = Registry.LocalMachine.OpenSubKey(key))
            {
                if (localMachineKey != null)
                {
                    // Reads the default value, which holds the executable ("Path" holds its folder);
                    // null when the value is absent.
                    installedDirectory = localMachineKey.GetValue("")?.ToString();
                }
            }
  
            return installedDirectory;
        }
    } // ExecuteNextLevel
} // namespace NorlevioLauncher
