/*
 * Summarizes the recorded sessions of one application in a WPF window. The constructor keeps
 * copies of the matching sessions that have latency samples. UpdateData pools their latency, CPU,
 * GPU, FPS and memory figures into averages and ranks the selected session against the others, one
 * StatsListView row per metric. When the sessions belong to "dota2" it also loads per-match player
 * stats and adds a row for each. The combo box drop-down lists either sessions or matches, and
 * picking one makes its tagged session the selected one before UpdateData runs again. Selecting a
 * stats row fills SessionsListView with every session or match ordered by that row's metric.
 */
using LiveCharts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Dorvirel
{
    /// <summary>
    /// Interaction logic for GamingSummary.xaml
    /// </summary>
    public partial class GamingSummary : Window
    {
        /// <summary>
        /// Chart view model; GraphData assigns the three data series below to its data-point
        /// properties.
        /// </summary>
        private ChartViewModel viewModel;
        /// <summary>
        /// Private copies of the sessions for one application name, each with LatencySamples above
        /// zero, kept newest Endtime first. Every ranking and every session list in this window is
        /// built from this list.
        /// </summary>
        private List<AppInfoExtended> apps;
        /// <summary>
        /// Session whose own figures fill the Stat column and whose rank fills the Rank column. It
        /// starts as the constructor argument and is replaced by the Tag of the chosen combo item
        /// each time UpdateData runs with a selection.
        /// </summary>
        private AppInfoExtended selectedApp;
        /// <summary>
        /// One point per session in apps order (newest first): that session's mean latency as a
        /// double. UpdateData rebuilds it on each call.
        /// </summary>
        private ChartValues<double> latencyData;
        /// <summary>
        /// CPU series handed to the view model by GraphData along with latencyData and
        /// gpuUtilizationData.
        /// </summary>
        private ChartValues<double> cpuUtilizationData;
        private ChartValues<double> gpuUtilizationData;
        /// <summary>
        /// Match list loaded by UpdateData for Dota 2 sessions; null until then.
        /// ComboBox_DropDownOpened uses null to decide between listing sessions and listing
        /// matches. Several handlers re-sort this list in place, so its order is whatever the last
        /// sort left.
        /// </summary>
        private List<PlayerGameStats> playerGameStats;

        /// <summary>
        /// inapps may hold sessions of many applications. Only those whose Name equals
        /// inselectedApp's Name and that have latency samples are kept, and UpdateData is then run
        /// once to fill the stats rows.
        /// </summary>
        public GamingSummary(List<AppInfoExtended> inapps, AppInfoExtended inselectedApp)
        {
            InitializeComponent();

            apps = new List<AppInfoExtended>();
            foreach (var app in inapps)
            {
                // The name test is exact, case-sensitive string equality. Dropping sessions with
                // zero latency samples keeps the per-session latency division in UpdateData's loop
                // from dividing by zero.
                if (app.Name == inselectedApp.Name && app.LatencySamples > 0)
                {
                    // Copies go through AppInfoExtended's copy constructor, so the sorts below
                    // reorder this window's own list and not the caller's inapps.
                    AppInfoExtended copyApp = new AppInfoExtended(app);
                    apps.Add(copyApp);
                }
            }
            //sort so newest sessions come first
            apps.Sort((x, y) => DateTime.Compare(y.Endtime, x.Endtime));
            playerGameStats = null;
            // inselectedApp is kept as passed even if the filter above dropped it. Ranks are found
            // by Endtime equality, not by reference, so a copy in apps still matches it. With no
            // match, each rank comes out as the list length plus one.
            selectedApp = inselectedApp;
            // The result is ignored; on false the stats list is simply left empty.
            UpdateData();
        }


        /// <summary>
        /// Clears both list views, picks up the combo selection, pools per-session totals across
        /// apps, then adds one StatsListView row per metric. Each row is an anonymous object with
        /// Name, Stat, Average, Rank and finishedRank, and StatsListView_SelectionChanged reads
        /// Name back from it. Returns false when apps is empty or no latency point was collected,
        /// with the lists left cleared. Otherwise it returns true, including when the Dota 2 fetch
        /// yields nothing.
        /// </summary>
        private bool UpdateData()
        {
            // Both are integers, so their averages truncate: a latency total of 1000 over 12
            // samples gives 83, not 83.33.
            int avgLatency, fpsTicks;
            double avgCpu, avgGpu, avgMemory;

            avgLatency = 0;
            avgCpu = 0;
            avgGpu = 0;
            avgMemory = 0;
            fpsTicks = 0;

            //clear listviews
            StatsListView.Items.Clear();
            // The detail list is emptied too and stays empty until a stats row is selected again.
            SessionsListView.Items.Clear();
            // A combo selection overrides selectedApp. Its Tag holds the session that
            // ComboBox_DropDownOpened attached: the session itself, or for a Dota 2 match the
            // session whose time span contains the match start.
            if (comboBox.SelectedItem != null)
            {
                ComboBoxItem item = comboBox.SelectedItem as ComboBoxItem;
                selectedApp = item.Tag as AppInfoExtended;
            }

            // With no sessions, both lists are already cleared and nothing else is computed.
            if(apps.Count == 0)
                return false;

            //sort by newest session first
            apps.Sort((x, y) => DateTime.Compare(y.Endtime, x.Endtime));

            //graph data
            latencyData = new ChartValues<double>();

            //loop through sessions
            int totalLatency = 0;
            int totalLatencySamples = 0;
            double totalCPU = 0;
            int totalCPUSamples = 0;
            double totalGPU = 0;
            int totalGPUSamples = 0;
            int totalFps = 0;
            int totalFpsSamples = 0;
            double totalMemory = 0;
            int totalMemorySamples = 0;
            // Every kept session carries the same name because of the constructor filter, so the
            // last one written is as good as any. The name stays empty only if every session is
            // skipped, and then the Dota 2 block below is never entered.
            string appName = "";

            foreach (var app in apps)
            {
                //set global app name
                if(app.LatencySamples == 0)
                    continue;

                // This skip repeats the constructor's filter, so the latency division further down
                // the loop never sees a zero count.
                appName = app.Name;

                //sum up totals
                totalLatency += app.Latency;
                // Latency and FPS are pooled against their own sample counts.
                totalLatencySamples += app.LatencySamples;
                totalCPU += app.totalCPU;
                // CPU, GPU and memory all divide by the same Samples count. Pooling sums then
                // dividing weights long sessions more: totals (100 over 10) and (40 over 2) give
                // 140/12 = 11.67, not the mean of 10 and 20, which is 15.
                totalCPUSamples += app.Samples;
                totalGPU += app.totalGPU;
                totalGPUSamples += app.Samples;
                totalFps += app.FPS;
                totalFpsSamples += app.FPSSamples;
                totalMemory += app.Memory;
                totalMemorySamples += app.Samples;

                
                //populate graph data
                latencyData.Add((double)app.Latency / app.LatencySamples);
            }

            //calc latency stats
            if(totalLatencySamples > 0)
                avgLatency = totalLatency / totalLatencySamples;

            //calc cpu stats
            if(totalCPUSamples > 0)
                avgCpu = totalCPU / totalCPUSamples;

            //calc gpu stats
            if(totalGPUSamples > 0)
                avgGpu = totalGPU / totalGPUSamples;

            //calc fps stats
            if(totalFpsSamples > 0)
                fpsTicks = totalFps / totalFpsSamples;

            //calc memory stats
            if(totalMemorySamples > 0)
                avgMemory = totalMemory / totalMemorySamples;

            //@@@@@ Latency info
            if (latencyData.Count > 0)
            {
                //create new sorted list by latency
                IEnumerable<AppInfoExtended> query = apps.Where(gs => gs.Latency > 0 && gs.LatencySamples > 0);
                // Ranking key is the session's latency sum divided by its sample count. Both
                // fields are integers, so this truncates: 250 over 3 samples ranks as 83. Ties fall
                // back to the earlier end time, so rank 1 is the lowest-latency, oldest-ending
                // session among the tied ones.
                List<AppInfoExtended> sortedLatency = query.OrderBy(gs => gs.Latency / gs.LatencySamples).ThenBy(gs => gs.Endtime).ToList();
                //get selected sessions rank
                int selectedSessionRank = sortedLatency.TakeWhile(gs => gs.Endtime != selectedApp.Endtime).Count() + 1;

                // Integer division truncates the selected session's mean latency; the value stays
                // 0 when that session has no latency samples.
                int selectedSessionLatency = 0;
                if(selectedApp.LatencySamples > 0)
                    selectedSessionLatency = selectedApp.Latency / selectedApp.LatencySamples;
                

                // Rank is one plus the number of sessions that come before the first one whose
                // Endtime equals selectedApp's. For example, sorted Endtimes [A, B, C] with B
                // selected give rank 2. finishedRank is how many sessions were ranked.
                StatsListView.Items.Add(new
                {
                    Name = "Internet Latency",
                    Stat = selectedSessionLatency.ToString(),
                    Average = avgLatency.ToString(),
                    Rank = selectedSessionRank.ToString(),
                    finishedRank = sortedLatency.Count.ToString()
                });
            }
            else
                return false;

            //@@@@@@@@@@@@ CPU info
            IEnumerable<AppInfoExtended> queryCPU = apps.Where(gs => gs.Samples > 0 );
            // Ascending, so rank 1 is the session with the lowest mean CPU, and ties go to the
            // earlier Endtime. Sessions with zero Samples are left out, so the key never divides
            // by zero.
            List<AppInfoExtended> sortedByCPU = queryCPU.OrderBy(gs => gs.totalCPU / gs.Samples).ThenBy(gs => gs.Endtime).ToList();

            //get selected sessions rank
            int selectedSessionRankCPU = sortedByCPU.TakeWhile(gs => gs.Endtime != selectedApp.Endtime).Count() + 1;

            // With exactly one sample, dividing changes nothing, so the total is used as is. With
            // zero samples, the same branch avoids the division and shows the total.
            float avgSelCPU = 0;
            if (totalCPUSamples > 1)
                avgSelCPU = (float)totalCPU / totalCPUSamples;
            else
                avgSelCPU = (float)totalCPU;

            // The selected session's own mean follows the same one-or-fewer-samples rule as the
            // pooled average above.
            float selectedPerformanceCPU = 0;
            if(selectedApp.Samples > 1)
                selectedPerformanceCPU = (float)selectedApp.totalCPU / selectedApp.Samples;
            else
                selectedPerformanceCPU = (float)selectedApp.totalCPU;

            // Stat is a float here, not a string as in the latency row. Average is fixed at two
            // decimals with a percent sign: 11.6667 shows as "11.67 %".
            StatsListView.Items.Add(new
            {
                Name = "Average CPU",
                Stat = selectedPerformanceCPU,
                Average = string.Format("{0} %", (avgSelCPU).ToString("0.00")),
                Rank = selectedSessionRankCPU.ToString(),
                finishedRank = sortedByCPU.Count.ToString()
            });

            //@@@@@@@@@@@@ GPU info
            IEnumerable<AppInfoExtended> queryGPU = apps.Where(gs => gs.Samples > 0 );
            // Same ordering as CPU, keyed on GPU: rank 1 is the lowest mean GPU, and ties go to
            // the earlier Endtime.
            List<AppInfoExtended> sortedByGPU = queryGPU.OrderBy(gs => gs.totalGPU / gs.Samples).ThenBy(gs => gs.Endtime).ToList();

            //get selected sessions rank
            int selectedSessionRankGPU = sortedByGPU.TakeWhile(gs => gs.Endtime != selectedApp.Endtime).Count() + 1;

            // Pooled GPU average across all sessions, with the same single-sample shortcut as CPU.
            float avgSelGPU = 0;
            if (totalGPUSamples > 1)
                avgSelGPU = (float)totalGPU / totalGPUSamples;
            else
                avgSelGPU = (float)totalGPU;

            float selectedPerformanceGPU = 0;
            if(selectedApp.Samples > 1)
                selectedPerformanceGPU = (float)selectedApp.totalGPU / selectedApp.Samples;
            else
                selectedPerformanceGPU = (float)selectedApp.totalGPU;

            // GPU row, formatted like the CPU row: a raw float Stat and a two-decimal percent
            // Average.
            StatsListView.Items.Add(new
            {
                Name = "Average GPU",
                Stat = selectedPerformanceGPU,
                Average = string.Format("{0} %", (avgSelGPU).ToString("0.00")),
                Rank = selectedSessionRankGPU.ToString(),
                finishedRank = sortedByGPU.Count.ToString()
            });

            //@@@@@@@ FPS info
            IEnumerable<AppInfoExtended> queryFPS = apps.Where(gs => gs.FPSSamples > 0);
            // The double casts make the ranking use the exact mean FPS, unlike the latency key,
            // which truncates. Ascending, so rank 1 is the session with the lowest FPS.
            List<AppInfoExtended> sortedByFPS = queryFPS.OrderBy(gs => (double)gs.FPS / (double)gs.FPSSamples).ThenBy(gs => gs.Endtime).ToList();

            //get selected sessions rank
            int selectedSessionRankFPS = sortedByFPS.TakeWhile(gs => gs.Endtime != selectedApp.Endtime).Count() + 1;

            // The float division keeps the fraction: 1790 frames over 30 samples gives 59.67 here,
            // not 59.
            float avgSelFPS = 0;
            if(totalFpsSamples > 1)
                avgSelFPS = (float)totalFps / (float)totalFpsSamples;
            else
                avgSelFPS = totalFps;

            float selectedPerformanceFPS = 0;
            if(selectedApp.FPSSamples > 1)
                selectedPerformanceFPS = (float)selectedApp.FPS / (float)selectedApp.FPSSamples;
            else
                selectedPerformanceFPS = selectedApp.FPS;

            // The "0" format rounds the pooled FPS to a whole number: 59.67 shows as "60".
            StatsListView.Items.Add(new
            {
                Name = "Average FPS",
                Stat = selectedPerformanceFPS,
                Average = string.Format("{0}", avgSelFPS.ToString("0")),
                Rank = selectedSessionRankFPS.ToString(),
                finishedRank = sortedByFPS.Count.ToString()
            });

            //@@@@@@@@@@@@@@@@ Memory info
            IEnumerable<AppInfoExtended> queryMemory = apps.Where(gs => gs.Samples > 0);
            // Ascending by mean free memory, so rank 1 is the session with the least memory free;
            // ties go to the earlier Endtime.
            List<AppInfoExtended> sortedByMemory = queryMemory.OrderBy(gs => gs.Memory / gs.Samples).ThenBy(gs => gs.Endtime).ToList();

            //get selected sessions rank
            int selectedSessionRankMemory = sortedByMemory.TakeWhile(gs => gs.Endtime != selectedApp.Endtime).Count() + 1;

            // Pooled free memory in MB, with the same single-sample shortcut as the other
            // averages.
            float avgSelMemory = 0;
            if(totalMemorySamples > 1)
                avgSelMemory = (float)totalMemory / totalMemorySamples;
            else
                avgSelMemory = (float)totalMemory;

            float selectedPerformanceMemory = 0;
            if(selectedApp.Samples > 1)
                selectedPerformanceMemory = (float)selectedApp.Memory / selectedApp.Samples;
            else
                selectedPerformanceMemory = (float)selectedApp.Memory;

            
            // Stat appends " MB" to the float's default text, while Average is fixed at two
            // decimals.
            StatsListView.Items.Add(new
            {
                Name = "Average Free Memory",
                Stat = selectedPerformanceMemory.ToString() + " MB",
                Average = string.Format("{0} MB", avgSelMemory.ToString("0.00")),
                Rank = selectedSessionRankMemory.ToString(),
                finishedRank = sortedByMemory.Count.ToString()
            });



            //show Dota2 stats if appropriate
            if (appName == "dota2")
            {
                //get list of player game stats
                Dota2Stats dota2Stats = new Dota2Stats();

                //start refresh
                Dota2Stats.GetDota2Stats();
                //wait for some results
                System.Threading.Thread.Sleep(1000);
                // The refresh is started through a static call, and this thread then blocks for
                // one second before reading the list from the new instance. Whatever the list
                // holds at that moment is what is shown.
                playerGameStats = dota2Stats.GetPlayerStatsList();

                // Index 0 is the most recent match after the sort below. The drop-down lists matches
                // in the same newest-first order, so the combo index and the list index line up;
                // when it was filled with sessions instead, an index past the matches keeps 0.
                int selectedComboItem = 0;

                // SelectedIndex is only read when an item is selected, so the -1 of an empty
                // selection never reaches the indexer.
                if(comboBox.SelectedItem != null && playerGameStats != null && comboBox.SelectedIndex < playerGameStats.Count)
                {
                    selectedComboItem = comboBox.SelectedIndex;
                }
                

                //@@@@@@@@@@@@@@ Player Game Info
                if (playerGameStats != null && playerGameStats.Count > 0)
                {
                    //most recent match
                    playerGameStats.Sort((x, y) => DateTime.Compare(y.starttime, x.starttime));

                    //general stats
                    StatsListView.Items.Add(new
                    {
                        Name = "Win",
                        Stat = playerGameStats[selectedComboItem].win.ToString(),
                        Average = "  ",
                        Rank = " ",
                        finishedRank = playerGameStats.Count.ToString()
                    });
                    // The win-related rows have no per-session average or rank, so those columns
                    // hold blanks. finishedRank is the match count in every match row.
                    StatsListView.Items.Add(new
                    {
                        Name = "Total Wins",
                        Stat = playerGameStats[selectedComboItem].totalwins.ToString(),
                        Average = "  ",
                        Rank = " ",
                        finishedRank = playerGameStats.Count.ToString()
                    });
                    StatsListView.Items.Add(new
                    {
                        Name = "Last 10 Games",
                        Stat = playerGameStats[selectedComboItem].winslast10.ToString() + " wins",
                        Average = "  ",
                        Rank = " ",
                        finishedRank = playerGameStats.Count.ToString()
                    });
                    StatsListView.Items.Add(new
                    {
                        Name = "Win Pct",
                        Stat = string.Format("{0} %", playerGameStats[selectedComboItem].winpct.ToString("0.00")),
                        Average = "  ",
                        Rank = " ",
                        finishedRank = playerGameStats.Count.ToString()
                    });

                    //kills
                    StatsListView.Items.Add(new
                    {
                        Name = "Kills",
                        Stat = playerGameStats[selectedComboItem].kills.ToString(),
                        Average = "  ",
                        Rank = playerGameStats[selectedComboItem].killsrank,
                        finishedRank = playerGameStats.Count.ToString()
                    });
                    //deaths
                    StatsListView.Items.Add(new
                    {
                        Name = "Deaths",
                        Stat = playerGameStats[selectedComboItem].deaths.ToString(),
                        Average = "  ",
                        Rank = playerGameStats[selectedComboItem].deathsrank,
                        finishedRank = playerGameStats.Count.ToString()
                    });
                    //assists
                    StatsListView.Items.Add(new 
                    {
                        Name = "Assists",
                        Stat = playerGameStats[selectedComboItem].assists.ToString(),
                        Average = "  ",
                        Rank = playerGameStats[selectedComboItem].assistsrank,
                        finishedRank = playerGameStats.Count.ToString()
                    });


                    // For the per-match metrics from here on, Rank is taken from the match's own
                    // rank fields, not computed in this method.
                    StatsListView.Items.Add(new
                    {
                        Name = "Kills/Deaths",
                        Stat = playerGameStats[selectedComboItem].kdratio.ToString(),
                        Average = "  ",
                        Rank = playerGameStats[selectedComboItem].kdratiorank,
                        finishedRank = playerGameStats.Count.ToString()
                    });
                    //player efficiency score
                    StatsListView.Items.Add(new 
                    {
                        Name = "Player Efficiency Score",
                        Stat = playerGameStats[selectedComboItem].playerefficiencyscore.ToString(),
                        Average = "  ",
                        Rank = playerGameStats[selectedComboItem].playerefficiencyscorerank,
                        finishedRank = playerGameStats.Count.ToString()
                    });
                    //denies
                    StatsListView.Items.Add(new
                    {
                        Name = "Denies",
                        Stat = playerGameStats[selectedComboItem].denies.ToString(),
                        Average = "  ",
                        Rank = playerGameStats[selectedComboItem].deniesrank,
                        finishedRank = playerGameStats.Count.ToString()
                    });
                    //GPM
                    StatsListView.Items.Add(new 
                    {
                        Name = "Gold Per Minute",
                        Stat = playerGameStats[selectedComboItem].gpm.ToString(),
                        Average = "  ",
                        Rank = playerGameStats[selectedComboItem].gpmrank,
                        finishedRank = playerGameStats.Count.ToString()
                    });
                    //XPM
                    StatsListView.Items.Add(new 
                    {
                        Name = "XP Per Minute",
                        Stat = playerGameStats[selectedComboItem].xpm.ToString(),
                        Average = "  ",
                        Rank = playerGameStats[selectedComboItem].xpmrank,
                        finishedRank = playerGameStats.Count.ToString()
                    });
                    //hero damage
                    StatsListView.Items.Add(new
                    {
                        Name = "Hero Damage",
                        Stat = playerGameStats[selectedComboItem].hero_damage.ToString(),
                        Average = "  ",
                        Rank = playerGameStats[selectedComboItem].hero_damagerank,
                        finishedRank = playerGameStats.Count.ToString()
                    });
                    //tower damage
                    StatsListView.Items.Add(new
                    {
                        Name = "Tower Damage",
                        Stat = playerGameStats[selectedComboItem].tower_damage.ToString(),
                        Average = "  ",
                        Rank = playerGameStats[selectedComboItem].tower_damagerank,
                        finishedRank = playerGameStats.Count.ToString()
                    });
                    //gold
                    StatsListView.Items.Add(new
                    {
                        Name = "Gold",
                        Stat = playerGameStats[selectedComboItem].gold.ToString(),
                        Average = "  ",
                        Rank = playerGameStats[selectedComboItem].goldrank,
                        finishedRank = playerGameStats.Count.ToString()
                    });
                    //level
                    StatsListView.Items.Add(new
                    {
                        Name = "Level",
                        Stat = playerGameStats[selectedComboItem].level.ToString(),
                        Average = "  ",
                        Rank = playerGameStats[selectedComboItem].levelrank,
                        finishedRank = playerGameStats.Count.ToString()
                    });
                    //networth
                    StatsListView.Items.Add(new
                    {
                        Name = "Networth",
                        Stat = playerGameStats[selectedComboItem].net_worth.ToString(),
                        Average = "  ",
                        Rank = playerGameStats[selectedComboItem].net_worthrank,
                        finishedRank = playerGameStats.Count.ToString()
                    });
                    //duration
                    StatsListView.Items.Add(new
                    {
                        Name = "Duration",
                        Stat = playerGameStats[selectedComboItem].durationstring,
                        Average = "  ",
                        Rank = playerGameStats[selectedComboItem].durationrank.ToString(),
                        finishedRank = playerGameStats.Count.ToString()
                    });
                }
                else
                    ErrorMessage.Text = dota2Stats.GetStatsError();
            }

            // Reached after the performance rows, whether or not any match rows were added.
            return true;
        }


        /// <summary>
        /// Rebuilds the combo items each time the drop-down opens. Sessions are listed while
        /// playerGameStats is null; once matches are loaded, one item per match is listed. Each
        /// item's Tag is an AppInfoExtended, which UpdateData reads back.
        /// </summary>
        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            comboBox.Items.Clear();

            if (playerGameStats == null)
            {
                // Items are numbered downward from apps.Count, so the newest session gets the
                // highest number. Three sessions show as Session 3, 2 and 1, each preceded
                // directly by the app name with no space.
                int count = apps.Count();
                //populate the sessions in the combobox
                foreach (var app in apps)
                {
                    // Skipped sessions do not consume a number, so numbering still starts at
                    // apps.Count. Three sessions, the middle one without samples, show as Session
                    // 3 and Session 2.
                    if (app.Samples == 0)
                        continue;

                    ComboBoxItem theItem = new ComboBoxItem();
                    theItem.Content = app.Name + "Session " + count;
                    theItem.Tag = app;

                    comboBox.Items.Add(theItem);
                    count--;
                }
            }
            else
            {
                //for dota2 we need to display player game stats
                int count = playerGameStats.Count();
                // Newest start first, the same order UpdateData sorts into before it indexes by
                // SelectedIndex, so item position and match position line up.
                playerGameStats.Sort((x, y) => DateTime.Compare(y.starttime, x.starttime));
                foreach (var gameStats in playerGameStats)
                {
                    ComboBoxItem theItem = new ComboBoxItem();
                    theItem.Content = selectedApp.Name + "Session " + count;

                    // The Tag is rewritten on every pass. If no session's span contains the match
                    // start, it ends as the last entry in apps, the oldest session. If apps is
                    // empty, the Tag stays null.
                    foreach (var app in apps)
                    {
                        theItem.Tag = app;
                        // The start bound is inclusive and the end bound exclusive, so a match
                        // starting exactly at a session's Endtime belongs to the next session.
                        if (app.Starttime <= gameStats.starttime && app.Endtime > gameStats.starttime)
                        {
                            theItem.Tag = app;
                            break;
                        }
                    }

                    comboBox.Items.Add(theItem);
                    count--;
                }
            }
        }



        /// <summary>
        /// Returns false when no session is selected; otherwise it passes the three series objects
        /// to the view model and returns true.
        /// </summary>
        public bool GraphData()
        {
            if (selectedApp == null)
                return false;

            viewModel.LatencyDataPoints = latencyData;
            viewModel.CpuUtilizationDataPoints = cpuUtilizationData;
            viewModel.GpuUtilizationDataPoints = gpuUtilizationData;
            return true;
        }

        /// <summary>
        /// Each combo selection recomputes every row for the newly tagged session and re-fetches
        /// Dota 2 stats when applicable.
        /// </summary>
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateData();
        }

        /// <summary>
        /// Rows are anonymous types, so dynamic is used to read their Name property at runtime.
        /// </summary>
        private void StatsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            dynamic statItem = StatsListView.SelectedItem;
            if (statItem != null)
            {
                SessionHeader.Text = statItem.Name;
                // Row names are matched in lower case, so each case string must equal a label that
                // UpdateData adds, lowercased. Labels without a case fall to default.
                switch (statItem.Name.ToString().ToLower())
                {
                    case "internet latency":
                        // Rebuilds the same filter and ordering that UpdateData uses, so the Id
                        // column equals the Rank that UpdateData showed for each session.
                        IEnumerable<AppInfoExtended> queryLat = apps.Where(gs => gs.Latency > 0 && gs.LatencySamples > 0);
                        List<AppInfoExtended> sortedLatency = queryLat.OrderBy(gs => gs.Latency / gs.LatencySamples).ThenBy(gs => gs.Endtime).ToList();

                        SessionsListView.Items.Clear();
                        for(int i=0; i < sortedLatency.Count; ++i)
                        {
                            string durationString = "";
                            // Durations under 60 are shown in seconds, under 3600 in minutes,
                            // otherwise in hours; 90 falls in the minutes branch.
                            if(sortedLatency[i].Duration < 60)
                                durationString = string.Format("{0} Seconds", sortedLatency[i].Duration);
                            else if(sortedLatency[i].Duration < 3600)
                                durationString = string.Format("{0} Minutes", sortedLatency[i].Duration / 60);
                            else
                                durationString = string.Format("{0} Hours", sortedLatency[i].Duration / 3600);

                            // Id is the 1-based position in the sorted list. The Start column
                            // shows the session's Endtime, and Performance shows the truncated
                            // integer mean latency in ms.
                            SessionsListView.Items.Add(new
                            {
                                Id = (i+1).ToString(),
                                Start = sortedLatency[i].Endtime,
                                Duration = durationString,
                                Performance = string.Format("{0} ms", sortedLatency[i].Latency / sortedLatency[i].LatencySamples)
                            });
                        }
                        break;

                    case "average cpu":
                        IEnumerable<AppInfoExtended> queryCPU = apps.Where(gs => gs.Samples > 0);
                        List<AppInfoExtended> sortedByCPU = queryCPU.OrderBy(gs => gs.totalCPU / gs.Samples).ThenBy(gs => gs.Endtime).ToList();
                        SessionsListView.Items.Clear();
                        for (int i = 0; i < sortedByCPU.Count; ++i)
                        {
                            string durationString = "";
                            if (sortedByCPU[i].Duration < 60)
                                durationString = string.Format("{0} Seconds", sortedByCPU[i].Duration);
                            else if (sortedByCPU[i].Duration < 3600)
                                durationString = string.Format("{0} Minutes", sortedByCPU[i].Duration / 60);
                            else
                                durationString = string.Format("{0} Hours", sortedByCPU[i].Duration / 3600);

                            // Same single-sample rule as UpdateData, so the value listed here
                            // matches the Stat shown for the selected session.
                            float currentCpuAvg = 0;
                            if (sortedByCPU[i].Samples > 1)
                                currentCpuAvg = (float)sortedByCPU[i].totalCPU / sortedByCPU[i].Samples;
                            else
                                currentCpuAvg = (float)sortedByCPU[i].totalCPU;

                            SessionsListView.Items.Add(new
                            {
                                Id = (i + 1).ToString(),
                                Start = sortedByCPU[i].Endtime,
                                Duration = durationString,
                                Performance = string.Format("{0} %", (currentCpuAvg).ToString("0.00"))
                            });
                        }

                        break;

                    case "average gpu":
                        IEnumerable<AppInfoExtended> queryGPU = apps.Where(gs => gs.Samples > 0);
                        List<AppInfoExtended> sortedByGPU = queryGPU.OrderBy(gs => gs.totalGPU / gs.Samples).ThenBy(gs => gs.Endtime).ToList();
                        SessionsListView.Items.Clear();
                        // A counter starting at 1 gives the same numbering as UpdateData's GPU
                        // rank.
                        int i1 = 1;
                        foreach (var appInfo in sortedByGPU)
                        {
                            string durationString = "";
                            if (appInfo.Duration < 60)
                                durationString = string.Format("{0} Seconds", appInfo.Duration);
                            else if (appInfo.Duration < 3600)
                                durationString = string.Format("{0} Minutes", appInfo.Duration / 60);
                            else
                                durationString = string.Format("{0} Hours", appInfo.Duration / 3600);

                            float currentGpuAvg = 0;
                            if (appInfo.Samples > 1)
                                currentGpuAvg = (float)appInfo.totalGPU / appInfo.Samples;
                            else
                                currentGpuAvg = (float)appInfo.totalGPU;

                            SessionsListView.Items.Add(new
                            {
                                Id = i1.ToString(),
                                Start = appInfo.Endtime,
                                Duration = durationString,
                                Performance = string.Format("{0} %", (currentGpuAvg).ToString("0.00"))
                            });
                            i1++;
                        }
                        break;

                    case "average fps":
                        IEnumerable<AppInfoExtended> queryFps = apps.Where(gs => gs.FPSSamples > 0);
                        // The double keys give the same exact-mean order as UpdateData's FPS
                        // ranking.
                        List<AppInfoExtended> sortedByFPS = queryFps.OrderBy(gs => (double)gs.FPS / (double)gs.FPSSamples).ThenBy(gs => gs.Endtime).ToList();
                        SessionsListView.Items.Clear();
                        int i2 = 1;
                        foreach (var appInfo in sortedByFPS)
                        {
                            string durationString = "";
                            if (appInfo.Duration < 60)
                                durationString = string.Format("{0} Seconds", appInfo.Duration);
                            else if (appInfo.Duration < 3600)
                                durationString = string.Format("{0} Minutes", appInfo.Duration / 60);
                            else
                                durationString = string.Format("{0} Hours", appInfo.Duration / 3600);

                            float currentFpsAvg = 0;
                            // The float division keeps the fraction until the "0" format below
                            // rounds it for display.
                            if (appInfo.FPSSamples > 1)
                                currentFpsAvg = (float)appInfo.FPS / (float)appInfo.FPSSamples;
                            else
                                currentFpsAvg = (float)appInfo.FPS;

                            SessionsListView.Items.Add(new
                            {
                                Id = i2.ToString(),
                                Start = appInfo.Endtime,
                                Duration = durationString,
                                Performance = string.Format("{0}", (currentFpsAvg).ToString("0"))
                            });
                            i2++;
                        }
                        break;

                    case "hero damage":
                        // These cases are reachable only from rows that UpdateData adds after
                        // loading a non-empty match list, so playerGameStats is set whenever they
                        // run. Both sorts reorder that shared list in place; UpdateData and the
                        // drop-down each re-sort it newest first before using positions.
                        playerGameStats.Sort((x, y) => DateTime.Compare(x.starttime, y.starttime));
                        // Descending, so Id 1 is the match with the most hero damage.
                        playerGameStats.Sort((x, y) => y.hero_damage.CompareTo(x.hero_damage));
                        SessionsListView.Items.Clear();
                        for(int i=0; i < playerGameStats.Count(); ++i)
                        {
                            SessionsListView.Items.Add(new
                            {
                                Id = (i + 1).ToString(),
                                Start = playerGameStats[i].starttime.ToString(),
                                Duration = playerGameStats[i].durationstring,
                                Performance = playerGameStats[i].hero_damage.ToString()
                            });
                        }
                        break;

                    case "kills":
                        playerGameStats.Sort((x, y) => DateTime.Compare(x.starttime, y.starttime));
                        // Descending by kills; Id 1 is the match with the most kills.
                        playerGameStats.Sort((x, y) => y.kills.CompareTo(x.kills));
                        SessionsListView.Items.Clear();
                        for (int i = 0; i < playerGameStats.Count(); ++i)
                        {
                            SessionsListView.Items.Add(new
                            {
                                Id = (i + 1).ToString(),
                                Start = playerGameStats[i].starttime.ToString(),
                                Duration = playerGameStats[i].durationstring,
                                Performance = playerGameStats[i].kills.ToString()
                            });
                        }
                        break;

                    case "level":
                        playerGameStats.Sort((x, y) => DateTime.Compare(x.starttime, y.starttime));
                        playerGameStats.Sort((x, y) => y.level.CompareTo(x.level));
                        SessionsListView.Items.Clear();
                        for (int i = 0; i < playerGameStats.Count(); ++i)
                        {
                            SessionsListView.Items.Add(new
                            {
                                Id = (i + 1).ToString(),
                                Start = playerGameStats[i].starttime.ToString(),
                                Duration = playerGameStats[i].durationstring,
                                Performance = playerGameStats[i].level.ToString()
                            });
                        }
                        break;

                    case "deaths":
                        playerGameStats.Sort((x, y) => DateTime.Compare(x.starttime, y.starttime));
                        // Unlike the other match metrics, deaths sort ascending, so Id 1 is the
                        // match with the fewest deaths.
                        playerGameStats.Sort((x, y) => x.deaths.CompareTo(y.deaths));
                        SessionsListView.Items.Clear();
                        for (int i = 0; i < playerGameStats.Count(); ++i)
                        {
                            SessionsListView.Items.Add(new
                            {
                                Id = (i + 1).ToString(),
                                Start = playerGameStats[i].starttime.ToString(),
                                Duration = playerGameStats[i].durationstring,
                                Performance = playerGameStats[i].deaths.ToString()
                            });
                        }
                        break;

                    case "assists":
                        playerGameStats.Sort((x, y) => DateTime.Compare(x.starttime, y.starttime));
                        playerGameStats.Sort((x, y) => y.assists.CompareTo(x.assists));
                        SessionsListView.Items.Clear();
                        for (int i = 0; i < playerGameStats.Count(); ++i)
                        {
                            SessionsListView.Items.Add(new
                            {
                                Id = (i + 1).ToString(),
                                Start = playerGameStats[i].starttime.ToString(),
                                Duration = playerGameStats[i].durationstring,
                                Performance = playerGameStats[i].assists.ToString()
                            });
                        }
                        break;

                    case "kills/deaths":
                        playerGameStats.Sort((x, y) => DateTime.Compare(x.starttime, y.starttime));
                        // Descending by kill/death ratio.
                        playerGameStats.Sort((x, y) => y.kdratio.CompareTo(x.kdratio));
                        SessionsListView.Items.Clear();
                        for (int i = 0; i < playerGameStats.Count(); ++i)
                        {
                            SessionsListView.Items.Add(new
                            {
                                Id = (i + 1).ToString(),
                                Start = playerGameStats[i].starttime.ToString(),
                                Duration = playerGameStats[i].durationstring,
                                Performance = playerGameStats[i].kdratio.ToString()
                            });
                        }
                        break;

                    case "player efficiency score":
                        playerGameStats.Sort((x, y) => DateTime.Compare(x.starttime, y.starttime));
                        // Descending by efficiency score, highest first.
                        playerGameStats.Sort((x, y) => y.playerefficiencyscore.CompareTo(x.playerefficiencyscore));
                        SessionsListView.Items.Clear();
                        for (int i = 0; i < playerGameStats.Count(); ++i)
                        {
                            SessionsListView.Items.Add(new
                            {
                                Id = (i + 1).ToString(),
                                Start = playerGameStats[i].starttime.ToString(),
                                Duration = playerGameStats[i].durationstring,
                                Performance = playerGameStats[i].playerefficiencyscore.ToString()
                            });
                        }
                        break;

                    case "denies":
                        playerGameStats.Sort((x, y) => DateTime.Compare(x.starttime, y.starttime));
                        playerGameStats.Sort((x, y) => y.denies.CompareTo(x.denies));
                        SessionsListView.Items.Clear();
                        for (int i = 0; i < playerGameStats.Count(); ++i)
                        {
                            SessionsListView.Items.Add(new
                            {
                                Id = (i + 1).ToString(),
                                Start = playerGameStats[i].starttime.ToString(),
                                Duration = playerGameStats[i].durationstring,
                                Performance = playerGameStats[i].denies.ToString()
                            });
                        }
                        break;

                    case "gold per minute":
                        playerGameStats.Sort((x, y) => DateTime.Compare(x.starttime, y.starttime));
                        // Descending gold per minute.
                        playerGameStats.Sort((x, y) => y.gpm.CompareTo(x.gpm));
                        SessionsListView.Items.Clear();
                        for (int i = 0; i < playerGameStats.Count(); ++i)
                        {
                            SessionsListView.Items.Add(new
                            {
                                Id = (i + 1).ToString(),
                                Start = playerGameStats[i].starttime.ToString(),
                                Duration = playerGameStats[i].durationstring,
                                Performance = playerGameStats[i].gpm.ToString()
                            });
                        }
                        break;

                    case "tower damage":
                        playerGameStats.Sort((x, y) => DateTime.Compare(x.starttime, y.starttime));
                        playerGameStats.Sort((x, y) => y.tower_damage.CompareTo(x.tower_damage));
                        SessionsListView.Items.Clear();
                        for (int i = 0; i < playerGameStats.Count(); ++i)
                        {
                            SessionsListView.Items.Add(new
                            {
                                Id = (i + 1).ToString(),
                                Start = playerGameStats[i].starttime.ToString(),
                                Duration = playerGameStats[i].durationstring,
                                Performance = playerGameStats[i].tower_damage.ToString()
                            });
                        }
                        break;

                    case "gold":
                        playerGameStats.Sort((x, y) => DateTime.Compare(x.starttime, y.starttime));
                        playerGameStats.Sort((x, y) => y.gold.CompareTo(x.gold));
                        SessionsListView.Items.Clear();
                        for (int i = 0; i < playerGameStats.Count(); ++i)
                        {
                            SessionsListView.Items.Add(new
                            {
                                Id = (i + 1).ToString(),
                                Start = playerGameStats[i].starttime.ToString(),
                                Duration = playerGameStats[i].durationstring,
                                Performance = playerGameStats[i].gold.ToString()
                            });
                        }
                        break;

                    case "networth":
                        playerGameStats.Sort((x, y) => DateTime.Compare(x.starttime, y.starttime));
                        playerGameStats.Sort((x, y) => y.net_worth.CompareTo(x.net_worth));
                        SessionsListView.Items.Clear();
                        for (int i = 0; i < playerGameStats.Count(); ++i)
                        {
                            SessionsListView.Items.Add(new
                            {
                                Id = (i + 1).ToString(),
                                Start = playerGameStats[i].starttime.ToString(),
                                Duration = playerGameStats[i].durationstring,
                                Performance = playerGameStats[i].net_worth.ToString()
                            });
                        }
                        break;

                    case "duration":
                        playerGameStats.Sort((x, y) => DateTime.Compare(x.starttime, y.starttime));
                        // Sorted by the numeric duration, longest first, while both display
                        // columns show the formatted durationstring.
                        playerGameStats.Sort((x, y) => y.duration.CompareTo(x.duration));
                        SessionsListView.Items.Clear();
                        for (int i = 0; i < playerGameStats.Count(); ++i)
                        {
                            SessionsListView.Items.Add(new
                            {
                                Id = (i + 1).ToString(),
                                Start = playerGameStats[i].starttime.ToString(),
                                Duration = playerGameStats[i].durationstring,
                                Performance = playerGameStats[i].durationstring
                            });
                        }
                        break;

                    case "average free memory":
                        IEnumerable<AppInfoExtended> queryMem = apps.Where(gs => gs.Samples > 0);
                        // Same ascending order as UpdateData's memory ranking, so Id matches that
                        // Rank.
                        List<AppInfoExtended> sortedByMemory = queryMem.OrderBy(gs => gs.Memory / gs.Samples).ThenBy(gs => gs.Endtime).ToList();
                        SessionsListView.Items.Clear();
                        int i3 = 1;
                        foreach (var appInfo in sortedByMemory)
                        {
                            string durationString = "";
                            if (appInfo.Duration < 60)
                                durationString = string.Format("{0} Seconds", appInfo.Duration);
                            else if (appInfo.Duration < 3600)
                                durationString = string.Format("{0} Minutes", appInfo.Duration / 60);
                            else
                                durationString = string.Format("{0} Hours", appInfo.Duration / 3600);

                            float currentMemAvg = 0;
                            if (appInfo.Samples > 1)
                                currentMemAvg = (float)appInfo.Memory / appInfo.Samples;
                            else
                                currentMemAvg = (float)appInfo.Memory;

                            // Performance is rounded to whole MB here, while the stats row shows
                            // two decimals.
                            SessionsListView.Items.Add(new
                            {
                                Id = i3.ToString(),
                                Start = appInfo.Endtime,
                                Duration = durationString,
                                Performance = string.Format("{0} MB", (currentMemAvg).ToString("0"))
                            });
                            i3++;
                        }
                        break;

                    //total wins is special because it's not calculated per session
                    case "total wins":
                        //loop through games
                        playerGameStats.Sort((x, y) => DateTime.Compare(x.starttime, y.starttime));
                        // Descending by each match's running total of wins.
                        playerGameStats.Sort((x, y) => y.totalwins.CompareTo(x.totalwins));
                        SessionsListView.Items.Clear();
                        for(int i = 0; i < playerGameStats.Count(); ++i)
                        {
                            SessionsListView.Items.Add(new
                            {
                                Id = (i + 1).ToString(),
                                Start = playerGameStats[i].starttime.ToString(),
                                Duration = playerGameStats[i].durationstring,
                                Performance = playerGameStats[i].totalwins.ToString()
                            });
                        }
                        break;

                    default:
                        // Rows without a case, such as Win, Last 10 Games and Win Pct, show a
                        // single placeholder line in place of the list.
                        SessionsListView.Items.Clear();
                        // The message is placed in the Start column so it reads as one line, such
                        // as "Win not supported".
                        SessionsListView.Items.Add(new
                        {
                            Id = " ",
                            Start = statItem.Name + " not supported",
                            Duration = " ",
                            Performance = " "
                        });
                        break;
                }
            }
        }
    }
}
