using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

namespace Dorvirel
{
    public partial class MainWindow : Window
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll")]
        static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        /// <summary>
        /// Fills the Apps tab: the game list, the apps table, the Windows settings the
        /// optimizations read, the selected game's values and this machine's display.
        /// </summary>
        private bool InitializeAppsTab(KeySystemMetrics metrics, List<AppInfoExtended> apps, List<AppInfoExtended> consolidated, string currentGame)
        {
            LoadAppsGameListbox(consolidated, currentGame);
            UpDateGameSummaryTable(apps);

            MyGameMode.Text = new GameMode().GetPerformanceSetting().SettingValue;
            MyPowerProfile.Text = new PowerProfile().GetPerformanceSetting().SettingValue;
            MyMouse.Text = new PointerPrecision().GetPerformanceSetting().SettingValue;

            bool bRet = AppsTabLoadGameInfo(consolidated, currentGame);

            MyDisplay.Text = metrics.PrimaryMonitorResolution;
            MyRefreshRate.Text = metrics.PrimaryMonitorRefreshRate;
            return bRet;
        }

        /// <summary>
        /// Shows the game's session totals and the competition's display values. Returns false
        /// when the game has no entry, so the caller keeps the previous game.
        /// </summary>
        private bool AppsTabLoadGameInfo(List<AppInfoExtended> consolidated, string game)
        {
            bool bRet = false;
            try
            {
                AppInfoExtended app = consolidated.Find(x => x.Name == game);
                if (app != null)
                {
                    MyProcessesRunning.Text = app.totalProcesses.ToString();
                    MyServicesRunning.Text = app.totalServices.ToString();
                    MyAppsInstalled.Text = app.totalAppsInstalled.ToString();
                    MyTemporaryFiles.Text = (app.totalTempFileSize / (1024.0 * 1024.0)).ToString("0.0") + " MB";
                    MyBattery.Text = (app.OnBatterySamples > 0 ? app.OnBatteryCount * 100 / app.OnBatterySamples : 0).ToString() + "%";
                    bRet = true;
                }

                CompGameMetrics compMetrics = GetCompGameMetrics(game, Current_Region);
                if (compMetrics != null)
                {
                    UpdateControlText("CompDisplay", null, compMetrics.MonitorResolution);
                    UpdateControlText("CompRefreshRate", compMetrics.GPURefreshRate[0].Description + " Hz", compMetrics.GPURefreshRate);
                }
            }
            catch (Exception ex)
            {
                Logger.Log("AppsTabLoadGameInfo exception: " + ex.Message);
            }
            return bRet;
        }
    }
}
