/*
 * Builds the main window's whole interface in code rather than from markup. Every control is an
 * internal field created with the window. InitializeComponent registers each field that is a
 * FrameworkElement in a new name scope under its own field name, so renaming a field also renames
 * the element and changes the Tags derived from those names. It then nests the elements into a
 * title bar and seven tab panels that overlap in one grid cell, and collapses every tab but the
 * Overview. Once EndInit has run, OnInitialized attaches the event handlers to the fields, which
 * now hold live elements.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace Dorvirel
{
    public partial class MainWindow : Window
    {
        #region Title Bar and Navigation Elements

        /// <summary>
        /// Docked to the top of the window's root DockPanel, with titleBarDockPanel as its only
        /// child; the rest of the root panel holds the grid that stacks the tabs.
        /// </summary>
        internal Border titleBarBorder = new Border();
        /// <summary>
        /// LastChildFill is turned off, so closeButton, the last child and the only one docked
        /// Right, stays at the right edge instead of stretching. The other children take the
        /// default Left dock in the order they are added.
        /// </summary>
        internal DockPanel titleBarDockPanel = new DockPanel();
        /// <summary>
        /// A 20 by 20 red circle that shares a definition-less Grid with RecommendationsNumber, so
        /// the number is drawn on top of the circle.
        /// </summary>
        internal Ellipse RecommendationsCircle = new Ellipse();
        internal TextBlock RecommendationsNumber = new TextBlock();
        /// <summary>
        /// Shows "?" and acts as a button through MouseLeftButtonDown, because a TextBlock has no
        /// Click event.
        /// </summary>
        internal TextBlock HelpTitle = new TextBlock();
        internal TextBlock RecommendationsTitle = new TextBlock();
        internal Button Settings = new Button();
        /// <summary>
        /// Its Tag becomes "HelpViewTab" by the same name rule as the other navigation buttons, but
        /// it is wired to HelpButton_Click rather than the shared tab handler.
        /// </summary>
        internal Button HelpViewTabNav = new Button();
        internal Button closeButton = new Button();
        /// <summary>
        /// The loop strips "Nav" from the field name to set the Tag, so this button's Tag is
        /// "OverviewTab", the registered name of the panel it stands for. Every occurrence of "Nav"
        /// is removed, not just the suffix.
        /// </summary>
        internal Button OverviewTabNav = new Button();
        internal Button SpecsTabNav = new Button();
        internal Button AppsTabNav = new Button();
        internal Button RealTimeTabNav = new Button();
        internal Button AnalysisTabNav = new Button();
        internal TextBlock AITitle = new TextBlock();
        /// <summary>
        /// Its caption is set to "Monitor" and its clicks go to MonitorStatsButton_Click.
        /// </summary>
        internal Button MonitorStatsButton = new Button();
        internal Button RefreshButton = new Button();

        #endregion

        #region Help Tab Elements

        /// <summary>
        /// First of the seven tab panels placed in the same cell of one Grid, so only visibility
        /// decides which tab is seen. It starts collapsed and holds only rtbHelp.
        /// </summary>
        internal Grid HelpViewTab = new Grid();
        internal RichTextBox rtbHelp = new RichTextBox();

        #endregion

        #region Overview Tab Elements

        /// <summary>
        /// The only tab left visible at start. Top to bottom it holds PGPTitle, a row of view
        /// buttons with the game picker and checkbox, and then four alternative views. Of those
        /// views, only SystemPerformanceOverview starts visible.
        /// </summary>
        internal StackPanel OverviewTab = new StackPanel();
        internal TextBlock PGPTitle = new TextBlock();
        /// <summary>
        /// Its foreground is set to white by hand, while the window's white Foreground serves the
        /// other text.
        /// </summary>
        internal CheckBox TableViewCheckbox = new CheckBox();
        /// <summary>
        /// Given a MinWidth of 150. Its SelectionChanged handler is the same one
        /// Game_Selection_Specs uses.
        /// </summary>
        internal ComboBox Game_Selection = new ComboBox();
        internal Button SystemPerformanceButton = new Button();
        internal Button GameplayButton = new Button();
        /// <summary>
        /// Has two rows: an Auto row that stays empty, then a star row that holds overviewInfoGrid.
        /// </summary>
        internal Grid SystemPerformanceOverview = new Grid();
        internal Grid overviewInfoGrid = new Grid();
        internal Grid GameplayOverview = new Grid();
        internal Grid overviewInfoGridGameplay = new Grid();
        /// <summary>
        /// Filled by Rows into 7 rows of 5 columns. The header row leaves column 0 empty, and each
        /// metric row then holds its label and four cell grids: last session, average, last-10
        /// chart and competition.
        /// </summary>
        internal Grid SystemPerformanceGrid = new Grid();
        /// <summary>
        /// Header cell of column 1; its text is not set here, unlike the string headers "Last 10
        /// Sessions" and "Competition".
        /// </summary>
        internal TextBlock LastSession = new TextBlock();
        internal TextBlock MyAverage = new TextBlock();

        /// <summary>
        /// Each metric's value TextBlock sits in a grid of its own, so the cell itself, not just
        /// the text, is a named element that can be styled or hidden.
        /// </summary>
        internal Grid FPS_Last = new Grid();
        internal TextBlock GameFPS = new TextBlock();
        internal Grid FPS_30_Day = new Grid();
        internal TextBlock GameFPS30Day = new TextBlock();
        internal Grid FPS_Last_10 = new Grid();
        /// <summary>
        /// Fixed at 190 by 60 like the other five chart canvases, with the polyline as its only
        /// child.
        /// </summary>
        internal Canvas FPSChartCanvas = new Canvas();
        /// <summary>
        /// Has no points here. Its coordinates are relative to FPSChartCanvas, so they have to fit
        /// inside 190 by 60 to stay in view.
        /// </summary>
        internal Polyline FPSPolyline = new Polyline();
        internal Grid FPS_Competition = new Grid();
        internal TextBlock GameFPSComp = new TextBlock();

        /// <summary>
        /// The latency row repeats the FPS layout, and the same pattern holds for the signal, CPU,
        /// GPU and memory rows.
        /// </summary>
        internal Grid Latency_Last = new Grid();
        internal TextBlock GameLatency = new TextBlock();
        internal Grid Latency_30_Day = new Grid();
        internal TextBlock GameLatency30Day = new TextBlock();
        internal Grid Latency_Last_10 = new Grid();
        internal Canvas LatencyChartCanvas = new Canvas();
        internal Polyline LatencyPolyline = new Polyline();
        internal Grid Latency_Competition = new Grid();
        internal TextBlock GameLatencyComp = new TextBlock();

        internal Grid Signal_Last = new Grid();
        internal TextBlock GameSignal = new TextBlock();
        internal Grid Signal_30_Day = new Grid();
        internal TextBlock GameSignal30Day = new TextBlock();
        internal Grid Signal_Last_10 = new Grid();
        internal Canvas SignalChartCanvas = new Canvas();
        internal Polyline SignalPolyline = new Polyline();
        internal Grid Signal_Competition = new Grid();
        internal TextBlock GameSignalComp = new TextBlock();

        internal Grid CPU_Last = new Grid();
        internal TextBlock GameCPU = new TextBlock();
        internal Grid CPU_30_Day = new Grid();
        internal TextBlock GameCPU30Day = new TextBlock();
        internal Grid CPU_Last_10 = new Grid();
        internal Canvas CPUChartCanvas = new Canvas();
        internal Polyline CPUPolyline = new Polyline();
        internal Grid CPU_Competition = new Grid();
        internal TextBlock GameCPUComp = new TextBlock();

        internal Grid GPU_Last = new Grid();
        internal TextBlock GameGPU = new TextBlock();
        internal Grid GPU_30_Day = new Grid();
        internal TextBlock GameGPU30Day = new TextBlock();
        internal Grid GPU_Last_10 = new Grid();
        internal Canvas GPUChartCanvas = new Canvas();
        internal Polyline GPUPolyline = new Polyline();
        internal Grid GPU_Competition = new Grid();
        internal TextBlock GameGPUComp = new TextBlock();

        internal Grid Mem_Last = new Grid();
        internal TextBlock GameMemory = new TextBlock();
        internal Grid Mem_30_Day = new Grid();
        internal TextBlock GameMemory30Day = new TextBlock();
        internal Grid Mem_Last_10 = new Grid();
        internal Canvas MemoryChartCanvas = new Canvas();
        internal Polyline MemoryPolyline = new Polyline();
        internal Grid Mem_Competition = new Grid();
        internal TextBlock GameMemoryComp = new TextBlock();

        /// <summary>
        /// Laid out like SystemPerformanceGrid: a header row of PGPCol1 to PGPCol4 over an empty
        /// column 0, then six game rows. It starts collapsed.
        /// </summary>
        internal Grid GameplayGrid = new Grid();
        internal TextBlock PGPCol1 = new TextBlock();
        internal TextBlock PGPCol2 = new TextBlock();
        internal TextBlock PGPCol3 = new TextBlock();
        internal TextBlock PGPCol4 = new TextBlock();

        /// <summary>
        /// Column 0 of the first game row. Its text is not set here.
        /// </summary>
        internal TextBlock GameName1 = new TextBlock();
        internal Grid Game1_Today = new Grid();
        internal TextBlock TimePlayed1 = new TextBlock();
        internal Grid Game1_30_Day = new Grid();
        internal TextBlock TimePlayed30Day1 = new TextBlock();
        /// <summary>
        /// Registered as "Game1_30_Day_Sessions". The matching cells in rows 2 to 6 are registered
        /// with the singular "_Session", so a name lookup has to use each spelling as it is.
        /// </summary>
        internal Grid Game1_30_Day_Sessions = new Grid();
        internal TextBlock SessionsPlayed1 = new TextBlock();
        internal Grid Game1_Competition = new Grid();
        internal TextBlock TimePlayedComp1 = new TextBlock();

        internal TextBlock GameName2 = new TextBlock();
        internal Grid Game2_Today = new Grid();
        internal TextBlock TimePlayed2 = new TextBlock();
        internal Grid Game2_30_Day = new Grid();
        internal TextBlock TimePlayed30Day2 = new TextBlock();
        internal Grid Game2_30_Day_Session = new Grid();
        internal TextBlock SessionsPlayed2 = new TextBlock();
        internal Grid Game2_Competition = new Grid();
        internal TextBlock TimePlayedComp2 = new TextBlock();

        internal TextBlock GameName3 = new TextBlock();
        internal Grid Game3_Today = new Grid();
        internal TextBlock TimePlayed3 = new TextBlock();
        internal Grid Game3_30_Day = new Grid();
        internal TextBlock TimePlayed30Day3 = new TextBlock();
        internal Grid Game3_30_Day_Session = new Grid();
        internal TextBlock SessionsPlayed3 = new TextBlock();
        internal Grid Game3_Competition = new Grid();
        internal TextBlock TimePlayedComp3 = new TextBlock();

        internal TextBlock GameName4 = new TextBlock();
        internal Grid Game4_Today = new Grid();
        internal TextBlock TimePlayed4 = new TextBlock();
        internal Grid Game4_30_Day = new Grid();
        internal TextBlock TimePlayed30Day4 = new TextBlock();
        internal Grid Game4_30_Day_Session = new Grid();
        internal TextBlock SessionsPlayed4 = new TextBlock();
        internal Grid Game4_Competition = new Grid();
        internal TextBlock TimePlayedComp4 = new TextBlock();

        internal TextBlock GameName5 = new TextBlock();
        internal Grid Game5_Today = new Grid();
        internal TextBlock TimePlayed5 = new TextBlock();
        internal Grid Game5_30_Day = new Grid();
        internal TextBlock TimePlayed30Day5 = new TextBlock();
        internal Grid Game5_30_Day_Session = new Grid();
        internal TextBlock SessionsPlayed5 = new TextBlock();
        internal Grid Game5_Competition = new Grid();
        internal TextBlock TimePlayedComp5 = new TextBlock();

        internal TextBlock GameName6 = new TextBlock();
        internal Grid Game6_Today = new Grid();
        internal TextBlock TimePlayed6 = new TextBlock();
        internal Grid Game6_30_Day = new Grid();
        internal TextBlock TimePlayed30Day6 = new TextBlock();
        internal Grid Game6_30_Day_Session = new Grid();
        internal TextBlock SessionsPlayed6 = new TextBlock();
        internal Grid Game6_Competition = new Grid();
        internal TextBlock TimePlayedComp6 = new TextBlock();

        /// <summary>
        /// Placed in the tab grid and collapsed, but given no children here.
        /// </summary>
        internal StackPanel PerformanceTab = new StackPanel();

        #endregion

        #region Specs Tab Elements

        /// <summary>
        /// Gets three Auto rows from Rows: the timeframe picker, the comparison header, and the
        /// scroll viewer holding the sections.
        /// </summary>
        internal Grid SpecsTab = new Grid();
        internal ComboBox Timeframe_Selection_Specs = new ComboBox();
        /// <summary>
        /// A one-row grid whose cells are an empty column, the "Your System" label and the
        /// competition game picker. It lines up with the three columns of each details grid below.
        /// </summary>
        internal Grid SpecCompareHeader = new Grid();
        internal ComboBox Game_Selection_Specs = new ComboBox();
        /// <summary>
        /// Its height is fixed at 650 like the other two scroll viewers. Its content is one
        /// StackPanel that holds the seven toggle-and-details sections in order.
        /// </summary>
        internal ScrollViewer SpecsScrollViewer = new ScrollViewer();

        /// <summary>
        /// Section sets its content to "-" and its Tag to "Specs_CPU_Details", the registered name
        /// of the grid it controls.
        /// </summary>
        internal Button Specs_CPU_Details_Toggle = new Button();
        /// <summary>
        /// Three columns: the row label, this machine's value, then the SS-GM value. In the CPU
        /// Utilization row only the third column is filled.
        /// </summary>
        internal Grid Specs_CPU_Details = new Grid();
        internal TextBlock SSProcessorName = new TextBlock();
        internal TextBlock SSMaxClockSpeed = new TextBlock();
        internal TextBlock SSNumberOfCores = new TextBlock();
        internal TextBlock SSNumberOfThreads = new TextBlock();
        internal TextBlock SSL2CacheSize = new TextBlock();
        internal TextBlock SSL3CacheSize = new TextBlock();
        /// <summary>
        /// SS-GM fields go in column 2 of every specs row, beside the SS field that holds the same
        /// property for this machine.
        /// </summary>
        internal TextBlock SSGMProcessorName = new TextBlock();
        internal TextBlock SSGMMaxClockSpeed = new TextBlock();
        internal TextBlock SSGMNumberOfCores = new TextBlock();
        internal TextBlock SSGMNumberOfThreads = new TextBlock();
        internal TextBlock SSGML2CacheSize = new TextBlock();
        internal TextBlock SSGML3CacheSize = new TextBlock();
        internal TextBlock SSGMCPUUtilization = new TextBlock();

        internal Button Specs_GPU_Details_Toggle = new Button();
        internal Grid Specs_GPU_Details = new Grid();
        /// <summary>
        /// Unlike the plain string labels, these row labels are fields and registered names.
        /// Caption sets their text when the row is built.
        /// </summary>
        internal TextBlock SSGPUNameTitle = new TextBlock();
        internal TextBlock SSGPUMemoryTitle = new TextBlock();
        internal TextBlock SSGPUVideoResolutionTitle = new TextBlock();
        internal TextBlock SSGPUVideoRefreshRateTitle = new TextBlock();
        internal TextBlock SSGPU2NameTitle = new TextBlock();
        internal TextBlock SSGPU2MemoryTitle = new TextBlock();
        internal TextBlock SSGPU2VideoResolutionTitle = new TextBlock();
        internal TextBlock SSGPU2VideoRefreshRateTitle = new TextBlock();
        internal TextBlock SSGPUName = new TextBlock();
        internal TextBlock SSGPUMemory = new TextBlock();
        internal TextBlock SSGPUVideoResolution = new TextBlock();
        internal TextBlock SSGPUVideoRefreshRate = new TextBlock();
        internal TextBlock SSGPU2Name = new TextBlock();
        internal TextBlock SSGPU2Memory = new TextBlock();
        internal TextBlock SSGPU2VideoResolution = new TextBlock();
        internal TextBlock SSGPU2VideoRefreshRate = new TextBlock();
        internal TextBlock SSGMGPUName = new TextBlock();
        internal TextBlock SSGMGPUMemory = new TextBlock();
        internal TextBlock SSGMGPUVideoResolution = new TextBlock();
        internal TextBlock SSGMGPUVideoRefreshRate = new TextBlock();
        /// <summary>
        /// Its row has no cell in column 1, the same as the CPU Utilization and RAM Used rows.
        /// </summary>
        internal TextBlock SSGMGPUUtilization = new TextBlock();
        internal TextBlock SSGMGPU2Name = new TextBlock();
        internal TextBlock SSGMGPU2Memory = new TextBlock();
        internal TextBlock SSGMGPU2VideoResolution = new TextBlock();
        internal TextBlock SSGMGPU2VideoRefreshRate = new TextBlock();

        internal Button Specs_RAM_Details_Toggle = new Button();
        internal Grid Specs_RAM_Details = new Grid();
        internal TextBlock SSRam = new TextBlock();
        internal TextBlock SSRamSpeed = new TextBlock();
        internal TextBlock SSGMRam = new TextBlock();
        internal TextBlock SSGMRamSpeed = new TextBlock();
        internal TextBlock SSGMRamUsed = new TextBlock();

        /// <summary>
        /// Despite its field name, the section it toggles is titled "Operating System" and holds
        /// only the OS name and version rows.
        /// </summary>
        internal Button Specs_Motherboard_Details_Toggle = new Button();
        internal Grid Specs_Motherboard_Details = new Grid();
        internal TextBlock SSOSName = new TextBlock();
        internal TextBlock SSOSVersion = new TextBlock();
        internal TextBlock SSGMOSName = new TextBlock();
        internal TextBlock SSGMOSVersion = new TextBlock();

        /// <summary>
        /// Its section is titled "Displays" and has rows for two displays.
        /// </summary>
        internal Button Specs_PS_Details_Toggle = new Button();
        internal Grid Specs_PS_Details = new Grid();
        internal TextBlock SSDisplayNameTitle = new TextBlock();
        internal TextBlock SSDisplayResolutionTitle = new TextBlock();
        internal TextBlock SSDisplayRefreshRateTitle = new TextBlock();
        internal TextBlock SSDisplay2NameTitle = new TextBlock();
        internal TextBlock SSDisplay2ResolutionTitle = new TextBlock();
        internal TextBlock SSDisplay2RefreshRateTitle = new TextBlock();
        internal TextBlock SSDisplayName = new TextBlock();
        internal TextBlock SSDisplayResolution = new TextBlock();
        internal TextBlock SSDisplayRefreshRate = new TextBlock();
        internal TextBlock SSDisplay2Name = new TextBlock();
        internal TextBlock SSDisplay2Resolution = new TextBlock();
        internal TextBlock SSDisplay2RefreshRate = new TextBlock();
        internal TextBlock SSGMDisplayName = new TextBlock();
        internal TextBlock SSGMDisplayResolution = new TextBlock();
        internal TextBlock SSGMDisplayRefreshRate = new TextBlock();
        internal TextBlock SSGMDisplay2Name = new TextBlock();
        internal TextBlock SSGMDisplay2Resolution = new TextBlock();
        /// <summary>
        /// Although its name ends in "Name", it fills the competition cell of the second display's
        /// Refresh Rate row.
        /// </summary>
        internal TextBlock SSGMDisplay2RefreshRateName = new TextBlock();

        /// <summary>
        /// Its section is titled "Audio" and has rows for three audio devices.
        /// </summary>
        internal Button Specs_Cooling_Details_Toggle = new Button();
        internal Grid Specs_Cooling_Details = new Grid();
        internal TextBlock SSAudioNameTitle = new TextBlock();
        internal TextBlock SSAudioManufacturerTitle = new TextBlock();
        internal TextBlock SSAudio2NameTitle = new TextBlock();
        internal TextBlock SSAudio2ManufacturerTitle = new TextBlock();
        internal TextBlock SSAudio3NameTitle = new TextBlock();
        internal TextBlock SSAudio3ManufacturerTitle = new TextBlock();
        internal TextBlock SSAudioName = new TextBlock();
        internal TextBlock SSAudioManufacturer = new TextBlock();
        internal TextBlock SSAudio2Name = new TextBlock();
        internal TextBlock SSAudio2Manufacturer = new TextBlock();
        internal TextBlock SSAudio3Name = new TextBlock();
        internal TextBlock SSAudio3Manufacturer = new TextBlock();
        internal TextBlock SSGMAudioName = new TextBlock();
        internal TextBlock SSGMAudioManufacturer = new TextBlock();
        internal TextBlock SSGMAudio2Name = new TextBlock();
        internal TextBlock SSGMAudio2Manufacturer = new TextBlock();
        internal TextBlock SSGMAudio3Name = new TextBlock();
        internal TextBlock SSGMAudio3Manufacturer = new TextBlock();

        /// <summary>
        /// Its section is titled "Storage" and has four disk rows.
        /// </summary>
        internal Button Specs_SM_Details_Toggle = new Button();
        internal Grid Specs_SM_Details = new Grid();
        internal TextBlock SSDiskSize = new TextBlock();
        internal TextBlock SSDiskSpace = new TextBlock();
        internal TextBlock SSDiskWriteSpeed = new TextBlock();
        internal TextBlock SSDiskReadSpeed = new TextBlock();
        internal TextBlock SSGMDiskSize = new TextBlock();
        internal TextBlock SSGMDiskSpace = new TextBlock();
        internal TextBlock SSGMDiskWriteSpeed = new TextBlock();
        internal TextBlock SSGMDiskReadSpeed = new TextBlock();

        #endregion

        #region Apps Tab Elements

        /// <summary>
        /// Holds a row with two view buttons and the game picker, followed by SettingsScrollViewer.
        /// </summary>
        internal StackPanel AppsTab = new StackPanel();
        internal Button SettingsGameplayButton = new Button();
        internal Button SettingsPerformanceButton = new Button();
        /// <summary>
        /// Has its own SelectionChanged handler, but shares Game_Selection_Loaded with
        /// Game_Selection_Specs.
        /// </summary>
        internal ComboBox Game_Selection_Settings = new ComboBox();
        /// <summary>
        /// Its content is a definition-less Grid, so SettingsGameplayGrid and
        /// PerformanceSettingsGrid overlap; the second starts collapsed.
        /// </summary>
        internal ScrollViewer SettingsScrollViewer = new ScrollViewer();
        internal Grid SettingsGameplayGrid = new Grid();

        /// <summary>
        /// Its Tag is "Performance_Details", the grid placed right below it in the settings
        /// StackPanel.
        /// </summary>
        internal Button Settings_Performance_Details_Toggle = new Button();
        internal Grid Performance_Details = new Grid();
        internal TextBlock MyProcessesRunning = new TextBlock();
        internal TextBlock MyServicesRunning = new TextBlock();
        internal TextBlock MyAppsInstalled = new TextBlock();
        internal TextBlock MyTemporaryFiles = new TextBlock();
        internal TextBlock MyBattery = new TextBlock();
        internal TextBlock CompProcessRunning = new TextBlock();
        internal TextBlock CompServicesRunning = new TextBlock();
        internal TextBlock CompAppsInstalled = new TextBlock();
        internal TextBlock CompTemporaryFiles = new TextBlock();
        internal TextBlock CompBattery = new TextBlock();

        internal Button Windows_Settings_Details_Toggle = new Button();
        internal Grid Windows_Settings_Details = new Grid();
        internal TextBlock MyGameMode = new TextBlock();
        internal TextBlock MyPowerProfile = new TextBlock();
        /// <summary>
        /// Placed in the row labelled "Pointer Precision".
        /// </summary>
        internal TextBlock MyMouse = new TextBlock();
        internal TextBlock MyDisplay = new TextBlock();
        internal TextBlock MyRefreshRate = new TextBlock();
        internal TextBlock MyScale = new TextBlock();
        internal TextBlock MyBrightness = new TextBlock();
        internal TextBlock CompGameMode = new TextBlock();
        internal TextBlock CompPowerProfile = new TextBlock();
        internal TextBlock CompMouse = new TextBlock();
        internal TextBlock CompDisplay = new TextBlock();
        internal TextBlock CompRefreshRate = new TextBlock();
        internal TextBlock CompScale = new TextBlock();
        internal TextBlock CompBrightness = new TextBlock();

        /// <summary>
        /// Gets 13 Auto rows from Rows. Rows 0 to 6 use five columns, and the voice block in rows 7
        /// to 12 uses only the first three.
        /// </summary>
        internal Grid PerformanceSettingsGrid = new Grid();
        internal TextBlock ATName1 = new TextBlock();
        internal TextBlock ATToday1 = new TextBlock();
        internal TextBlock AT30Day1 = new TextBlock();
        internal TextBlock ATSessions1 = new TextBlock();
        internal TextBlock ATCompAvg1 = new TextBlock();
        internal TextBlock ATName2 = new TextBlock();
        internal TextBlock ATToday2 = new TextBlock();
        internal TextBlock AT30Day2 = new TextBlock();
        internal TextBlock ATSessions2 = new TextBlock();
        internal TextBlock ATCompAvg2 = new TextBlock();
        internal TextBlock ATName3 = new TextBlock();
        internal TextBlock ATToday3 = new TextBlock();
        internal TextBlock AT30Day3 = new TextBlock();
        internal TextBlock ATSessions3 = new TextBlock();
        internal TextBlock ATCompAvg3 = new TextBlock();
        internal TextBlock ATName4 = new TextBlock();
        internal TextBlock ATToday4 = new TextBlock();
        internal TextBlock AT30Day4 = new TextBlock();
        internal TextBlock ATSessions4 = new TextBlock();
        internal TextBlock ATCompAvg4 = new TextBlock();
        internal TextBlock ATName5 = new TextBlock();
        internal TextBlock ATToday5 = new TextBlock();
        internal TextBlock AT30Day5 = new TextBlock();
        internal TextBlock ATSessions5 = new TextBlock();
        internal TextBlock ATCompAvg5 = new TextBlock();
        internal TextBlock ATName6 = new TextBlock();
        internal TextBlock ATToday6 = new TextBlock();
        internal TextBlock AT30Day6 = new TextBlock();
        internal TextBlock ATSessions6 = new TextBlock();
        internal TextBlock ATCompAvg6 = new TextBlock();
        /// <summary>
        /// Column 0 of a voice row, below the "Voice" string header.
        /// </summary>
        internal TextBlock ATVoice1 = new TextBlock();
        internal TextBlock ATVoice2 = new TextBlock();
        internal TextBlock ATVoice3 = new TextBlock();
        internal TextBlock ATVoice4 = new TextBlock();
        internal TextBlock ATVoice5 = new TextBlock();
        internal TextBlock ATSupport1 = new TextBlock();
        internal TextBlock ATCompSupport1 = new TextBlock();
        internal TextBlock ATSupport2 = new TextBlock();
        internal TextBlock ATCompSupport2 = new TextBlock();
        internal TextBlock ATSupport3 = new TextBlock();
        internal TextBlock ATCompSupport3 = new TextBlock();
        internal TextBlock ATSupport4 = new TextBlock();
        internal TextBlock ATCompSupport4 = new TextBlock();
        internal TextBlock ATSupport5 = new TextBlock();
        internal TextBlock ATCompSupport5 = new TextBlock();

        #endregion

        #region Real Time Tab Elements

        internal StackPanel RealTimeTab = new StackPanel();
        /// <summary>
        /// Its content is RealTimeGrid, which gets no rows or columns here.
        /// </summary>
        internal ScrollViewer RealTimeScrollViewer = new ScrollViewer();
        internal Grid RealTimeGrid = new Grid();

        #endregion

        #region Analysis Tab Elements

        /// <summary>
        /// Stacks three views in one cell: TurnOnAIView shows first, while AiBrainAnimation and
        /// AnalysisDataView start collapsed.
        /// </summary>
        internal Grid AnalysisTab = new Grid();
        internal Grid TurnOnAIView = new Grid();
        /// <summary>
        /// A 120 by 120 dim-gray ellipse with AiButtonImage drawn on top. The drop shadow is
        /// applied to this grid, so it falls behind both children.
        /// </summary>
        internal Grid AiButton = new Grid();
        internal Ellipse AiButtonEllipse = new Ellipse();
        /// <summary>
        /// Not a FrameworkElement, so the registration loop skips it and it gets no name in the
        /// scope.
        /// </summary>
        internal DropShadowEffect AiButtonDropShadow = new DropShadowEffect();
        internal Image AiButtonImage = new Image();
        internal Grid AiBrainAnimation = new Grid();
        /// <summary>
        /// Holds the thirteen paths in field order. No geometry or brushes are set on them here.
        /// </summary>
        internal Canvas Layer_1 = new Canvas();
        internal Path path2 = new Path();
        internal Path path4 = new Path();
        internal Path path6 = new Path();
        internal Path path8 = new Path();
        internal Path path10 = new Path();
        internal Path path12 = new Path();
        internal Path path14 = new Path();
        internal Path path16 = new Path();
        internal Path path18 = new Path();
        internal Path path20 = new Path();
        internal Path path22 = new Path();
        internal Path path24 = new Path();
        internal Path path26 = new Path();
        /// <summary>
        /// Sits in the same AiBrainAnimation cell as Layer_1 and has no text set here.
        /// </summary>
        internal TextBlock ScanningText = new TextBlock();
        /// <summary>
        /// Its only child is a ScrollViewer around a StackPanel. That panel mixes these list fields
        /// with string headers that AsElement turns into plain TextBlocks.
        /// </summary>
        internal Grid AnalysisDataView = new Grid();
        internal Button Ai_All_Recomendations_Button = new Button();
        internal Button Fix_All_Suggestions = new Button();
        /// <summary>
        /// Has a star column and then a 150-pixel column, the same as AnalysisPopularSettingsList.
        /// </summary>
        internal Grid AnalysisSuggestedActionsList = new Grid();
        internal ProgressBar CurrentOptimizationPercent = new ProgressBar();
        internal Button Fix_All_Popular_Settings = new Button();
        internal Grid AnalysisPopularSettingsList = new Grid();
        /// <summary>
        /// An OxyPlot view placed between the popular-settings list and "Possible Upgrades". No
        /// plot model is assigned here.
        /// </summary>
        internal OxyPlot.Wpf.PlotView BarChart = new OxyPlot.Wpf.PlotView();
        /// <summary>
        /// Has a single star column, like AnalysisGamesList.
        /// </summary>
        internal Grid AnalysisUpgradesList = new Grid();
        internal TextBlock AnalysisUpgradesEmpty = new TextBlock();
        /// <summary>
        /// A TextBlock used as a button through its MouseDown event.
        /// </summary>
        internal TextBlock LearnMoreButton = new TextBlock();
        internal Grid AnalysisGamesList = new Grid();
        internal TextBlock AnalysisGamesEmpty = new TextBlock();

        #endregion

        #region Window Data

        /// <summary>
        /// The registration loop reads every non-public instance field, including these. A list, an
        /// array, a WinForms object or a string is not a FrameworkElement, so these data fields are
        /// skipped.
        /// </summary>
        List<AppInfoExtended> appInfoExtendedList;
        List<AppInfoExtended> ConsolidatedList;
        /// <summary>
        /// Declared as a UIElement array, but the array is not a FrameworkElement, so it is not
        /// registered even though its elements may be.
        /// </summary>
        UIElement[] tabs;
        Button[] navButtons;
        /// <summary>
        /// A System.Windows.Forms type, not a WPF FrameworkElement, so it never enters the name
        /// scope.
        /// </summary>
        System.Windows.Forms.NotifyIcon trayIcon;
        System.Windows.Forms.ContextMenu contextMenu;
        string filePath;
        // The console log; Logger keeps its own NorleVio.log.
        const string LogFileName = "NorleVioConsole.log";
        /// <summary>
        /// Constants are static, so GetFields with BindingFlags.Instance never returns them.
        /// </summary>
        const string FileName = "TBData.txt";

        #endregion

        #region Layout

        /// <summary>
        /// Does what a XAML loader would: registers every element field under its field name in
        /// the window's name scope, places the elements (the title bar, then the tabs in one place
        /// with only the Overview shown) and sets the Tags, definitions and resources the code
        /// reads. OnInitialized runs at EndInit.
        /// </summary>
        public void InitializeComponent()
        {
            BeginInit();
            NameScope.SetNameScope(this, new NameScope());
            foreach (FieldInfo field in typeof(MainWindow).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (field.GetValue(this) is FrameworkElement element)
                {
                    element.Name = field.Name;
                    RegisterName(field.Name, element);
                }
            }

            UIElement AsElement(object item) => item as UIElement ?? new TextBlock { Text = (string)item };
            T Add<T>(T panel, params object[] items) where T : Panel
            {
                foreach (object item in items)
                    panel.Children.Add(AsElement(item));
                return panel;
            }
            StackPanel Row(params object[] items) => Add(new StackPanel { Orientation = Orientation.Horizontal }, items);
            TextBlock Caption(TextBlock label, string text)
            {
                label.Text = text;
                return label;
            }
            // One grid row per array, one column per cell; a string is a label, null an empty cell.
            Grid Rows(Grid grid, params object[][] rows)
            {
                foreach (object[] row in rows)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    while (grid.ColumnDefinitions.Count < row.Length)
                        grid.ColumnDefinitions.Add(new ColumnDefinition());
                    for (int col = 0; col < row.Length; col++)
                    {
                        if (row[col] == null)
                            continue;
                        UIElement cell = AsElement(row[col]);
                        Grid.SetRow(cell, grid.RowDefinitions.Count - 1);
                        Grid.SetColumn(cell, col);
                        grid.Children.Add(cell);
                    }
                }
                return grid;
            }
            // A toggle whose Tag names the details grid it shows and hides, above that grid.
            void Section(Panel host, Button toggle, string title, Grid details, params object[][] rows)
            {
                toggle.Content = "-";
                toggle.Tag = details.Name;
                Add(host, Row(toggle, title), Rows(details, rows));
            }

            WindowStyle = WindowStyle.None;
            Width = 1200;
            Height = 800;
            Background = Brushes.Black;
            Foreground = Brushes.White;
            Resources["Transparent"] = new SolidColorBrush(Colors.Transparent);

            // Title bar
            foreach (Button nav in new[] { OverviewTabNav, SpecsTabNav, RealTimeTabNav, AppsTabNav, AnalysisTabNav, HelpViewTabNav })
                nav.Tag = nav.Name.Replace("Nav", "");
            foreach (var (element, text) in new (FrameworkElement, string)[] {
                (OverviewTabNav, "Overview"), (SpecsTabNav, "Specs"), (RealTimeTabNav, "Real Time"), (AppsTabNav, "Apps"),
                (AnalysisTabNav, "Analysis"), (HelpViewTabNav, "Help"), (Settings, "Settings"), (MonitorStatsButton, "Monitor"),
                (RefreshButton, "Refresh"), (closeButton, "X"), (HelpTitle, "?"), (AITitle, "Ai & Analysis Coming Soon"),
                (RecommendationsTitle, "Recommendations"), (TableViewCheckbox, "Table View"), (SystemPerformanceButton, "System Performance"),
                (GameplayButton, "Gameplay"), (SettingsGameplayButton, "Gameplay"), (SettingsPerformanceButton, "Performance"),
                (Ai_All_Recomendations_Button, "All Recommendations"), (Fix_All_Suggestions, "Fix All"),
                (Fix_All_Popular_Settings, "Fix All"), (LearnMoreButton, "Learn More") })
            {
                if (element is TextBlock label)
                    label.Text = text;
                else
                    ((ContentControl)element).Content = text;
            }
            // The title bar needs a background to take the mouse for dragging.
            titleBarBorder.Background = Brushes.Gray;
            TableViewCheckbox.Foreground = Brushes.White;
            RecommendationsCircle.Width = RecommendationsCircle.Height = 20;
            RecommendationsCircle.Fill = Brushes.Red;
            titleBarDockPanel.LastChildFill = false;
            DockPanel.SetDock(closeButton, Dock.Right);
            titleBarBorder.Child = Add(titleBarDockPanel, OverviewTabNav, SpecsTabNav, RealTimeTabNav, AppsTabNav, AnalysisTabNav,
                HelpViewTabNav, Settings, MonitorStatsButton, RefreshButton, HelpTitle, AITitle, RecommendationsTitle,
                Add(new Grid(), RecommendationsCircle, RecommendationsNumber), closeButton);
            DockPanel.SetDock(titleBarBorder, Dock.Top);
            Content = Add(new DockPanel(), titleBarBorder,
                Add(new Grid(), HelpViewTab, OverviewTab, PerformanceTab, SpecsTab, RealTimeTab, AppsTab, AnalysisTab));

            // Help tab
            Add(HelpViewTab, rtbHelp);

            // Overview tab: the gauges, the table and the gameplay views share the tab, one shown at a time
            Add(OverviewTab, PGPTitle, Row(SystemPerformanceButton, GameplayButton, Game_Selection, TableViewCheckbox),
                SystemPerformanceOverview, SystemPerformanceGrid, GameplayOverview, GameplayGrid);
            SystemPerformanceOverview.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            SystemPerformanceOverview.RowDefinitions.Add(new RowDefinition());
            Grid.SetRow(overviewInfoGrid, 1);
            Add(SystemPerformanceOverview, overviewInfoGrid);
            Add(GameplayOverview, overviewInfoGridGameplay);
            foreach (Canvas chart in new[] { FPSChartCanvas, LatencyChartCanvas, SignalChartCanvas, CPUChartCanvas, GPUChartCanvas, MemoryChartCanvas })
            {
                chart.Width = 190;
                chart.Height = 60;
            }
            Rows(SystemPerformanceGrid,
                new object[] { null, LastSession, MyAverage, "Last 10 Sessions", "Competition" },
                new object[] { "FPS", Add(FPS_Last, GameFPS), Add(FPS_30_Day, GameFPS30Day), Add(FPS_Last_10, Add(FPSChartCanvas, FPSPolyline)), Add(FPS_Competition, GameFPSComp) },
                new object[] { "Latency", Add(Latency_Last, GameLatency), Add(Latency_30_Day, GameLatency30Day), Add(Latency_Last_10, Add(LatencyChartCanvas, LatencyPolyline)), Add(Latency_Competition, GameLatencyComp) },
                new object[] { "Signal", Add(Signal_Last, GameSignal), Add(Signal_30_Day, GameSignal30Day), Add(Signal_Last_10, Add(SignalChartCanvas, SignalPolyline)), Add(Signal_Competition, GameSignalComp) },
                new object[] { "CPU", Add(CPU_Last, GameCPU), Add(CPU_30_Day, GameCPU30Day), Add(CPU_Last_10, Add(CPUChartCanvas, CPUPolyline)), Add(CPU_Competition, GameCPUComp) },
                new object[] { "GPU", Add(GPU_Last, GameGPU), Add(GPU_30_Day, GameGPU30Day), Add(GPU_Last_10, Add(GPUChartCanvas, GPUPolyline)), Add(GPU_Competition, GameGPUComp) },
                new object[] { "Memory", Add(Mem_Last, GameMemory), Add(Mem_30_Day, GameMemory30Day), Add(Mem_Last_10, Add(MemoryChartCanvas, MemoryPolyline)), Add(Mem_Competition, GameMemoryComp) });
            Rows(GameplayGrid,
                new object[] { null, PGPCol1, PGPCol2, PGPCol3, PGPCol4 },
                new object[] { GameName1, Add(Game1_Today, TimePlayed1), Add(Game1_30_Day, TimePlayed30Day1), Add(Game1_30_Day_Sessions, SessionsPlayed1), Add(Game1_Competition, TimePlayedComp1) },
                new object[] { GameName2, Add(Game2_Today, TimePlayed2), Add(Game2_30_Day, TimePlayed30Day2), Add(Game2_30_Day_Session, SessionsPlayed2), Add(Game2_Competition, TimePlayedComp2) },
                new object[] { GameName3, Add(Game3_Today, TimePlayed3), Add(Game3_30_Day, TimePlayed30Day3), Add(Game3_30_Day_Session, SessionsPlayed3), Add(Game3_Competition, TimePlayedComp3) },
                new object[] { GameName4, Add(Game4_Today, TimePlayed4), Add(Game4_30_Day, TimePlayed30Day4), Add(Game4_30_Day_Session, SessionsPlayed4), Add(Game4_Competition, TimePlayedComp4) },
                new object[] { GameName5, Add(Game5_Today, TimePlayed5), Add(Game5_30_Day, TimePlayed30Day5), Add(Game5_30_Day_Session, SessionsPlayed5), Add(Game5_Competition, TimePlayedComp5) },
                new object[] { GameName6, Add(Game6_Today, TimePlayed6), Add(Game6_30_Day, TimePlayed30Day6), Add(Game6_30_Day_Session, SessionsPlayed6), Add(Game6_Competition, TimePlayedComp6) });

            // Specs tab: this machine's column, then the competition's
            foreach (ComboBox combo in new[] { Game_Selection, Game_Selection_Settings })
                combo.MinWidth = 150;
            foreach (ScrollViewer scroller in new[] { SpecsScrollViewer, SettingsScrollViewer, RealTimeScrollViewer })
                scroller.Height = 650;
            Rows(SpecsTab, new object[] { Timeframe_Selection_Specs },
                new object[] { Rows(SpecCompareHeader, new object[] { null, "Your System", Game_Selection_Specs }) },
                new object[] { SpecsScrollViewer });
            StackPanel specs = new StackPanel();
            SpecsScrollViewer.Content = specs;
            Section(specs, Specs_CPU_Details_Toggle, "CPU", Specs_CPU_Details,
                new object[] { "Processor", SSProcessorName, SSGMProcessorName },
                new object[] { "Max Clock Speed", SSMaxClockSpeed, SSGMMaxClockSpeed },
                new object[] { "Cores", SSNumberOfCores, SSGMNumberOfCores },
                new object[] { "Threads", SSNumberOfThreads, SSGMNumberOfThreads },
                new object[] { "L2 Cache", SSL2CacheSize, SSGML2CacheSize },
                new object[] { "L3 Cache", SSL3CacheSize, SSGML3CacheSize },
                new object[] { "CPU Utilization", null, SSGMCPUUtilization });
            Section(specs, Specs_GPU_Details_Toggle, "GPU", Specs_GPU_Details,
                new object[] { Caption(SSGPUNameTitle, "GPU"), SSGPUName, SSGMGPUName },
                new object[] { Caption(SSGPUMemoryTitle, "Video Memory"), SSGPUMemory, SSGMGPUMemory },
                new object[] { Caption(SSGPUVideoResolutionTitle, "Resolution"), SSGPUVideoResolution, SSGMGPUVideoResolution },
                new object[] { Caption(SSGPUVideoRefreshRateTitle, "Refresh Rate"), SSGPUVideoRefreshRate, SSGMGPUVideoRefreshRate },
                new object[] { "GPU Utilization", null, SSGMGPUUtilization },
                new object[] { Caption(SSGPU2NameTitle, "GPU 2"), SSGPU2Name, SSGMGPU2Name },
                new object[] { Caption(SSGPU2MemoryTitle, "Video Memory"), SSGPU2Memory, SSGMGPU2Memory },
                new object[] { Caption(SSGPU2VideoResolutionTitle, "Resolution"), SSGPU2VideoResolution, SSGMGPU2VideoResolution },
                new object[] { Caption(SSGPU2VideoRefreshRateTitle, "Refresh Rate"), SSGPU2VideoRefreshRate, SSGMGPU2VideoRefreshRate });
            Section(specs, Specs_RAM_Details_Toggle, "Memory", Specs_RAM_Details,
                new object[] { "RAM", SSRam, SSGMRam },
                new object[] { "RAM Speed", SSRamSpeed, SSGMRamSpeed },
                new object[] { "RAM Used", null, SSGMRamUsed });
            Section(specs, Specs_Motherboard_Details_Toggle, "Operating System", Specs_Motherboard_Details,
                new object[] { "OS", SSOSName, SSGMOSName },
                new object[] { "OS Version", SSOSVersion, SSGMOSVersion });
            Section(specs, Specs_PS_Details_Toggle, "Displays", Specs_PS_Details,
                new object[] { Caption(SSDisplayNameTitle, "Display"), SSDisplayName, SSGMDisplayName },
                new object[] { Caption(SSDisplayResolutionTitle, "Resolution"), SSDisplayResolution, SSGMDisplayResolution },
                new object[] { Caption(SSDisplayRefreshRateTitle, "Refresh Rate"), SSDisplayRefreshRate, SSGMDisplayRefreshRate },
                new object[] { Caption(SSDisplay2NameTitle, "Display 2"), SSDisplay2Name, SSGMDisplay2Name },
                new object[] { Caption(SSDisplay2ResolutionTitle, "Resolution"), SSDisplay2Resolution, SSGMDisplay2Resolution },
                new object[] { Caption(SSDisplay2RefreshRateTitle, "Refresh Rate"), SSDisplay2RefreshRate, SSGMDisplay2RefreshRateName });
            Section(specs, Specs_Cooling_Details_Toggle, "Audio", Specs_Cooling_Details,
                new object[] { Caption(SSAudioNameTitle, "Audio"), SSAudioName, SSGMAudioName },
                new object[] { Caption(SSAudioManufacturerTitle, "Manufacturer"), SSAudioManufacturer, SSGMAudioManufacturer },
                new object[] { Caption(SSAudio2NameTitle, "Audio 2"), SSAudio2Name, SSGMAudio2Name },
                new object[] { Caption(SSAudio2ManufacturerTitle, "Manufacturer"), SSAudio2Manufacturer, SSGMAudio2Manufacturer },
                new object[] { Caption(SSAudio3NameTitle, "Audio 3"), SSAudio3Name, SSGMAudio3Name },
                new object[] { Caption(SSAudio3ManufacturerTitle, "Manufacturer"), SSAudio3Manufacturer, SSGMAudio3Manufacturer });
            Section(specs, Specs_SM_Details_Toggle, "Storage", Specs_SM_Details,
                new object[] { "Disk Size", SSDiskSize, SSGMDiskSize },
                new object[] { "Free Space", SSDiskSpace, SSGMDiskSpace },
                new object[] { "Write Speed", SSDiskWriteSpeed, SSGMDiskWriteSpeed },
                new object[] { "Read Speed", SSDiskReadSpeed, SSGMDiskReadSpeed });

            // Apps tab: the settings sections and the apps table share the scroll viewer, one shown at a time
            Add(AppsTab, Row(SettingsGameplayButton, SettingsPerformanceButton, Game_Selection_Settings), SettingsScrollViewer);
            SettingsScrollViewer.Content = Add(new Grid(), SettingsGameplayGrid, PerformanceSettingsGrid);
            StackPanel settings = new StackPanel();
            SettingsGameplayGrid.Children.Add(settings);
            Section(settings, Settings_Performance_Details_Toggle, "Performance", Performance_Details,
                new object[] { "Processes Running", MyProcessesRunning, CompProcessRunning },
                new object[] { "Services Running", MyServicesRunning, CompServicesRunning },
                new object[] { "Apps Installed", MyAppsInstalled, CompAppsInstalled },
                new object[] { "Temporary Files", MyTemporaryFiles, CompTemporaryFiles },
                new object[] { "On Battery", MyBattery, CompBattery });
            Section(settings, Windows_Settings_Details_Toggle, "Windows Settings", Windows_Settings_Details,
                new object[] { "Game Mode", MyGameMode, CompGameMode },
                new object[] { "Power Profile", MyPowerProfile, CompPowerProfile },
                new object[] { "Pointer Precision", MyMouse, CompMouse },
                new object[] { "Display", MyDisplay, CompDisplay },
                new object[] { "Refresh Rate", MyRefreshRate, CompRefreshRate },
                new object[] { "Scale", MyScale, CompScale },
                new object[] { "Brightness", MyBrightness, CompBrightness });
            Rows(PerformanceSettingsGrid,
                new object[] { "Game", "Today", "30 Days", "Sessions", "Competition" },
                new object[] { ATName1, ATToday1, AT30Day1, ATSessions1, ATCompAvg1 },
                new object[] { ATName2, ATToday2, AT30Day2, ATSessions2, ATCompAvg2 },
                new object[] { ATName3, ATToday3, AT30Day3, ATSessions3, ATCompAvg3 },
                new object[] { ATName4, ATToday4, AT30Day4, ATSessions4, ATCompAvg4 },
                new object[] { ATName5, ATToday5, AT30Day5, ATSessions5, ATCompAvg5 },
                new object[] { ATName6, ATToday6, AT30Day6, ATSessions6, ATCompAvg6 },
                new object[] { "Voice", "Support", "Competition" },
                new object[] { ATVoice1, ATSupport1, ATCompSupport1 },
                new object[] { ATVoice2, ATSupport2, ATCompSupport2 },
                new object[] { ATVoice3, ATSupport3, ATCompSupport3 },
                new object[] { ATVoice4, ATSupport4, ATCompSupport4 },
                new object[] { ATVoice5, ATSupport5, ATCompSupport5 });

            // Real Time tab: the rows are added in code
            Add(RealTimeTab, RealTimeScrollViewer);
            RealTimeScrollViewer.Content = RealTimeGrid;

            // Analysis tab: the AI button, the scan animation, then the analysis lists
            Add(AnalysisTab, TurnOnAIView, AiBrainAnimation, AnalysisDataView);
            AiButtonEllipse.Width = AiButtonEllipse.Height = 120;
            AiButtonEllipse.Fill = Brushes.DimGray;
            AiButton.Effect = AiButtonDropShadow;
            Add(TurnOnAIView, Add(AiButton, AiButtonEllipse, AiButtonImage));
            Add(AiBrainAnimation, Add(Layer_1, path2, path4, path6, path8, path10, path12, path14, path16, path18, path20, path22, path24, path26), ScanningText);
            // The rows span every column; actions and settings put their buttons in column 1.
            foreach (Grid list in new[] { AnalysisSuggestedActionsList, AnalysisPopularSettingsList, AnalysisUpgradesList, AnalysisGamesList })
                list.ColumnDefinitions.Add(new ColumnDefinition());
            AnalysisSuggestedActionsList.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
            AnalysisPopularSettingsList.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
            AnalysisDataView.Children.Add(new ScrollViewer { Content = Add(new StackPanel(), Ai_All_Recomendations_Button, CurrentOptimizationPercent,
                "Suggested Actions", Fix_All_Suggestions, AnalysisSuggestedActionsList, "Popular Game Settings", Fix_All_Popular_Settings,
                AnalysisPopularSettingsList, BarChart, "Possible Upgrades", AnalysisUpgradesList, AnalysisUpgradesEmpty, LearnMoreButton,
                "Suggested Games", AnalysisGamesList, AnalysisGamesEmpty) });

            foreach (UIElement hidden in new UIElement[] { HelpViewTab, PerformanceTab, SpecsTab, RealTimeTab, AppsTab, AnalysisTab,
                SystemPerformanceGrid, GameplayOverview, GameplayGrid, PerformanceSettingsGrid, AiBrainAnimation, AnalysisDataView })
                hidden.Visibility = Visibility.Collapsed;
            EndInit();
        }

        /// <summary>
        /// There is no XAML, so there are no connection ids to connect.
        /// </summary>
        void IComponentConnector.Connect(int connectionId, object target)
        {
        }

        #endregion

        #region Layout Event Handlers

        /// <summary>
        /// Runs when EndInit at the end of InitializeComponent marks the window as initialized. By
        /// then every field's element has its name and its place in the tree. Each subscription
        /// below is made once per call, so running this again would attach every handler twice.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            // Called first so the Initialized event reaches outside listeners before any handlers
            // are attached.
            base.OnInitialized(e);

            // Title bar dragging
            titleBarBorder.MouseDown += Window_MouseDown;
            // MouseDown is a bubbling routed event, so a press on the dock panel also bubbles up
            // to the border and reaches Window_MouseDown a second time unless it has been marked
            // handled.
            titleBarDockPanel.MouseDown += Window_MouseDown;

            // Header and navigation
            RecommendationsCircle.Loaded += Recommendations_Loaded;
            // TextBlocks have no Click event, so a left-button press stands in for one.
            HelpTitle.MouseLeftButtonDown += Help_Click;
            RecommendationsTitle.MouseLeftButtonDown += RecommendationsTitle_Click;
            Settings.Click += SettingsButton_Click;
            // Only the help button goes to its own handler. The five buttons below share one
            // handler and are told apart by their Tags.
            HelpViewTabNav.Click += HelpButton_Click;
            closeButton.Click += CloseButton_Click;
            OverviewTabNav.Click += TabNav_Button_Click;
            SpecsTabNav.Click += TabNav_Button_Click;
            AppsTabNav.Click += TabNav_Button_Click;
            RealTimeTabNav.Click += TabNav_Button_Click;
            AnalysisTabNav.Click += TabNav_Button_Click;
            MonitorStatsButton.Click += MonitorStatsButton_Click;
            RefreshButton.Click += RefreshButton_Click;

            // Overview tab
            TableViewCheckbox.Click += TableViewCheckbox_Click;
            // The same handler also serves Game_Selection_Specs, so it has to work out which combo
            // box raised the event from the sender.
            Game_Selection.SelectionChanged += Game_Selection_SelectionChanged;
            SystemPerformanceButton.Click += SystemPerformance_Click;
            GameplayButton.Click += Gameplay_Click;
            // All six chart canvases (FPS, latency, signal, CPU, GPU, memory) share one Loaded handler.
            FPSChartCanvas.Loaded += ChartCanvas_Loaded;
            LatencyChartCanvas.Loaded += ChartCanvas_Loaded;
            SignalChartCanvas.Loaded += ChartCanvas_Loaded;
            CPUChartCanvas.Loaded += ChartCanvas_Loaded;
            GPUChartCanvas.Loaded += ChartCanvas_Loaded;
            MemoryChartCanvas.Loaded += ChartCanvas_Loaded;

            // Specs tab
            Timeframe_Selection_Specs.SelectionChanged += Timeframe_Selection_SelectionChanged;
            // The Specs timeframe combo box has its own Loaded handler, while both game pickers
            // share Game_Selection_Loaded.
            Timeframe_Selection_Specs.Loaded += Timeframe_Selection_Specs_Loaded;
            Game_Selection_Specs.SelectionChanged += Game_Selection_SelectionChanged;
            Game_Selection_Specs.Loaded += Game_Selection_Loaded;
            // Both scroll viewers that hold toggle sections report to the same handler;
            // RealTimeScrollViewer is not hooked.
            SpecsScrollViewer.ScrollChanged += scrollViewer_ScrollChanged;
            // Nine toggles share this handler: seven here and two on the Apps tab. Each Tag holds
            // the field name of its details grid, and that name is registered in the window's name
            // scope.
            Specs_CPU_Details_Toggle.Click += ToggleSection_Button_Click;
            Specs_GPU_Details_Toggle.Click += ToggleSection_Button_Click;
            Specs_RAM_Details_Toggle.Click += ToggleSection_Button_Click;
            Specs_Motherboard_Details_Toggle.Click += ToggleSection_Button_Click;
            Specs_PS_Details_Toggle.Click += ToggleSection_Button_Click;
            Specs_Cooling_Details_Toggle.Click += ToggleSection_Button_Click;
            Specs_SM_Details_Toggle.Click += ToggleSection_Button_Click;

            // Apps tab
            SettingsGameplayButton.Click += SettingsGameplay_Click;
            SettingsPerformanceButton.Click += SettingsPerformance_Click;
            // The settings picker has its own selection handler, unlike the Overview and Specs
            // pickers.
            Game_Selection_Settings.SelectionChanged += Game_Selection_SettingsChanged;
            Game_Selection_Settings.Loaded += Game_Selection_Loaded;
            SettingsScrollViewer.ScrollChanged += scrollViewer_ScrollChanged;
            Settings_Performance_Details_Toggle.Click += ToggleSection_Button_Click;
            Windows_Settings_Details_Toggle.Click += ToggleSection_Button_Click;

            // Analysis tab
            AiButtonEllipse.MouseLeftButtonDown += AiStartButton_MouseLeftButtonDown;
            // The image covers part of the ellipse, so both get the handler and a press anywhere
            // on the visible button starts the AI view.
            AiButtonImage.MouseLeftButtonDown += AiStartButton_MouseLeftButtonDown;
            Fix_All_Suggestions.Click += Fix_All_Suggestions_Click;
            Fix_All_Popular_Settings.Click += Fix_All_Popular_Settings_Click;
            // MouseDown fires for any mouse button, not only the left one.
            LearnMoreButton.MouseDown += LearnMoreButton_MouseDown;
        }

        #endregion
    }
}
