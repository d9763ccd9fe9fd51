/*
 * Looks up the path registered for norlevio.exe under the machine-wide App Paths registry key and
 * starts that program if the file exists. The lookup yields null when the key or value is missing,
 * and File.Exists returns false for null, so nothing launches then.
 */
using System.Diagnostics;
using Microsoft.Win32;

namespace NorlevioLauncher
{
    internal static class ExecuteNextLevel
    {
        /// <summary>
        /// Returns true once the file exists and Process.Start has been called, and false
        /// otherwise.
        /// </summary>
        public static bool RunNextLevel()
        {
            bool status = false;
            string executable = GetInstalledAppPath("norlevio");
            if (System.IO.File.Exists(executable) == true)
            {
                Process.Start(executable);
                status = true;
            }
            return status;
        }

        private static string GetInstalledAppPath(string appName)
        {
            string installedPath = null;
            // For "norlevio" this gives App Paths\norlevio.exe; only HKEY_LOCAL_MACHINE is
            // searched.
            string key =
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + appName + ".exe";
            // OpenSubKey returns null for a missing key, and the using block disposes the opened
            // key.
            using (RegistryKey localMachineKey = Registry.LocalMachine.OpenSubKey(key))
            {
                if (localMachineKey != null)
                {
                    // Reads the default value, which holds the executable ("Path" holds its folder);
                    // null when the value is absent.
                    installedPath = localMachineKey.GetValue("")?.ToString();
                }
            }
  
            return installedPath;
        }
    } // ExecuteNextLevel
} // namespace NorlevioLauncher
