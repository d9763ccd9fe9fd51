/*
 * Builds the rows of the analysis page grids and drives the periodic overview refresh for the main
 * window. Each add method appends a RowDefinition to one grid and places a striped background, a
 * text and any action controls on that new last row. The Fix and Ignore handlers remove their own
 * row and shift later rows up, and the fix-all handlers run matching suggestion actions and
 * rebuild the page through setupAnalysisPage. InitializeOverviewTab starts a DispatcherTimer whose
 * tick refreshes app data and calls Update_All. Update_All keeps Current_Game, Current_Region and
 * the game combo box in step, guarded by bInsideUpdateAll.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Timer = System.Windows.Threading.DispatcherTimer;
using System.Windows.Forms;
using System.Management;
using System.Linq;
using Newtonsoft.Json;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Shapes;
using System.Windows.Documents;
using System.ServiceProcess;
using System.Diagnostics;
using ThreadState = System.Threading.ThreadState;
using System.Xml.Linq;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using OxyPlot.Wpf;

namespace Dorvirel
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Adds one suggestion row to AnalysisSuggestedActionsList. Every child made here is placed
        /// on RowDefinitions.Count - 1, read after the new row is added, so all of them land on
        /// that row. The action control and the Ignore button share column 1 and are separated by
        /// their margins.
        /// </summary>
        public void addSuggestedAction(Suggestion suggestion)
        {
            RowDefinition row = new RowDefinition();
            row.Height = GridLength.Auto;
            AnalysisSuggestedActionsList.RowDefinitions.Add(row);

            // Alternating stripe based on the row count after the add. The first row makes Count
            // 1, which is odd, so it gets alpha 20. The second makes Count 2 and gets alpha 10.
            // The fill is set once and is not recomputed when rows are later removed and
            // renumbered.
            Rectangle rectangle1 = new()
            {
                Height = 30,
                Fill = AnalysisSuggestedActionsList.RowDefinitions.Count % 2 == 0 ? new SolidColorBrush(System.Windows.Media.Color.FromArgb(10, 220, 220, 220)) : new SolidColorBrush(System.Windows.Media.Color.FromArgb(20, 220, 220, 220))
            };
            // The rectangle spans every column and is added before the other children of its row,
            // so the text and buttons added later draw on top of it.
            Grid.SetColumnSpan(rectangle1, AnalysisSuggestedActionsList.ColumnDefinitions.Count);
            Grid.SetRow(rectangle1, AnalysisSuggestedActionsList.RowDefinitions.Count - 1);
            AnalysisSuggestedActionsList.Children.Add(rectangle1);

            var Optimization =
                new TextBlock
                {
                    Text = suggestion.Optimization,
                    FontWeight = System.Windows.FontWeights.Bold,
                    Foreground = new SolidColorBrush(System.Windows.Media.Colors.White),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Margin = new Thickness(5,0,0,0)
                };
            AnalysisSuggestedActionsList.Children.Add(Optimization);
            Grid.SetRow(Optimization, AnalysisSuggestedActionsList.RowDefinitions.Count - 1);
            Grid.SetColumn(Optimization, 0);


            // Only Button actions get a Fix button. Any other action value, Link included, gets
            // the "Learn How" link in the else branch.
            if (suggestion.Action == ActionType.Button)
            {
                // The right margin of 75 keeps this button clear of the Ignore button in the same
                // column. Ignore is 60 wide with a right margin of 5, so it takes 65 from the
                // column's right edge, which leaves a gap of 10.
                var fixButton =
                    new System.Windows.Controls.Button
                    {
                        Content = "Fix",
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                        VerticalAlignment = System.Windows.VerticalAlignment.Center,
                        Height = 20,
                        Width = 60,
                        Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent),
                        BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(200, 0, 176, 251)),
                        FontSize = 12,
                        Foreground = new SolidColorBrush(System.Windows.Media.Colors.White),
                        Cursor = System.Windows.Input.Cursors.Hand,
                        Margin = new Thickness(0,0,75,0)
                    };

                // The row index is read from the clicked button when the click happens, not
                // captured at creation. Earlier removals may have shifted this row to a lower
                // index.
                fixButton.Click += (sender, e) =>
                {
                    System.Windows.Controls.Button clickedBtn = sender as System.Windows.Controls.Button;
                    int rowIndex = Grid.GetRow(clickedBtn);
                    // The matching children are copied with ToList before any removal, so removing
                    // them does not change the sequence being iterated.
                    var elementsInRow = AnalysisSuggestedActionsList.Children.Cast<UIElement>()
                                                                      .Where(el => Grid.GetRow(el) == rowIndex)
                                                                      .ToList();

                    foreach (var element in elementsInRow)
                    {
                        AnalysisSuggestedActionsList.Children.Remove(element);
                    }

                    // Drops the RowDefinition of the emptied row so the grid's row count keeps
                    // matching the remaining suggestions.
                    if (rowIndex >= 0 && rowIndex <= AnalysisSuggestedActionsList.RowDefinitions.Count)
                    {
                        AnalysisSuggestedActionsList.RowDefinitions.RemoveAt(rowIndex);
                    }

                    // Renumbers the later rows to close the gap. For example, with rows 0, 1 and
                    // 2, removing row 1 moves row 2's children to row 1, so row indices stay dense
                    // and match the RowDefinitions that remain.
                    foreach (UIElement child in AnalysisSuggestedActionsList.Children)
                    {
                        int currentRow = Grid.GetRow(child);
                        if (currentRow > rowIndex)
                        {
                            Grid.SetRow(child, currentRow - 1);
                        }
                    }
                    // When the last suggestion row is gone, the Fix All button is hidden and a
                    // placeholder text is shown. The placeholder has no row set, so it sits in the
                    // grid's single implicit row.
                    if (AnalysisSuggestedActionsList.RowDefinitions.Count == 0)
                    {
                        Fix_All_Suggestions.Visibility = System.Windows.Visibility.Hidden;

                        TextBlock t = new()
                        {
                            Name = "AnalysisSuggestedActionEmpty",
                            Foreground = new SolidColorBrush(System.Windows.Media.Colors.White),
                            FontSize = 13,
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                            VerticalAlignment = System.Windows.VerticalAlignment.Center,
                            Text = "There are no new suggestions"
                        };
                        AnalysisSuggestedActionsList.Children.Add(t);
                        // The name is registered in the window's name scope so the placeholder can
                        // be found by FindName; setupAnalysisPage unregisters it when it clears the lists.
                        RegisterName(t.Name, t);
                    }

                    // The row is already removed from the grid before the suggestion's action
                    // runs.
                    suggestion.ActionFunction();
                };
                AnalysisSuggestedActionsList.Children.Add(fixButton);
                Grid.SetRow(fixButton, AnalysisSuggestedActionsList.RowDefinitions.Count - 1);
                Grid.SetColumn(fixButton, 1);
            }
            else
            {
                TextBlock link = new()
                {
                    Text = "Learn How",
                    FontWeight = System.Windows.FontWeights.Bold,
                    Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(200, 0, 176, 251)),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 75, 0),
                    Cursor = System.Windows.Input.Cursors.Hand
                };
                // MouseDown fires for any mouse button. The link runs the action but leaves its
                // row in place.
                link.MouseDown += (sender, e) =>
                {
                    suggestion.ActionFunction();
                };
                AnalysisSuggestedActionsList.Children.Add(link);
                Grid.SetRow(link, AnalysisSuggestedActionsList.RowDefinitions.Count - 1);
                Grid.SetColumn(link, 1);
            }
            // Every row gets an Ignore button, whatever its action type.
            var ignoreButton =
                    new System.Windows.Controls.Button
                    {
                        Content = "Ignore",
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                        VerticalAlignment = System.Windows.VerticalAlignment.Center,
                        Height = 20,
                        Width = 60,
                        Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent),
                        BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(200, 0, 176, 251)),
                        FontSize = 12,
                        Foreground = new SolidColorBrush(System.Windows.Media.Colors.White),
                        Cursor = System.Windows.Input.Cursors.Hand,
                        Margin = new Thickness(0,0,5,0)
                    };
            // Repeats the Fix handler's removal, renumbering and empty-list steps but never calls
            // ActionFunction. Only the row in the grid goes away; the suggestion object itself is
            // unchanged.
            ignoreButton.Click += (sender, e) =>
            {
                //ignore the suggestion
                System.Windows.Controls.Button clickedBtn = sender as System.Windows.Controls.Button;
                int rowIndex = Grid.GetRow(clickedBtn);
                var elementsInRow = AnalysisSuggestedActionsList.Children.Cast<UIElement>()
                                                                  .Where(el => Grid.GetRow(el) == rowIndex)
                                                                  .ToList();

                foreach (var element in elementsInRow)
                {
                    AnalysisSuggestedActionsList.Children.Remove(element);
                }

                if (rowIndex >= 0 && rowIndex <= AnalysisSuggestedActionsList.RowDefinitions.Count)
                {
                    AnalysisSuggestedActionsList.RowDefinitions.RemoveAt(rowIndex);
                }

                foreach (UIElement child in AnalysisSuggestedActionsList.Children)
                {
                    int currentRow = Grid.GetRow(child);
                    if (currentRow > rowIndex)
                    {
                        Grid.SetRow(child, currentRow - 1);
                    }
                }
                if (AnalysisSuggestedActionsList.RowDefinitions.Count == 0)
                {
                    Fix_All_Suggestions.Visibility = System.Windows.Visibility.Hidden;

                    TextBlock t = new()
                    {
                        Name = "AnalysisSuggestedActionEmpty",
                        Foreground = new SolidColorBrush(System.Windows.Media.Colors.White),
                        FontSize = 13,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalAlignment = System.Windows.VerticalAlignment.Center,
                        Text = "There are no new suggestions"
                    };
                    AnalysisSuggestedActionsList.Children.Add(t);
                    RegisterName(t.Name, t);
                }
            };
            AnalysisSuggestedActionsList.Children.Add(ignoreButton);
            Grid.SetRow(ignoreButton, AnalysisSuggestedActionsList.RowDefinitions.Count - 1);
            Grid.SetColumn(ignoreButton, 1);
        }
        /// <summary>
        /// Writes the value straight to the CurrentOptimizationPercent control, with no scaling or
        /// checks here.
        /// </summary>
        public void setOptimizationPercent(int value)
        {
            CurrentOptimizationPercent.Value = value;
        }
        
        /// <summary>
        /// Adds one row to AnalysisPopularSettingsList with the same striped layout. Unlike
        /// suggested actions, the control in column 1 is centred, there is no Ignore button, and
        /// clicking does not remove the row. Only Button and Link actions get a control, so any
        /// other value leaves column 1 empty.
        /// </summary>
        public void addPopularGameSettings(Suggestion suggestion)
        {
            RowDefinition row = new RowDefinition();
            row.Height = GridLength.Auto;
            AnalysisPopularSettingsList.RowDefinitions.Add(row);

            // Same parity rule as the other lists: an odd row count after the add gives alpha 20,
            // an even one gives alpha 10.
            Rectangle rectangle1 = new()
            {
                Height = 30,
                Fill = AnalysisPopularSettingsList.RowDefinitions.Count % 2 == 0 ? new SolidColorBrush(System.Windows.Media.Color.FromArgb(10, 220, 220, 220)) : new SolidColorBrush(System.Windows.Media.Color.FromArgb(20, 220, 220, 220))
            };
            Grid.SetColumnSpan(rectangle1, AnalysisPopularSettingsList.ColumnDefinitions.Count);
            Grid.SetRow(rectangle1, AnalysisPopularSettingsList.RowDefinitions.Count - 1);
            AnalysisPopularSettingsList.Children.Add(rectangle1);

            var Optimization =
                new TextBlock
                {
                    Text = suggestion.Optimization,
                    FontWeight = System.Windows.FontWeights.Bold,
                    Foreground = new SolidColorBrush(System.Windows.Media.Colors.White),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Margin = new Thickness(1, 0, 0, 0)
                };
            AnalysisPopularSettingsList.Children.Add(Optimization);
            Grid.SetRow(Optimization, AnalysisPopularSettingsList.RowDefinitions.Count - 1);
            Grid.SetColumn(Optimization, 0);

            if (suggestion.Action == ActionType.Button)
            {
                System.Windows.Controls.Button fixButton =
                    new()
                    {
                        Content = "FIX",
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalAlignment = System.Windows.VerticalAlignment.Center,
                        Height = 20,
                        Width = 60,
                        Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent),
                        BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(200, 0, 176, 251)),
                        FontSize = 12,
                        Foreground = new SolidColorBrush(System.Windows.Media.Colors.White),
                        Cursor = System.Windows.Input.Cursors.Hand
                    };
                // Runs the action and leaves the row as it is.
                fixButton.Click += (sender, e) =>
                {
                    suggestion.ActionFunction();
                };
                AnalysisPopularSettingsList.Children.Add(fixButton);
                Grid.SetRow(fixButton, AnalysisPopularSettingsList.RowDefinitions.Count - 1);
                Grid.SetColumn(fixButton, 1);
            }
            else if (suggestion.Action == ActionType.Link)
            {
                // Link actions show a "Learn How" text whose MouseDown, for any mouse button, runs
                // the suggestion's action.
                TextBlock link = new()
                {
                    Text = "Learn How",
                    FontWeight = System.Windows.FontWeights.Bold,
                    Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(200, 0, 176, 251)),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Cursor = System.Windows.Input.Cursors.Hand
                };
                link.MouseDown += (sender, e) =>
                {
                    suggestion.ActionFunction();
                };
                AnalysisPopularSettingsList.Children.Add(link);
                Grid.SetRow(link, AnalysisPopularSettingsList.RowDefinitions.Count - 1);
                Grid.SetColumn(link, 1);
            }
            else if (suggestion.Action == ActionType.Link)
            {
                TextBlock link = new()
                {
                    Text = "Go Here",
                    FontWeight = System.Windows.FontWeights.Bold,
                    Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(200, 0, 176, 251)),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Cursor = System.Windows.Input.Cursors.Hand
                };
                link.MouseDown += (sender, e) =>
                {
                    suggestion.ActionFunction();
                };
                AnalysisPopularSettingsList.Children.Add(link);
                Grid.SetRow(link, AnalysisPopularSettingsList.RowDefinitions.Count - 1);
                Grid.SetColumn(link, 1);
            }
        }
        /// <summary>
        /// Builds the bar chart from three fixed values and three fixed labels, given in matching
        /// order, and hands the view model's plot model to the BarChart control.
        /// </summary>
        public void initializeBarChart()
        {
            List<double> Values = new() { 5, 20, 10};
            List<string> Labels = new() { "#3", "#2", "#1" };
            var ViewModel = new BarChartViewModel(Labels, Values);
            BarChart.Model = ViewModel.MyModel;
        }
        /// <summary>
        /// Adds a text-only row to AnalysisUpgradesList. The suggestion's Action and ActionFunction
        /// are not used, so these rows have no click behaviour.
        /// </summary>
        public void addPossibleUpgrades(Suggestion suggestion)
        {
            RowDefinition row = new RowDefinition();
            row.Height = GridLength.Auto;
            AnalysisUpgradesList.RowDefinitions.Add(row);

            // Same alternating fill rule as the other lists, based on AnalysisUpgradesList's row
            // count after the add.
            Rectangle rectangle4 = new()
            {
                Height = 30,
                Fill = AnalysisUpgradesList.RowDefinitions.Count % 2 == 0 ? new SolidColorBrush(System.Windows.Media.Color.FromArgb(10, 220, 220, 220)) : new SolidColorBrush(System.Windows.Media.Color.FromArgb(20, 220, 220, 220))
            };
            Grid.SetColumnSpan(rectangle4, AnalysisUpgradesList.ColumnDefinitions.Count);
            Grid.SetRow(rectangle4, AnalysisUpgradesList.RowDefinitions.Count - 1);
            AnalysisUpgradesList.Children.Add(rectangle4);

            var UpgradeSuggestion =
                new TextBlock
                {
                    Text = suggestion.Optimization,
                    FontWeight = System.Windows.FontWeights.Bold,
                    Foreground = new SolidColorBrush(System.Windows.Media.Colors.White),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Margin = new Thickness(5, 0, 0, 0)
                };
            AnalysisUpgradesList.Children.Add(UpgradeSuggestion);
            Grid.SetRow(UpgradeSuggestion, AnalysisUpgradesList.RowDefinitions.Count - 1);
            Grid.SetColumn(UpgradeSuggestion, 0);
        }
        /// <summary>
        /// Adds a text-only row to AnalysisGamesList, taking a plain string rather than a
        /// Suggestion.
        /// </summary>
        public void addSuggestedGames(string text)
        {
            RowDefinition row = new RowDefinition();
            row.Height = GridLength.Auto;
            AnalysisGamesList.RowDefinitions.Add(row);

            // Same alternating fill rule, here based on AnalysisGamesList's row count after the
            // add.
            Rectangle rectangle5 = new()
            {
                Height = 30,
                Fill = AnalysisGamesList.RowDefinitions.Count % 2 == 0 ? new SolidColorBrush(System.Windows.Media.Color.FromArgb(10, 220, 220, 220)) : new SolidColorBrush(System.Windows.Media.Color.FromArgb(20, 220, 220, 220))
            };
            Grid.SetColumnSpan(rectangle5, AnalysisGamesList.ColumnDefinitions.Count);
            Grid.SetRow(rectangle5, AnalysisGamesList.RowDefinitions.Count - 1);
            AnalysisGamesList.Children.Add(rectangle5);

            var GameSuggestion =
                new TextBlock
                {
                    Text = text,
                    FontWeight = System.Windows.FontWeights.Bold,
                    Foreground = new SolidColorBrush(System.Windows.Media.Colors.White),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Margin = new Thickness(5, 0, 0, 0)
                };
            AnalysisGamesList.Children.Add(GameSuggestion);
            Grid.SetRow(GameSuggestion, AnalysisGamesList.RowDefinitions.Count - 1);
            Grid.SetColumn(GameSuggestion, 0);
        }

        /// <summary>
        /// Both methods write a fixed line to the console and do nothing else.
        /// </summary>
        private void someFunction() { Console.WriteLine("In someFunction()"); }
        private void someFunction2() { Console.WriteLine("In someFunction2()"); }
        /// <summary>
        /// Runs only suggestions that are not enabled, are of the Action type and have a
        /// Button action. The analysis page is then rebuilt so the list matches the new state.
        /// </summary>
        private void Fix_All_Suggestions_Click(object sender, RoutedEventArgs e)
        {
            // Walks the suggestions collection rather than the grid. A suggestion whose row was
            // removed with Ignore still runs if it matches the filter. If an action throws, the
            // loop stops and setupAnalysisPage is not reached.
            foreach (Suggestion suggestion in suggestions)
            {
                if (!suggestion.Enabled && suggestion.Type == OptimizationType.Action && suggestion.Action == ActionType.Button)
                    suggestion.ActionFunction();
            }
            setupAnalysisPage();
        }

        /// <summary>
        /// Setting-type counterpart of Fix_All_Suggestions_Click, with the same Enabled and Button
        /// filter followed by a rebuild of the page.
        /// </summary>
        private void Fix_All_Popular_Settings_Click(object sender, RoutedEventArgs e)
        {
            foreach (Suggestion suggestion in suggestions)
            {
                if (!suggestion.Enabled && suggestion.Type == OptimizationType.Setting && suggestion.Action == ActionType.Button)
                    suggestion.ActionFunction();
            }
            setupAnalysisPage();
        }
        private void LearnMoreButton_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Creates and starts a DispatcherTimer that ticks every OverviewSampleRate seconds. For
        /// example, a rate of 5 gives a tick every five seconds, and the first tick comes after one
        /// full interval. Because it is a DispatcherTimer, the tick handler runs on the UI thread
        /// and can update controls directly.
        /// </summary>
        public bool InitializeOverviewTab()
        {
            bool bSuccess = false;

            // Create new timer for refresh
            Overviewtimer = new Timer();
            Overviewtimer.Interval = TimeSpan.FromSeconds(OverviewSampleRate);
            Overviewtimer.Tick += OverviewTimer_Tick;

            Overviewtimer.Start();

            return bSuccess;
        }
        /// <summary>
        /// Per-tick refresh that restores the window when asked, reloads app data and updates every
        /// view.
        /// </summary>
        private void OverviewTimer_Tick(object sender, EventArgs e)
        {
            Logger.Log("OverviewTimer_Tick: " + bIgnoreTimer);
            try
            {
                // Work is skipped while bIgnoreTimer is set or the tray icon is visible. A pending
                // bRestore is only handled inside this branch, so restoring waits until both
                // conditions clear.
                if (!bIgnoreTimer && !trayIcon.Visible)
                {
                    if (bRestore)
                    {
                        bRestore = false;
                        Show(); WindowState = WindowState.Normal; Activate();
                    }
                    // App data is refreshed before Update_All so the update reads current values.
                    // The result is only logged; Update_All runs even when it is false.
                    bool Result = RefreshAppData();
                    Logger.Log(" OverviewTimer_Tick: RefreshAppData result = " + Result);
                    Update_All();
                }
                else
                {
                    Logger.Log("OverviewTimer_Tick: Ignoring timer :" + bIgnoreTimer + " TrayIcon.Visible = " + trayIcon.Visible);
                }

            }
            catch (Exception ex)
            {
                // The exception is caught and logged, so the tick handler does not throw into the
                // dispatcher and the timer keeps running.
                Logger.Log(" MainWindow OnTimedEvent exception: " + ex.Message);
            }

            Logger.Log("OverviewTimer_Tick: End");
        }

        /// <summary>
        /// Reconciles Current_Game with the detected active game, the combo box selection or the
        /// last session, then reloads the specs and the game report.
        /// </summary>
        private void Update_All(bool bIntitialize = false)
        {

            // Re-entry guard. A call made while another is in progress returns at once and is not
            // queued. Every exception in the body is caught, so the flag is always cleared at the
            // end.
            if (bInsideUpdateAll) return;
            bInsideUpdateAll = true;

            try
            {

                Logger.Log("Updating All: " + Current_Game);

                UpdateRecommendations();

                // An empty result means no active game was detected, and Current_Game is left as
                // it is. A non-empty result that differs from Current_Game switches to it.
                string sActiveGame = CreateConsolidatedList(2160);
                if ((sActiveGame.Length > 0) && (sActiveGame != Current_Game))
                {
                    Logger.Log("Update all: Current game:" + Current_Game + " Active Game:" + sActiveGame);
                    Current_Game = sActiveGame;
                    LoadComboBox(false); // lists the new game and selects it by its shown name
                }

                // This check runs after the active-game step. LoadComboBox has already selected
                // the newly active game, so the selected item maps back to that game instead of
                // reverting Current_Game to an older selection.
                if (Game_Selection.SelectedItem != null)
                {

                    // GetAppName turns the text shown in the combo box back into the app name kept
                    // in Current_Game.
                    string sSelectedGame = GetAppName(Game_Selection.SelectedItem?.ToString());


                    if (sSelectedGame != Current_Game)
                    {
                        Logger.Log("Update all: Current game:" + Current_Game + " Selected Value:" + sSelectedGame);
                        Current_Game = sSelectedGame;
                    }

                    // The combo box is reloaded on every pass with a selection, even when the game
                    // did not change.
                    LoadComboBox(false);
                    LoadSystemSpecs(Current_Game, Current_Region);
                    PostGameReport(Current_Game);
                    
                }
                else
                {
                    // With no selection, the last session's game is used. Current_Game takes its
                    // Name while the combo box selects its FriendlyName. Without a last session,
                    // "All Games" serves as both the name and the shown item.
                    LoadComboBox(false);

                    AppInfo LastSession = GetLastSession("All Games");
                    if (LastSession != null)
                    {
                        Current_Game = LastSession.Name;
                        Game_Selection.SelectedItem = LastSession.FriendlyName;
                    }
                    else
                    {
                        Current_Game = "All Games";
                        Game_Selection.SelectedItem = Current_Game;
                    }
                    // The region is reset only in this branch. When a game is selected,
                    // Current_Region keeps its earlier value.
                    Current_Region = "N. America";
                    
                    LoadSystemSpecs(Current_Game, Current_Region);
                    PostGameReport(Current_Game);
                }

                Logger.Log("Updated All");

            }
            catch (Exception ex)
            {
                Logger.Log("Update_All exception: " + ex.Message);
            }

            bInsideUpdateAll = false;
        }

        /// <summary>
        /// Stops the overview timer if one was created and returns true in every case. The timer
        /// object is kept, so Overviewtimer stays non-null after this call.
        /// </summary>
        private bool DeleteOverviewTab()
        {
            bool bSuccess = false;
            if (Overviewtimer != null)
                Overviewtimer.Stop();
            bSuccess = true;

            return bSuccess;
        }

        /// <summary>
        /// Builds the system performance overview from a fixed JSON text held in a verbatim string,
        /// where doubled quotes stand for one quote. It holds two views. The first has FPS, CPU and
        /// Latency entries and the second has CPU and Latency. Each entry has gauge data with a
        /// low-to-high range, a current value and two averages, a table of three values and a graph
        /// of ten samples.
        /// </summary>
        private void getSystemPerformanceOverviewData()
        {
            string JSON = @"
            {
                ""Views"": [
                    [
                        {
                            ""GaugeData"": {
                                ""Label"": ""FPS"",
                                ""Unit"": ""FPS"",
                                ""LowVal"": 0,
                                ""HighVal"": 200,
                                ""Val"": 128,
                                ""MyAvg"": 100,
                                ""CompAvg"": 90
                            },
                            ""Table"": {
                                ""LastSession"": 120,
                                ""MyAvg"": 121,
                                ""CompAvg"": 90
                            },
                            ""Graph"": [
                                90, 100, 121, 95, 115, 90, 100, 121, 95, 115
                            ]
                        },
                        {
                            ""GaugeData"": {
                                ""Label"": ""CPU"",
                                ""Unit"": ""%"",
                                ""LowVal"": 0,
                                ""HighVal"": 100,
                                ""Val"": 65,
                                ""MyAvg"": 45,
                                ""CompAvg"": 75
                            },
                            ""Table"": {
                                ""LastSession"": 80,
                                ""MyAvg"": 45,
                                ""CompAvg"": 75
                            },
                            ""Graph"": [
                                75, 30, 20, 90, 80, 33, 30, 99, 75, 44
                            ]
                        },
                        {
                            ""GaugeData"": {
                                ""Label"": ""Latency"",
                                ""Unit"": ""ms"",
                                ""LowVal"": 0,
                                ""HighVal"": 100,
                                ""Val"": 10,
                                ""MyAvg"": 5,
                                ""CompAvg"": 30
                            },
                            ""Table"": {
                                ""LastSession"": 3,
                                ""MyAvg"": 5,
                                ""CompAvg"": 30
                            },
                            ""Graph"": [
                                3, 30, 20, 9, 3, 3, 30, 20, 9, 3
                            ]
                        }
                    ],
                     [
                        {
                            ""GaugeData"": {
                                ""Label"": ""CPU"",
                                ""Unit"": ""%"",
                                ""LowVal"": 0,
                                ""HighVal"": 100,
                                ""Val"": 65,
                                ""MyAvg"": 45,
                                ""CompAvg"": 75
                            },
                            ""Table"": {
                                ""LastSession"": 80,
                                ""MyAvg"": 45,
                                ""CompAvg"": 75
                            },
                            ""Graph"": [
                                75, 30, 20, 90, 80, 33, 30, 99, 75, 44
                            ]
                        },
                        {
                            ""GaugeData"": {
                                ""Label"": ""Latency"",
                                ""Unit"": ""ms"",
                                ""LowVal"": 0,
                                ""HighVal"": 100,
                                ""Val"": 10,
                                ""MyAvg"": 5,
                                ""CompAvg"": 30
                            },
                            ""Table"": {
                                ""LastSession"": 3,
                                ""MyAvg"": 5,
                                ""CompAvg"": 30
                            },
                            ""Graph"": [
                                3, 30, 20, 9, 3, 3, 30, 20, 9, 3
                            ]
                        }
                    ],
                ]
            }";

            // Json.NET maps the JSON properties onto the OverviewPageData members by name, and the
            // result is passed to buildSystemPerformanceOverview to build the page.
            OverviewPageData OverviewPageData = JsonConvert.DeserializeObject<OverviewPageData>(JSON);
            buildSystemPerformanceOverview(OverviewPageData);
        }
    }
}
