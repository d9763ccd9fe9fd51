using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;


namespace upgradeapp
{
    /// <summary>
    /// Waits for the program to exit, then runs the installer of its new version.
    /// </summary>
    class Program
    {
        static string processpath;
        static bool bSilent;
        static void Main(string[] args)
        {
            

            Logger.Log("UpgradeApp Starting");
            try
            {
                // wait for the process to exit,
                // then kick off the new install.

                if (args.Length < 2)
                {
                    // log the usage
                    Logger.Log("Current Version 3-28-2024 12:18pm");
                    Logger.Log("Usage: upgradeapp <ProcessToKill> <UpgradeExecutablePath>  /Silent");
                    return;
                }
                else
                {
                    
                    // log the arguments
                    string processName = args[0];
                    string upgradeExecutablePath = args[1];
                    string cmdlineparams = "";

                    Logger.Log("Arg 1 is " + args[0] + ".");
                    Logger.Log("Arg 2 is " + args[1] + ".");
                    if (args.Length > 2)
                    {
                        Logger.Log("Arg 3 is " + args[2] + ".");
                        if (args.Length == 4)
                            Logger.Log("Arg 4 is " + args[3] + ".");
                    }

                    if (args.Length == 3 && (args[2] == "/Silent"))
                    {
                        Logger.Log("Silent mode enabled.");
                        bSilent = true;
                        cmdlineparams = "/Silent";
                    }


                    if (ValidateInstaller(upgradeExecutablePath))
                    {
                        // wait for the process to exit
                        Logger.Log("Calling Wait for exit");
                        if (WaitForExit(processName))
                        {
                            Logger.Log("Calling Run Upgrade");
                            // run the upgrade
                            if (RunUpgrade(upgradeExecutablePath))
                            {
                                Logger.Log("Upgrade: Program successfully upgraded.");
                            }
                            else
                            {
                                Logger.Log("Upgrade: Program failed to upgrade.");

                                ExecuteNextLevel.RunNextLevel("/noupgrade");
                                return;
                            }
                        }
                        else
                        {
                            Logger.Log(processName
                                       + " did not exit successfully."
                                       );
                            return;
                        }
                       
                    }
                    else
                    {
                        Logger.Log("Installer failed validation.");
                        return;
                    }
                
                }

              
            }
            catch (Exception ex)
            {
                Logger.Log("Upgrade failed: " + ex.Message);
            }
            Logger.Log("Upgrade process completed.");

        }

        /// <summary>
        /// Log the running instances of the executable and remember its path
        /// </summary>
        /// <param name="processName"></param>
        private static void LogRunningInstances(string processName)
        {
            Process[] processes = Process.GetProcessesByName(processName);

            foreach (var process in processes)
            {
                processpath = process.MainModule.FileName;
                Logger.Log(string.Format(" did not Killed {0} process with ID: {1} and path {2}", processName, process.Id, processpath));
              
            }
        }
        /// <summary>
        /// Run the the same exactable with the same parameters
        /// </summary>
        private static void RunMeAgain(string arg1, string arg2, string arg3)
        {
            // get the current file name
            var currentExe = Process.GetCurrentProcess().MainModule.FileName;
            var processStartInfo = new ProcessStartInfo
            {
                FileName = currentExe,
                Arguments = arg1 + " " + arg2 + " " + arg3 + " /secondary",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };

            using (var process = new Process())
            {
                process.StartInfo = processStartInfo;
                process.Start();
                
            }
            Logger.Log("Secondary process started.");
        }

        /// <summary>
        /// Get the current filename
        /// </summary>
        /// <returns></returns>
        private static string GetCurrentFilename()
        {
            string currentExe = Process.GetCurrentProcess().MainModule.FileName;
            return Path.GetFileName(currentExe);
        }

        /// <summary>
        /// Rename the file according to the oldname and the new name. If the final filename already exists
        /// and notiffileexists is set, or the rename fails, return null.
        /// </summary>
        /// <param name="oldname">old name</param>
        /// <param name="newname">new name</param>
        /// <param name="notiffileexists">true: do not rename if the new file already exists</param>
        /// <returns>Old filename.</returns>
        private static string Rename(string oldname, string newname, bool notiffileexists = false)
        {
            // get the current folder
            string currentExe = Process.GetCurrentProcess().MainModule.FileName;
            var BaseDirectory = Path.GetDirectoryName(currentExe);
            var finalPath = Path.Combine(BaseDirectory, newname);
            var oldPath = Path.Combine(BaseDirectory, oldname);
            try
            {
                if ((File.Exists(finalPath) & notiffileexists))
                {
                    Logger.Log($"File {finalPath} already exists.");
                    return null;
                }
                if (File.Exists(finalPath))
                    File.Delete(finalPath);

                File.Move(oldPath, finalPath);


            }
            catch (Exception ex)
            {
                Console.WriteLine("Error renaming executable: " + ex.Message);
                return null;
            }
            return oldname;
        }
        /// <summary>
        /// Wait while the process is running to exit. If the process exits return true.
        /// 
        /// </summary>
        /// <param name="processName"></param>
        /// <returns></returns>
        private static bool WaitForExit(string processName)
        {
            bool processterminated = false;
            // return true if the process does not exist or has exited.
            for (int i = 0; i < 120; i++)
            {
 
                if (Process.GetProcessesByName(processName).Length > 0)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                else
                {
                    break;
                }
            }

            //
            // now that the process has exited, wait for the executable to be released.

            if (processpath == null)
            {
                Logger.Log("Process path is null");
                return true;
            }

            // wait for approx 1 minute to release the executable, if the file is not released, return false

            for (int i = 0; i < 60; i++)
            {
                try
                {
                    var file = File.Open(processpath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                    if (file != null)
                    {
                        file.Close();
                        processterminated = true;
                        break;
                    }
                    else
                    {
                        Logger.Log("Issue opening file: " + processpath);
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                catch (Exception e)
                {
                    Logger.Log("Error opening file: " + e.Message);
                    System.Threading.Thread.Sleep(1000);
                }
            }
            return processterminated;
        }

        //
        // synchronous process: run the installer and wait until it has finished
        // 
        private static bool RunUpgrade(string upgradeExecutablePath)
        {
            bool success = false;
            try
            {
                bSilent = false;
                Logger.Log("Inside upgrade app with upgrade path " + upgradeExecutablePath);
               
                string silentParam = bSilent ? "/qn" : "";
                var processStartInfo = new ProcessStartInfo
                {
                    FileName = "msiexec.exe", 
                    Arguments = $"/i \"{upgradeExecutablePath}\" {silentParam} /l* install.log",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };

                using (var process = new Process())
                {
                    process.StartInfo = processStartInfo;


                    int trycount = 0;
                    for (; trycount < 1; trycount++)
                    {
                        // move the running executable out of the way
                        var currentExec = GetCurrentFilename();
                        var oldName = @"old" + currentExec;
                        var newName = Rename(currentExec, oldName, true);

                        if (process.Start())
                        {
                            string output = process.StandardOutput.ReadToEnd();
                            string error = process.StandardError.ReadToEnd();
                            process.WaitForExit();
                            Logger.Log($"Upgrade process exited with code {process.ExitCode}");
                            Logger.Log($"Upgrade process exited with output {output}");
                            Logger.Log($"Upgrade process exited with error {error}");

                            if (process.ExitCode == 0)
                                success = true;

                            Rename(oldName, newName, false);

                            return success;
                        }
                        Rename(oldName, newName, false);
                        Logger.Log("Process Start Failed");
                    }
                }
                 
                 
            }
            catch (Exception ex)
            {
                Logger.Log("Upgrade failed: " + ex.Message);
            }
                Logger.Log("Leaving upgrade app.");
                return success;

        }
        /// <summary>
        /// Method to validate the installer package file
        /// - Read the signing certificate from the installer package
        /// - Check that the certificate chain verifies, and that the file's signature is intact
        ///   and from the publisher that signed this program
        /// </summary>
        /// <param name="installerFilePath"></param>
        /// <returns></returns>
        static bool ValidateInstaller(string installerFilePath)
        {
            bool ok = false;

            try
            {
                // Read the contents of the installer package file
                byte[] fileBytes = File.ReadAllBytes(installerFilePath);

                // Parse the certificate
                X509Certificate2 cert = new X509Certificate2(fileBytes);

                // Verify the certificate signature, the file's signature and its publisher
                if (cert.Verify() && InstallerSignature.IsFromOwnPublisher(installerFilePath, cert))
                {
                    Logger.Log("Installer package verified: " + installerFilePath);
                    ok = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error validating installer package: " + ex.Message);
            }
            return ok;
        }


    }
}
