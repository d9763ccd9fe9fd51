/*
 * Ties the main window's lifecycle to a tray icon, routes function keys and tab buttons to views
 * and auxiliary windows, draws smoothed line charts on canvases, and loads competitive metrics
 * from the service with caching. Closing hides the window through MinimizeWindow when the tray
 * icon exists. The tray double-click, OnStateChanged and Window_StateChanged all bring the window
 * back through MaximizeWindow, and bRestore records which side of that cycle it is on.
 * InitializeTrayIcon must run before MinimizeWindow can hide anything, because it creates the icon
 * that method requires. Charts flow from DrawLine through CalculatePoints to
 * CalculateControlPoints, while AddYAxisLabels and AddGridLines reuse FixMinY and FixMaxY so all
 * three share one vertical scale.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Converters;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Serialization;
using NAudio.Wave;
using Newtonsoft.Json;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using Clipboard = System.Windows.Clipboard;
using FontStyle = System.Windows.FontStyle;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using TextBox = System.Windows.Controls.TextBox;
using Timer = System.Timers.Timer;
using ToolTip = System.Windows.Controls.ToolTip;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using Brushes = System.Windows.Media.Brushes;
using MessageBox = System.Windows.MessageBox;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Orientation = System.Windows.Controls.Orientation;
using DataFormats = System.Windows.DataFormats;
using ContextMenu = System.Windows.Forms.ContextMenu;
using MenuItem = System.Windows.Forms.MenuItem;
using System.Data.SqlClient;

using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using static Dorvirel.Dota2Stats;
using static Dorvirel.GPU_Details;
using static Dorvirel.SystemData;
using static Dorvirel.GPUInfo;
using static Dorvirel.MainWindow;
using static System.Collections.Specialized.BitVector32;
using System.Drawing;
using System.Windows.Media.Media3D;
using System.Windows.Markup;

namespace Dorvirel
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Hides the window to the tray only when it is in the normal state, tray use is enabled
        /// and the icon exists; otherwise nothing changes and the result is false. A true result is
        /// what lets OnClosing cancel a close, so the close button hides the window instead of
        /// exiting. Exceptions are logged and reported as false.
        /// </summary>
        private bool MinimizeWindow()
        {
            var status = false;
            try
            {
                if(WindowState == WindowState.Normal && bTrayIcon && trayIcon != null)
                {
                    WindowState = WindowState.Minimized;
                    trayIcon.Visible = true;
                    this.Hide();
                    // Clearing bRestore marks the window as tucked away in the tray;
                    // MaximizeWindow sets it back to true.
                    bRestore = false;
                    LastWindowState.Set(true);
                    status = true;
                }
            }
            catch(Exception e)
            {
                Logger.Log("MinimizeWindow exception: " + e.Message);
            }
            return status;
        }

       

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            Logger.Log($"OnActivated: Window state {WindowState} {this.Visibility} ");
        }

        /// <summary>
        /// When the window becomes visible again, forcing the Normal state raises OnStateChanged if
        /// it was minimized, and that handler activates and focuses the window.
        /// </summary>
        private void MainForm_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visibility != Visibility.Visible)
                return;
            WindowState = WindowState.Normal;
        }


        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            Logger.Log($"Window_StateChanged: {WindowState}");
        }

        /// <summary>
        /// Every return to Normal goes through MaximizeWindow, so a restore from the taskbar, the
        /// tray or code ends with the window visible, the tray icon hidden and focus on the window.
        /// The minimized branch only logs.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            if (WindowState == WindowState.Normal)
            {
                MaximizeWindow();
                Activate();
            }

            if (WindowState == WindowState.Minimized && bRestore == true)
            {
                Logger.Log($"OnStateChanged - maximizing window: {WindowState}");
            }

            Logger.Log($"OnStateChanged: {WindowState}");
            base.OnStateChanged(e);
        }

        /// <summary>
        /// Always sets bRestore and activates the window. Visibility, state and the tray icon are
        /// changed only when the window is minimized or hidden, which avoids setting the normal
        /// state again from inside OnStateChanged.
        /// </summary>
        private bool MaximizeWindow()
        {
            bRestore = true;
            if (WindowState == WindowState.Minimized || this.Visibility != Visibility.Visible)
            {
                WindowState = WindowState.Normal;
                this.Visibility = Visibility.Visible;
                if (trayIcon != null) trayIcon.Visible = false;
            }

            Activate();
            this.Focus();
            return true;
        }


        private void Timeframe_Selection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }


        /// <summary>
        /// Mouse position at the last press, relative to the window, and whether that press landed
        /// in the top band that acts as the drag handle.
        /// </summary>
        private Point startPoint;
        private bool isDragging;

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                startPoint = e.GetPosition(null);
                // Only presses within 130 device-independent pixels of the window top start a
                // drag; for example, a click at Y=40 drags the window and a click at Y=200 does
                // not.
                if (startPoint.Y < 130)
                {
                    isDragging = true;
                }
                else
                {
                    isDragging = false;
                }

                if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed && isDragging)
                {
                    DragMove();
                }
            }
            catch (Exception)
            {
                // DragMove throws when the left button is no longer down, and any exception here
                // simply ends the handler.
                return;
            }
        }

        /// <summary>
        /// Replaces the whole contents of rtbHelp with helpfile.rtf from the application's packed
        /// resources; the TextRange spans the full document, so Load overwrites everything in it.
        /// </summary>
        private void LoadRtfResource()
        {
            var uri = new Uri("pack://application:,,,/helpfile.rtf");
            using (var resourceStream = Application.GetResourceStream(uri).Stream)
            {
                var textRange = new TextRange(rtbHelp.Document.ContentStart, rtbHelp.Document.ContentEnd);
                textRange.Load(resourceStream, DataFormats.Rtf);
            }
        }

        /// <summary>
        /// Dispatches function keys. F1 lists shortcuts, F2 and F3 flip feature flags, and the
        /// other handled keys each open a new independent window on every press, so repeated
        /// presses open repeated windows. F10 and F11 are not handled.
        /// </summary>
        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                var msg = "F1: Help \r\n";
                 msg += "F2: Enable/Disable Recommendations \r\n";
                 msg += "F3: Enable/Disable AI Tab \r\n";
                 msg += "F5: Debug Window \r\n";
                 msg += "F6: Gaming Summary \r\n";
                 msg += "F7: Suggestions Window \r\n";
                 msg += "F8: Assesment of Dota2 Gameplay \r\n";
                 msg += "F12: File Upload \r\n";
                 MessageBox.Show(msg);
            }
            else if (e.Key == Key.F2)
            {
                // Flips the global recommendations flag and redraws at once, so the change shows
                // without waiting for a refresh.
                Recommendations.RecommendationsEnabled = !Recommendations.RecommendationsEnabled;
                UpdateRecommendations();
            }
            else if (e.Key == Key.F3)
            {
                // ShowAITab gates TabNav_Button_Click: while it is false, clicks on the analysis
                // tab are ignored, and the title text says so.
                if (!ShowAITab)
                {
                    ShowAITab = true;
                    AITitle.Text = "Ai & Analysis";
                }
                else
                {
                    ShowAITab = false;
                    AITitle.Text = "Ai & Analysis Coming Soon";
                }
            }
            else if (e.Key == Key.F4)
            {
                LOLStatsWindow lolDetails = new LOLStatsWindow();
                lolDetails.Show();
            }
            else if (e.Key == Key.F5)
            {
                DebugWindow window = new DebugWindow();
                window.Show();
            }
            else if (e.Key == Key.F7)
            {
                SuggestionsWindow suggestionsWindow = new SuggestionsWindow();
           
                suggestionsWindow.Show();
            }
            else if (e.Key == Key.F8)
            {
                Assessment assessment = new Assessment();
                Dota2Stats dota2Stats = new Dota2Stats();
                // The static stats fetch runs first, then the instance reads the player list; the
                // one-second Sleep blocks the UI thread between the two.
                Dota2Stats.GetDota2Stats();
                System.Threading.Thread.Sleep(1000);
                dota2Stats.GetPlayerStatsList();
                // The assessment window receives the player stats as one string before it is
                // shown.
                assessment.ChatString(dota2Stats.GetPlayerStatsString());
                assessment.Show();
            }
            else if (e.Key == Key.F9)
            {
                Help window = new Help(); 
                window.Show();
            }
            else if (e.Key == Key.F12)
            {
                FileUpload fu = new FileUpload();
             
                fu.Show();
            }
            else if(e.Key == Key.F6)
            {
                // The list is sorted by newest end time first, so Find returns the newest
                // session of the selected game.
                if (Game_Selection.SelectedItem != null)
                {
                    string selectedValue = GetAppName(Game_Selection.SelectedItem?.ToString());
                    // A null name or the aggregate entry stops here with a prompt, since the
                    // summary needs one specific game.
                    if (selectedValue == null || selectedValue == "All Games")
                    {
                        MessageBox.Show("Please select a game from the dropdown list (Note: All Games is not valid)");
                        return;
                    }

                    // Sorting reorders the shared appInfoExtendedList in place, and GamingSummary
                    // receives that same reordered list.
                    appInfoExtendedList.Sort((x,y) => DateTime.Compare(y.Endtime, x.Endtime));
                    // Matching is by exact name as returned by GetAppName; when nothing matches,
                    // no window opens and no message is shown.
                    AppInfoExtended result = appInfoExtendedList.Find(x=>x.Name == selectedValue);
                    if (result != null)
                    {
                        GamingSummary gamesummary = new GamingSummary(appInfoExtendedList, result);
                        gamesummary.Show();
                    }

                 
                }
            }
        }

        private void Timeframe_Selection_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Timeframe_Selection_Specs_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Game_Selection_Loaded(object sender, RoutedEventArgs e)
        {
          
        }

        private void RealTimescrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = RealTimeScrollViewer;

            bool isVerticalScrollBarVisible = IsScrollBarVisible(scrollViewer, Orientation.Vertical);
            if (isVerticalScrollBarVisible)
            {
                // Vertical ScrollBar is visible
            }
            else
            {
                // Vertical ScrollBar is not visible
            }
        }
        /// <summary>
        /// Keeps the spec comparison header in step with its scrolling rows: while the vertical
        /// scroll bar shows, the header's first column drops to 0.95 star, and it returns to 1 star
        /// once the bar hides.
        /// </summary>
        private void scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = SpecsScrollViewer;

            bool isVerticalScrollBarVisible = IsScrollBarVisible(scrollViewer, Orientation.Vertical);
            if (isVerticalScrollBarVisible)
            {
                // Vertical ScrollBar is visible
                ColumnDefinition col = SpecCompareHeader.ColumnDefinitions[0];
                col.Width = new GridLength(0.95, GridUnitType.Star);
            }
            else
            {
                // Vertical ScrollBar is not visible
                ColumnDefinition col = SpecCompareHeader.ColumnDefinitions[0];
                col.Width = new GridLength(1, GridUnitType.Star);
            }
        }

        /// <summary>
        /// Looks up the named template part, PART_VerticalScrollBar or PART_HorizontalScrollBar, in
        /// the viewer's applied template. If no such part is found, the result is false rather than
        /// an error.
        /// </summary>
        private bool IsScrollBarVisible(ScrollViewer scrollViewer, Orientation orientation)
        {
            var scrollBar = scrollViewer.Template.FindName(
                orientation == Orientation.Vertical ? "PART_VerticalScrollBar" : "PART_HorizontalScrollBar",
                scrollViewer) as System.Windows.Controls.Primitives.ScrollBar;

            return scrollBar != null && scrollBar.Visibility == Visibility.Visible;
        }

        /// <summary>
        /// Exactly one of four panels ends up visible, chosen by two flags. The checkbox picks the
        /// table grid or the overview, and systemPerformanceSection picks system performance or
        /// gameplay; for example, checked plus gameplay shows only GameplayGrid. Update_All(false)
        /// then refreshes the data.
        /// </summary>
        private void TableViewCheckbox_Click(object sender, RoutedEventArgs e)
        {
            if (TableViewCheckbox.IsChecked == true)
            {
                    if (systemPerformanceSection)
                    {
                        SystemPerformanceOverview.Visibility = Visibility.Collapsed;
                        GameplayGrid.Visibility = Visibility.Collapsed;
                        GameplayOverview.Visibility = Visibility.Collapsed;
                        SystemPerformanceGrid.Visibility = Visibility.Visible;

                    }
                    else
                    {
                        SystemPerformanceOverview.Visibility = Visibility.Collapsed;
                        SystemPerformanceGrid.Visibility = Visibility.Collapsed;
                        GameplayOverview.Visibility = Visibility.Collapsed;
                        GameplayGrid.Visibility = Visibility.Visible;
                    }
            }
            else
            {
                if (systemPerformanceSection)
                {
                    GameplayGrid.Visibility = Visibility.Collapsed;
                    SystemPerformanceGrid.Visibility = Visibility.Collapsed;
                    GameplayOverview.Visibility = Visibility.Collapsed;
                    SystemPerformanceOverview.Visibility = Visibility.Visible;
                }
                else
                {
                    GameplayOverview.Visibility = Visibility.Visible;
                    GameplayGrid.Visibility = Visibility.Collapsed;
                    SystemPerformanceOverview.Visibility = Visibility.Collapsed;
                    SystemPerformanceGrid.Visibility = Visibility.Collapsed;
                }
            }

            Update_All(false);
        }


        /// <summary>
        /// Switches to the gameplay section: marks its button, hides the table-view checkbox and
        /// shows the gameplay grid directly. Clearing systemPerformanceSection makes later
        /// TableViewCheckbox clicks choose the gameplay panels.
        /// </summary>
        private void Gameplay_Click(object sender, RoutedEventArgs e)
        {
            SolidColorBrush blueBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0x00, 0xB0, 0xFB));
            GameplayButton.BorderBrush = blueBrush;

            SolidColorBrush transparentBrush = new SolidColorBrush(Colors.Transparent);
            SystemPerformanceButton.BorderBrush = transparentBrush;

            TableViewCheckbox.Visibility = Visibility.Collapsed;
            SystemPerformanceOverview.Visibility = Visibility.Collapsed;
            SystemPerformanceGrid.Visibility = Visibility.Collapsed;
            GameplayOverview.Visibility = Visibility.Collapsed;
            GameplayGrid.Visibility= Visibility.Visible;
            systemPerformanceSection = false;
        }

        /// <summary>
        /// Draws the series as one smooth cubic Bezier path and returns true once it is drawn. A
        /// single value is doubled so it draws as a flat line across the full width. Segment i runs
        /// from point i-1 to point i using control points 2(i-1) and 2(i-1)+1, matching the pairs
        /// CalculateControlPoints emits. Any exception, including one from an empty array, is
        /// logged and gives false.
        /// </summary>
        private bool DrawLine(double[] data, Canvas canvas)
        {
            bool status = false;
            try
            {
                // Clearing first makes each call replace the chart, and it also removes any labels
                // or grid lines added to this canvas earlier.
                canvas.Children.Clear();
                if (data.Length < 2)
                {
                    double val = data[0];
                    data = new double[2];
                    data[0] = val;
                    data[1] = val;
                }

                var points = CalculatePoints(data, canvas);
                if (points.Count < 2)
                    return status;

                var controlPoints = CalculateControlPoints(points);

                var pathFigure = new PathFigure
                {
                    StartPoint = points[0],
                };

                for (int i = 1; i < points.Count; i++)
                {
                    int index = 2 * (i - 1);
                    var bezierSegment = new BezierSegment(controlPoints[index], controlPoints[index + 1], points[i],
                        true);
                    pathFigure.Segments.Add(bezierSegment);
                }

                var pathGeometry = new PathGeometry { Figures = new PathFigureCollection { pathFigure } };

                var path = new System.Windows.Shapes.Path
                    {
                        Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00B0FB")),
                        StrokeThickness = 2,
                        Data = pathGeometry
                };
                canvas.Children.Add(path);
                status = true;
            }
            catch (Exception e)
            {
                Logger.Log("DrawLine exception: " + e.Message);
            }

            return status;
        }

        /// <summary>
        /// Maps values to canvas pixels: x spreads points evenly across the width, and y is flipped
        /// so larger values sit higher. FixMaxY and FixMinY make the range at least 5, so the scale
        /// never divides by zero, even for constant data. With data [10,20,30] on a 200x100 canvas,
        /// the range is 5..35, xStep is 100 and the points are (0,83.3), (100,50) and (200,16.7).
        /// Before layout, ActualWidth and ActualHeight are 0 and every point collapses to the
        /// origin.
        /// </summary>
        private List<Point> CalculatePoints(double[] data, Canvas canvas)
        {
            var points = new List<Point>();

            if (data.Length < 2)
                    return points;
            
            double canvasWidth = canvas.ActualWidth;
            double canvasHeight = canvas.ActualHeight;
            double maxY = FixMaxY(data.Max());
            double minY = FixMinY(data.Min());
            double yRange = maxY - minY;
            // With paddingFactor 0, adjustedYRange equals yRange and adjustedMinY equals minY. A
            // nonzero value adds that fraction of the range above and below, and AddYAxisLabels
            // keeps its own copy, which must match for the labels to line up.
            double paddingFactor = 0.0;
            double adjustedYRange = yRange + yRange * paddingFactor * 2.0;
            double adjustedMinY = minY - yRange * paddingFactor;
            double xStep = canvasWidth / (data.Length - 1);
            double yScale = canvasHeight / adjustedYRange;

            for (int i = 0; i < data.Length; i++)
            {
                double x = i * xStep;
                double y = canvasHeight - (data[i] - adjustedMinY) * yScale;
                points.Add(new Point(x, y));
            }


            return points;
        }

        /// <summary>
        /// Computes two control points per segment of a smooth cubic Bezier spline through the
        /// points, returning 2n points for n segments in the order first, second, first, second.
        /// The first control points come from solving a tridiagonal system separately for X and Y
        /// with a forward sweep and back substitution. Each second control point is derived from
        /// the next segment's first, so neighbouring segments share a tangent. At least two points
        /// are required, and DrawLine ensures that.
        /// </summary>
        private List<Point> CalculateControlPoints(List<Point> points)
        {
            int n = points.Count - 1;

            // With a single segment the curve is straight, and the controls sit one third and two
            // thirds of the way along; for example, (0,0) to (30,60) gives (10,20) and (20,40).
            if (n == 1)
            {
                var controlPoints1 = new List<Point>();
                controlPoints1.Add(new Point((2 * points[0].X + points[1].X) / 3.0,
                    (2 * points[0].Y + points[1].Y) / 3.0));
                controlPoints1.Add(new Point((2 * points[1].X + points[0].X) / 3.0,
                    (2 * points[1].Y + points[0].Y) / 3.0));
                return controlPoints1;
            }

            var rhs = new double[n];
            var firstControlY = new double[n];
            var firstControlX = new double[n];
            var factors = new double[n];
            double diagonal = 2.0;
            // The right-hand side has P0+2P1 in the first row, 4Pi+2Pi+1 in the inner rows and
            // (8Pn-1+Pn)/2 in the last row, which pairs with the last row's diagonal of 3.5.
            rhs[0] = points[0].X + 2 * points[1].X;
            rhs[n - 1] = (8 * points[n - 1].X + points[n].X) / 2.0;

            for (int i = 1; i < n - 1; i++)
            {
                rhs[i] = 4 * points[i].X + 2 * points[i + 1].X;
            }

            // Forward sweep for X. The firstControlX array ends up holding the first control
            // point X of each segment. The factors values computed in this loop are reused
            // unchanged in the Y pass.
            firstControlX[0] = rhs[0] / diagonal;

            for (int i = 1; i < n; i++)
            {
                // Each factor is the reciprocal of the previous pivot, for example 1/2 at i=1, so
                // the next pivot becomes 4-0.5=3.5, or 3.5-0.5=3 when that row is the last.
                factors[i] = 1.0 / diagonal;
                diagonal = (i < n - 1) ? 4.0 : 3.5; // Slightly decrease diagonal for the last point
                diagonal -= factors[i];
                firstControlX[i] = (rhs[i] - firstControlX[i - 1]) / diagonal;
            }

            // Back substitution runs from the last row upward: each value subtracts its factor
            // times the already solved value below it.
            for (int i = 1; i < n; i++)
            {
                firstControlX[n - i - 1] -= factors[n - i] * firstControlX[n - i];
            }

            // diagonal is reset to 2 because the X pass left it at the last pivot; the Y forward
            // sweep then recomputes the same pivots.
            diagonal = 2.0;
            rhs[0] = points[0].Y + 2 * points[1].Y;
            rhs[n - 1] = (8 * points[n - 1].Y + points[n].Y) / 2.0;

            for (int i = 1; i < n - 1; i++)
            {
                rhs[i] = 4 * points[i].Y + 2 * points[i + 1].Y;
            }

            firstControlY[0] = rhs[0] / diagonal;

            for (int i = 1; i < n; i++)
            {
                diagonal = (i < n - 1) ? 4.0 : 3.5; // Slightly decrease diagonal for the last point
                diagonal -= factors[i];
                firstControlY[i] = (rhs[i] - firstControlY[i - 1]) / diagonal;
            }

            for (int i = 1; i < n; i++)
            {
                firstControlY[n - i - 1] -= factors[n - i] * firstControlY[n - i];
            }

            var controlPoints = new List<Point>();

            for (int i = 0; i < n; i++)
            {
                controlPoints.Add(new Point(firstControlX[i], firstControlY[i]));
                // For inner knots, the second control of segment i mirrors the next segment's
                // first control through the shared knot (2Pi+1 minus that control), which gives a
                // smooth join. The last segment's second control lies halfway between its end
                // point and its first control.
                if (i < n - 1)
                    controlPoints.Add(new Point(2 * points[i + 1].X - firstControlX[i + 1],
                        2 * points[i + 1].Y - firstControlY[i + 1]));
                else
                    controlPoints.Add(new Point((points[n].X + firstControlX[n - 1]) / 2.0,
                        (points[n].Y + firstControlY[n - 1]) / 2.0));
            }

            return controlPoints;
        }

        /// <summary>
        /// Adds 5 above the data maximum so the top of the curve stays below the canvas edge; a
        /// maximum of 30 becomes 35.
        /// </summary>
        private double FixMaxY(double maxY)
        {
            return maxY + 5;
        }

        /// <summary>
        /// Lowers the minimum by 5 only when it is above 5, so non-negative data never gets a
        /// negative bottom: 12 becomes 7, while 5 and 3 stay as they are.
        /// </summary>
        private double FixMinY(double minY)
        {
            return minY > 5 ? minY - 5 : minY;
        }

       

        /// <summary>
        /// Places 5 labels evenly between the adjusted minimum and maximum, using the same
        /// FixMinY/FixMaxY range as CalculatePoints, so the labels line up with the curve. A value
        /// maps to pixel canvasHeight - (v - min) * canvasHeight / range.
        /// </summary>
        private void AddYAxisLabels(Canvas canvas, double canvasHeight, double minDataValue, double maxDataValue)
        {
            int numLabels = 5; // Number of labels to display
            minDataValue = FixMinY(minDataValue);
            double maxDataValue2 = FixMaxY(maxDataValue);
            // For example, data 0..15 becomes 0..20, so the labels 0, 5, 10, 15 and 20 sit at y
            // 100, 75, 50, 25 and 0 on a 100-pixel canvas.
            double dataRange = maxDataValue2 - minDataValue;

            // This must equal paddingFactor in CalculatePoints; with 0, every padding term below
            // drops out.
            double paddingFactor = 0.0; // Adjust the padding factor as needed

            double adjustedDataRange = dataRange + dataRange * paddingFactor * 2.0;
            double adjustedMinDataValue = minDataValue - dataRange * paddingFactor;

            // Calculate the interval between each label
            double labelInterval = adjustedDataRange / (numLabels - 1);

            // Loop through each label
            for (int i = 0; i < numLabels; i++)
            {
                // Calculate the value for the label
                double labelValue = minDataValue + (i * labelInterval) - dataRange * paddingFactor;

                // Calculate the position of the label on the Y-axis
                double yPos = canvasHeight - ((labelValue - minDataValue + dataRange * paddingFactor) * (canvasHeight / adjustedDataRange));

                // Create a TextBlock for the label
                string displayStr;
                // Both branches use the whole-number format, so every label shows a rounded
                // integer.
                if (labelValue > 10)
                    displayStr = labelValue.ToString("0");
                else
                    displayStr = labelValue.ToString("0");

                // The transform places the text 30 pixels left of the canvas origin and 10 pixels
                // above the value's pixel row.
                TextBlock label = new TextBlock
                {
                    Text = displayStr, // Display the value on the Y-axis
                    RenderTransform = new TranslateTransform(-30, yPos - 10), // Shift the TextBlock horizontally and vertically
                    Foreground = new SolidColorBrush(Colors.White) // Set the font color to white
                };

                // Add the label to the canvas
                canvas.Children.Add(label);
            }
        }

        /// <summary>
        /// Draws five dashed gray horizontal lines at the same values and pixel rows as the five Y
        /// labels, spanning the canvas's current ActualWidth. DrawLine clears the canvas, so these
        /// lines survive only when they are added after it.
        /// </summary>
        private void AddGridLines(Canvas canvas, double canvasHeight, double minDataValue, double maxDataValue)
        {
            int numLabels = 5; // Number of grid lines to display 
            minDataValue = FixMinY(minDataValue);
            double maxDataValue2 = FixMaxY(maxDataValue);
            double dataRange = maxDataValue2 - minDataValue;

            // Calculate the interval between each grid line
            double gridInterval = dataRange / (numLabels - 1);

            // Loop through each grid line
            for (int i = 0; i < numLabels; i++)
            {
                // Calculate the position of the grid line on the Y-axis
                double gridValue = minDataValue + (i * gridInterval);
                // Line i lands at canvasHeight*(1 - i/4), which gives 100, 75, 50, 25 and 0 on a
                // 100-pixel canvas, whatever the data range.
                double lineY = canvasHeight - ((gridValue - minDataValue) * (canvasHeight / dataRange));

                // Create a Line for the grid line
                Line gridLine = new Line
                {
                    X1 = 0, // Start from the left
                    X2 = canvas.ActualWidth, // End at the right
                    Y1 = lineY,
                    Y2 = lineY,
                    Stroke = Brushes.Gray, // Set the color of the grid line
                    StrokeThickness = 1, // Set the thickness of the grid line
                    StrokeDashArray = new DoubleCollection { 4, 2 } // Set dashes for a dashed line
                };

                // Add the grid line to the canvas
                canvas.Children.Add(gridLine);
            }
        }

        /// <summary>
        /// Walks the child windows of the tray toolbar found by GetSystemTrayHandle. For each child
        /// whose Win32 class is ToolbarWindow32, it adds one newly created NotifyIcon; the window
        /// handle itself is not stored. Returns an empty list when the toolbar isn't found.
        /// </summary>
        private List<NotifyIcon> GetTrayIcons()
        {
            var trayIcons = new List<NotifyIcon>();
            IntPtr trayHandle = GetSystemTrayHandle();
            if (trayHandle != IntPtr.Zero)
            {
                EnumChildWindows(trayHandle, (hwnd, lParam) =>
                {
                    var className = new StringBuilder(256);
                    // The class-name buffer holds 256 characters, and GetClassName truncates
                    // longer names to fit.
                    GetClassName(hwnd, className, className.Capacity);
                    if (className.ToString() == "ToolbarWindow32")
                    {
                        var icon = new NotifyIcon();
                        trayIcons.Add(icon);
                    }
                    // Returning true lets the enumeration continue through every child.
                    return true;
                }, IntPtr.Zero);
            }
            return trayIcons;
        }

       /// <summary>
       /// Descends the Win32 window tree from Shell_TrayWnd to TrayNotifyWnd, then SysPager, then
       /// ToolbarWindow32, taking the first child of each class. A missing level at any step yields
       /// IntPtr.Zero.
       /// </summary>
       static IntPtr GetSystemTrayHandle()
        {
            IntPtr trayHandle = IntPtr.Zero;
            IntPtr taskbarHandle = FindWindow("Shell_TrayWnd", null);
            if (taskbarHandle != IntPtr.Zero)
            {
                trayHandle = FindWindowEx(taskbarHandle, IntPtr.Zero, "TrayNotifyWnd", null);
                if (trayHandle != IntPtr.Zero)
                {
                    trayHandle = FindWindowEx(trayHandle, IntPtr.Zero, "SysPager", null);
                    if (trayHandle != IntPtr.Zero)
                    {
                        trayHandle = FindWindowEx(trayHandle, IntPtr.Zero, "ToolbarWindow32", null);
                    }
                }
            }
            return trayHandle;
        }

        /// <summary>
        /// Hides and disposes each listed icon whose Text equals the tray icon text set in
        /// InitializeTrayIcon, returning true if any matched.
        /// </summary>
        bool Remove_TrayIcons()
        {
            bool status = false;
            List<NotifyIcon> nItemList = GetTrayIcons();
			foreach (NotifyIcon trayIcon in nItemList)
			{
				if (trayIcon.Text == "Next Level")
				{
					trayIcon.Visible = false;
					trayIcon.Dispose();
					status = true;
				}
			}
            return status;
        }

        private void ChartCanvas_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Fills the spec timeframe box with four entries and selects the last one.
        /// bInitializingComboBoxes stays raised meanwhile, so selection handlers that check it,
        /// such as Game_Selection_SelectionChanged, skip their refresh.
        /// </summary>
        private void LoadRegionsAndTimesComboBox()
        {
            Current_Region = "N. America";

            bInitializingComboBoxes = true;
            try
            {
                string[] timeframes = new string[] { "1 Hour", "1 Day", "1 Week", "1 Month" };
                // A second call would duplicate the entries, so a non-empty box aborts through an
                // exception that the catch only logs; the flag is still cleared afterwards.
                if (Timeframe_Selection_Specs.Items.Count > 0)
                    throw new Exception("Timeframe_Selection_Specs.Items.Count > 0");

                foreach (var timeframe in timeframes)
                {
                    var timeframeItem = new ComboBoxItem();
                    timeframeItem.Content = timeframe;
                    Timeframe_Selection_Specs.Items.Add(timeframeItem);
                }

                // Index 3 is "1 Month", the last of the four entries.
                Timeframe_Selection_Specs.SelectedIndex = 3;
            }
            catch (Exception)  
            {
                Logger.Log("Unable to load timeframes");
            }

            bInitializingComboBoxes = false;
        }

        private void Region_Selection_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Region_Selection_Specs_Loaded(object sender, RoutedEventArgs e)
        {
         
        }


        /// <summary>
        /// Keeps Game_Selection and Game_Selection_Specs in step: a change in either copies the
        /// selection to the other and records the game in Current_Game. If the copy raises this
        /// handler for the other box, the name already equals Current_Game, so it returns before
        /// Update_All and one user change refreshes once. While Current_Game is null, neither the
        /// name nor the other box changes, but Update_All still runs.
        /// </summary>
        private void Game_Selection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!bInitializingComboBoxes)
            {
                System.Windows.Controls.ComboBox cb = (System.Windows.Controls.ComboBox)sender;
                System.Windows.Controls.ComboBox cb2 = Game_Selection;
                // cb2 is the opposite box: Game_Selection_Specs when the sender is Game_Selection,
                // and Game_Selection otherwise.
                if (cb.Name == "Game_Selection")
                    cb2 = Game_Selection_Specs;

                if (cb.SelectedItem != null)
                {
                    if (Current_Game != null)
                    {
                        if (Current_Game == GetAppName(cb.SelectedItem?.ToString()))
                            return;
                        Current_Game = GetAppName(cb.SelectedItem?.ToString());
                        cb2.SelectedItem = cb.SelectedItem;
                    }
                }
            }

            if (!bInitializingComboBoxes)
                Update_All(false);

        }

        private void Region_Selection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }


        private void Update_Rank_Progress_Bar(double value)
        {
            string val_string;

            val_string = (value*100).ToString("0") + "%";
        }


        private void Update_System_Performance(AppInfoExtended appinfo, CompGameMetrics compgamemetrics, bool bClear = false)
        {
            Logger.Log("Updating System Performance");
        }
      

        /// <summary>
        /// The clicked button's Tag names the tab element, which FindName must resolve to a
        /// StackPanel or a Grid. Other tabs are collapsed, a navigation button is highlighted (the
        /// sender if it is one, otherwise the nav button with the same Tag), and then the tab is
        /// shown. A missing Tag or an unknown name does nothing.
        /// </summary>
        private void TabNav_Button_Click(object sender, RoutedEventArgs e)
        {
            var tabName = (sender as Button)?.Tag as string;
            if (tabName != null)
            {
                // While the AI tab is switched off with F3, the analysis tab cannot be opened at
                // all.
                if (!ShowAITab && tabName == "AnalysisTab")
                {
                    return;
                }

                if (this.FindName(tabName) is StackPanel selectedTab)
                {
                    HideAllOtherTabs(selectedTab);
                    if (navButtons.Contains((Button)sender))
                    {
                        ActivateButton((Button)sender);
                    }
                    else
                    {
                        Button navButton = MatchToNavButton(tabName);
                        if (navButton != null)
                        {
                            ActivateButton(navButton);
                        }
                    }

                    selectedTab.Visibility = Visibility.Visible;
                }
                else if (this.FindName(tabName) is Grid currentGrid)
                {
                    HideAllOtherTabs(currentGrid);
                    if (navButtons.Contains((Button)sender))
                    {
                        ActivateButton((Button)sender);
                    }
                    else
                    {
                        Button navButton = MatchToNavButton(tabName);
                        if (navButton != null)
                        {
                            ActivateButton(navButton);
                        }
                    }

                    // The analysis grid shows one of two inner views: the enable prompt while
                    // showAiEnableButton is set, or the data view otherwise. The other view keeps
                    // whatever visibility it already had.
                    if (tabName == "AnalysisTab")
                    {
                       
                        currentGrid.Visibility = Visibility.Visible;
                        if (showAiEnableButton)
                        {
                            TurnOnAIView.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            AnalysisDataView.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        currentGrid.Visibility = Visibility.Visible;
                    }
                }
            }
        }


        

        /// <summary>
        /// Shows or collapses the Grid named in the button's Tag and sets the button text to "-"
        /// when the section is open or "+" when it is closed. A Hidden section counts as not
        /// visible and becomes Visible.
        /// </summary>
        private void ToggleSection_Button_Click(object sender, RoutedEventArgs e)
        {
            var toggleButton = (Button)sender;
            var sectionName = toggleButton.Tag?.ToString();

            if (!string.IsNullOrEmpty(sectionName))
            {
                if (this.FindName(sectionName) is Grid section)
                {
                    section.Visibility = section.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
                    toggleButton.Content = section.Visibility == Visibility.Visible ? "-" : "+";
                }
            }
        }

        /// <summary>
        /// Collapses every entry in tabs except currentTab. It does not make currentTab visible;
        /// the caller does that after highlighting the button.
        /// </summary>
        private void HideAllOtherTabs(UIElement currentTab)
        {
            foreach (UIElement tab in tabs)
            {
                if (tab != currentTab)
                {
                    tab.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Gives activeButton a semi-transparent background, resets every other nav button to the
        /// window's Transparent resource brush, and calls UpdateTabInfo with the active button's
        /// Tag. A button that isn't in navButtons gets no highlight and no UpdateTabInfo call.
        /// </summary>
        private void ActivateButton(Button activeButton)
        {
            var activeBackgroundColor = new SolidColorBrush(Color.FromArgb(0x80, 0x00, 0xa5, 0xe2));
            foreach (var navbutton in navButtons)
            {
                if (navbutton != activeButton)
                {
                    navbutton.Background = (SolidColorBrush)Resources["Transparent"];
                }
                else
                {
                    navbutton.Background = activeBackgroundColor;
                    UpdateTabInfo(navbutton.Tag.ToString());
                }
            }
        }

        /// <summary>
        /// Returns the first nav button whose Tag equals tabName, or null. The static Equals
        /// compares the object Tag with the string by value.
        /// </summary>
        private Button MatchToNavButton(string tabName)
        {
            foreach (var button in navButtons)
            {
                if (Equals(button.Tag, tabName))
                {
                    return button;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the tray icon from the .ico file beside the executable. Double-clicking it
        /// restores the window, and the context menu's Close item ends the app. If the file is
        /// missing, the process exits at once with code 1, so the file must ship next to the
        /// executable.
        /// </summary>
        private void InitializeTrayIcon()
        {
            var icon_path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dorvirel.ico");
            if (File.Exists(icon_path))
            {
                trayIcon = new NotifyIcon()
                {
                    Text = "Next Level",
                    Visible = true,
                    Icon = new Icon(icon_path)
                };

                trayIcon.DoubleClick += TrayIcon_DoubleClick;

                contextMenu = new ContextMenu();
                var closeMenuItem = new MenuItem("Close");
                closeMenuItem.Click += CloseMenuItem_Click;
                contextMenu.MenuItems.Add(closeMenuItem);

                trayIcon.ContextMenu = contextMenu;
                // Visible goes back to false after setup, so the icon appears only when
                // MinimizeWindow hides the window to the tray.
                trayIcon.Visible = false;
            }
            else
            {
                Environment.Exit(1);
            }
        }


        private void TrayIcon_DoubleClick(object sender, EventArgs e)
        {
            MaximizeWindow();
        }

        private void RestoreWindow()
        {
            MaximizeWindow();
        }

        /// <summary>
        /// Any state other than Minimized, including Maximized, goes through MaximizeWindow, which
        /// shows and activates the window.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Minimized)
            {
                Logger.Log("Window_StateChanged: Minimized");
            }
            else
                MaximizeWindow();
        }

        /// <summary>
        /// The base handler runs first, then objPCLabsMain.OnStop is called and the tray icon is
        /// hidden and disposed so it doesn't stay in the tray after exit. Exceptions are logged and
        /// not rethrown.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            try
            {
                objPCLabsMain.OnStop();
                if (bTrayIcon && trayIcon != null)
                {
                    trayIcon.Visible = false;
                    trayIcon.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.Log("OnClosed exception: " + ex.Message);
            }
        }

        /// <summary>
        /// bClosing is set even when the close is cancelled. If MinimizeWindow hides the window,
        /// the close is cancelled and the app keeps running in the tray; otherwise the window
        /// closes and OnClosed runs.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            bClosing = true;
            Logger.Log("Closing");
            if(MinimizeWindow())
                e.Cancel = true;
		}

        private void CloseMenuItem_Click(object sender, EventArgs e)
        {
            CloseApplication();
        }

		/// <summary>
		/// Disposes the tray icon, tells the service the app is closing and exits, whether or not
		/// the service answered. This path reads trayIcon without the null check used elsewhere.
		/// </summary>
		private void CloseApplication()
        {
            Logger.Log("Closing Application");
            if (bTrayIcon)
            {
                trayIcon.Visible = false;
                trayIcon.Dispose();
                trayIcon = null;
            }
            string response = "";
            // Environment.Exit ends the process directly, so OnClosing's minimize path has no
            // chance to cancel this exit.
            ServiceInterface.GetDataFromService("appclosing", out response);
            Environment.Exit(0);

        }
        /// <summary>
        /// Accepts two JSON shapes: an array of objects, or an array of strings that each hold one
        /// JSON object. If the second shape fails partway, the items parsed so far are returned,
        /// and input matching neither shape gives an empty list.
        /// </summary>
        private List<PropAttributes> DeSerializeSystemData(string jsonResponse)
        {
            List<PropAttributes> systemData = new List<PropAttributes>();
            try
            {
                systemData = JsonConvert.DeserializeObject<List<PropAttributes>>(jsonResponse);
            }
            catch (Exception)
            {
                try
                {
                    List<string> systemData_Strs = JsonConvert.DeserializeObject<List<string>>(jsonResponse);
                    foreach (var row in systemData_Strs)
                    {
                        systemData.Add(JsonConvert.DeserializeObject<PropAttributes>(row));
                    }
                }
                catch (Exception)
                {
                    return systemData;
                }
          
            }
            return systemData;
        }

        /// <summary>
        /// Picks the metrics entry for the exact region and game, falling back to that region's
        /// "All Games" entry. Returns null if neither exists, if the stats can't be loaded, or if
        /// an exception occurs; for example, a game with no row of its own in a region gets that
        /// region's aggregate row.
        /// </summary>
        private CompGameMetrics GetCompGameMetrics(string game, string region)
        {
            CompGameMetrics result = null;
            try
            {
                List<CompGameMetrics> compstatsList;
                if(GetCompStats(out compstatsList))
                {
                    bool found = false;
                    for(int i = 0; i < compstatsList.Count; i++)
                    {
                        if (compstatsList[i].Region == region && compstatsList[i].GameName == game)
                        {
                            result = compstatsList[i];
                            found = true;
                            break;
                        }
                    }

                    if(!found)
                    {
                        for(int i = 0; i < compstatsList.Count; i++)
                        {
                            if (compstatsList[i].Region == region && compstatsList[i].GameName == "All Games")
                            {
                                result = compstatsList[i];
                                break;
                            }
                        }
                    }
                }
             
            }
            catch (Exception e) 
            {
                Logger.Log("GetCompGameMetrics exception: " + e.Message);
            }

            return result;
        }

        /// <summary>
        /// Returns the cached list once one has been loaded. Otherwise it asks the service for
        /// "cloudcompdata", treats a false result or the literal reply "failure" as an error, and
        /// caches a non-empty deserialized list. An empty or null list is not cached, so the next
        /// call asks the service again. Errors are logged and give false, and compstatsList may
        /// then be null or empty.
        /// </summary>
        private bool GetCompStats(out List<CompGameMetrics> compstatsList)
        {
            bool status = false;
            string response = "";
            compstatsList = null;
            try
            {
                if (currentcompstatsList != null)
                {
                    compstatsList = currentcompstatsList;
                    return true;
                }
                if(!ServiceInterface.GetDataFromService("cloudcompdata", out response))
                    throw new Exception("Unable to get compatitve data from service or cloud");

                if (response == "failure")
                    throw new Exception("Unable to get compatitve data from service or cloud");

                compstatsList = JsonConvert.DeserializeObject<List<CompGameMetrics>>(response);
                if (compstatsList != null && compstatsList.Count > 0)
                {
                    currentcompstatsList = compstatsList;
                    status = true;
                }
                else
                    throw new Exception("GetCompStats: Unable to deserialize data from service");

               
            }
            catch (Exception e)
            {
                Logger.Log("GetCompStatsList exception: " + e.Message);
            }

            return status;
        }

    }
}
