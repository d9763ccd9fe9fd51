/*
 * Turns recorded game sessions into per-game summaries and charts for the main window. Session
 * records in appInfoExtendedList, with ConsolidatedList as a fallback, are looked up by name and
 * folded into AppSummary objects by GetAppSummaryList. GraphGameData then passes each summary's
 * metric series to DrawGameGraph, which plots up to ten values per canvas. When there is no usable
 * history, the "All Games" summary gets a repeating placeholder series so the charts still have a
 * shape to draw. The rest fills the two game combo boxes from ConsolidatedList and handles buttons
 * that open other windows, refresh data or send the window to the tray.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using static System.Math;
using System.Windows.Shell;
using System.Windows.Automation;
using System.Threading;

namespace Dorvirel
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Resolves a game name, or "All Games", to one session record. With no session history it
        /// returns the first ConsolidatedList entry whose Name or FriendlyName matches. Otherwise
        /// it scans the sessions newest first. A named game matches on Name only and must be a
        /// game. "All Games" takes the newest game session with a positive Duration. If nothing
        /// matches, it falls back to ConsolidatedList. It returns null when nothing matches or an
        /// exception is logged.
        /// </summary>
        private AppInfo GetLastSession(string Game)
        {
            AppInfo appinfo = null;
            try
            {
                if (this.appInfoExtendedList == null)
                {
                    if (this.ConsolidatedList != null)
                    {
                        for (int index = 0; index < this.ConsolidatedList.Count; ++index)
                        {
                            if (this.ConsolidatedList[index].Name == Game || this.ConsolidatedList[index].FriendlyName == Game)
                                return this.ConsolidatedList[index];
                        }
                    }
                }
                else
                {
                    // The sorted list is assigned back to the field, so the shared session list
                    // stays in Starttime order afterwards. The backward loop below depends on this
                    // order to reach the latest session first.
                    this.appInfoExtendedList = this.appInfoExtendedList.OrderBy(p => p.Starttime).ToList();
                    for (int index = this.appInfoExtendedList.Count - 1; index >= 0; --index)
                    {
                        if (this.appInfoExtendedList[index].Name == Game && this.appInfoExtendedList[index].IsGame())
                        {
                            appinfo = this.appInfoExtendedList[index];
                            break;
                        }
                        if (Game == "All Games" && this.appInfoExtendedList[index].IsGame() && this.appInfoExtendedList[index].Duration > 0)
                        {
                            appinfo = this.appInfoExtendedList[index];
                            break;
                        }
                    }
                    // Reached when the history has no session for this name, for example a game
                    // known only from the consolidated list.
                    if (appinfo == null && this.ConsolidatedList != null)
                    {
                        for (int index = 0; index < this.ConsolidatedList.Count; ++index)
                        {
                            if (this.ConsolidatedList[index].Name == Game || this.ConsolidatedList[index].FriendlyName == Game)
                                return this.ConsolidatedList[index];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log("GetLastSession exception: " + ex.Message);
            }
            return appinfo;
        }

        /// <summary>
        /// Builds the list of summaries with the "All Games" aggregate always at index 0, followed
        /// by one entry per distinct game Name in the order first met while scanning sessions from
        /// the end. Every qualifying session is added to both its own summary and the aggregate. If
        /// an exception occurs, it is logged and the partially built list is returned.
        /// </summary>
        private List<AppSummary> GetAppSummaryList()
        {
            List<AppSummary> appSummaryList = new List<AppSummary>();
            try
            {
                AppSummary allGamesSummary = new AppSummary();
                allGamesSummary.Name = "All Games";
                allGamesSummary.FriendlyName = "All Games";

                appSummaryList.Add(allGamesSummary);
                
                // With no history at all, only the aggregate is returned, with every series filled
                // with placeholder values.
                if (this.appInfoExtendedList == null)
                {
                    AddPlaceholderGraph(allGamesSummary.Latency, 2, 4);
                    AddPlaceholderGraph(allGamesSummary.CPU, 2, 4);
                    AddPlaceholderGraph(allGamesSummary.Signal, 2, 4);
                    AddPlaceholderGraph(allGamesSummary.Memory, 2, 4);
                    AddPlaceholderGraph(allGamesSummary.GPU, 2, 4);
                    AddPlaceholderGraph(allGamesSummary.FPS, 2, 4);
                    return appSummaryList;
                }
                for (int index = this.appInfoExtendedList.Count - 1; index >= 0; --index)
                {
                    // Records with no friendly name, or with the literal "None", are left out of
                    // every total and series.
                    if (this.appInfoExtendedList[index].FriendlyName != null && this.appInfoExtendedList[index].FriendlyName != "None")
                    {
                        if (this.appInfoExtendedList[index].IsGame())
                        {
                            if (this.appInfoExtendedList[index].IsRunning)
                            {
                                // This changes the shared record in place. A session that started
                                // 90 seconds ago gets Endtime set to now and Duration set to 90,
                                // so repeated calls keep extending it.
                                this.appInfoExtendedList[index].Endtime = DateTime.Now;
                                this.appInfoExtendedList[index].Duration = (int)(DateTime.Now - this.appInfoExtendedList[index].Starttime).TotalSeconds;
                            }
                            // Summaries are matched by Name, not by friendly name, so two records
                            // with the same Name always merge into one entry.
                            AppSummary gameSummary = appSummaryList.FirstOrDefault(p => p.Name == this.appInfoExtendedList[index].Name);
                            if (gameSummary == null)
                            {
                                gameSummary = new AppSummary();
                                gameSummary.Name = this.appInfoExtendedList[index].Name;
                                gameSummary.FriendlyName = this.GetFriendlyName(this.appInfoExtendedList[index], null);
                                appSummaryList.Add(gameSummary);
                            }
                            // The day is decided by Endtime alone, so a session that began before
                            // midnight and ended today adds its whole Duration to today's total.
                            if (this.appInfoExtendedList[index].Endtime.Date == DateTime.Today)
                            {
                                gameSummary.DurationToday += this.appInfoExtendedList[index].Duration;
                                allGamesSummary.DurationToday += this.appInfoExtendedList[index].Duration;
                            }
                            // Sessions is counted only inside the 30-day window, while the metric
                            // series below take every session regardless of age.
                            if (MainWindow.IsWithin30Days(this.appInfoExtendedList[index].Endtime))
                            {
                                gameSummary.Duration30Day += this.appInfoExtendedList[index].Duration;
                                ++gameSummary.Sessions;
                                allGamesSummary.Duration30Day += this.appInfoExtendedList[index].Duration;
                                ++allGamesSummary.Sessions;
                            }
                            // FPS readings of 1000 or more are logged and kept out of both the
                            // game and aggregate series.
                            if (this.appInfoExtendedList[index].GetFPS() < 1000.0)
                            {
                                gameSummary.FPS.Add(this.appInfoExtendedList[index].GetFPS());
                                allGamesSummary.FPS.Add(this.appInfoExtendedList[index].GetFPS());
                            }
                            else
                                Logger.Log(string.Format("GetAppSummaryList: {0} {1}", this.appInfoExtendedList[index].Name, this.appInfoExtendedList[index].GetFPS()));
                            gameSummary.Latency.Add(this.appInfoExtendedList[index].GetLatency());
                            gameSummary.CPU.Add((int)this.appInfoExtendedList[index].GetAvgCPU());
                            // A GPU average of zero or less is logged and skipped, so the GPU
                            // series can be shorter than Latency or CPU, and its indexes need not
                            // line up with theirs.
                            if (this.appInfoExtendedList[index].GetAvgGPU() > 0.0)
                            {
                                gameSummary.GPU.Add((int)this.appInfoExtendedList[index].GetAvgGPU());
                                allGamesSummary.GPU.Add((int)this.appInfoExtendedList[index].GetAvgGPU());
                            }
                            else
                                Logger.Log(string.Format("GetAppSummaryList: {0} {1}", this.appInfoExtendedList[index].Name, this.appInfoExtendedList[index].GetAvgGPU()));
                            gameSummary.Signal.Add(this.appInfoExtendedList[index].GetSignal());
                            // Memory is reported through GetMemoryUsed with the system's MB
                            // conversion value and truncated to a whole number.
                            gameSummary.Memory.Add((int)this.appInfoExtendedList[index].GetMemoryUsed(MainWindow.objKeySystemMetrics.ConvertMemoryToMB()));
                            allGamesSummary.Latency.Add(this.appInfoExtendedList[index].GetLatency());
                            allGamesSummary.CPU.Add((int)this.appInfoExtendedList[index].GetAvgCPU());
                            allGamesSummary.Signal.Add(this.appInfoExtendedList[index].GetSignal());
                            allGamesSummary.Memory.Add((int)this.appInfoExtendedList[index].GetMemoryUsed(MainWindow.objKeySystemMetrics.ConvertMemoryToMB()));
                        }
                    }
                }
                // An empty aggregate latency series means no session passed the filters above, so
                // the same placeholder series used for an empty history is added.
                if (allGamesSummary.Latency.Count == 0)
                {
                    AddPlaceholderGraph(allGamesSummary.Latency, 2, 4);
                    AddPlaceholderGraph(allGamesSummary.CPU, 2, 4);
                    AddPlaceholderGraph(allGamesSummary.Signal, 2, 4);
                    AddPlaceholderGraph(allGamesSummary.Memory, 2, 4);
                    AddPlaceholderGraph(allGamesSummary.GPU, 2, 4);
                    AddPlaceholderGraph(allGamesSummary.FPS, 2, 4);
                }
            }
            catch (Exception ex)
            {
                Logger.Log("GetAppSummaryList exception: " + ex.Message);
            }
            return appSummaryList;
        }

        /// <summary>
        /// Appends ten values that cycle 50, 75, 25. It returns true once they are added, and false
        /// if adding them throws.
        /// </summary>
        private bool AddPlaceholderGraph(List<int> list,int min, int max)
        {
            bool blnValue = false;
            try
            {
                for (int i = 0; i < 10; i++)
                {
                    // i=0 gives 1%3=1, so 1*25+25=50. i=1 gives 2*25+25=75. i=2 gives 0*25+25=25.
                    // The pattern then repeats until i=9.
                    int value = (i + 1) % 3 * 25 + 25;
                    list.Add(value);
                }
                blnValue = true;
            }
            catch (Exception ex)
            {
                Logger.Log("AddPlaceholderGraph exception: " + ex.Message);
            }
            return blnValue;
        }

        /// <summary>
        /// Maps a display name or stored name back to the stored Name. ConsolidatedList is checked
        /// first, then game session records. Both lookups happen only when session history exists.
        /// Without history, or when nothing matches, the result is "All Games".
        /// </summary>
        private string GetAppName(string Name)
        {
            if (this.appInfoExtendedList != null)
            {
                if (this.ConsolidatedList != null)
                {
                    for (int index = 0; index < this.ConsolidatedList.Count; ++index)
                    {
                        if (this.ConsolidatedList[index].Name == Name || this.ConsolidatedList[index].FriendlyName == Name)
                            return this.ConsolidatedList[index].Name;
                    }
                }
                for (int index = 0; index < this.appInfoExtendedList.Count; ++index)
                {
                    if ((this.appInfoExtendedList[index].Name == Name || this.appInfoExtendedList[index].FriendlyName == Name) && this.appInfoExtendedList[index].IsGame())
                        return this.appInfoExtendedList[index].Name;
                }
            }
            return "All Games";
        }


        /// <summary>
        /// Picks the label to show for an app, in this order: the name-translation table for
        /// app.Name; the supplied candidate, if it is non-empty, is not a placeholder string and
        /// differs from Name; the record's own FriendlyName, if it is not a placeholder; and
        /// finally the raw Name.
        /// </summary>
        private string GetFriendlyName(AppInfo app, string PotentialFriendlyName = null)
        {
            string str = ProcessUtils.TranslateFriendlyName(app.Name);
            if (str != null && str != "")
                return str;
            if (PotentialFriendlyName != null && PotentialFriendlyName != "" && PotentialFriendlyName != "File not found" && PotentialFriendlyName != "unkown" && PotentialFriendlyName != app.Name)
                return PotentialFriendlyName;
            else if (app.FriendlyName != null && app.FriendlyName != "" && app.FriendlyName != "File not found" && app.FriendlyName != "unknown")
                return app.FriendlyName;
            else
                return app.Name;
        }

        /// <summary>
        /// Compares calendar dates only, ignoring time of day. Abs makes future dates count the
        /// same as past ones.
        /// </summary>
        private static bool IsWithin30Days(DateTime date)
        {
            // Example: a date 30 days before today gives 30.0 and counts. A date 31 days before or
            // after today gives 31.0 and does not count.
            return Abs((DateTime.Today - date.Date).TotalDays) <= 30.0;
        }

        /// <summary>
        /// Draws the six metric series of one summary onto their canvases. An exception in one draw
        /// is logged and stops the draws after it, so the later charts keep their previous
        /// contents.
        /// </summary>
        private bool GraphGameData(AppSummary appsummary)
        {
            bool blnValue = false;
            try
            {
                DrawGameGraph(appsummary.FPS, this.FPSChartCanvas,false);
                DrawGameGraph(appsummary.Latency, this.LatencyChartCanvas, false);
                DrawGameGraph(appsummary.Signal, this.SignalChartCanvas, true);
                DrawGameGraph(appsummary.CPU, this.CPUChartCanvas, false);
                DrawGameGraph(appsummary.GPU, this.GPUChartCanvas, false);
                DrawGameGraph(appsummary.Memory, this.MemoryChartCanvas, false);
            }
            catch (Exception ex)
            {
                Logger.Log("GraphGameData exception: " + ex.Message);
            }

            return blnValue;

        }

        /// <summary>
        /// Copies the first ten values at most, in reverse order. For a list [a, b, c, d], data
        /// becomes [d, c, b, a]. Because GetAppSummaryList appends while walking sessions from the
        /// end, index 0 holds the latest sample when the sessions are in Starttime order, so the
        /// plot runs from older values to newer ones.
        /// </summary>
        private bool DrawGameGraph(List<int> listofints, Canvas canvas, bool bUseFakeData = false)
        {
            bool blnValue = false;
            try
            {
                int count = listofints.Count;
                if (count > 10)
                    count = 10;
                int size = count;
                // A single sample needs two points to form a line, so the array gets room for a
                // copy. An empty list leaves count at 0: nothing is copied, nothing is drawn, and
                // the method still returns true.
                if (count == 1)
                    size = 2;
                double[] data = new double[size];

                int dataIndex = 0;
                for (int listIndex = count - 1; listIndex >= 0; --listIndex)
                {
                    data[dataIndex] = listofints[listIndex];
                    ++dataIndex;
                    // Stops once count values are copied. For one sample it duplicates the value
                    // into data[1] and raises count so the draw check below passes.
                    if (dataIndex >= count)
                    {
                        if (count == 1)
                        {
                            data[dataIndex] = listofints[listIndex];
                            count = 2;
                        }
                        break;
                    }
                }
                // A canvas that has not been laid out yet reports zero size. Drawing is skipped in
                // that case rather than scaling the line to nothing.
                if (count > 1 && canvas.ActualHeight > 0 && canvas.ActualWidth > 0) 
                     this.DrawLine(data, canvas);
                blnValue = true;
            }
            catch (Exception ex)
            {
                Logger.Log("DrawGameGraph exception: " + ex.Message);
            }
            return blnValue;
        }


        /// <summary>
        /// Because num is fixed at 3, the recommendation circle and number are collapsed when the
        /// control loads. UpdateRecommendations can make them visible again later.
        /// </summary>
        private void Recommendations_Loaded(object sender, RoutedEventArgs e)
        {
            int num = 3;
            if (num != 0)
            {
                this.RecommendationsCircle.Visibility = Visibility.Collapsed;
                this.RecommendationsNumber.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.RecommendationsCircle.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF8ED620"));
                this.RecommendationsNumber.Text = num.ToString();
            }
        }

        /// <summary>
        /// Adds a 24-pixel prize image anchored to the top-right of the grid. Because it is added
        /// last, WPF draws it above the grid's earlier children that share its cell.
        /// </summary>
        private void SetAwardIcon(Grid grid)
        {
            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
            image.Source = new BitmapImage(new Uri("/Assets/prize-24.png", UriKind.Relative));
            image.Width = 24.0;
            image.HorizontalAlignment = HorizontalAlignment.Right;
            image.VerticalAlignment = VerticalAlignment.Top;
            grid.Children.Add(image);
        }

        /// <summary>
        /// Rebuilds both game combo boxes from ConsolidatedList using friendly names, and selects
        /// the entry whose Name equals Current_Game. It returns that Name, or null when there is no
        /// match. An empty or null list leaves a single "All Games" item in each box.
        /// bInitializingComboBoxes is true while the items change and is cleared on every return
        /// path, because exceptions are caught here.
        /// </summary>
        private string LoadComboBox(bool bLiveData = false)
        {
            Logger.Log("Loading ComboBox");
            string strReturn =  null;
            this.Game_Selection.Items.Clear();
            this.bInitializingComboBoxes = true;
            try
            {
                this.Game_Selection_Specs.Items.Clear();
                AppInfoExtended longestApp = null;
                if (this.ConsolidatedList == null || this.ConsolidatedList.Count == 0)
                {
                    Logger.Log("ConsolidatedList is null");
                    this.Game_Selection_Specs.Items.Add("All Games");
                    this.Game_Selection_Specs.SelectedIndex = 0;

                    this.Game_Selection.Items.Add("All Games");
                    this.Game_Selection.SelectedIndex = 0;
                    this.bInitializingComboBoxes = false;
                    return strReturn;
                }
                foreach (AppInfoExtended app in this.ConsolidatedList)
                {
                    Logger.Log(string.Format("Loading ComboBox: {0} bIsGame: {1}", app.Name, app.bIsGame));
                    // Errors are caught per app, so one bad record is logged and skipped while the
                    // remaining apps are still added.
                    try
                    {
                        if (longestApp == null && app.Name != "All Games")
                        {
                            longestApp = app;
                        }
                        else if (app.Name != "All Games")
                        {
                            if (app.Duration > longestApp.Duration)
                                longestApp = app;
                        }

                        this.Game_Selection_Specs.Items.Add(this.GetFriendlyName(app, null));
                        this.Game_Selection.Items.Add(this.GetFriendlyName(app, null));
                        // Selection is set by the same friendly-name string that was just added,
                        // so the selected item is the displayed text and not the AppInfo object.
                        if (this.Current_Game == app.Name)
                        {
                            this.Game_Selection_Specs.SelectedItem = this.GetFriendlyName(app, null);
                            this.Game_Selection.SelectedItem = this.GetFriendlyName(app, null);
                            strReturn = app.Name;
                        }
                        Logger.Log("Loading ComboBox: " + app.Name + " - Done");
                    }
                    catch (Exception ex)
                    {
                        Logger.Log("Error loading ComboBox for " + app.Name + ": " + ex.Message);
                    }
                }
                Logger.Log("Loading ComboBox Complete");
            }
            catch (Exception ex)
            {
                Logger.Log("Error loading ComboBox: " + ex.Message);
            }
            this.bInitializingComboBoxes = false;
            return strReturn;
        }

        /// <summary>
        /// Scans every running process and returns the first whose ProcessName matches, ignoring
        /// case, or null when none matches. ProcessName carries no file extension, so the name
        /// passed in should not have one either.
        /// </summary>
        static Process GetProcessByName(string processName)
        {
            return Process.GetProcesses()
                .FirstOrDefault(p => p.ProcessName.Equals(processName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Runs the same full update path used elsewhere, with false as its argument.
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            Update_All(false);
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            Settings settingsWindow = new Settings(this);
            settingsWindow.Show();
        }

        private void RecommendationsTitle_Click(object sender, MouseButtonEventArgs e)
        {
            Settings settingsWindow = new Settings(this);
            settingsWindow.Show();
        }

        private void Help_Click(object sender, MouseButtonEventArgs e)
        {
            Help helpWindow = new Help();
            helpWindow.Show();
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            Help helpWindow = new Help();
            helpWindow.Show();
        }

        /// <summary>
        /// Refreshes the process list, passing true.
        /// </summary>
        private void CloudRefreshButton_Click(object sender, RoutedEventArgs e)
        {
            RefreshProcessList(true);
        }

        private void FPSStatsButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows or hides the recommendation circle and number to match
        /// Recommendations.RecommendationsEnabled, and returns that flag so callers can act on it.
        /// </summary>
        private bool UpdateRecommendations()
        {
            if (Recommendations.RecommendationsEnabled)
            {
                RecommendationsCircle.Visibility = Visibility.Visible;
                RecommendationsNumber.Visibility = Visibility.Visible;
            }
            else
            {
                RecommendationsCircle.Visibility = Visibility.Collapsed;
                RecommendationsNumber.Visibility = Visibility.Collapsed;
            }
            return Recommendations.RecommendationsEnabled;
        }

        /// <summary>
        /// File.AppendAllText creates the file if it does not exist and adds one line per call.
        /// Write failures are only logged.
        /// </summary>
        private void WriteStringToFile(string text)
        {
            try
            {
                File.AppendAllText(filePath, text + Environment.NewLine);
            }
            catch (Exception ex)
            {
                Logger.Log($"Error writing to file: {ex.Message}");
            }
        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void comboBox2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void Active_Apps_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void MonitorStatsButton_Click(object sender, RoutedEventArgs e)
        {
            Monitor monitorWindow = new Monitor();
            monitorWindow.Show();
        }

        private void Rank_Progress_Bar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        private void Game_Selection_DropDownOpened(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closing goes to the tray only when the window is in Normal state and the tray option is
        /// set. The window is minimized, the tray icon is made visible, and the window is hidden.
        /// In any other state this handler does nothing.
        /// </summary>
        private void MyClose_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Normal && bTrayIcon)
            {
                WindowState = WindowState.Minimized;
                trayIcon.Visible = true;
                Hide();
            }
        }
    }
}
