/*
 * Finds an installed program through its App Paths registry entry and starts it with the given
 * arguments, without waiting for it to finish. RunNextLevel asks GetInstalledAppPath for the
 * executable path and launches it only when that path names an existing file.
 */
using System.IO;

namespace upgradeapp
{
    internal static class ExecuteNextLevel
    {
        public static bool RunNextLevel(string cmdlineparams)
        {
            bool success = false;
            string appPathToSearchFor = GetInstalledAppPath("norlevio");
            // When the registry key is missing the path stays null, File.Exists returns false for
            // it, and the method returns false without starting anything.
            if (File.Exists(appPathToSearchFor))
            {
                var processStartInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = appPathToSearchFor,
                    Arguments = cmdlineparams,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };

                using (var process = new System.Diagnostics.Process())
                {
                    process.StartInfo = processStartInfo;
                    process.Start();
                    // True here only means Start was called; the exit code is not read.
                    success = true;
                }

            }
            return success;
        }

        /// <summary>
        /// Get the installed executable
        /// </summary>
        /// <param name="appName"></param>
        /// <returns></returns>
        private static string GetInstalledAppPath(string appName)
        {
            string appPath = null;
            string appKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\" + appName + ".exe";

            using (var key =
                   Microsoft.Win32.Registry.LocalMachine.OpenSubKey(appKey))
            {
                if (key != null)
                {
                    // The default value holds the application's executable; "Path" holds its folder
                    appPath = key.GetValue("").ToString();
                }
            }

            return appPath;
        }
    }
}
