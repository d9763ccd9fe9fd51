#pragma warning disable 1591

namespace Dorvirel {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    
    
    public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {

        private void buildRealTimeDetails(RealTimePageSection sectionInfo)
        {
            //Add a row to the RealTimeGrid
            RowDefinition row = new RowDefinition();
            row.Height = GridLength.Auto;
            RealTimeGrid.RowDefinitions.Add(row);

            //Create a grid to hold detailed info
            Grid grid = new Grid();
            grid.Name = "RealTime_" + NormalizeString(sectionInfo.SectionTitle) + "_Details";
            this.RegisterName(grid.Name, grid);
            grid.Margin = new Thickness(20, 0, 20, 0);
            grid.Visibility = Visibility.Collapsed;

            //Give the grid three columns
            for (int i = 0; i < 3; i++)
            {
                ColumnDefinition column = new ColumnDefinition();
                column.Width = new GridLength(1, GridUnitType.Star);
                grid.ColumnDefinitions.Add(column);
            }

            //Populate header info
            //Create the "Current Value" row
            RowDefinition headerRow = new RowDefinition();
            headerRow.Height = GridLength.Auto;
            grid.RowDefinitions.Add(headerRow);

            //Create the "Current Value" TextBlock and add it to the grid
            TextBlock currentValueTextBlock = new TextBlock();
            currentValueTextBlock.Text = "Current Value";
            currentValueTextBlock.FontWeight = FontWeights.Bold;
            currentValueTextBlock.Foreground = new SolidColorBrush(Colors.White);
            currentValueTextBlock.VerticalAlignment = VerticalAlignment.Center;
            currentValueTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
            grid.Children.Add(currentValueTextBlock);
            Grid.SetRow(grid, 0);
            Grid.SetColumn(currentValueTextBlock, 1); // Set the column (index 0-based) for the TextBlock           

            //Create the "Max Value" TextBlock and add it to the grid
            TextBlock maxValueTextBlock = new TextBlock();
            maxValueTextBlock.Text = "Max Value";
            maxValueTextBlock.FontWeight = FontWeights.Bold;
            maxValueTextBlock.Foreground = new SolidColorBrush(Colors.White);
            maxValueTextBlock.VerticalAlignment = VerticalAlignment.Center;
            maxValueTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
            grid.Children.Add(maxValueTextBlock);
            Grid.SetRow(grid, 0);
            Grid.SetColumn(maxValueTextBlock, 2); // Set the column (index 0-based) for the TextBlock

            //Add our particular details
            foreach (RealTimePageSubsection subsection in sectionInfo.Subsections)
            {
                //Create a new row in grid
                RowDefinition newRow = new RowDefinition();
                newRow.Height = GridLength.Auto;
                grid.RowDefinitions.Add(newRow);

                //Create a Button if any further detail is required
                if (subsection.SubValues.Count > 0)
                {
                    Button toggleCoreButton = new Button();
                    toggleCoreButton.Name = NormalizeString(subsection.SubsectionTitle) + "_SubValue_Toggle";
                    this.RegisterName(toggleCoreButton.Name, toggleCoreButton);
                    toggleCoreButton.Content = "+";
                    toggleCoreButton.HorizontalAlignment = HorizontalAlignment.Left; // Align the button to the left
                    toggleCoreButton.VerticalAlignment = VerticalAlignment.Center; // Align the button vertically in the middle
                    toggleCoreButton.Background = new SolidColorBrush(Colors.Transparent);
                    toggleCoreButton.FontSize = 15;
                    toggleCoreButton.Margin = new Thickness(0, 5, 5, 5);
                    toggleCoreButton.Foreground = new SolidColorBrush(Colors.White);
                    toggleCoreButton.Cursor = System.Windows.Input.Cursors.Hand;
                    toggleCoreButton.Click += ToggleSection_Button_Click;
                    toggleCoreButton.Tag = NormalizeString(subsection.SubsectionTitle) + "_SubValue_Details";
                    grid.Children.Add(toggleCoreButton);
                    Grid.SetRow(toggleCoreButton, grid.RowDefinitions.Count - 1);
                    Grid.SetColumn(toggleCoreButton, 0);
                }

                //Create a new textbox for subsection title
                TextBlock titleTextBlock = new TextBlock();
                titleTextBlock.Text = subsection.SubsectionTitle;
                titleTextBlock.FontWeight = FontWeights.Bold;
                titleTextBlock.Foreground = new SolidColorBrush(Colors.White);
                if (subsection.SubValues.Count > 0)
                {
                    titleTextBlock.Margin = new Thickness(20, 0, 0, 0);
                }
                titleTextBlock.VerticalAlignment = VerticalAlignment.Center;
                grid.Children.Add(titleTextBlock);
                Grid.SetRow(titleTextBlock, grid.RowDefinitions.Count - 1);
                Grid.SetColumn(titleTextBlock, 0);

                //Create a new textbox for current value
                TextBlock currentTextBlock = new TextBlock();
                currentTextBlock.Text = subsection.CurrentValue;
                currentTextBlock.FontWeight = FontWeights.Bold;
                currentTextBlock.Foreground = new SolidColorBrush(Colors.White);
                currentTextBlock.VerticalAlignment = VerticalAlignment.Center;
                currentTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
                currentTextBlock.Name = NormalizeString(subsection.SubsectionTitle) + "_Current_Value";
                this.RegisterName(currentTextBlock.Name, currentTextBlock);
                grid.Children.Add(currentTextBlock);
                Grid.SetRow(currentTextBlock, grid.RowDefinitions.Count - 1);
                Grid.SetColumn(currentTextBlock, 1);

                //Create a new textbox for max value
                TextBlock maxTextBlock = new TextBlock();
                maxTextBlock.Text = subsection.MaxValue;
                maxTextBlock.FontWeight = FontWeights.Bold;
                maxTextBlock.Foreground = new SolidColorBrush(Colors.White);
                maxTextBlock.VerticalAlignment = VerticalAlignment.Center;
                maxTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
                maxTextBlock.Name = NormalizeString(subsection.SubsectionTitle) + "_Max_Value";
                this.RegisterName(maxTextBlock.Name, maxTextBlock);
                grid.Children.Add(maxTextBlock);
                Grid.SetRow(maxTextBlock, grid.RowDefinitions.Count - 1);
                Grid.SetColumn(maxTextBlock, 2);

                //Add any subvalues
                if (subsection.SubValues.Count > 0)
                {
                    //Create hidden grid if we have child nodes
                    Grid subGrid = new Grid();
                    subGrid.Name = NormalizeString(subsection.SubsectionTitle) + "_SubValue_Details";
                    this.RegisterName(subGrid.Name, subGrid);
                    subGrid.Visibility = Visibility.Collapsed;

                    //Give the subGrid three columns
                    for (int i = 0; i < 3; i++)
                    {
                        ColumnDefinition column = new ColumnDefinition();
                        column.Width = new GridLength(1, GridUnitType.Star);
                        subGrid.ColumnDefinitions.Add(column);
                    }

                    //Create a new row in grid and add the subGrid
                    RowDefinition subRow = new RowDefinition();
                    subRow.Height = GridLength.Auto;
                    grid.RowDefinitions.Add(subRow);

                    int i0 = 0;
                    foreach (CoreInfo coreInfo in subsection.SubValues)
                    {
                        //Create a new row
                        RowDefinition newSubRow = new RowDefinition();
                        newSubRow.Height = GridLength.Auto;
                        subGrid.RowDefinitions.Add(newSubRow);

                        //Create a rectangle to highlight
                        Rectangle rectangle = new Rectangle();
                        rectangle.Height = 30;
                        if(i0 % 2 == 0)
                            rectangle.Fill = new SolidColorBrush(Color.FromArgb(10, 220, 220, 220));
                        else
                            rectangle.Fill = new SolidColorBrush(Color.FromArgb(20, 220, 220, 220));
                        Grid.SetColumnSpan(rectangle, subGrid.ColumnDefinitions.Count);
                        Grid.SetRow(rectangle, i0);
                        subGrid.Children.Add(rectangle);
                        i0++;

                        //Create a new textbox for the sub section title
                        TextBlock subTitleTextBlock = new TextBlock();
                        subTitleTextBlock.Text = coreInfo.Name;
                        subTitleTextBlock.FontWeight = FontWeights.Bold;
                        subTitleTextBlock.Foreground = new SolidColorBrush(Colors.White);
                        subTitleTextBlock.Margin = new Thickness(40, 0, 0, 0);
                        subTitleTextBlock.VerticalAlignment = VerticalAlignment.Center;
                        subGrid.Children.Add(subTitleTextBlock);
                        Grid.SetRow(subTitleTextBlock, subGrid.RowDefinitions.Count - 1);
                        Grid.SetColumn(subTitleTextBlock, 0);

                        //Create a new textbox for the sub section current value
                        TextBlock subCurrentTextBlock = new TextBlock();
                        subCurrentTextBlock.Text = coreInfo.CurrentValue;
                        subCurrentTextBlock.FontWeight = FontWeights.Bold;
                        subCurrentTextBlock.Foreground = new SolidColorBrush(Colors.White);
                        subCurrentTextBlock.VerticalAlignment = VerticalAlignment.Center;
                        subCurrentTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
                        subCurrentTextBlock.Name = NormalizeString(subsection.SubsectionTitle) + "_SubValue_Current_Value_" + i0.ToString();
                        this.RegisterName(subCurrentTextBlock.Name, subCurrentTextBlock);
                        subGrid.Children.Add(subCurrentTextBlock);
                        Grid.SetRow(subCurrentTextBlock, subGrid.RowDefinitions.Count - 1);
                        Grid.SetColumn(subCurrentTextBlock, 1);

                        //Create a new textbox for the sub section max value
                        TextBlock subMaxTextBlock = new TextBlock();
                        subMaxTextBlock.Text = coreInfo.MaxValue;
                        subMaxTextBlock.FontWeight = FontWeights.Bold;
                        subMaxTextBlock.Foreground = new SolidColorBrush(Colors.White);
                        subMaxTextBlock.VerticalAlignment = VerticalAlignment.Center;
                        subMaxTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
                        subMaxTextBlock.Name = NormalizeString(subsection.SubsectionTitle) + "_SubValue_Max_Value_" + i0.ToString();
                        this.RegisterName(subMaxTextBlock.Name, subMaxTextBlock);
                        subGrid.Children.Add(subMaxTextBlock);
                        Grid.SetRow(subMaxTextBlock, subGrid.RowDefinitions.Count - 1);
                        Grid.SetColumn(subMaxTextBlock, 2);
                    }

                    //Add our subGrid 
                    grid.Children.Add(subGrid);
                    Grid.SetRow(subGrid, grid.RowDefinitions.Count - 1);
                    Grid.SetColumn(subGrid, 0);
                    Grid.SetColumnSpan(subGrid, 3);
                }
            }
            RealTimeGrid.Children.Add(grid);
            Grid.SetRow(grid, RealTimeGrid.RowDefinitions.Count - 1);         
        }

        private void updateRealTimeDetails(RealTimePageSection sectionInfo)
        {
            foreach (RealTimePageSubsection subsection in sectionInfo.Subsections)
            {
                TextBlock currentTextBlock = (TextBlock)FindName(NormalizeString(subsection.SubsectionTitle) + "_Current_Value");
                currentTextBlock.Text = subsection.CurrentValue;

                TextBlock maxTextBlock = (TextBlock)FindName(NormalizeString(subsection.SubsectionTitle) + "_Max_Value");
                maxTextBlock.Text = subsection.MaxValue;

                //Add any subvalues
                if (subsection.SubValues.Count > 0)
                {
                    int i0 = 0;
                    foreach (CoreInfo coreInfo in subsection.SubValues)
                    {
                        i0++;
                        //Core Info start at 1
                        TextBlock subCurrentTextBlock = (TextBlock)FindName(NormalizeString(subsection.SubsectionTitle) + "_SubValue_Current_Value_" + i0.ToString());
                        if (subCurrentTextBlock == null) break;
                        subCurrentTextBlock.Text = coreInfo.CurrentValue;

                        TextBlock subMaxTextBlock = (TextBlock)FindName(NormalizeString(subsection.SubsectionTitle) + "_SubValue_Max_Value_" + i0.ToString());
                        subMaxTextBlock.Text = coreInfo.MaxValue;
                    }

                    currentTextBlock.Text = subsection.CurrentValue;
                    maxTextBlock.Text = subsection.MaxValue;
                }
            }
        }

        public void updateRealTimePage(string name, string value)
        {
            TextBlock textBlock = FindName(name) as TextBlock;
            if (textBlock != null)
            {
                textBlock.Text = value;
            }
        }

        public static string NormalizeString(string input)
        {
            if(input == null)
            {
                return "Null";
            }
            // Replace spaces with underscores
            return input.Replace(" ", "_");
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                   //Update
                   FillRTTable(true);
                });
            }
            catch (Exception ex)
            {
                Logger.Log("RT Info Timer crash : " + ex.Message);
            }
        }

        private void FillInRTTable(bool bUpdate = false)
        {
            List<SensorData> Info = rtInfo.GetInfo();
            List<RealTimePageSection> unsortedSections = new List<RealTimePageSection>();

            if (Info != null)
            {
                int count = 0;
                RealTimePageSection newSection = null;
                RealTimePageSubsection newSubsection = null;
                string prevtopic = "";

                //Sort in to RealTimePageSections
                foreach (SensorData data in Info)
                {
                    count++;
                    //This happens when we're starting a new section (CPU, GPU, etc...)
                    if (data.Value == "Current Value")
                    {
                        if (data.Topic != prevtopic)
                        {
                            newSection = new RealTimePageSection();
                            newSection.SectionTitle = data.Topic;
                            newSection.Subsections = new List<RealTimePageSubsection>();
                            unsortedSections.Add(newSection);
                        }

                        prevtopic = data.Topic;
                        newSubsection = new RealTimePageSubsection();

                        if (data.Name == null)
                            newSubsection.SubsectionTitle = "Name is blank";
                        else
                            newSubsection.SubsectionTitle = data.Name;
                        newSubsection.CurrentValue = " ";
                        newSubsection.MaxValue = " ";
                        newSubsection.SubValues = new List<CoreInfo>();
                        newSection.Subsections.Add(newSubsection);
                        count = 0;
                    }
                    else
                    {
                        if (count == 1)
                        {
                            newSubsection.SubsectionTitle = prevtopic + " " + data.Topic;
                        }
                        CoreInfo newInfo = new CoreInfo();
                        newInfo.Name = data.Name;
                        newInfo.CurrentValue = data.Value;
                        newInfo.MaxValue = data.Max;
                        newSubsection.SubValues.Add(newInfo);
                    }
                }

                //Display everything
                foreach (RealTimePageSection sortedsection in unsortedSections)
                {
                    if (bUpdate)
                        updateRealTimeDetails(sortedsection);
                    else
                        buildRealTimeSection(sortedsection);
                }
            }
        }

        private void FillRTTable(bool bUpdate = false)
        {
            try
            {
                List<RealTimePageSection> realTimePageSectionsBack = rtInfo.GetSensorInfo(realTimePageSections);

                if (realTimePageSectionsBack != null)
                {
                    //Save results
                    realTimePageSections = realTimePageSectionsBack;
                }


                if (realTimePageSectionsBack != null && realTimePageSections.Count > 0)
                {
                    realTimePageSections = realTimePageSectionsBack;

                    //Display everything
                    foreach (RealTimePageSection sortedsection in realTimePageSections)
                    {
                        if (bUpdate)
                            updateRealTimeDetails(sortedsection);
                        else
                            buildRealTimeSection(sortedsection);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log("FillRTTable crash : " + ex.Message);
            }
        }

        public bool DeleteRTTab()
        {
            bool bRet = true;
            RealTimeTab.Visibility = Visibility.Collapsed;
            if(timer != null)
                timer.Stop();
            return bRet;
        }

        private bool activatetitles(PGPTitles titles)
        {
            bool bRet = false;
            try
            {
                for (int i = 0; i < titles.coltitles.Length; i++)
                {
                    TextBlock colTextBlock = FindName(titles.coltitles[i]) as TextBlock;
                    if (colTextBlock != null)
                        colTextBlock.Text = titles.cols[i];
                }

                for (int i = 0; i < titles.rowtitles.Length; i++)
                {
                    TextBlock rowTextBlock = FindName(titles.rowtitles[i]) as TextBlock;
                    if (rowTextBlock != null)
                        rowTextBlock.Text = titles.rows[i];
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return bRet;
        }

        public bool UpdatePostGameStats(string Name)
        {
            bool bRet = false;
            try
            {
                switch (Name.ToLower())
                {
                    case "dota2":
                        activatetitles(DefaultTitles);
                        bRet = true;
                        break;
                    case "league of legends":
                    case "leagueoflegends":
                    case "lol":
                        bRet = UpdateLeague();
                        break;
                    case "tslgame":
                        bRet = UpdatePUBG();
                        break;
                    default:
                        activatetitles(DefaultTitles);
                        bRet = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Log("UpdatePostGameStats: " + ex.Message);
            }
            Logger.Log("Leaving UpdatePostGameStats");
            return bRet;
        }

        private bool UpdateDota2()
        {
            bool bRet = false;
            try
            {
                List<PlayerGameStats> statsList = new List<PlayerGameStats>();
                Dota2Stats dota2Stats = new Dota2Stats();
                if (!Dota2Stats.GetDota2Stats())
                    return false;

                Thread.Sleep(1000);
                statsList = dota2Stats.GetPlayerStatsList();
                if (statsList != null && statsList.Count > 0)
                {
                    activatetitles(Dota2Titles);
                    int latest = 0;

                    //Newest session first
                    statsList.Sort((x, y) => DateTime.Compare(y.starttime, x.starttime));
                    string ofTotal = " of " + statsList.Count.ToString();

                    TimePlayed1.Text = statsList[latest].kills.ToString();
                    SessionsPlayed1.Text = statsList[latest].avgkills.ToString();
                    TimePlayed30Day1.Text = statsList[latest].killsrank.ToString() + ofTotal;
                    TimePlayedComp1.Text = "5";

                    TimePlayed2.Text = statsList[latest].deaths.ToString();
                    SessionsPlayed2.Text = statsList[latest].avgdeaths.ToString();
                    TimePlayed30Day2.Text = statsList[latest].deathsrank.ToString() + ofTotal;
                    TimePlayedComp2.Text = "7";

                    TimePlayed3.Text = statsList[latest].tower_damage.ToString();
                    SessionsPlayed3.Text = statsList[latest].avgtowerdamage.ToString();
                    TimePlayed30Day3.Text = statsList[latest].tower_damagerank.ToString() + ofTotal;
                    TimePlayedComp3.Text = "23";

                    TimePlayed4.Text = statsList[latest].hero_damage.ToString();
                    SessionsPlayed4.Text = statsList[latest].avgherodamage.ToString();
                    TimePlayed30Day4.Text = statsList[latest].hero_damagerank.ToString() + ofTotal;
                    TimePlayedComp4.Text = "13";

                    TimePlayed5.Text = statsList[latest].level.ToString();
                    SessionsPlayed5.Text = statsList[latest].avglevel.ToString();
                    TimePlayed30Day5.Text = statsList[latest].levelrank.ToString() + ofTotal;
                    TimePlayedComp5.Text = "8";

                    TimePlayed6.Text = statsList[latest].gold.ToString();
                    SessionsPlayed6.Text = statsList[latest].avggold.ToString();
                    TimePlayed30Day6.Text = statsList[latest].goldrank.ToString() + ofTotal;
                    TimePlayedComp6.Text = "8";

                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log("UpdatePostGameStats: " + ex.Message);
            }
            return bRet;
        }

        private bool UpdateLeague()
        {
            bool bRet = false;
            try
            {
                LeagueStats leagueStats = new LeagueStats();
                if (leagueStats.UpdateTableData())
                {
                    activatetitles(LeagueTitles);
                    FillInTable(leagueStats);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log("UpdatePostGameStats: " + ex.Message);
            }
            return bRet;
        }

        private bool UpdatePUBG()
        {
            bool bRet = false;
            try
            {
                PUBGStats pubgStats = new PUBGStats();
                if (pubgStats.UpdateTableData())
                {
                    activatetitles(PUBGTitles);
                    FillInTable(pubgStats);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log("UpdatePostGameStats: " + ex.Message);
            }
            return bRet;
        }

        private bool FillInTable(SpecificGameInfo gameInfo)
        {
            bool bRet = false;
            try
            {
                //Rows are numbered 1 to 6
                for (int row = 1; row < 7; row++)
                {
                    TextBlock timePlayed = FindName("TimePlayed" + row.ToString()) as TextBlock;
                    if (timePlayed != null)
                        timePlayed.Text = gameInfo.GetRowData(row)[0];

                    TextBlock sessionsPlayed = FindName("SessionsPlayed" + row.ToString()) as TextBlock;
                    if (sessionsPlayed != null)
                        sessionsPlayed.Text = gameInfo.GetRowData(row)[1];

                    TextBlock timePlayed30Day = FindName("TimePlayed30Day" + row.ToString()) as TextBlock;
                    if (timePlayed30Day != null)
                        timePlayed30Day.Text = gameInfo.GetRowData(row)[2];

                    TextBlock timePlayedComp = FindName("TimePlayedComp" + row.ToString()) as TextBlock;
                    if (timePlayedComp != null)
                        timePlayedComp.Text = gameInfo.GetRowData(row)[3];
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                Logger.Log("UpdatePostGameStats: " + ex.Message);
            }
            return bRet;
        }

        DispatcherTimer Overviewtimer = new DispatcherTimer();
        int OverviewSampleRate = 30;
        private int currentSystemPerformancePage = 0;

        RTInfo rtInfo = new RTInfo();
        DispatcherTimer timer = new DispatcherTimer();
        bool bRTTabBuilt = false; // the Real Time table and its Tick handler are set up once
        int SampleRate = 1000;
        int TickCount = 0; //event ticks

        //Used in the RT Info to re-order the sections
        List<RealTimePageSection> realTimePageSections = null;

        OverviewPageData overviewPageData = new OverviewPageData();

        PGPTitles DefaultTitles = new PGPTitles(
            new[] { "PGPCol1", "PGPCol2", "PGPCol3", "PGPCol4" },
            new[] { "Time Played \n Today", "Total Time Played \n (30 Days)", "Total Sessions Played", "Competition \nTotal Time Played\n (60 Days)" },
            new string[] { },
            new string[] { });

        PGPTitles Dota2Titles = new PGPTitles(
            new[] { "PGPCol1", "PGPCol2", "PGPCol3", "PGPCol4" },
            new[] { "Last \n Session", "Last Session \nRank", "Average Per Session", "Competition \n Average" },
             new[] { "GameName1", "GameName2", "GameName3", "GameName4", "GameName5", "GameName6" },
             new[] { "Kills", "Deaths", "Tower \n Damage", "Hero \n Damage", "Level", "Gold" });

        PGPTitles LeagueTitles = new PGPTitles(
            new[] { "PGPCol1", "PGPCol2", "PGPCol3", "PGPCol4" },
            new[] { "Last \n Session", "Last Session \nRank", "Average Per Session", "Competition \n Average" },
             new[] { "GameName1", "GameName2", "GameName3", "GameName4", "GameName5", "GameName6" },
             new[] { "Kills", "Assists", "Deaths", "Longest \n Time Alive", "Gold \n Earned", "Gold \n Spent" });

        PGPTitles PUBGTitles = new PGPTitles(
            new[] { "PGPCol1", "PGPCol2", "PGPCol3", "PGPCol4" },
            new[] { "Last \n Session", "Last Session \nRank", "Average Per Session", "Competition \n Average" },
             new[] { "GameName1", "GameName2", "GameName3", "GameName4", "GameName5", "GameName6" },
             new[] { "Kills", "Win \n Place", "Damage \n Dealt", "Time \n Survived", "Longest \n Kill (m)", "Assists" });

        FPSCalc objFPSCalc = new FPSCalc();
        PCLabsMain objPCLabsMain = new PCLabsMain();

        bool bTrayIcon = true;

        string Current_Game = null;
        string Current_Region = "N. America";

        bool bInsideUpdateAll = false;
        bool bInitializingComboBoxes = false;

        bool UseCloud = true;

        bool ShowAITab = false;
        private bool showAiEnableButton = true;

        bool bClosing = false;
        bool bRestore = false;
        public bool systemPerformanceSection = true;
        bool bFirstPostGame = true;

        public MainWindow()
        {
            // Check if Terms of Service have already been accepted and process gets Exited
            if (PrivacySetting.GetPolicy() == PrivacyPolicy.None)
            {
                System.Environment.Exit(1);
            }

            if (bClosing) System.Environment.Exit(2);

            //Console redirect
            string startupPath = AppDomain.CurrentDomain.BaseDirectory;
            string txtFilePath = System.IO.Path.Combine(startupPath, LogFileName);

            //Single App Instance check
            var currProcess = Process.GetCurrentProcess();
            var currPID = currProcess.Id;
            Process[] _procs = Process.GetProcessesByName("NorleVio");
            foreach (Process _process in _procs)
            {
                if (_process.Id != currPID)
                {
                    System.Environment.Exit(0); // It is already open: this start ends without a window.
                }
            }

            //Output to file
            try
            {
                //Clear the log file if too big
                System.IO.FileInfo fi = new System.IO.FileInfo(txtFilePath);
                if (fi.Exists && fi.Length > 10000000) //10 MB
                    System.IO.File.Delete(txtFilePath);

                System.IO.StreamWriter sw = new System.IO.StreamWriter(txtFilePath, true);
                sw.AutoFlush = true;
                Console.SetOut(sw);
                Console.SetError(sw);
            }
            catch (Exception)
            {
                //Note - this prevents logging to the log file
            }

            //Check the size of the log file (keep from getting out of control)
            Logger.CheckLogSize();

            Logger.Log("Initializing ********************************************************************");

            // Get current version
            System.Version current_ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            Logger.Log(string.Format("Current Version:{0}", current_ver));
            Logger.Log("Build Date:" + BuildInfo.BuildDate);

            this.Loaded += MainWindow_Loaded;

            //Disable Additional Recommended Settings Tips
            Recommendations.RecommendationsEnabled = false;

            //Start PCLabs Service
            objPCLabsMain.OnStart();

            Logger.Log("Starting PCLabsMain");

            //Pause for PCLabs Service
            Thread.Sleep(3000);

            //Now connect to service
            ServiceInterface.ConnectToService();

            Logger.Log("ServiceInterface Connected.");

            // Create the file path by combining the directory path with the file name
            filePath = System.IO.Path.Combine(startupPath, FileName);

            //Remove our TB data (from terabyte connect)
            try
            {
                System.IO.File.Delete(filePath);
            }
            catch (Exception)
            {
            }

            Logger.Log("File Path: " + filePath);

            // Check for updates
            if (AutoUpdate.Get() && CheckForUpgradeFlag.Get())
            {
                //Initializes the Updater Interface
                Upgrade upgradeObj = new Upgrade();

                upgradeObj.upgrade_if_available(Branch.branch, false, true);
            }


            //Get registry data
            RefreshAppData();

            //Initialize the Window
            InitializeComponent();

            // Store references to UI elements within the tabs (created in InitializeComponent)
            tabs = new UIElement[] { HelpViewTab, OverviewTab, PerformanceTab, SpecsTab, RealTimeTab, AppsTab, AnalysisTab };

            //Do the same thing for the nav buttons
            navButtons = new Button[] { HelpViewTabNav, OverviewTabNav, SpecsTabNav, RealTimeTabNav, AppsTabNav, AnalysisTabNav };

            //Load Regions and Times Combo Box
            LoadRegionsAndTimesComboBox();

            //Load our initial resource data
            LoadRtfResource();

            //Window Title
            this.Title = "Next Level Gaming Labs";

            Logger.Log("Loading Data");

            //Re-get data for all tabs
            Update_All(true);

            //Show the Overview Tab
            UpdateTabInfo("OverviewTab");

            //Spin up Sys Tray
            if (bTrayIcon)
                InitializeTrayIcon();

            this.KeyDown += MainWindow_KeyDown;

            setupAnalysisPage();

            StateChanged += MainWindow_StateChanged;

        }

        private string GetCurrentGUID()
        {
            return objKeySystemMetrics.GUID;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (ConsolidatedList != null && ConsolidatedList.Count == 1)
            {
                PGPTitle.Text = "POST GAME REPORT (Sample Data)";

                // Create and show the custom dialog
                NoGameDataDialog customDialog = new NoGameDataDialog
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                customDialog.ShowDialog();
            }
        }
        private void SettingsGameplay_Click(object sender, RoutedEventArgs e)
        {
            // Set the custom blue color (FF00B0FB)
            var blueBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0x00, 0xB0, 0xFB));
            SettingsGameplayButton.BorderBrush = blueBrush;

            var colorBrush = new SolidColorBrush(Colors.Transparent);
            SettingsPerformanceButton.BorderBrush = colorBrush;

            // Show the SettingsGameplayGrid and hide the PerformanceSettingsGrid
            SettingsGameplayGrid.Visibility = Visibility.Visible;
            PerformanceSettingsGrid.Visibility = Visibility.Collapsed;
        }

        private void SettingsPerformance_Click(object sender, RoutedEventArgs e)
        {
            // Set the custom blue color (FF00B0FB)
            var blueBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0x00, 0xB0, 0xFB));
            SettingsPerformanceButton.BorderBrush = blueBrush;

            var colorBrush = new SolidColorBrush(Colors.Transparent);
            SettingsGameplayButton.BorderBrush = colorBrush;

            // Show the PerformanceSettingsGrid and hide the SettingsGameplayGrid
            PerformanceSettingsGrid.Visibility = Visibility.Visible;
            SettingsGameplayGrid.Visibility = Visibility.Collapsed;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Logger.Log("Close button Click calling MinimizeWindow");
            MinimizeWindow();
        }

    }

}

#pragma warning restore 1591
