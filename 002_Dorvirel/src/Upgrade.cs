/*
 * Asks a local service for a newer build and, if the user agrees or silent mode is on, downloads
 * the installer into the app's base directory. It then checks the installer's certificate,
 * launches upgradeapp.exe with the file and shuts the app down. The service returns UpgradeInfo as
 * JSON, and versions are compared as dates: BuildInfo.BuildDate against UpgradeInfo.Version. "No
 * upgrade" message boxes appear only when the user started the check.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using Newtonsoft.Json;

namespace Dorvirel
{
    class Upgrade
    {
        /// <summary>
        /// Returns true only after a download that passed validation and launched the upgrader;
        /// declining, any failure and any exception return false.
        /// </summary>
        public bool upgrade_if_available(string branch = null, bool bUserInitiated = false, bool bSilent = false)
        {
            bool rc = false;
            string output = "";
            try
            {
                if (!ServiceInterface.SendCommandToService("getupgradeurl",branch, out output, true))
                    throw new Exception("No upgrade URL available, command failed");

                // A "failure" or empty reply goes through the catch, so a user-started check gets
                // the same message as other errors.
                if (output == "failure" || output == "")
                    throw new Exception("No upgrade URL available: " + output);

                UpgradeInfo upgradeInfo = JsonConvert.DeserializeObject<UpgradeInfo>(output);
                if(upgradeInfo==null)
                {
                    if (bUserInitiated)
                        MessageBox.Show("No upgrade available");
                    return rc;
                }
                //Check version
                MessageBoxResult result = MessageBoxResult.No;
                // Both strings must parse as dates or the catch runs; an upgrade dated the same as
                // the current build counts as none.
                DateTime curVersion = DateTime.Parse(BuildInfo.BuildDate);
                DateTime upgVersion=DateTime.Parse(upgradeInfo.Version);
                if (upgVersion <= curVersion)
                {
                    Logger.Log(string.Format("No Upgrade Available -Current Build {0}  Upgrade build {1} ",curVersion,upgVersion));
                    if (bUserInitiated)
                        MessageBox.Show("No Upgrade Available");
                    return rc;
                }
                Logger.Log(string.Format("Upgrade Available -Current Build {0}  Upgrade build {1} ", curVersion, upgVersion));
                // Silent mode skips the prompt and goes ahead as if Yes was chosen.
                if (!bSilent)
                    result = MessageBox.Show("Upgrade found " + upgradeInfo.Filename + ".  Do you want to upgrade?", "Upgrade", MessageBoxButton.YesNo, MessageBoxImage.Question);
                else
                {
                    result = MessageBoxResult.Yes;
                }
                if (result == MessageBoxResult.Yes)
                {
                    string upgradef = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, upgradeInfo.Filename);
                    string processName = "norlevio";
                    string upgradeApp = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "upgradeapp.exe");
                    rc = FileMover.DownloadFile(upgradeInfo.UpgradeURL, upgradef);
                    // False here means the download itself failed; a downloaded file that fails
                    // the certificate check returns false below.
                    if (rc)
                    {
                        if (!ValidateInstaller(upgradef))
                        {
                            if (bUserInitiated)
                                MessageBox.Show("Upgrade download failed");
                            return false;
                        }
                        //Launch upgrade app
                        string newappname = "\"" + upgradef + "\"";
                        // The path is quoted so a base directory containing spaces stays one
                        // argument, and "/Silent" is added only in silent mode.
                        string slnt = bSilent ? "/Silent" : "";

                        ProcessStartInfo start = new ProcessStartInfo();
                        start.FileName = upgradeApp;
                        start.Arguments = processName + " " + newappname + " " + slnt;
                        start.UseShellExecute = false;
                        start.RedirectStandardOutput = true;
                        start.RedirectStandardError = true;
                        // Disposing the Process releases only this handle; the started upgrader
                        // keeps running, and its redirected output is never read.
                        using (Process process = new Process())
                        {
                            process.StartInfo = start;
                            process.Start();
                        }

                        // The app shuts down right after starting the upgrader and does not wait
                        // for it.
                        App.Current.Shutdown();
                        return rc;
                    }
                    else
                    {
                        // Reached when DownloadFile reports failure.
                        if (bUserInitiated)
                            MessageBox.Show("No Upgrade Available");
                    }
                    return rc;
                }

            }
            catch (Exception ex)
            {
                if (bUserInitiated)
                    MessageBox.Show("No Upgrade Available"); 
                Logger.Log("Upgrade click: "+ex.Message);
            }
            return rc;
        }

        /// <summary>
        /// Any exception, including file bytes that don't load as a certificate, gives false.
        /// Verify checks the certificate chain under the default policy, and InstallerSignature
        /// does the publisher check.
        /// </summary>
        private static bool ValidateInstaller(string installerFilePath)
        {
            bool result = false;
            try
            {
                // Load the installer package file
                byte[] fileBytes = File.ReadAllBytes(installerFilePath);
                X509Certificate2 cert = new X509Certificate2(fileBytes);

                // Check that the certificate is valid and that the file is intact and from our publisher
                if (cert.Verify() && InstallerSignature.IsFromOwnPublisher(installerFilePath, cert))
                {
                    Logger.Log("Installer package verified: " + installerFilePath);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error validating installer package: " + ex.Message);
            }

            return result;
        }
    }
}
