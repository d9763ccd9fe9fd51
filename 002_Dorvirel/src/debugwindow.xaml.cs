/*
 * Shows debug data from a local service in a WPF window. It fills a process table, a table of
 * system properties grouped by class, and a combo box of tracked processes. Choosing a process in
 * the combo box replaces the process table with that process's statistics. Each reply is a JSON
 * string from ServiceInterface.GetDataFromService, and a false return or the literal reply
 * "failure" is treated as an error. appInfoExtendedList is the shared state: RefreshAppData
 * replaces it, and LoadComboBox and ShowProcessDetails read it to find the selected entry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;

namespace Dorvirel
{


    /// <summary>
    ///     Interaction logic for DebugWindow.xaml
    /// </summary>
    public partial class DebugWindow
    {
        /// <summary>
        /// Process records from the last accepted "appdata" reply. It stays null until a load
        /// succeeds, and a rejected reply leaves the previous list in place.
        /// </summary>
        private List<AppInfoExtended> appInfoExtendedList;

        /// <summary>
        /// Order matters here. The process table is filled first. LoadComboBox then loads
        /// appInfoExtendedList and picks a selection, which ShowProcessDetails needs. If no process
        /// is selected, the details call returns at once and the plain process rows stay visible.
        /// </summary>
        public DebugWindow()
        {
            InitializeComponent();
            RefreshProcessList(false);
            LoadComboBox(false);
            ShowProcessDetails(comboBox.SelectedItem?.ToString());
        }

        /// <summary>
        /// Fills both tables from the service, stopping with a message box at the first failed
        /// request or unreadable reply. With bFromCloud true, both tables are only cleared before
        /// returning.
        /// </summary>
        private void RefreshProcessList(bool bFromCloud = false)
        {
            var jsonResponse = "";
            processListView.Items.Clear();
            systemListView.Items.Clear();
            if (bFromCloud)
            {
                return;
            }
            else
            {
                // The call's false return and a "failure" reply are checked separately, but both
                // lead to the same message.
                if (!ServiceInterface.GetDataFromService("appdata", out jsonResponse))
                {
                    MessageBox.Show("Unable to get data from service");
                    return;
                }

                if (jsonResponse == "failure")
                {
                    MessageBox.Show("Unable to get data from service");
                    return;
                }
            }

            var appdata = JsonConvert.DeserializeObject<List<AppInfoExtended>>(jsonResponse);

            try
            {
                // i starts at 1 and is raised before each row is added, so the 400th row makes it
                // 401 and ends the loop, capping the table at 400 rows.
                var i = 1;
                if (appdata == null)
                {
                    MessageBox.Show("Unable to deserialize data from service");
                    return;
                }
                foreach (var v in appdata)
                {
                    i++;
                    // Each row holds name, process id, session id and start time, in the order the
                    // list view's columns read them.
                    processListView.Items.Add(new
                        Tuple<string, int, int, DateTime>(v.Name, v.ProcessID, v.SessionID, v.Starttime));
                    if (i > 400) break;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Unable to deserialize data from service");
                return;
            }

            var jsonResponse2 = "";

            if (bFromCloud)
            {
                if (!ServiceInterface.GetDataFromService("cloudsystemdata", out jsonResponse2))
                {
                    MessageBox.Show("Unable to get data from service or cloud");
                    return;
                }

                if (jsonResponse2 == "failure")
                {
                    MessageBox.Show("Unable to get data from service or cloud");
                    return;
                }
            }
            else
            {
                if (!ServiceInterface.GetDataFromService("systemdata", out jsonResponse2))
                {
                    MessageBox.Show("Unable to get data from service");
                    return;
                }

                if (jsonResponse2 == "failure")
                {
                    MessageBox.Show("Unable to get data from service");
                    return;
                }
            }

            try
            {
                // lastName starts as "None". The first entry therefore gets a header unless its
                // class name is literally "None".
                var lastName = "None";
                var systemData = DeSerializeSystemData(jsonResponse2);

                if (systemData == null)
                {
                    MessageBox.Show("Unable to deserialize data from service");
                    return;
                }

                // A header row is added each time ClassName differs from the previous entry.
                // Entries are not sorted, so a class that appears in two separate runs gets two
                // headers.
                foreach (var value in systemData)
                {
                    if (value.ClassName != lastName)
                    {
                        lastName = value.ClassName;
                        systemListView.Items.Add(new
                            Tuple<string, string>(lastName, "*****************************************************"));
                    }

                    systemListView.Items.Add(new
                        Tuple<string, string>(value.Name, value.Value));
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Unable to deserialize data from service");
            }
        }

        /// <summary>
        /// Reads the system data in either of two shapes: a JSON array of PropAttributes objects,
        /// or a JSON array of strings that each hold one serialized PropAttributes. The result can
        /// be null if the first parse yields null, which the caller checks.
        /// </summary>
        private List<PropAttributes> DeSerializeSystemData(string jsonResponse)
        {
            var newValues = new List<PropAttributes>();
            try
            {
                newValues = JsonConvert.DeserializeObject<List<PropAttributes>>(jsonResponse);
            }
            catch (Exception e)
            {
                // The first parse threw before assigning, so newValues is still the empty list
                // from above, and the fallback adds to it.
                try
                {
                    var newValues2 = JsonConvert.DeserializeObject<List<string>>(jsonResponse);
                    foreach (var s in newValues2)
                    {
                        newValues.Add(JsonConvert.DeserializeObject<PropAttributes>(s));
                    }
                }
                catch (Exception e2)
                {
                    // If a later string fails to parse, the entries already added are returned, so
                    // the caller may get a partial list.
                    return newValues;
                }
            }

            return newValues;
        }

        /// <summary>
        /// Replaces appInfoExtendedList only when the service answers with something other than
        /// "failure" or an empty array "[]". In those cases, and when the call fails, it returns
        /// false and keeps the old list.
        /// </summary>
        private bool RefreshAppData()
        {
            var jsonResponse = "";
            if (!ServiceInterface.GetDataFromService("appdata", out jsonResponse))
                return false;
            if (jsonResponse == "failure")
                return false;

            if (jsonResponse == "[]")
                return false;

            appInfoExtendedList = JsonConvert.DeserializeObject<List<AppInfoExtended>>(jsonResponse);

            return true;
        }

        /// <summary>
        /// Rebuilds the combo box from a fresh appdata load and selects the first item added. It
        /// returns that item's text, or null if nothing was added.
        /// </summary>
        private string LoadComboBox(bool bLiveData = false)
        {
            comboBox.Items.Clear();
            string firstItem = null;

            // The result is not checked, so on failure the combo box lists the previously cached
            // records. If none were ever loaded, the method returns null with an empty box.
            RefreshAppData();

            comboBox.Items.Clear();

            if (appInfoExtendedList == null)
                return firstItem;

            var i = 1;

            foreach (var s in appInfoExtendedList)
            {
                // With bLiveData set, only processes whose IsRunning is true are listed.
                if (bLiveData)
                    if (!s.IsRunning)
                        continue;
                // The space-separated layout here must stay in step with the Split(' ') parsing in
                // ShowProcessDetails.
                var processname = s.Name + " " + s.ProcessID + " " + s.IsRunning;
                comboBox.Items.Add(processname);
                // i is raised only once, so only the first item added is selected and returned.
                if (i == 1)
                {
                    comboBox.SelectedItem = processname;
                    firstItem = processname;
                    i++;
                }
            }

            return firstItem;
        }

        /// <summary>
        /// Reloads the records and redraws the current selection's details. The combo box items are
        /// not rebuilt, so processes that newly appear are not added here.
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            RefreshAppData();


            ShowProcessDetails(comboBox.SelectedItem?.ToString());
        }

        /// <summary>
        /// Shows a statistics table for the entry whose name and process id match the combo box
        /// text. It returns early on a null selection or when no records have been loaded.
        /// </summary>
        public void ShowProcessDetails(string processNameandID)
        {
            if (processNameandID == null || appInfoExtendedList == null)
                return;

            // The combo text is built as "Name ProcessID IsRunning", so the id is the next to last
            // token and the name, which may hold spaces, is everything before it.
            var tokens = processNameandID.Split(' ');
            // For example, "My App 1234 True" splits into four tokens, giving the name "My App"
            // and the id "1234". Split(' ') keeps empty tokens, so names with repeated spaces come
            // back unchanged after Join.
            var processName = string.Join(" ", tokens, 0, tokens.Length - 2);
            var processIDstr = tokens[tokens.Length - 2];


            // Convert.ToInt32 throws a FormatException if the id token is not numeric.
            var processID = Convert.ToInt32(processIDstr);

            // Every match clears the table and writes its own rows. If several records share both
            // name and id, the last one's details remain.
            foreach (var v in appInfoExtendedList)
                if (v.Name == processName && v.ProcessID == processID)
                {
                    processListView.Items.Clear();

                    processListView.Items.Add(new
                        Tuple<string, string>("Process Name", v.Name));
                    processListView.Items.Add(new
                        Tuple<string, string>("Process Friendly Name", v.FriendlyName));
                    processListView.Items.Add(new
                        Tuple<string, string>("Latency", v.Latency.ToString()));
                    processListView.Items.Add(new
                        Tuple<string, string>("Latency Samples", v.LatencySamples.ToString()));
                    // Latency and FPS hold running totals; dividing by the sample count gives the
                    // average, e.g. 500 over 10 samples gives 50. Both are integers, so the
                    // division truncates.
                    if (v.LatencySamples != 0)
                    {
                        var avgLatency = v.Latency / v.LatencySamples;
                        processListView.Items.Add(new
                            Tuple<string, string>("Avg Latency", avgLatency.ToString()));
                    }

                    processListView.Items.Add(new
                        Tuple<string, string>("FPS", v.FPS.ToString()));

                    processListView.Items.Add(new
                        Tuple<string, string>("FPS Samples", v.FPSSamples.ToString()));
                    if (v.FPSSamples != 0)
                    {
                        var avgFPS = v.FPS / v.FPSSamples;
                        processListView.Items.Add(new
                            Tuple<string, string>("Avg FPS", avgFPS.ToString()));
                    }

                    processListView.Items.Add(new
                        Tuple<string, string>("App Start Time", v.Starttime.ToString()));

                    processListView.Items.Add(new
                        Tuple<string, string>("Game Detected:", v.bIsGame.ToString()));
                    processListView.Items.Add(new
                        Tuple<string, string>("Is Audio App", v.bAudioApp.ToString()));
                    processListView.Items.Add(new
                        Tuple<string, string>("Active Audio Sample", v.AudioActiveCount.ToString()));

                    processListView.Items.Add(new
                        Tuple<string, string>("Total Signal Strength", v.Signal.ToString()));

                    processListView.Items.Add(new
                        Tuple<string, string>("Signal Strength Count", v.SignalSamples.ToString()));

                    processListView.Items.Add(new
                        Tuple<string, string>("Total Processes", v.totalProcesses.ToString()));
                    processListView.Items.Add(new
                        Tuple<string, string>("Total Services", v.totalServices.ToString()));

                    processListView.Items.Add(new
                        Tuple<string, string>("Total Apps Installed", v.totalAppsInstalled.ToString()));

                    processListView.Items.Add(new
                        Tuple<string, string>("Total Temp File Size", v.totalTempFileSize.ToString()));

                    processListView.Items.Add(new
                        Tuple<string, string>("On Battery Count", v.OnBatteryCount.ToString()));

                    processListView.Items.Add(new
                        Tuple<string, string>("On Battery Samples", v.OnBatterySamples.ToString()));

                    processListView.Items.Add(new
                        Tuple<string, string>("Is Game Support App", v.bGameSupportApp.ToString()));


                    // Running and finished processes show different figures. Running ones show
                    // live current values, while finished ones show the stored Duration and
                    // per-sample averages.
                    if (v.IsRunning)
                    {
                        processListView.Items.Add(new
                            Tuple<string, string>("Session State", "Running"));
                        // Elapsed time runs from the recorded start to now. Math.Round uses
                        // round-half-to-even by default, so 90.5 seconds shows as 90.
                        var time1 = DateTime.Now - v.Starttime;
                        var timeActive = (int)Math.Round(time1.TotalSeconds);
                        processListView.Items.Add(new
                            Tuple<string, string>("Time Active (seconds)", timeActive.ToString()));

                        processListView.Items.Add(new
                            Tuple<string, string>("Traffic Sent", v.BytesSentCurrent.ToString()));
                        processListView.Items.Add(new
                            Tuple<string, string>("Traffic Received", v.BytesReceivedCurrent.ToString()));
                        processListView.Items.Add(new
                            Tuple<string, string>("Process CPU", v.CPUCurrent + "%"));
                        processListView.Items.Add(new
                            Tuple<string, string>("Process Memory", v.MemoryCurrent.ToString("0.0") + " MB"));
                    }
                    else
                    {
                        processListView.Items.Add(new
                            Tuple<string, string>("Session State", "Not Running"));
                        // For a finished session, the stored Duration is shown instead of a time
                        // computed from the clock.
                        processListView.Items.Add(new
                            Tuple<string, string>("Time Active (seconds)", v.Duration.ToString()));

                        // For finished sessions the figures are totals divided by Samples, shown
                        // once there is a sample, as for latency and FPS.
                        if (v.Samples != 0)
                        {
                            processListView.Items.Add(new
                                Tuple<string, string>("Avg Traffic Received", string.Format("{0} mbps", v.BytesReceived / v.Samples)));
                            // The cast to float keeps the fraction, so a CPU total of 25 over 10
                            // samples shows as "2.50 %".
                            float avg = (float)v.CPU / v.Samples;
                            processListView.Items.Add(new
                                Tuple<string, string>("Avg Process CPU", string.Format("{0:F1} %", avg.ToString("0.00"))));
                            processListView.Items.Add(new
                                Tuple<string, string>("Avg Process Memory", string.Format("{0} MB", v.Memory / v.Samples)));
                        }
                    }

                    // The same float division gives the machine-wide CPU average to two decimals;
                    // for example, 125 over 50 samples shows "2.50 %".
                    float avg2 = (float)v.totalCPU / v.Samples;
                    processListView.Items.Add(new
                        Tuple<string, string>("Avg Total CPU", string.Format("{0} %", avg2.ToString("0.00"))));
                    processListView.Items.Add(new
                        Tuple<string, string>("Avg Free Memory", string.Format("{0} MB", v.totalMemory / v.Samples)));

                    processListView.Items.Add(new
                        Tuple<string, string>("Samples", string.Format("{0} ", v.Samples)));
                }
        }

        /// <summary>
        /// Each change of selection redraws the details from the cached list without calling the
        /// service again.
        /// </summary>
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowProcessDetails(comboBox.SelectedItem?.ToString());
        }
    }
}
