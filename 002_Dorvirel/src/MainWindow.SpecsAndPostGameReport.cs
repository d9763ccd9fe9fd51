/*
 * Shows this machine's hardware specs and a post-game report in the main window, using JSON
 * strings that ServiceInterface fetches from a background service. UpdateTabInfo handles tab
 * changes: it tears down the tabs that are not shown and fills the chosen one, writing each specs
 * field through UpdateControlText. RefreshAppData loads appInfoExtendedList, and
 * CreateConsolidatedList folds it into ConsolidatedList, with one entry per game name plus an "All
 * Games" total. PostGameReport then combines that list, the last session and comparison stats into
 * text fields, gauge views (OverviewPageStats and BuildView) and a six-row table. These methods
 * share MainWindow fields such as objKeySystemMetrics, appInfoExtendedList, ConsolidatedList and
 * bFirstPostGame, so ConsolidatedList has to be rebuilt before the report reads it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Animation;
using System.Drawing;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Management;


using System.Windows.Forms;

using System.ServiceProcess;
using NAudio.CoreAudioApi;

using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using Newtonsoft.Json;
using System.Windows.Markup;
using Newtonsoft.Json.Bson;
using Rectangle = System.Drawing.Rectangle;
using RadioButton = System.Windows.Controls.RadioButton;
using ContextMenu = System.Windows.Forms.ContextMenu;
using ServiceInterface = Dorvirel.ServiceInterface;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System.Windows.Media.Effects;

namespace Dorvirel
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Writes text into a TextBlock looked up by its XAML name. If TextBlockText is given it is
        /// used as is. If it is null, the text is the first ToolTipList entry's Description, and
        /// the tooltip lists every entry with its Pct. For example, entries A (40) and B (30) give
        /// text "A" and tooltip "Top 2: \rA (40)\rB (30)\r". Returns true only when the name
        /// resolves; any exception is logged and returns false.
        /// </summary>
        private bool UpdateControlText(string textBlockName, string TextBlockText, List<ToolTip> ToolTipList = null)
        {
            bool bSuccess = false;
            try
            {
                // FindName returns null when no element in the name scope has that name. Casting
                // null to TextBlock gives null without throwing, but an element of another type
                // throws InvalidCastException, which the catch below logs.
                var control = FindName(textBlockName);
                TextBlock t = (TextBlock)control;

                if ((textBlockName != null) && (control != null))
                {
                    if (TextBlockText != null)
                        t.Text = TextBlockText;
                    else
                    {
                        // This branch needs at least one entry. An empty list throws
                        // ArgumentOutOfRangeException and a null list throws
                        // NullReferenceException; both are logged and the method returns false.
                        t.Text = ToolTipList[0].Description;

                        // The header counts every entry in the list, and each entry is put on its
                        // own line with a carriage return.
                        String sToolTip = "Top " + ToolTipList.Count.ToString() + ": \r";
                        for (int i = 0; i < ToolTipList.Count; i++)
                        {
                            sToolTip += ToolTipList[i].Description + " (" + ToolTipList[i].Pct + ")\r";
                        }

                        // When text was passed directly, the tooltip is left as it was, so a
                        // caller that passes both text and a list only sets the text.
                        t.ToolTip = sToolTip;

                    }

                    // Success means the control was found and written.
                    bSuccess = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error updating control text: " + ex.Message);
            }

            return bSuccess;
        }

        /// <summary>
        /// Matches tab names by substring, so a name containing several keys would match several
        /// checks. Returns false only when an exception escapes the chosen tab's setup.
        /// </summary>
        private bool UpdateTabInfo(string SelectedTab)
        {
            bool bSuccess = true;

            // The delete calls run before the selected tab is filled, so each switch leaves at
            // most the selected tab initialised.
            try
            {
                // Each tab that is not selected is deleted (its timer stopped), so only the shown tab refreshes.
                if (!SelectedTab.Contains("RealTime"))//This tab changes every second, so initialize  when it's selected
                    DeleteRTTab();
                if (!SelectedTab.Contains("AppsTab"))//This is only called when games are installed/changed.  Initialize on show
                    DeleteAppsTab();
                if (!SelectedTab.Contains("OverviewTab"))//This is only called when games are installed/changed.  Initialize on show
                    DeleteOverviewTab();


                // Each comparison field is a list of entries. Fields without a unit pass null, so
                // they show the first entry and list all entries in the tooltip. Fields with a
                // unit pass the first Description plus the unit as text, e.g. an L2 entry "4"
                // shows "4 MB".
                if (SelectedTab.Contains("SpecsTab"))
                {
                    // A null result leaves every specs field showing whatever it held before.
                    CompGameMetrics compMetrics = GetCompGameMetrics(Current_Game, Current_Region);
                    if (compMetrics != null)
                    {
                        UpdateControlText("SSGMProcessorName", null, compMetrics.ProcessorName);
                        UpdateControlText("SSGMMaxClockSpeed", null, compMetrics.MaxClockSpeed);
                        UpdateControlText("SSGMNumberOfCores", null, compMetrics.NumberOfCores);
                        UpdateControlText("SSGMNumberOfThreads", null, compMetrics.NumberOfThreads);
                        // Indexing [0] on an empty list throws. The outer catch logs it, and every
                        // field after this one stays unchanged for this call.
                        UpdateControlText("SSGML2CacheSize", compMetrics.L2CacheSize[0].Description + " MB", compMetrics.L2CacheSize);
                        UpdateControlText("SSGML3CacheSize", compMetrics.L3CacheSize[0].Description + " MB", compMetrics.L3CacheSize);
                        UpdateControlText("SSGMCPUUtilization", compMetrics.CPU.ToString() + "%");
                        UpdateControlText("SSGMGPUUtilization", compMetrics.GPU.ToString() + "%");

                        UpdateControlText("SSGMGPUName", null, compMetrics.GPUName);
                        UpdateControlText("SSGMGPUMemory", null,  compMetrics.GPUVideoMemory);
                        UpdateControlText("SSGMGPUVideoResolution", null,  compMetrics.GPUVideoResolution);
                        // Refresh rate, memory speed and disk speeds follow the same pattern:
                        // first entry plus unit as text, full list as tooltip.
                        UpdateControlText("SSGMGPUVideoRefreshRate", compMetrics.GPURefreshRate[0].Description + " Hz", compMetrics.GPURefreshRate);

                        UpdateControlText("SSGMRam", null,  compMetrics.TotalPhysicalMemory);
                        UpdateControlText("SSGMRamSpeed", compMetrics.MemorySpeed[0].Description + " MB/s", compMetrics.MemorySpeed);
                        UpdateControlText("SSGMRamUsed", compMetrics.Memory.ToString() + "%" );

                        UpdateControlText("SSGMOSName", null,  compMetrics.OSName);
                        UpdateControlText("SSGMOSVersion", null,  compMetrics.OSVersion);

                        UpdateControlText("SSGMDisplayName", null,  compMetrics.MonitorName);
                        UpdateControlText("SSGMDisplayResolution", null,  compMetrics.MonitorResolution);

                        UpdateControlText("SSGMAudioName", null,  compMetrics.AudioName);
                        UpdateControlText("SSGMAudioManufacturer", null,  compMetrics.AudioManufacturer);

                        // The second and third audio slots take list entries 1 and 2 as plain
                        // text, with no tooltip. A single space clears a slot when the list is too
                        // short, so stale names from an earlier game do not remain.
                        if (compMetrics.AudioName.Count > 1)
                            UpdateControlText("SSGMAudio2Name", compMetrics.AudioName[1].Description);
                        else
                            UpdateControlText("SSGMAudio2Name", " ");
                        if (compMetrics.AudioManufacturer.Count > 1)
                            UpdateControlText("SSGMAudio2Manufacturer", compMetrics.AudioManufacturer[1].Description);
                        else
                            UpdateControlText("SSGMAudio2Manufacturer", " ");
                        if (compMetrics.AudioName.Count > 2)
                            UpdateControlText("SSGMAudio3Name", compMetrics.AudioName[2].Description);
                        else
                            UpdateControlText("SSGMAudio3Name", " ");
                        if (compMetrics.AudioManufacturer.Count > 2)
                            UpdateControlText("SSGMAudio3Manufacturer", compMetrics.AudioManufacturer[2].Description);
                        else
                            UpdateControlText("SSGMAudio3Manufacturer", " ");

                        // Disk size and free space show the first entry with the full list in the
                        // tooltip; the read and write speeds below add "MB/s".
                        UpdateControlText("SSGMDiskSize", null,  compMetrics.DiskSize);
                        UpdateControlText("SSGMDiskSpace", null,  compMetrics.DiskSpace);
                        UpdateControlText("SSGMDiskWriteSpeed", compMetrics.DiskWriteSpeed[0].Description + " MB/s", compMetrics.DiskWriteSpeed);
                        UpdateControlText("SSGMDiskReadSpeed", compMetrics.DiskReadSpeed[0].Description + " MB/s", compMetrics.DiskReadSpeed);

                    }
                }
                else if (SelectedTab.Contains("RealTime"))
                {
                    // The real-time tab is only initialised here, so its per-second updates run
                    // only while it is the selected tab.
                    InitializeRTTab();
                }
                else if (SelectedTab.Contains("AppsTab"))
                {
                    // The apps tab receives the current metrics, both app lists and the current
                    // game name as arguments.
                    InitializeAppsTab(objKeySystemMetrics, appInfoExtendedList, ConsolidatedList, Current_Game);
                }
                else if (SelectedTab.Contains("OverviewTab"))
                {
                    // The overview tab is rebuilt each time it is selected.
                    InitializeOverviewTab();
                }

            }
            catch (Exception ex)
            {
                Logger.Log("UpdateTabInfo exception: " + ex.Message);
                bSuccess = false;
            }

            return bSuccess;

        }

        /// <summary>
        /// Fetches the "systemmetrics" reply and deserializes it into objKeySystemMetrics. If the
        /// fetch fails or any exception occurs, it returns silently and keeps the previous object.
        /// Only the literal reply "failure" shows a message box.
        /// </summary>
        public void LoadSystemMetrics(string CurrentGame = "All Games", string CurrentRegion = "N. America")
        {
           string content = "";

            try
            {
                //Get Keymetrics list from service...
                if (!ServiceInterface.GetDataFromService("systemmetrics", out content))
                {
                    return;
                }

                // The service reports its own failure as the literal string "failure", not as a
                // false return.
                if (content == "failure")
                {
                    System.Windows.MessageBox.Show("Unable to get data from service or cloud");
                    return;
                }
                
                // Malformed JSON throws here and lands in the catch, so objKeySystemMetrics keeps
                // its earlier value.
                objKeySystemMetrics = JsonConvert.DeserializeObject<KeySystemMetrics>(content);
               
            }
            catch (Exception ex)
            {
                //The AppData service may not be running, or it's just not doing anything right now.
                return;

            }
            // Reached only when the deserialization above completed.
            Logger.Log("Loading Listbox2");
        }

        /// <summary>
        /// LoadSystemMetrics runs first so objKeySystemMetrics holds fresh data. If that fetch fails,
        /// the old object is used, and a null object throws at the first field read below.
        /// </summary>
        public void LoadSystemSpecs(string CurrentGame = "All Games", string CurrentRegion = "N. America")
        {
                LoadSystemMetrics(CurrentGame, CurrentRegion);
                //Load up the relevant system specs stuff...
                SSProcessorName.Text = objKeySystemMetrics.ProcessorName;
                SSProcessorName.ToolTip = objKeySystemMetrics.ProcessorName;
                SSMaxClockSpeed.Text = objKeySystemMetrics.MaxClockSpeed;
                SSNumberOfCores.Text = objKeySystemMetrics.NumberOfCores;
                SSNumberOfThreads.Text = objKeySystemMetrics.NumberOfThreads;
                SSL2CacheSize.Text = objKeySystemMetrics.L2CacheSize;
                SSL3CacheSize.Text = objKeySystemMetrics.L3CacheSize;

                //Main GPU
                if (objKeySystemMetrics.GPUInfoList.Count > 0)
                {
                    // With an empty GPU list, the first GPU fields keep their previous text; only
                    // the second GPU falls back to "N/A".
                    SSGPUName.Text = objKeySystemMetrics.GPUInfoList[0].GPUName;
                    SSGPUMemory.Text = objKeySystemMetrics.GPUInfoList[0].GPUVideoMemory;
                    SSGPUVideoRefreshRate.Text = objKeySystemMetrics.GPUInfoList[0].GPURefreshRate;
                    SSGPUVideoResolution.Text = objKeySystemMetrics.GPUInfoList[0].GPUVideoResolution;
                }
                //2nd GPU
                if (objKeySystemMetrics.GPUInfoList.Count > 1)
                {
                    SSGPU2Name.Text = objKeySystemMetrics.GPUInfoList[1].GPUName;
                    SSGPU2Memory.Text = objKeySystemMetrics.GPUInfoList[1].GPUVideoMemory;
                    SSGPU2VideoRefreshRate.Text = objKeySystemMetrics.GPUInfoList[1].GPURefreshRate;
                    SSGPU2VideoResolution.Text = objKeySystemMetrics.GPUInfoList[1].GPUVideoResolution;
                }
                else
                {
                    // "N/A" marks the second GPU as absent, so a single-GPU machine does not show
                    // stale values.
                    SSGPU2Name.Text = "N/A";
                    SSGPU2Memory.Text = "N/A";
                    SSGPU2VideoRefreshRate.Text = "N/A";
                    SSGPU2VideoResolution.Text = "N/A";
                }


                // These are plain string fields of the metrics object and are copied without
                // formatting.
                SSRam.Text = objKeySystemMetrics.TotalPhysicalMemory;
                SSRamSpeed.Text = objKeySystemMetrics.MemorySpeed;
                SSOSName.Text = objKeySystemMetrics.OSName;
                SSOSVersion.Text = objKeySystemMetrics.OSVersion;

                //Monitors
                SSDisplayName.Text = objKeySystemMetrics.Monitor1Name;
                // Both monitors are always written, whatever the metrics object holds for the
                // second one.
                SSDisplayResolution.Text = objKeySystemMetrics.PrimaryMonitorResolution;
                SSDisplayRefreshRate.Text = objKeySystemMetrics.PrimaryMonitorRefreshRate;

                SSDisplay2Name.Text = objKeySystemMetrics.Monitor2Name;
                SSDisplay2Resolution.Text = objKeySystemMetrics.SecondaryMonitorResolution;
                SSDisplay2RefreshRate.Text = objKeySystemMetrics.SecondaryMonitorRefreshRate;

                //Audio
                if (objKeySystemMetrics.AudioInfoList.Count > 0)
                {
                    // Audio slots are filled only up to the list length. Unlike the GPU block,
                    // slots beyond it are not cleared and keep earlier text.
                    SSAudioName.Text = objKeySystemMetrics.AudioInfoList[0].Name;
                    SSAudioManufacturer.Text = objKeySystemMetrics.AudioInfoList[0].Manufacturer;
                }
                if (objKeySystemMetrics.AudioInfoList.Count > 1)
                {
                    SSAudio2Name.Text = objKeySystemMetrics.AudioInfoList[1].Name;
                    SSAudio2Manufacturer.Text = objKeySystemMetrics.AudioInfoList[1].Manufacturer;
                }
                if (objKeySystemMetrics.AudioInfoList.Count > 2)
                {
                    SSAudio3Name.Text = objKeySystemMetrics.AudioInfoList[2].Name;
                    SSAudio3Manufacturer.Text = objKeySystemMetrics.AudioInfoList[2].Manufacturer;
                }

                //Disk
                SSDiskSize.Text = objKeySystemMetrics.DiskSize;
                // Disk figures are copied as the strings received from the service.
                SSDiskSpace.Text = objKeySystemMetrics.DiskSpace;
                SSDiskReadSpeed.Text = objKeySystemMetrics.DiskReadSpeed;
                SSDiskWriteSpeed.Text = objKeySystemMetrics.DiskWriteSpeed;

                // The lookup matches on the internal Name, not on FriendlyName.
                if (ConsolidatedList != null)
                {
                    AppInfoExtended game = ConsolidatedList.Find(x => x.Name == CurrentGame);
                    if (game != null)
                    {
                    }
                }
            
        }

       /// <summary>
       /// Rebuilds ConsolidatedList from appInfoExtendedList, keeping only records that ended
       /// within the last `hours` hours (default 2160, which is 90 days). Records with the same
       /// name become one entry, and an "All Games" entry holding every game is added last. Returns
       /// the name of the last running game met, or "" when none is running.
       /// </summary>
       public string CreateConsolidatedList(int hours = 2160)
        {
            //Process the current APP list into something we can bind or display...
            //and populate filteredappinfolist
            string runningApp = "";
            // Caps any single duration. For example, hours = 2160 gives 3600 × 2160 = 7,776,000
            // seconds.
            int maxDuration = 3600 * hours;  //number of seconds in the range.

            // With no app data yet, the report shows the default single-entry list instead.
            if (appInfoExtendedList == null)
            {
                CreateDefaultAllGamesList();
                return runningApp;
            }

            try
            {
                // Cleared first and created lazily below. If every record is skipped, it stays
                // null until the else branch at the end replaces it.
                ConsolidatedList = null;
                DateTime now = DateTime.Now;
                // Records whose Endtime is earlier than this cutoff are dropped.
                DateTime filter = now.AddHours(-hours);

                // Running total for every game record in the window; it is later named "All
                // Games".
                AppInfoExtended AllGames = new AppInfoExtended();

                foreach (AppInfoExtended app in appInfoExtendedList)
                {
                    // Records without a usable friendly name are left out of both the totals and
                    // the per-game list.
                    if ((app.FriendlyName == null) || app.FriendlyName == "None")
                        continue;

                    if (app.Name.Contains("FlightSimulator"))//for test
                        app.Name = "leagueoflegends";

                    {
                        // thisApp is built from app by the AppInfoExtended constructor. All later
                        // edits and merges use thisApp, while the IsGame and IsRunning checks
                        // below read app.
                        AppInfoExtended thisApp = new AppInfoExtended(app);

                        // A running session gets its duration up to now and an Endtime of now, so
                        // it always passes the time-window filter.
                        if (app.IsRunning)
                        {
                            //Allow this data to be populated so the Cloud/Silicon can use stats from this game...
                            thisApp.FPSCurrent = app.FPSCurrent;

                            thisApp.IsRunning = true;
                            // Rounded to whole seconds; a session started 90.6 seconds ago records
                            // 91.
                            TimeSpan duration = DateTime.Now - app.Starttime;
                            thisApp.Duration = (int)Math.Round(duration.TotalSeconds);
                            thisApp.Endtime = System.DateTime.Now;
                        }
                        // A record that ended before the cutoff is skipped entirely, so it counts
                        // neither toward All Games nor toward its own game.
                        if (thisApp.Endtime < filter)
                        {
                            continue;
                        }
                        
                        //We're counting the last game we played as if we played it when DVR was running...meh.  Not too long...

                        if (thisApp.Duration > maxDuration)
                            thisApp.Duration = maxDuration;

                        // Every game record goes into the total, including records later merged
                        // into an existing entry.
                        if (thisApp.IsGame())
                            AllGames.AddData(thisApp);

                        // Created on the first record that passes the filter.
                        if (ConsolidatedList == null)
                        {
                            ConsolidatedList = new List<AppInfoExtended>();
                        }

                        bool bFound = false;
                        {
                            // Non-game apps that pass the filter are counted nowhere beyond this
                            // point.
                            if (app.IsGame())
                            {
                                // If several records are running, the last one in list order sets
                                // the return value.
                                if (app.IsRunning)
                                    runningApp = app.Name;

                                // Linear search by Name. Duplicate executables or repeated
                                // sessions of one game merge into the first entry added for that
                                // name.
                                foreach (AppInfoExtended enumApp in ConsolidatedList)
                                {
                                    // Each merge raises Id by one and folds the data in with
                                    // AddData. A game seen three times ends with Id 3, which
                                    // PostGameReport shows as the session count.
                                    if (thisApp.Name == enumApp.Name)//This is in our previous list...Duplicate exe's
                                    {
                                        bFound = true;
                                        enumApp.Id++;
                                        enumApp.AddData(thisApp);

                                        break;
                                    }
                                }
                                // The first record of a game becomes its entry, with Id starting
                                // at 1.
                                if (!bFound)//This is a new game
                                {
                                    thisApp.Id = 1;
                                    ConsolidatedList.Add(thisApp);
                                }
                            }
                        }
                    }
                }
                // AllGames is appended only after it has gathered samples, so it always comes
                // after the per-game entries.
                if (AllGames.Samples > 0)
                {
                    AllGames.Name = "All Games";
                    AllGames.FriendlyName = "All Games";
                    PGPTitle.Text = "POST GAME REPORT";
                    ConsolidatedList.Add(AllGames);
                }
                else//No games to report, build a faked list of games so we can play demos
                {
                    // With no samples, the title marks the report as sample data, and
                    // ConsolidatedList is replaced by the single default entry.
                    PGPTitle.Text = "POST GAME REPORT (Sample Data)";
                    CreateDefaultAllGamesList();
                }
            }
            catch (Exception ex)
            {
                // After an exception, ConsolidatedList keeps whatever was added before the failing
                // record, and the running name found so far is still returned.
                Logger.Log("CreateConsolidatedList exception: " + ex.Message);
            }

            return runningApp;
        }
        /// <summary>
        /// Replaces ConsolidatedList with one "All Games" entry that has fixed metrics, one sample
        /// each and a duration of 3 × 3600 = 10,800 seconds. The report and gauges then have data
        /// even when no games were recorded.
        /// </summary>
        public bool CreateDefaultAllGamesList()
        {
            bool bSuccess = false;
            try
            {
                // The sample counters are set to 1, presumably so the averaging getters divide the
                // stored totals by one; that is inferred from the field names, not shown here.
                AppInfoExtended CompGame = new AppInfoExtended();

                CompGame.CPU = 25;
                CompGame.FPS = 120;
                CompGame.FPSSamples = 1;
                CompGame.CPUCurrent = 25;
                CompGame.Duration = 3 * 3600;
                CompGame.Latency = 30;
                CompGame.LatencySamples = 1;
                CompGame.Signal = 100;
                CompGame.SignalSamples = 1;
                CompGame.Memory = 6000000;
                CompGame.totalMemory = 8000000;
                CompGame.Samples = 1;
                CompGame.totalGPU = 25;
                CompGame.totalCPU = 25;
                CompGame.BytesSent = 20000000;
                CompGame.BytesReceived = 2000000;
                CompGame.Name = "All Games";
                CompGame.FriendlyName = "All Games";

                // Any earlier list is discarded, not appended to.
                ConsolidatedList = new List<AppInfoExtended>();

                ConsolidatedList.Add(CompGame);
            }
            catch (Exception ex)
            {
                Logger.Log("CreateDefaultAllGamesList exception: " + ex.Message);
            }

            return bSuccess;
        }
        public void ClearListbox1()
        {
            
        }
        /// <summary>
        /// Converts seconds to "HH:MM", dropping leftover seconds, and does not wrap hours at 24.
        /// Example: 3725 gives 1 hour and (3725 % 3600) / 60 = 2 minutes, so "01:02"; 360000 gives
        /// "100:00".
        /// </summary>
        public string DurationToString(int duration)
        {
            // Convert duration to hours and minutes
            int hours = duration / 3600;
            // Integer division truncates, so 59 seconds shows as "00:00".
            int minutes = (duration % 3600) / 60;

            // Format the string as "HH:MM"
            return string.Format("{0:D2}:{1:D2}", hours, minutes);
        }

        /// <summary>
        /// Returns the comparison metrics entry whose GameName exactly equals GameName, or null.
        /// </summary>
        private CompGameMetrics GetCompStats(string GameName, string Region)
        {
            List<CompGameMetrics> metrics = null;
            // The out overload fetches the full comparison list. If it reports failure, this
            // returns null before looking at the list.
            if (!GetCompStats(out metrics))
                return null;
            // The first match in list order wins if several entries share a GameName.
            for (int i = 0; i < metrics.Count; i++)
            {
                if (metrics[i].GameName == GameName)
                {
                    return metrics[i];
                }

            }
            return null;
        }

        public void LoadListBox1(string processName)
        {


        }

        /// <summary>
        /// Fetches app data (unless bFromCloud is set), then system attribute data from either
        /// "cloudsystemdata" or "systemdata". Any false fetch, "failure" reply or null result ends
        /// the method early.
        /// </summary>
        private void RefreshProcessList(bool bFromCloud = false)
        {
            Logger.Log("Refreshing Process List");
            string sAppData = "";

            //If for some reason we're forcing this from the cloud, ignore appinfo and readjustment attributes
            if (bFromCloud)
            {
            }
            else
            {
                // A failed app-data fetch ends the method before system data is requested.
                if (!ServiceInterface.GetDataFromService("appdata", out sAppData))
                {
                    return;
                }
                if (sAppData == "failure")
                {
                    return;
                }

                //let's see if we can deserialize this stuff...
                List<AppInfoExtended> appInfoList = JsonConvert.DeserializeObject<List<AppInfoExtended>>(sAppData);

                // A null list from the deserializer ends the method here.
                try
                {
                    int i = 1;

                    if (appInfoList == null)
                    {
                        return;
                    }
                    foreach (AppInfo appInfo in appInfoList)
                    {
                        i++;
                    }
                }//Json deserialize exception            
                catch (Exception ex)
                {
                    return;
                }
            }

            //Now let's populate the system metrics on refresh
            string metrics = "";

                string metricstype;
                // bFromCloud also chooses the system-data key, so a cloud refresh skips the
                // app-data request entirely.
                if (bFromCloud)
                {
                    metricstype = "cloudsystemdata";
                    //Fetch from cloud
                    if (!ServiceInterface.GetDataFromService(metricstype, out metrics))//might be nothing.
                    {
                        return;
                    }

                    if (metrics == "failure")
                    {
                        return;
                    }
                }
                else
                {
                    // The local service key; it is handled the same way as the cloud branch.
                    metricstype = "systemdata";
                    if (!ServiceInterface.GetDataFromService(metricstype, out metrics))//might be nothing.
                    {
                        return;
                    }

                    if (metrics == "failure")
                    {
                        return;
                    }

                }

                try
                {
                    // DeSerializeSystemData turns the reply into a list of PropAttributes. A null
                    // list ends the refresh, and exceptions here are swallowed.
                    List<PropAttributes> oldAttributes = DeSerializeSystemData(metrics);
                    if (oldAttributes == null)
                    {
                        return;
                    }

                    foreach (PropAttributes attrib in oldAttributes)
                    {
                    }
                }                
                catch (Exception ex)
                {
                }
        }

        /// <summary>
        /// Asks the service for "resetdata". Returns false on a failed fetch, a "failure" reply or
        /// an empty JSON array. Otherwise it calls Update_All(true) and returns true.
        /// </summary>
        public bool ResetAppData()
        {
            string sResetData = "";

            //Fetch cloud data
            if (!ServiceInterface.GetDataFromService("resetdata", out sResetData))
            {
                return false;
            }

            if (sResetData == "failure")
            {
                return false;
            }

            // "[]" is an empty JSON array, meaning the service had nothing to reset.
            if (sResetData == "[]")
            {
                //No data found on reset
                return false;
            }

            // The full update runs only after a reset that returned data.
            Update_All(true);
            return true;

        }

        /// <summary>
        /// Replaces appInfoExtendedList with the service's "appdata" list. Returns false, keeping
        /// the old list, when the fetch fails, the reply is "failure", or the list is empty.
        /// </summary>
        private bool RefreshAppData()
        {
            string sAppData = "";

                //Fetch cloud data
            if (!ServiceInterface.GetDataFromService("appdata", out sAppData))
            {
                Logger.Log("Unable to get data from service");
                return false;
            }

            if (sAppData == "failure")
            {
                Logger.Log("Unable to get data from service");
                return false;
            }
            
            // An empty array keeps the previous list rather than clearing it.
            if (sAppData == "[]")
            {
                return false;
            }
            // Malformed JSON throws out of this method, because there is no try block here.
            appInfoExtendedList = JsonConvert.DeserializeObject<List<AppInfoExtended>>(sAppData);


            return true;
        }
        /// <summary>
        /// Fills three report columns for Game: the last session (GetLastSession), comparison stats
        /// (GetCompStats) and this player's average (the ConsolidatedList entry with that name). It
        /// then builds or updates the gauge overview, the six-game table and the post-game stats.
        /// Each source that is missing gets fixed text. An exception is logged and skips every
        /// later step.
        /// </summary>
        private bool PostGameReport(string Game)
        {
            bool bSuccess = false;

            //Get this latest game played info (most recent session by endtime)
            AppInfo LastSession;
            CompGameMetrics CompStats;

            try
            {
                // A null result sends the first column to its fixed sample text in the else
                // branch.
                LastSession = GetLastSession(Game);

                //Populate with last session and lastgame if available
                if (LastSession != null)
                {
                    // FontSize 25 is set again here because the no-data branch shrinks this field
                    // to 15.
                    GameFPS.Text = LastSession.GetFPS().ToString();
                    GameFPS.FontSize = 25;
                    // Overwritten further down by the comparison branch or its fixed value, so
                    // this early value never remains.
                    GameFPSComp.Text = LastSession.FPS.ToString();
                    GameSignal.Text = LastSession.GetSignal().ToString() + "%";
                    GameLatency.Text = LastSession.GetLatency().ToString();
                    GameCPU.Text = LastSession.GetAvgCPU().ToString("0.0") + "%";
                    GameGPU.Text = LastSession.GetAvgGPU().ToString("0.0") + "%";

                    // The title says "Current Session" while the game is still running and "Last
                    // Session" otherwise.
                    string sTitle = "Last Session \n(";

                    if (LastSession.IsRunning)
                    {
                        sTitle = "Current Session \n(";
                    }
                    if (LastSession.FriendlyName == null)
                        LastSession.FriendlyName = LastSession.Name;

                    // Names longer than 15 characters are cut to their first 12 plus "...". For
                    // example, a 20-character name shows 12 characters followed by "...)". The
                    // tooltip keeps the full name.
                    if (LastSession.FriendlyName.Length > 15)
                    {
                        // this.LastSession is the window's TextBlock; the bare LastSession here is
                        // the local AppInfo, which hides that field.
                        this.LastSession.Text = sTitle + LastSession.FriendlyName.Substring(0, 12) + "...)";
                        PGPCol1.Text = sTitle + LastSession.FriendlyName.Substring(0, 12) + "...)";
                    }
                    else
                    {
                        this.LastSession.Text = sTitle + LastSession.FriendlyName + ")";
                        PGPCol1.Text = sTitle + LastSession.FriendlyName + ")";
                    }

                    this.LastSession.ToolTip = LastSession.FriendlyName;
                    PGPCol1.ToolTip = LastSession.FriendlyName;

                    // The memory percentage is computed against total memory in MB from
                    // objKeySystemMetrics. If that object is null, this throws and the catch skips
                    // the rest of the report.
                    GameMemory.Text = LastSession.GetMemoryUsed(objKeySystemMetrics.ConvertMemoryToMB()).ToString("0.0") + "%";


                }
                else
                {
                    GameFPS.Text = "Sample  \n All Games";
                    GameFPS.FontSize = 15;
                    GameLatency.Text = "25 ";
                    GameCPU.Text = "25 ";
                    GameGPU.Text = "25 ";
                    GameMemory.Text = "25";
                    GameSignal.Text = "25";
                }

                    // Comparison stats are looked up by game name only.
                    CompStats = GetCompStats(Game, Current_Region);
                if (CompStats != null)
                {
                    GameFPSComp.Text = CompStats.FPS.ToString();
                    GameLatencyComp.Text = CompStats.Latency.ToString();
                    GameCPUComp.Text = CompStats.CPU.ToString("0.0") + "%";
                    GameGPUComp.Text = CompStats.GPU.ToString("0.0") + "%";
                    // A comparison signal of 0 or less is shown as fixed text instead.
                    if (CompStats.Signal > 0)
                    {
                        GameSignalComp.Text = CompStats.Signal.ToString() + "%";
                    }
                    else
                    {
                        GameSignalComp.Text = "83%";
                    }
                    GameMemoryComp.Text = CompStats.Memory.ToString("0.0") + "%";


                }
                else
                {
                    // Fixed text used when there are no comparison stats for this game.
                    GameFPSComp.Text = "35";
                    GameLatencyComp.Text = "63";
                    GameCPUComp.Text = "8%";
                    GameGPUComp.Text = "12%";
                    GameSignalComp.Text = "72%";
                    GameMemoryComp.Text = "13%";
                }

                //Populate the average with the 30-day game info
                AppInfo LastGame = null;
                if (ConsolidatedList != null)
                    LastGame = ConsolidatedList.FirstOrDefault(p => p.Name == Game);
                if (LastGame != null)
                {
                    GameFPS30Day.Text = LastGame.GetFPS().ToString();
                    GameFPS30Day.FontSize = 25;
                    GameLatency30Day.Text = LastGame.GetLatency().ToString();
                    GameCPU30Day.Text = LastGame.GetAvgCPU().ToString("0.0") + "%";
                    GameGPU30Day.Text = LastGame.GetAvgGPU().ToString("0.0") + "%";
                    // Id is the number of records merged for this name in CreateConsolidatedList,
                    // so it is shown as the session count.
                    MyAverage.Text = String.Format("My Average\n({0} Sessions)", LastGame.Id);
                    // A signal of 0 or less is shown as fixed text, the same way as in the
                    // comparison column.
                    if (LastGame.GetSignal() > 0)
                    {
                        GameSignal30Day.Text = LastGame.GetSignal().ToString() + "%";
                    }
                    else
                    {
                        GameSignal30Day.Text = "91%";
                    }
                    // Uses the same MB conversion as the last-session memory figure, so the two
                    // columns are comparable.
                    GameMemory30Day.Text = LastGame.GetMemoryUsed(objKeySystemMetrics.ConvertMemoryToMB()).ToString("0.0") + "%";


                    OverviewPageData PageData = null;
                    // The gauges are built only once and updated on later calls. The flag is
                    // cleared before building, so a build that throws is followed by update calls,
                    // not a second build.
                    if (OverviewPageStats(Game, out PageData))
                    {
                        if (bFirstPostGame)
                        {
                            bFirstPostGame = false;
                            buildSystemPerformanceOverview(PageData);
                        }
                        else
                            updateSystemPerformanceOverview(PageData);
                    }
                }
                else//We get no games from consolidated list, but OverviewpageStats can deal with the empty last list and show sample data...
                {
                    OverviewPageData PageData = null;
                    // Asks for a name that has no ConsolidatedList entry. When GetLastSession
                    // returns null for it, OverviewPageStats fills the gauges with zero values.
                    if (OverviewPageStats("No Games Found", out PageData))
                    {
                        if (bFirstPostGame)
                        {
                            bFirstPostGame = false;
                            buildSystemPerformanceOverview(PageData);
                        }
                        else
                            updateSystemPerformanceOverview(PageData);
                    }

                    // The font shrinks to 15 to fit the two-line text.
                    GameFPS30Day.Text = "No Games \n Detected";
                    GameFPS30Day.FontSize = 15;
                    GameLatency30Day.Text = "5 ";
                    GameCPU30Day.Text = "5 ";
                    GameGPU30Day.Text = "5 ";
                    GameMemory30Day.Text = "5  ";
                    GameSignal30Day.Text = "5 ";

                }
                // Runs whether or not a ConsolidatedList entry was found.
                ReportLast6Games(Game);
                // Called last, after all the text fields above are set.
                UpdatePostGameStats(Game);


            }
            catch (Exception ex)
            {
                Logger.Log("PostGameReport exception: " + ex.Message);
            }

            return bSuccess;
        }
        
        //To populate Post-Game Report Graphs
        private bool OverviewPageStats(string Game, out OverviewPageData pageData)
        {
            // Builds two rows of gauge views: FPS, latency and CPU, then GPU, memory and signal.
            // With a last session, each gauge gets the session value, the ConsolidatedList
            // average, the comparison value and the summary history for Game. This assumes
            // ConsolidatedList and the summary list both hold an entry for Game; if not, the
            // exception is logged and false is returned with Views partly filled. pageData is
            // never null on return.
            bool bSuccess = false;
            pageData = new OverviewPageData();

            try
            {

                pageData.Views = new List<List<View>>();
                
                // The same three sources as in PostGameReport, read again so this method can also
                // be called on its own.
                AppInfo LastSession = GetLastSession(Game);
                CompGameMetrics CompStats = GetCompStats(Game, Current_Region);
                AppInfo LastGame = null;
                if (ConsolidatedList != null)
                    LastGame = ConsolidatedList.FirstOrDefault(p => p.Name == Game);


                // Supplies the per-game history lists that BuildView turns into graphs.
                List<AppSummary> summary = GetAppSummaryList();
                AppSummary appSummary = summary.FirstOrDefault(p => p.Name == Game);


                // Headroom above the largest value so the needle does not sit at the end of the
                // gauge. For example, session 90, average 110 and comparison 100 give a scale of
                // (int)(110 × 1.3) = 143.
                double RampScale = 1.3;

                // The ConsolidatedList entry and the summary entry are dereferenced without null
                // checks in this branch.
                if (LastSession != null)
                {
                    
                    List<View> gaugeView1 = new List<View>();
                    {
                        View fpsView = null;

                        int CompValue = 0;
                        if (CompStats != null)
                            CompValue = CompStats.FPS;

                        // A missing comparison counts as 0, so it does not raise the scale.
                        int Scale = (int) (Math.Max(LastSession.GetFPS(), Math.Max(LastGame.GetFPS(), CompValue)) * RampScale);

                        BuildView("FPS", "fps", LastSession.GetFPS(), LastGame.GetFPS(), CompValue, 0, Scale, appSummary.FPS, LastSession.IsRunning, out fpsView);
                        gaugeView1.Add(fpsView);
                    }
                    
                    View latencyView = null;
                    {
                        int CompValue = 0;
                        if (CompStats!=null)
                            CompValue = CompStats.Latency;

                            // Latency uses the same scaling rule as FPS.
                            int Scale = (int)(Math.Max(LastSession.GetLatency(), Math.Max(LastGame.GetLatency(), CompValue)) * RampScale);
                        BuildView("Latency", "ms", LastSession.GetLatency(), LastGame.GetLatency(), CompValue, 0, Scale, appSummary.Latency, LastSession.IsRunning, out latencyView);
                        gaugeView1.Add(latencyView);
                    }

                    View cpuView1 = null;
                    {
                        int CompValue = 0;
                        if (CompStats != null)
                            CompValue = (int)CompStats.CPU;

                        // Percentage gauges use a fixed 0–100 range; fractional values are
                        // truncated by the int casts.
                        BuildView("CPU Usage", "%", (int)LastSession.GetAvgCPU(), (int)LastGame.GetAvgCPU(), CompValue, 0, 100, appSummary.CPU, LastSession.IsRunning, out cpuView1);
                        gaugeView1.Add(cpuView1);
                    }

                    pageData.Views.Add(gaugeView1);

                    List<View> gaugeView2 = new List<View>();
                    {
                        View gpuView1 = null;
                        int CompValue = 0;
                        if (CompStats != null)
                            CompValue = (int)CompStats.GPU;

                        BuildView("GPU Usage", "%", (int)LastSession.GetAvgGPU(), (int)LastGame.GetAvgGPU(), CompValue, 0, 100, appSummary.GPU, LastSession.IsRunning, out gpuView1);
                        gaugeView2.Add(gpuView1);
                    }

                    View memoryView1 = null;
                    {
                        int CompValue = 0;
                        if (CompStats != null)
                            CompValue = (int)CompStats.Memory;

                        // Memory figures are converted to percentages against total memory in MB,
                        // matching the text fields in PostGameReport.
                        BuildView("Memory Usage", "%", (int)LastSession.GetMemoryUsed(objKeySystemMetrics.ConvertMemoryToMB()), (int)LastGame.GetMemoryUsed(objKeySystemMetrics.ConvertMemoryToMB()), CompValue, 0, 100, appSummary.Memory, LastSession.IsRunning, out memoryView1);
                        gaugeView2.Add(memoryView1);
                    }

                    View signalView1 = null;
                    {
                        int CompValue = 0;
                        if (CompStats != null)
                            CompValue = CompStats.Signal;

                        BuildView("Signal Strength", "%", LastSession.GetSignal(), LastGame.GetSignal(), CompValue, 0, 100, appSummary.Signal, LastSession.IsRunning, out signalView1);
                        gaugeView2.Add(signalView1);
                    }

                    pageData.Views.Add(gaugeView2);
                     
                    // Both rows are complete only when no getter threw.
                    bSuccess = true;
                }
                else
                {
                    // No session: every gauge gets zero values, no history and the "Last Session"
                    // label.
                    List<View> gaugeView1 = new List<View>();
                    {
                        View fpsView = null;
                        int minfps = 0;
                        int maxfps = 240;
                        // The argument order is label, units, current, average, comparison, min,
                        // max, so minfps fills the comparison slot here. The FPS range runs from 0
                        // to 240.
                        BuildView("FPS", "fps", 0, 0, minfps, 0, maxfps, null, false, out fpsView);
                        gaugeView1.Add(fpsView);
                    }
                    {
                        View latencyView = null;
                        int minLatency = 0;
                        int maxLatency = 100;
                        // Latency ranges from 0 to 100 ms.
                        BuildView("Latency", "ms", 0, 0, minLatency, 0, maxLatency, null, false, out latencyView);
                        gaugeView1.Add(latencyView);
                    }

                    View cpuView1 = null;
                    {
                        BuildView("CPU Usage", "%", 0, 0, 0, 0, 100, null, false, out cpuView1);
                        gaugeView1.Add(cpuView1);
                    }

                    pageData.Views.Add(gaugeView1);

                    List<View> gaugeView2 = new List<View>();
                    {
                        View gpuView1 = null;
                        BuildView("GPU Usage", "%", 0, 0, 0, 0, 100, null, false, out gpuView1);
                        gaugeView2.Add(gpuView1);
                    }

                    View memoryView1 = null;
                    {          
                        BuildView("Memory Usage", "%", 0, 0, 0, 0, 100, null, false, out memoryView1);
                        gaugeView2.Add(memoryView1);
                    }

                    View signalView1 = null;
                    {
                        BuildView("Signal Strength", "%", 0, 0, 0, 0, 100, null, false, out signalView1);
                        gaugeView2.Add(signalView1);
                    }

                    pageData.Views.Add(gaugeView2);

                    bSuccess = true;

                }
            }
            catch (Exception ex)
            {
                Logger.Log("PostGameReport exception: " + ex.Message);
            }

            return bSuccess;
        }

        /// <summary>
        /// Fills one View: the gauge labels and values, a table that repeats three of them, and a
        /// graph of at most 10 history points. On exception, outview is null and false is returned.
        /// </summary>
        private bool BuildView(string label, string units, int curval, int avgval, int compval, int minval, int maxval,List<int> graphvalues, bool isactive, out View outview)     
        {
            bool bSuccess = false;

            try
            {
                // Each call creates new objects, so views are never shared between gauges.
                outview = new View();
                outview.GaugeData = new GaugeData();
                outview.Table = new Table();

                outview.GaugeData.Label = label;
                outview.GaugeData.Unit = units;
                
                // The value label follows whether the session is still running.
                if (isactive)
                    outview.GaugeData.ValLabel = "Current Session";
                else
                    outview.GaugeData.ValLabel = "Last Session";

                outview.GaugeData.CompAvgLabel = "Comp Avg";
                outview.GaugeData.MyAvgLabel = "60 Day Avg";
                outview.GaugeData.Val = 0;
                outview.GaugeData.Val = curval;
                outview.GaugeData.CompAvg = compval;
                outview.GaugeData.MyAvg = avgval;
                outview.GaugeData.HighVal = maxval;
                outview.GaugeData.LowVal = minval;

                // A null history gives an empty graph.
                if (graphvalues == null)
                    graphvalues = new List<int>();

                // Only the first ten history values are used.
                int TotalSamples = graphvalues.Count;
                if (graphvalues.Count > 10)
                    TotalSamples = 10;
                // Graph length equals the number of values used, from 0 to 10.
                outview.Graph = new double[TotalSamples];

                int index = 0;

                // Copies the used values in reverse order. For example, [5, 6, 7] becomes [7, 6,
                // 5]; with 12 values, items 0–9 are copied as [item9 … item0].
                for (int i = TotalSamples -1; i >=0; i--)
                {        
                    outview.Graph[index] = graphvalues[i];
                    index++;
                    if (index >= 10)
                    {
                        break;
                    }
                }

                // The table repeats the gauge's average, current and comparison values.
                outview.Table.MyAvg = outview.GaugeData.MyAvg;
                outview.Table.LastSession = outview.GaugeData.Val;
                outview.Table.CompAvg = outview.GaugeData.CompAvg;

                bSuccess = true;
            }
            catch (Exception ex)
            {
                Logger.Log("BuildView exception: " + ex.Message);

                // A null view is still added by callers, so later consumers may see null entries.
                outview = null;
            }
            return bSuccess;
        }

        /// <summary>
        /// Fills table rows 1–6 (controls named GameName1, TimePlayed1 and so on) from
        /// GetAppSummaryList in list order, and blanks rows beyond the summary count. The row whose
        /// Name equals Game also drives GraphGameData. A null summary leaves all rows unchanged and
        /// still returns true.
        /// </summary>
        private bool ReportLast6Games(string Game)
        {
            bool bSuccess = false;

            //Populate the value of the last 6 games
            try
            {
                // The summary list's order decides which six games are shown.
                List<AppSummary> summary = GetAppSummaryList();
                if (summary != null)
                {
                    // i runs from 1 to 6 to match the control names, while summary uses i − 1.
                    for (int i = 1; i < 7; i++)
                    {
                        // A row is filled only while a summary entry exists for it.
                        if (i <= summary.Count)
                        {
                            // A missing control gives a null TextBlock, which throws on the next
                            // line; the catch then leaves the later rows unchanged.
                            var control = FindName("GameName" + i.ToString());
                            TextBlock t = (TextBlock)control;
                            t.Text = summary[i - 1].FriendlyName;

                            control = FindName("TimePlayed" + i.ToString());
                            t = (TextBlock)control;
                            t.Text = DurationToString(summary[i - 1].DurationToday);

                            control = FindName("TimePlayed30Day" + i.ToString());
                            t = (TextBlock)control;
                            t.Text = DurationToString(summary[i - 1].Duration30Day);

                            control = FindName("SessionsPlayed" + i.ToString());
                            t = (TextBlock)control;
                            t.Text = summary[i - 1].Sessions.ToString();

                            //Get time played from compstats for this game.
                            control = FindName("TimePlayedComp" + i.ToString());
                            t = (TextBlock)control;

                            // Comparison time is looked up by the summary's internal Name.
                            CompGameMetrics CompStats = GetCompStats(summary[i-1].Name, Current_Region);
                            // With no comparison stats, this cell keeps its previous text rather
                            // than being blanked.
                            if (CompStats != null) t.Text = DurationToString(CompStats.AllGamesTime);

                            // Only the row matching the selected game is graphed; if it is not
                            // among the first six, no graph is drawn.
                            if (summary[i - 1].Name == Game)
                            {
                                GraphGameData(summary[i - 1]);
                            }


                        }
                        else
                        {
                            // Unused rows get three spaces so old game names disappear.
                            var control = FindName("GameName" + i.ToString());
                            TextBlock t = (TextBlock)control;
                            t.Text = "   ";

                            control = FindName("TimePlayed" + i.ToString());
                            t = (TextBlock)control;
                            t.Text = "   ";

                            control = FindName("TimePlayed30Day" + i.ToString());
                            t = (TextBlock)control;
                            t.Text = "   ";

                            control = FindName("SessionsPlayed" + i.ToString());
                            t = (TextBlock)control;
                            t.Text = "   ";

                            control = FindName("TimePlayedComp" + i.ToString());
                            t = (TextBlock)control;
                            t.Text = "   ";
                        }
                    }
                }

                // Reached even when summary is null.
                bSuccess = true;
            }
            catch (Exception ex)
            {
                Logger.Log("ReportLast5Games exception: " + ex.Message);
            }
            Logger.Log("ReportLast5Games: " + bSuccess.ToString());
            return bSuccess;
        }

    }
    
}
