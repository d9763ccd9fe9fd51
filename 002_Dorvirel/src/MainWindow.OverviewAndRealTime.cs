/*
 * Builds, in code, the system performance overview and the real-time tab of the main window.
 * buildSystemPerformanceOverview resets the page index and lays out a three-row info grid under a
 * colour legend. When there is more than one page of views, it also adds Back and See More links
 * that move currentSystemPerformancePage and call Update_All(false).
 * updateSystemPerformanceOverview redraws the current page into that same grid, and
 * displayOverviewInfo fills it with one column per view, up to three. SystemPerformance_Click
 * switches between the table grid and the overview, InitializeRTTab builds the real-time table
 * once and starts a one-second timer, and buildRealTimeSection appends one collapsible header row
 * to RealTimeGrid before building its details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Diagnostics;
using System.Windows.Threading;
using NAudio.CoreAudioApi;
using System.Net.Http;
using Newtonsoft.Json;
using Process = System.Diagnostics.Process;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;

namespace Dorvirel
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Rebuilds the overview from scratch and always opens on page 0. pageData.Views holds one
        /// list of views per page. The page index lives in the field currentSystemPerformancePage,
        /// so the link handlers and updateSystemPerformanceOverview all read the same value.
        /// </summary>
        private void buildSystemPerformanceOverview(OverviewPageData pageData)
        {
            SystemPerformanceOverview.Children.Clear();
            currentSystemPerformancePage = 0;
            // overviewInfoGrid is kept in a field because later redraws clear and refill it
            // without rebuilding the legend or the links. Its rows hold, top to bottom, the gauges
            // (220), the value tables (100) and the line charts (the rest of the 480).
            overviewInfoGrid = new Grid();
            overviewInfoGrid.Name = "overviewInfoGrid";
            overviewInfoGrid.Height = 480;
            overviewInfoGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(220) });
            overviewInfoGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });
            overviewInfoGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            SystemPerformanceOverview.Children.Add(overviewInfoGrid);
            // The info grid goes in row 1 of SystemPerformanceOverview, below the legend and the
            // links, which all share row 0.
            Grid.SetRow(overviewInfoGrid, 1);
            // Updated Info Icon Panel
            //--------------------------------------------------------------------------------
            StackPanel iconInfo = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top
            };
            // Current
            Rectangle currentIcon = new Rectangle
            {
                Width = 40,
                Height = 10,
                Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00B0FB")),
                Margin = new Thickness(5, 0, 5, 0)
            };
            // Each swatch is added just before its caption, so the horizontal panel reads swatch,
            // label, swatch, label. The blue #FF00B0FB is the same colour that
            // SystemPerformance_Click uses for the selected menu border.
            iconInfo.Children.Add(currentIcon);
            TextBlock currentInfo = new TextBlock
            {
                Text = "Current",
                Foreground = Brushes.White,
                FontSize = 12,
                Margin = new Thickness(0, 0, 5, 0)
            };
            iconInfo.Children.Add(currentInfo);
            // Average
            Rectangle averageIcon = new Rectangle
            {
                Width = 40,
                Height = 10,
                Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#B4E5A2")),
                Margin = new Thickness(5, 0, 5, 0)
            };
            iconInfo.Children.Add(averageIcon);
            TextBlock averageInfo = new TextBlock
            {
                Text = "Average",
                Foreground = Brushes.White,
                FontSize = 12,
                Margin = new Thickness(0, 0, 5, 0)
            };
            iconInfo.Children.Add(averageInfo);
            // Competition Average
            Rectangle compAverageIcon = new Rectangle
            {
                Width = 40,
                Height = 10,
                Fill = Brushes.DarkGray,
                Margin = new Thickness(5, 0, 5, 0)
            };
            iconInfo.Children.Add(compAverageIcon);
            TextBlock compAverageInfo = new TextBlock
            {
                Text = "Competition Average",
                Foreground = Brushes.White,
                FontSize = 12,
                Margin = new Thickness(0, 0, 5, 0)
            };
            iconInfo.Children.Add(compAverageInfo);
            // The legend, Back and See More all sit in row 0. Their alignments (centre, left,
            // right) are what keep them apart.
            SystemPerformanceOverview.Children.Add(iconInfo);
            Grid.SetRow(iconInfo, 0);
            //--------------------------------------------------------------------------------
            // End Updated Info Icon Panel
            // Updated See More Button
            //--------------------------------------------------------------------------------
            if (pageData.Views.Count > 1)
            {
                // Paging links are created only when there are at least two pages. With a single
                // page, none exist and page 0 is the only page ever shown.
                TextBlock seeMoreButton = new TextBlock();
                seeMoreButton.Text = "See More ->";
                seeMoreButton.Foreground = new SolidColorBrush(Colors.White);
                seeMoreButton.Cursor = Cursors.Hand;
                seeMoreButton.Margin = new Thickness(5);
                seeMoreButton.HorizontalAlignment = HorizontalAlignment.Right;
                seeMoreButton.Visibility = Visibility.Visible;
                TextBlock backButton = new TextBlock();
                backButton.Text = "<- Back";
                backButton.Foreground = new SolidColorBrush(Colors.White);
                backButton.Cursor = Cursors.Hand;
                backButton.Margin = new Thickness(5);
                backButton.HorizontalAlignment = HorizontalAlignment.Left;
                backButton.Visibility = Visibility.Collapsed;
                // These checks set the starting state from the page index: Back is hidden on the
                // first page and See More is hidden on the last.
                if (this.currentSystemPerformancePage == 0)
                {
                    backButton.Visibility = Visibility.Collapsed;
                    seeMoreButton.Visibility = Visibility.Visible;
                }
                if (this.currentSystemPerformancePage == pageData.Views.Count - 1)
                {
                    seeMoreButton.Visibility = Visibility.Collapsed;
                    backButton.Visibility = Visibility.Visible;
                }
                // Back button click event
                backButton.MouseDown += (object sender, MouseButtonEventArgs e) =>
                {
                    // For example, with three pages and page 2 showing, one click moves to page 1
                    // and shows See More again. A second click moves to page 0 and hides Back.
                    currentSystemPerformancePage--;
                    // Leaving a page for the one before it always leaves a page after it.
                    seeMoreButton.Visibility = Visibility.Visible;
                    if (this.currentSystemPerformancePage == 0)
                    {
                        backButton.Visibility = Visibility.Collapsed;
                        seeMoreButton.Visibility = Visibility.Visible;
                    }
                    // The old gauges are cleared before Update_All(false) is called to redraw the
                    // chosen page.
                    overviewInfoGrid.Children.Clear();
                    // A negative index arises only if this handler fires while already on page 0.
                    // In that case the index is clamped back to 0 and Update_All is not called.
                    if (this.currentSystemPerformancePage >= 0)
                        Update_All(false);
                    else
                        this.currentSystemPerformancePage = 0;
                };
                // See More button click event
                seeMoreButton.MouseDown += (object sender, MouseButtonEventArgs e) =>
                {
                    // This mirrors the Back handler. With three views, going 0 to 1 shows both
                    // links, and going 1 to 2 hides See More. Going past the end clamps to
                    // Count - 1 and leaves the grid empty.
                    currentSystemPerformancePage++;
                    // Leaving a page for the one after it always leaves a page before it.
                    backButton.Visibility = Visibility.Visible;
                    // Both handlers capture the pageData given to this build. This last-page test
                    // therefore uses that call's page count, even after
                    // updateSystemPerformanceOverview is passed newer data.
                    if (this.currentSystemPerformancePage == pageData.Views.Count - 1)
                    {
                        seeMoreButton.Visibility = Visibility.Collapsed;
                        backButton.Visibility = Visibility.Visible;
                    }
                    overviewInfoGrid.Children.Clear();
                    if (this.currentSystemPerformancePage < pageData.Views.Count)
                        Update_All(false);
                    else
                        this.currentSystemPerformancePage = pageData.Views.Count - 1;
                };
                // Back and See More are added after the legend, so where they overlap it in row 0
                // they are drawn on top.
                SystemPerformanceOverview.Children.Add(backButton);
                Grid.SetRow(backButton, 0);
                SystemPerformanceOverview.Children.Add(seeMoreButton);
                Grid.SetRow(seeMoreButton, 0);
            }
            //--------------------------------------------------------------------------------
            // End Updated See More Button
            displayOverviewInfo(pageData.Views[this.currentSystemPerformancePage], overviewInfoGrid);
        }
        /// <summary>
        /// Redraws only the current page's views and leaves the legend and links in place.
        /// buildSystemPerformanceOverview must have run first so the field is set.
        /// currentSystemPerformancePage must also be a valid index into this pageData.Views.
        /// </summary>
        private void updateSystemPerformanceOverview(OverviewPageData pageData)
        {
            overviewInfoGrid.Children.Clear();
            displayOverviewInfo(pageData.Views[this.currentSystemPerformancePage], overviewInfoGrid);
        }
        /// <summary>
        /// Lays out up to three views side by side: view n takes column n, with its gauge in row 0,
        /// value table in row 1 and chart in row 2. index only advances inside the if, so views
        /// after the third are skipped. For example, with five views, views one to three use
        /// columns 0, 1 and 2, and views four and five draw nothing.
        /// </summary>
        private void displayOverviewInfo(List<View> views, Grid grid)
        {
            int index = 0;
            foreach (View view in views)
            {
                if (index <= 2)
                {
                    // Gauge Configurations
                    //--------------------------------------------------------------------------------
                    ColumnDefinition column = new ColumnDefinition();
                    column.Width = new GridLength(245);
                    // The columns of the previous draw are removed before the first one is added.
                    if (index == 0)
                        grid.ColumnDefinitions.Clear();
                    // Columns are fixed at 245 units, so three views take 735. With an empty list
                    // nothing is cleared or added, because the clear runs only for the first view.
                    grid.ColumnDefinitions.Add(column);
                    GaugeUserControl gauge = new GaugeUserControl();
                    // Every named element here takes its name from NormalizeString(Label) plus a
                    // suffix. Two views whose labels normalize to the same text therefore get the
                    // same names for the gauge, the value cells and the chart.
                    gauge.Name = NormalizeString(view.GaugeData.Label) + "_info_gauge";
                    gauge.GaugeLabel = view.GaugeData.Label;
                    gauge.GaugeUnitLabel = view.GaugeData.Unit;
                    gauge.GaugeLowValue = view.GaugeData.LowVal;
                    gauge.GaugeHighValue = view.GaugeData.HighVal;
                    gauge.GaugeValue = view.GaugeData.Val;
                    gauge.MyAverage = view.GaugeData.MyAvg;
                    gauge.CompAverage = view.GaugeData.CompAvg;
                    gauge.Height = 210;
                    grid.Children.Add(gauge);
                    Grid.SetColumn(gauge, index);
                    Grid.SetRow(gauge, 0);
                    //--------------------------------------------------------------------------------
                    // Updated Data Grid
                    //--------------------------------------------------------------------------------
                    Grid dataGrid = new Grid();
                    // The value table is a grid of two columns by three rows, all equal star
                    // sizes. The left column holds label text from GaugeData and the right column
                    // holds numbers from view.Table. There is one row each for last session, own
                    // average and competition average.
                    dataGrid.Margin = new Thickness(5);
                    ColumnDefinition dataCol1 = new ColumnDefinition();
                    dataCol1.Width = new GridLength(1, GridUnitType.Star);
                    ColumnDefinition dataCol2 = new ColumnDefinition();
                    dataCol2.Width = new GridLength(1, GridUnitType.Star);
                    dataGrid.ColumnDefinitions.Add(dataCol1);
                    dataGrid.ColumnDefinitions.Add(dataCol2);
                    RowDefinition dataRow1 = new RowDefinition();
                    dataRow1.Height = new GridLength(1, GridUnitType.Star);
                    RowDefinition dataRow2 = new RowDefinition();
                    dataRow2.Height = new GridLength(1, GridUnitType.Star);
                    RowDefinition dataRow3 = new RowDefinition();
                    dataRow3.Height = new GridLength(1, GridUnitType.Star);
                    dataGrid.RowDefinitions.Add(dataRow1);
                    dataGrid.RowDefinitions.Add(dataRow2);
                    dataGrid.RowDefinitions.Add(dataRow3);
                    // BORDERS
                    // Session Border
                    Border session_border_left = new Border();
                    // Each cell gets its own Border so the table reads as ruled. Left cells draw
                    // every side but the bottom, and right cells drop the left side, so the centre
                    // line and the lines between rows are each drawn once. Only the last row adds
                    // a bottom edge.
                    session_border_left.BorderBrush = new SolidColorBrush(Colors.White);
                    session_border_left.BorderThickness = new Thickness(1, 1, 1, 0);
                    dataGrid.Children.Add(session_border_left);
                    Grid.SetColumn(session_border_left, 0);
                    Grid.SetRow(session_border_left, 0);
                    Border session_border_right = new Border();
                    session_border_right.BorderBrush = new SolidColorBrush(Colors.White);
                    session_border_right.BorderThickness = new Thickness(0, 1, 1, 0);
                    dataGrid.Children.Add(session_border_right);
                    Grid.SetColumn(session_border_right, 1);
                    Grid.SetRow(session_border_right, 0);
                    // Avg Border
                    Border avg_border_left = new Border();
                    avg_border_left.BorderBrush = new SolidColorBrush(Colors.White);
                    avg_border_left.BorderThickness = new Thickness(1, 1, 1, 0);
                    dataGrid.Children.Add(avg_border_left);
                    Grid.SetColumn(avg_border_left, 0);
                    Grid.SetRow(avg_border_left, 1);
                    Border avg_border_right = new Border();
                    avg_border_right.BorderBrush = new SolidColorBrush(Colors.White);
                    avg_border_right.BorderThickness = new Thickness(0, 1, 1, 0);
                    dataGrid.Children.Add(avg_border_right);
                    Grid.SetColumn(avg_border_right, 1);
                    Grid.SetRow(avg_border_right, 1);
                    // Comp Avg Border
                    Border comp_avg_border_left = new Border();
                    comp_avg_border_left.BorderBrush = new SolidColorBrush(Colors.White);
                    comp_avg_border_left.BorderThickness = new Thickness(1, 1, 1, 1);
                    dataGrid.Children.Add(comp_avg_border_left);
                    Grid.SetColumn(comp_avg_border_left, 0);
                    Grid.SetRow(comp_avg_border_left, 2);
                    Border comp_avg_border_right = new Border();
                    comp_avg_border_right.BorderBrush = new SolidColorBrush(Colors.White);
                    comp_avg_border_right.BorderThickness = new Thickness(0, 1, 1, 1);
                    dataGrid.Children.Add(comp_avg_border_right);
                    Grid.SetColumn(comp_avg_border_right, 1);
                    Grid.SetRow(comp_avg_border_right, 2);
                    // INFO TEXT
                    // Session Info
                    TextBlock dataGridInfo_session = new TextBlock();
                    // The label text comes from GaugeData (ValLabel, MyAvgLabel, CompAvgLabel),
                    // while the matching numbers come from view.Table. A label and its value are
                    // therefore read from two separate objects.
                    dataGridInfo_session.Text = view.GaugeData.ValLabel;
                    dataGridInfo_session.Margin = new Thickness(2);
                    dataGridInfo_session.Foreground = new SolidColorBrush(Colors.White);
                    dataGridInfo_session.HorizontalAlignment = HorizontalAlignment.Center;
                    dataGridInfo_session.VerticalAlignment = VerticalAlignment.Center;
                    dataGrid.Children.Add(dataGridInfo_session);
                    Grid.SetColumn(dataGridInfo_session, 0);
                    Grid.SetRow(dataGridInfo_session, 0);
                    // Session Details
                    TextBlock dataGridInfoVal_session = new TextBlock();
                    dataGridInfoVal_session.Name = NormalizeString(view.GaugeData.Label) + "_data_grid_session_val";
                    // The number is shown with plain ToString(); no rounding or unit is added
                    // here.
                    dataGridInfoVal_session.Text = view.Table.LastSession.ToString();
                    dataGridInfoVal_session.Margin = new Thickness(2);
                    dataGridInfoVal_session.Foreground = new SolidColorBrush(Colors.White);
                    dataGridInfoVal_session.HorizontalAlignment = HorizontalAlignment.Center;
                    dataGridInfoVal_session.VerticalAlignment = VerticalAlignment.Center;
                    dataGrid.Children.Add(dataGridInfoVal_session);
                    Grid.SetColumn(dataGridInfoVal_session, 1);
                    Grid.SetRow(dataGridInfoVal_session, 0);
                    // Avg Info
                    TextBlock dataGridInfo_avg = new TextBlock();
                    dataGridInfo_avg.Foreground = new SolidColorBrush(Colors.White);
                    dataGridInfo_avg.Text = view.GaugeData.MyAvgLabel;
                    dataGridInfo_avg.Margin = new Thickness(2);
                    dataGridInfo_avg.HorizontalAlignment = HorizontalAlignment.Center;
                    dataGridInfo_avg.VerticalAlignment = VerticalAlignment.Center;
                    dataGrid.Children.Add(dataGridInfo_avg);
                    Grid.SetColumn(dataGridInfo_avg, 0);
                    Grid.SetRow(dataGridInfo_avg, 1);
                    // Avg Details
                    TextBlock dataGridInfoVal_avg = new TextBlock();
                    dataGridInfoVal_avg.Name = NormalizeString(view.GaugeData.Label) + "_data_grid_avg_val";
                    dataGridInfoVal_avg.Text = view.Table.MyAvg.ToString();
                    dataGridInfoVal_avg.Margin = new Thickness(2);
                    dataGridInfoVal_avg.Foreground = new SolidColorBrush(Colors.White);
                    dataGridInfoVal_avg.HorizontalAlignment = HorizontalAlignment.Center;
                    dataGridInfoVal_avg.VerticalAlignment = VerticalAlignment.Center;
                    dataGrid.Children.Add(dataGridInfoVal_avg);
                    Grid.SetColumn(dataGridInfoVal_avg, 1);
                    Grid.SetRow(dataGridInfoVal_avg, 1);
                    // Comp Avg Info
                    TextBlock dataGridInfo_comp_avg = new TextBlock();
                    dataGridInfo_comp_avg.Foreground = new SolidColorBrush(Colors.White);
                    dataGridInfo_comp_avg.Text = view.GaugeData.CompAvgLabel;
                    dataGridInfo_comp_avg.Margin = new Thickness(2);
                    dataGridInfo_comp_avg.HorizontalAlignment = HorizontalAlignment.Center;
                    dataGridInfo_comp_avg.VerticalAlignment = VerticalAlignment.Center;
                    dataGrid.Children.Add(dataGridInfo_comp_avg);
                    Grid.SetColumn(dataGridInfo_comp_avg, 0);
                    Grid.SetRow(dataGridInfo_comp_avg, 2);
                    // Comp Avg Details
                    TextBlock dataGridInfoVal_comp_avg = new TextBlock();
                    dataGridInfoVal_comp_avg.Name = NormalizeString(view.GaugeData.Label) + "_data_grid_comp_avg_val";
                    dataGridInfoVal_comp_avg.Text = view.Table.CompAvg.ToString();
                    dataGridInfoVal_comp_avg.Margin = new Thickness(2);
                    dataGridInfoVal_comp_avg.Foreground = new SolidColorBrush(Colors.White);
                    dataGridInfoVal_comp_avg.HorizontalAlignment = HorizontalAlignment.Center;
                    dataGridInfoVal_comp_avg.VerticalAlignment = VerticalAlignment.Center;
                    dataGrid.Children.Add(dataGridInfoVal_comp_avg);
                    Grid.SetColumn(dataGridInfoVal_comp_avg, 1);
                    Grid.SetRow(dataGridInfoVal_comp_avg, 2);
                    // Update Grid
                    grid.Children.Add(dataGrid);
                    // The table uses the same column index as its gauge and goes in row 1 of the
                    // info grid, whose 100-unit height is shared by the table's three rows.
                    Grid.SetColumn(dataGrid, index);
                    Grid.SetRow(dataGrid, 1);
                    //--------------------------------------------------------------------------------
                    // End Updated Data Grid
                    // Line Chart Section
                    //--------------------------------------------------------------------------------
                    StackPanel lineGrid = new StackPanel();
                    // The chart title and canvas stack vertically in row 2, under the table of the
                    // same column.
                    lineGrid.Margin = new Thickness(30, 0, 30, 0);
                    grid.Children.Add(lineGrid);
                    Grid.SetColumn(lineGrid, index);
                    Grid.SetRow(lineGrid, 2);
                    // Line Chart Title
                    TextBlock lineTitle = new TextBlock();
                    lineTitle.Foreground = new SolidColorBrush(Colors.White);
                    lineTitle.Text = "Last 10 Sessions";
                    lineTitle.HorizontalAlignment = HorizontalAlignment.Center;
                    lineTitle.VerticalAlignment = VerticalAlignment.Top;
                    lineTitle.Margin = new Thickness(0, 0, 0, 15);
                    lineGrid.Children.Add(lineTitle);
                    // Line Chart
                    var lineCanvas = new Canvas();
                    lineCanvas.Name = NormalizeString(view.GaugeData.Label) + "_Line_Chart";
                    lineCanvas.Background = new SolidColorBrush(Colors.Transparent);
                    lineCanvas.Width = 190;
                    lineCanvas.Height = 105;
                    // Drawing waits for Loaded because ActualHeight is only known after layout;
                    // before that it is 0, and the labels and grid lines would be placed against a
                    // zero height. Each pass of foreach has its own view variable, so each canvas
                    // draws its own series.
                    lineCanvas.Loaded += (object sender, RoutedEventArgs e) =>
                    {
                        // CHART: DRAWING
                        if (DrawLine(view.Graph, lineCanvas))
                        {
                            // DrawLine's bool tells whether the line was drawn. Either way, y-axis
                            // labels and grid lines are added over the range from view.Graph.Min()
                            // to view.Graph.Max(), so the axes appear even when the line does not.
                            AddYAxisLabels(lineCanvas, lineCanvas.ActualHeight, view.Graph.Min(), view.Graph.Max());
                            AddGridLines(lineCanvas, lineCanvas.ActualHeight, view.Graph.Min(), view.Graph.Max());
                        }
                        else
                        {
                            // CHART: RANGE ERROR FALLBACK DRAWING
                            AddYAxisLabels(lineCanvas, lineCanvas.ActualHeight, view.Graph.Min(), view.Graph.Max());
                            AddGridLines(lineCanvas, lineCanvas.ActualHeight, view.Graph.Min(), view.Graph.Max());
                        }
                    };
                    // The Loaded handler is attached before the canvas joins the panel, so it is
                    // in place when layout raises the event.
                    lineGrid.Children.Add(lineCanvas);
                    //--------------------------------------------------------------------------------
                    // End Line Chart Stuff
                    index++;
                }
            }
        }
        /// <summary>
        /// Returns the span max - min, but never less than 10. For example, max 55 and min 50 give
        /// 10, while max 80 and min 20 give 60. Since only the difference is tested, max below min
        /// also gives 10.
        /// </summary>
        private double GetRange(double max, double min)
        {
            if (max - min < 10)
                return 10;

            return max - min;
        }
        // Set Up For Which Page is Shown to the User, System Performance, Gameplay
        private void SystemPerformance_Click(object sender, RoutedEventArgs e)
        {
            // Shows the table-view toggle, then marks the System Performance menu button with the
            // blue border and makes the Gameplay button border transparent.
            TableViewCheckbox.Visibility = Visibility.Visible;
            SolidColorBrush menuButtonSelected = new SolidColorBrush(Color.FromArgb(255, 0, 176, 251));
            SystemPerformanceButton.BorderBrush = menuButtonSelected;
            SolidColorBrush menuButtonNotSelected = new SolidColorBrush(Colors.Transparent);
            GameplayButton.BorderBrush = menuButtonNotSelected;
            // IsChecked is a bool?, so a null (indeterminate) state counts as unchecked and leads
            // to the overview branch.
            if (TableViewCheckbox.IsChecked == true)
            {
                SystemPerformanceOverview.Visibility = Visibility.Collapsed;
                GameplayGrid.Visibility = Visibility.Collapsed;
                SystemPerformanceGrid.Visibility = Visibility.Visible;
            }
            else
            {
                GameplayGrid.Visibility = Visibility.Collapsed;
                SystemPerformanceGrid.Visibility = Visibility.Collapsed;
                GameplayOverview.Visibility = Visibility.Collapsed;
                SystemPerformanceOverview.Visibility = Visibility.Visible;
                // Only the overview branch calls Update_All(false) to refresh its content. The
                // table branch just switches visibility.
                Update_All(false);
            }
            // The flag is set after the visibility changes, on both branches.
            systemPerformanceSection = true;
        }
        /*
         * RealTime
         */
        public bool InitializeRTTab()
        {
            // Returns true once the timer has been started, and false if any step throws. The
            // exception message is written to the console and not rethrown, and the tab has
            // already been made visible by then.
            bool success = false;
            RealTimeTab.Visibility = Visibility.Visible;

            try
            {
                // The table is built and Tick attached on the first visit; every visit starts the timer.
                if (!bRTTabBuilt)
                {
                    FillRTTable(false);
                    timer.Tick += Timer_Tick;
                    // The flag is set only after both steps succeed, so if FillRTTable throws, the
                    // next call tries the build again. Guarding the += keeps Timer_Tick from being
                    // attached twice, which would make it run twice per tick.
                    bRTTabBuilt = true;
                }
                // The interval is set on every call, so it is one second whenever this method
                // starts the timer.
                timer.Interval = TimeSpan.FromSeconds(1);
                timer.Start();
                success = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return success;
        }
        private void buildRealTimeSection(RealTimePageSection sectionInfo)
        {
            // Each section takes a new Auto-height row at the bottom of RealTimeGrid, so sections
            // appear in the order this method is called.
            RowDefinition row = new RowDefinition();
            row.Height = GridLength.Auto;
            RealTimeGrid.RowDefinitions.Add(row);
            Grid section = new Grid();
            section.Margin = new Thickness(20, 5, 0, 5);
            section.Background = new SolidColorBrush(Colors.Black);
            TextBlock titleTB = new TextBlock();
            titleTB.Text = sectionInfo.SectionTitle;
            titleTB.VerticalAlignment = VerticalAlignment.Center;
            titleTB.HorizontalAlignment = HorizontalAlignment.Center;
            titleTB.FontSize = 13;
            titleTB.Foreground = new SolidColorBrush(Colors.White);
            section.Children.Add(titleTB);
            Button toggleBtn = new Button();
            // RegisterName adds the button to the window's name scope so it can be found by name.
            // WPF throws if that name is already registered, so two sections whose titles
            // normalize to the same text cannot both be built.
            toggleBtn.Name = "RealTime_" + NormalizeString(sectionInfo.SectionTitle) + "_Toggle";
            this.RegisterName(toggleBtn.Name, toggleBtn);
            toggleBtn.Content = "+";
            toggleBtn.HorizontalAlignment = HorizontalAlignment.Right;
            toggleBtn.VerticalAlignment = VerticalAlignment.Center;
            toggleBtn.Background = new SolidColorBrush(Colors.Transparent);
            toggleBtn.FontSize = 15;
            toggleBtn.Margin = new Thickness(0, 0, 5, 0);
            toggleBtn.Foreground = new SolidColorBrush(Colors.White);
            toggleBtn.Cursor = Cursors.Hand;
            toggleBtn.Click += ToggleSection_Button_Click;
            // The Tag holds a details name built from the same normalized title as the button's
            // name; the two differ only in their suffix.
            toggleBtn.Tag = "RealTime_" + NormalizeString(sectionInfo.SectionTitle) + "_Details";
            section.Children.Add(toggleBtn);
            // The section grid has no row or column definitions, so the title and the
            // right-aligned button share one cell and are kept apart by their alignment.
            RealTimeGrid.Children.Add(section);
            // The row index is read after the row was added. If three rows already existed, the
            // count becomes 4 and this header goes to row 3.
            Grid.SetRow(section, RealTimeGrid.RowDefinitions.Count - 1);
            buildRealTimeDetails(sectionInfo);
        }
    }
}
