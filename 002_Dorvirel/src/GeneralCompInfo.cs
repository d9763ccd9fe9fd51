/*
 * Collects machine counts into static fields: running processes, services, top-level Program Files
 * folders and bytes in the top level of the temp folder. The static constructor fills them on
 * first use of the class, and RefreshCompInfo fills them again. UpdateCompInfo copies these cached
 * numbers into an AppInfo, so a caller wanting current figures calls RefreshCompInfo first.
 * UpdateBatteryStatus instead reads the power state live on each call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;

namespace Dorvirel
{
    static class GeneralCompInfo
    {
        private static int totalProcesses;
        private static int totalServices;
        private static int totalAppsInstalled;
        private static long totalTemporaryFileSize;
        private static bool isRunningOnBattery;

        /// <summary>
        /// These probes run on first access to any member; an exception from one surfaces as a
        /// TypeInitializationException, and the class stays unusable for the rest of the process.
        /// </summary>
        static GeneralCompInfo()
        {
            totalProcesses = GetTotalProcesses();
            totalServices = GetTotalServices();
            totalAppsInstalled = GetTotalAppsInstalled();
            totalTemporaryFileSize = GetTotalTemporaryFileSize();
            isRunningOnBattery = IsRunningOnBattery();
        }
        /// <summary>
        /// Copies the snapshot taken at the last refresh, not live values; battery data is left to
        /// UpdateBatteryStatus.
        /// </summary>
        public static bool UpdateCompInfo(AppInfo appinfo)
        {
            bool rc = false;
            try
            {
                //Update AppInfo with Comp Info
                appinfo.totalProcesses = totalProcesses;
                appinfo.totalServices =totalServices;
                appinfo.totalAppsInstalled=totalAppsInstalled;
                appinfo.totalTempFileSize=totalTemporaryFileSize;
                rc = true;
            }
    catch (Exception ex)
    {
                Logger.Log("UpdateCompInfo:"+ex.Message);
            }

            return rc;
	}
        /// <summary>
        /// Each call adds one sample and counts it as on battery only when unplugged; for example,
        /// three calls with one of them unplugged leave OnBatteryCount at 1 and OnBatterySamples at
        /// 3, a one-third share.
        /// </summary>
        public static bool UpdateBatteryStatus(AppInfo appinfo)
        {
            bool rc = false;
            try
            {
                if (IsRunningOnBattery())
                {
                    //Update Battery
                    appinfo.OnBatteryCount++;
                }
                appinfo.OnBatterySamples++;
                rc=true;
            }
            catch (Exception ex)
            {
                Logger.Log("UpdateCompInfo:" + ex.Message);
            }

            return rc;
        }

        /// <summary>
        /// Exceptions from the probes reach the caller here, since nothing catches them; when the
        /// method returns, it returns true.
        /// </summary>
        public static bool RefreshCompInfo()
        {

            totalProcesses = GetTotalProcesses();
            totalServices=GetTotalServices();
            totalAppsInstalled=GetTotalAppsInstalled();
            totalTemporaryFileSize=GetTotalTemporaryFileSize();
            isRunningOnBattery=IsRunningOnBattery();

            return true;
        }

        private static int GetTotalProcesses()
        {
            return Process.GetProcesses().Length;
        }

        private static int GetTotalServices()
        {
            return ServiceController.GetServices().Length;
        }

        /// <summary>
        /// Counts only the immediate subfolders, and ProgramFiles resolves to the folder matching
        /// the process bitness, so the other Program Files folder is not counted.
        /// </summary>
        private static int GetTotalAppsInstalled()
        {
            string programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            int totalApps = Directory.GetDirectories(programFilesPath).Length;
            return totalApps;
        }

        private static long GetTotalTemporaryFileSize()
        {
            // Get the path to the temporary files directory
            string path = Path.GetTempPath();

            // Get all the files in the temporary files directory
            string[] files = Directory.GetFiles(path);
            // Only files directly in the temp folder are summed; subfolders are not searched.
            long totalSize = 0;

            // Loop through each file in the directory
            foreach (string file in files)
            {
                // Get the size of the file and add it to the total size; a file deleted since the
                // listing no longer counts
                FileInfo fileInfo = new FileInfo(file);
                try
                {
                    totalSize += fileInfo.Length;
                }
                catch (FileNotFoundException)
                {
                }
            }
            // Return the total size of the temporary files directory
            return totalSize;
        }
        /// <summary>
        /// Only Offline counts as battery, so an Unknown power line status reads as plugged in.
        /// </summary>
        public static bool IsRunningOnBattery()
        {
                // Check the PowerLineStatus of the device
                return SystemInformation.PowerStatus.PowerLineStatus == PowerLineStatus.Offline;
            
        }

    }
}
