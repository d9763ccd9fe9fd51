/*
 * Reads an executable path from the machine-wide App Paths registry entry for a fixed name and
 * starts that program when the file exists.
 */
using Microsoft.Win32;

namespace CmdLauncher
{
    class Program
    {
        static void Main(string[] args)
        {
            var appPath = GetInstalledAppPath("norlevio");

            // A null path from a missing key or value makes File.Exists return false, so nothing
            // starts.
            if(System.IO.File.Exists(appPath))
                System.Diagnostics.Process.Start(appPath);
        }

        private static string GetInstalledAppPath(string appName)
        {
            string installPath = null;
            string keyPath = $@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\{appName}.exe";
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                if (rk != null)
                {
                    // The key's default value holds the executable; "Path" holds its folder.
                    installPath = rk.GetValue("")?.ToString();
                }
            }
            // Null unless the key exists and has a default value.
            return installPath;
        }
    }
}
