/*
 * Fills the apps tab and drives the AI analysis screen. The summary table, voice list and support
 * list are filled from usage data by writing into TextBlocks found by name, and the game combo box
 * maps friendly names back to app names through Current_Game. Clicking the AI button starts a
 * chain of async steps, each started by the one before after a fixed delay: the button glows and
 * switches image, then fades, then the brain animation and pulsing dots appear, then the scanning
 * text runs for 13.5 seconds, and finally the analysis view is shown. setupAnalysisPage rebuilds
 * the suggestion grids from a fresh optimization scan, which it also stores in suggestions.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Controls;
using OxyPlot.Series;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Input;


namespace Dorvirel
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Writes up to six summary rows, ATName1..6 and the matching columns, from
        /// GetAppSummaryList, and blanks the rows with no data. It then fills three voice slots and
        /// five support slots from appinfolist. Any exception, including a null appinfolist
        /// reaching the foreach loops, is logged and gives false, and rows already written stay as
        /// they are.
        /// </summary>
        private bool UpDateGameSummaryTable(List<AppInfoExtended> appinfolist)
        {
            bool bRet = false;

            try
            {
                List<AppSummary> appList = GetAppSummaryList();
                if (appList != null)
                {
                    // The TextBlock names are 1-based while the list is 0-based, so row i reads
                    // appList[i - 1].
                    for (int i = 1; i < 7; i++)
                    {
                        if (i <= appList.Count)
                        {
                            TextBlock tb = (TextBlock)FindName("ATName" + i.ToString());
                            tb.Text = appList[i - 1].FriendlyName;
                            tb = (TextBlock)FindName("ATToday" + i.ToString());
                            tb.Text = DurationToString(appList[i - 1].DurationToday);
                            tb = (TextBlock)FindName("AT30Day" + i.ToString());
                            tb.Text = DurationToString(appList[i - 1].Duration30Day);
                            tb = (TextBlock)FindName("ATSessions" + i.ToString());
                            tb.Text = appList[i - 1].Sessions.ToString();
                            tb = (TextBlock)FindName("ATCompAvg" + i.ToString());
                            CompGameMetrics cm = GetCompStats(appList[i - 1].Name, Current_Region);
                            // With no competition stats for this app in Current_Region, the
                            // average column keeps whatever text it already had.
                            if (cm != null) tb.Text = DurationToString(cm.GameTime);
                        }
                        else
                        {
                            TextBlock tb = (TextBlock)FindName("ATName" + i.ToString());
                            // Empty rows get three spaces, where the voice and support slots below
                            // get an empty string.
                            tb.Text = "   ";
                            tb = (TextBlock)FindName("ATToday" + i.ToString());
                            tb.Text = "   ";
                            tb = (TextBlock)FindName("AT30Day" + i.ToString());
                            tb.Text = "   ";
                            tb = (TextBlock)FindName("ATSessions" + i.ToString());
                            tb.Text = "   ";
                            tb = (TextBlock)FindName("ATCompAvg" + i.ToString());
                            tb.Text = "   ";

                        }
                    }
                }
                List<AppUsage> audioapps = GetAudioApps(appinfolist);
                if (audioapps != null)
                {
                    for (int i = 1; i < 4; i++)
                    {
                        TextBlock tb = (TextBlock)FindName("ATVoice" + i.ToString());
                        if (i <= audioapps.Count) tb.Text = audioapps[i - 1].Name;
                        else tb.Text = "";
                    }
                }
                List<AppUsage> supportapps = GetSupportApps(appinfolist);
                if (supportapps != null)
                {
                    for (int i = 1; i < 6; i++)
                    {
                        TextBlock tb = (TextBlock)FindName("ATSupport" + i.ToString());
                        if (i <= supportapps.Count) tb.Text = supportapps[i - 1].Name;
                        else tb.Text = "";
                    }
                }
                bRet = true;
            }
            catch (Exception exp)
            {
                Logger.Log("UpdateGameSummaryTable exception: " + exp.Message);
            }
            return bRet;
        }

        private bool DeleteAppsTab()
        {
            return true;
        }

        /// <summary>
        /// Merges audio entries by Name, adding up AudioActiveCount, and gives each app its share
        /// of the total audio time, largest share first. For example, A 30, B 10 and A 20 give A 50
        /// and B 10 with a total of 60, so A gets 0.833 and B 0.167, and both get totalduration 60.
        /// Entries that are not audio apps are skipped, so a list without any gives an empty
        /// result.
        /// </summary>
        public List<AppUsage> GetAudioApps(List<AppInfoExtended> appinfolist)
        {
            List<AppUsage> appaudio = new List<AppUsage>();
            int seconds = 0;

            foreach (AppInfoExtended app in appinfolist)
            {
                if (app.bAudioApp)
                {
                    int i;
                    i = appaudio.FindIndex(x => x.Name == app.Name);
                    if (i == -1)
                    {
                        AppUsage appusage = new AppUsage();
                        appusage.Name = app.Name;
                        appusage.duration = app.AudioActiveCount;
                        appaudio.Add(appusage);
                        seconds += app.AudioActiveCount;
                    }
                    else
                    {
                        appaudio[i].duration += app.AudioActiveCount;
                        seconds += app.AudioActiveCount;
                    }
                    //calc percentages
                    foreach (AppUsage au in appaudio)
                    {
                        // The zero check keeps entries whose counts are all zero at a share of 0.
                        if (seconds > 0) au.percentduration = (float)au.duration / (float)seconds;
                        else au.percentduration = 0;
                        au.totalduration = seconds;
                    }
                }

            }
            appaudio = appaudio.OrderByDescending(x => x.percentduration).ToList();
            return appaudio;

        }

        /// <summary>
        /// Merges game support entries by Name, adding up Duration, and divides each total by the
        /// seconds between the earliest start time and now. For example, an app started 600 seconds
        /// ago with Duration 60 gets 0.1, and one with 120 gets 0.2. The result is sorted by that
        /// share, largest first.
        /// </summary>
        public List<AppUsage> GetSupportApps(List<AppInfoExtended> appinfolist)
        {
            List<AppUsage> appfocus = new List<AppUsage>();
            DateTime minstarttime = DateTime.Now;

            foreach (AppInfoExtended app in appinfolist)
            {

                if (app.bGameSupportApp)
                {
                    int i;
                    i = appfocus.FindIndex(x => x.Name == app.Name);
                    if (i == -1)
                    {
                        AppUsage appusage = new AppUsage();
                        // Only the first entry seen for each name can move minstarttime back;
                        // start times of later duplicates are not compared.
                        if (app.Starttime < minstarttime) minstarttime = app.Starttime;
                        appusage.Name = app.Name;
                        appusage.duration = app.Duration;
                        appfocus.Add(appusage);
                    }
                    else
                    {
                        appfocus[i].duration += app.Duration;
                    }
                    //calc percentages
                    foreach (AppUsage au in appfocus)
                    {
                        // Now is read again for each app in each pass, so the divisor grows
                        // slightly as the loop runs.
                        int seconds = (int)Math.Round((DateTime.Now - minstarttime).TotalSeconds);
                        au.percentduration = ((float)au.duration / (float)seconds);
                    }
                }

            }
            appfocus = appfocus.OrderByDescending(x => x.percentduration).ToList();
            return appfocus;

        }


        /// <summary>
        /// Rebuilds the game combo box from entries flagged as games. Each item shows FriendlyName,
        /// and the item whose Name equals selectedgame is marked selected. Errors are logged and
        /// give false.
        /// </summary>
        public bool LoadAppsGameListbox(List<AppInfoExtended> consolidatedlist, string selectedgame)
        {
            bool bRet = false;
            try
            {
                Game_Selection_Settings.Items.Clear();

                foreach (var app in consolidatedlist)
                {

                    if (app.bIsGame)
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        item.Content = app.FriendlyName;
                        if (app.Name == selectedgame) item.IsSelected = true;
                        Game_Selection_Settings.Items.Add(item);
                    }
                }
                bRet = true;
            }
            catch (Exception exp)
            {
                Logger.Log("LoadGameAppsListbox :" + exp.Message);
            }
            return bRet;
        }

        /// <summary>
        /// Turns a combo box choice into Current_Game. The text shown is a friendly name, so
        /// GetAppName maps it back to the app name. Nothing happens while Current_Game is null,
        /// when the selection is empty (as after Items.Clear), or when the same game is picked
        /// again.
        /// </summary>
        private void Game_Selection_SettingsChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            string previousGame = Current_Game;

            if (Game_Selection_Settings.SelectedItem != null)
            {
                if (Current_Game != null)
                {
                    ComboBoxItem item = Game_Selection_Settings.SelectedItem as ComboBoxItem;
                    string newgame = GetAppName(item.Content.ToString());

                    if (Current_Game == newgame) return;
                    Current_Game = newgame;

                    // When loading the game's info fails, Current_Game goes back to its old value,
                    // so it stays on a game that loaded.
                    if (AppsTabLoadGameInfo(ConsolidatedList, Current_Game) == false)
                    {
                        Current_Game = previousGame;
                    }
                }
            }
        }

        /// <summary>
        /// First step of the analysis sequence. The glow turns green over 0.3 s and the icon
        /// switches at 0.1 s, and after a one second pause FadeOutUI carries on.
        /// </summary>
        private async void AiStartButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            showAiEnableButton = false;
            AnimateDropShadowColor(AiButtonDropShadow, Color.FromArgb(255, 45, 216, 119), TimeSpan.FromSeconds(0.3));
            AnimateImageSource("Assets/power-green.png", TimeSpan.FromSeconds(0.1));

            await Task.Delay(1000);
            FadeOutUI(TimeSpan.FromSeconds(0.3));
        }

        private void AnimateDropShadowColor(DropShadowEffect dropShadow, Color targetColor, TimeSpan duration)
        {
            // Only a target colour is given, so the animation starts from the shadow's current
            // colour.
            ColorAnimation colorAnimation = new ColorAnimation(targetColor, duration);
            dropShadow.BeginAnimation(DropShadowEffect.ColorProperty, colorAnimation);
        }


        private void AnimateImageSource(string imagePath, TimeSpan duration)
        {
            // The pack URI loads imagePath as a resource of the application, relative to its root.
            BitmapImage newImageSource = new BitmapImage(new Uri("pack://application:,,,/" + imagePath, UriKind.Absolute));

            ObjectAnimationUsingKeyFrames imageSwitchAnimation = new ObjectAnimationUsingKeyFrames();
            imageSwitchAnimation.Duration = duration;

            // A discrete key frame at the end of the duration keeps the old image until that
            // moment and then swaps it at once, with no blend.
            DiscreteObjectKeyFrame keyFrame = new DiscreteObjectKeyFrame(newImageSource, KeyTime.FromTimeSpan(duration));
            imageSwitchAnimation.KeyFrames.Add(keyFrame);

            AiButtonImage.BeginAnimation(Image.SourceProperty, imageSwitchAnimation);
        }

        /// <summary>
        /// Fades the AI button, removes it from layout, then starts the analysis animation.
        /// </summary>
        private async void FadeOutUI(TimeSpan duration)
        {
            // Fade out Button
            DoubleAnimation fadeOutAnimation = new DoubleAnimation
            {
                From = 1.0, // Start opacity
                To = 0.0,   // End opacity

                Duration = duration
            };

            AiButton.BeginAnimation(Button.OpacityProperty, fadeOutAnimation);

            // Wait for the fade-out animation to complete
            await Task.Delay(TimeSpan.FromSeconds(0.4));
            AiButton.Visibility = Visibility.Collapsed;

            // Setup the next UI components
            PrepareNextUIComponents();
        }

        /// <summary>
        /// Shows the brain animation and starts the scanning text. StartTextScrolling is async void
        /// and is not awaited, so it runs alongside the dots added here.
        /// </summary>
        private void PrepareNextUIComponents()
        {
            AiBrainAnimation.Visibility = Visibility.Visible;
            StartTextScrolling();

            (string colorHex, double width, double height, Thickness margin)[] ellipseData =
            {
                ("#FF00B0FB", 13, 13, new Thickness(294, 157, 0, 0)),
                ("#FF00B0FB", 13, 13, new Thickness(329, 164, 0, 0)),
                ("#FF00B0FB", 13, 13, new Thickness(351, 201, 0, 0)),
                ("#FF00B0FB", 13, 13, new Thickness(356, 252, 0, 0)),
                ("#FF00B0FB", 13, 13, new Thickness(294, 242, 0, 0)),
                ("#FF00B0FB", 13, 13, new Thickness(324, 276, 0, 0)),
                ("#FF00B0FB", 13, 13, new Thickness(317, 309, 0, 0)),
                ("#FF00B0FB", 13, 13, new Thickness(364, 297, 0, 0)),
                ("#FF00B0FB", 13, 13, new Thickness(347, 337, 0, 0)),
                ("#FF00B0FB", 13, 13, new Thickness(314, 357, 0, 0))
            };

            // Each dot starts pulsing 500 ms after the one before, so the ten dots start at 0,
            // 500, …, 4500 ms.
            int delay = 0;
            foreach (var (colorHex, width, height, margin) in ellipseData)
            {
                Ellipse ellipse = new Ellipse
                {
                    Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString(colorHex)),
                    Width = width,
                    Height = height,
                    Margin = margin,
                    Opacity = 1
                };

                Layer_1.Children.Add(ellipse);

                // Setup pulsating animation for the Ellipse with a delay
                AnimateEllipse(ellipse, delay);
                delay = delay + 500;

            }
        }

        /// <summary>
        /// Shows each of the three steps for 4.5 seconds, so FinishAnimations runs about 13.5
        /// seconds after this starts.
        /// </summary>
        private async void StartTextScrolling()
        {
            string[] scanningSteps =
            {
                "Scanning Computer",
                "Checking Competition",
                "Finished"
            };

            int index = 0;
            while (index < scanningSteps.Length)
            {
                ScanningText.Text = scanningSteps[index++];
                await Task.Delay(4500);

            }

            FinishAnimations();

        }


        /// <summary>
        /// Pulses the dot's opacity and then turns it green. Each pulse fades out over 0.8 s and
        /// back in over 0.8 s, and three of them take 4.8 s. The colour switch is set for 5.1 s
        /// after the delay, 0.3 s after the pulses end. For example, the last dot, with a delay of
        /// 4500 ms, pulses from 4.5 s to 9.3 s and turns green at 9.6 s, well before the text ends
        /// at 13.5 s.
        /// </summary>
        private void AnimateEllipse(Ellipse ellipse, int delay)
        {
            // Opacity Animation
            DoubleAnimation opacityAnimation = new DoubleAnimation
            {
                From = 1.0,
                To = 0.0,
                Duration = TimeSpan.FromSeconds(0.8),
                AutoReverse = true,
                RepeatBehavior = new RepeatBehavior(3), // Repeats three times
                BeginTime = TimeSpan.FromMilliseconds(delay)
            };

            // Color Animation
            ColorAnimation colorAnimation = new ColorAnimation
            {
                To = (Color)ColorConverter.ConvertFromString("#FF8ED620"), // Target color
                Duration = new Duration(TimeSpan.FromSeconds(0)), // Duration of the color transition
                BeginTime = TimeSpan.FromSeconds((5.1) + (delay / 1000.0)) // Delay before color starts changing
            };

            // Setup Storyboard for Opacity Animation
            Storyboard.SetTarget(opacityAnimation, ellipse);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("Opacity"));

            // Setup Storyboard for Color Animation
            Storyboard.SetTarget(colorAnimation, ellipse);
            // The path points at the Color of the ellipse's own fill brush, so only this dot
            // changes colour.
            Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("Fill.Color"));

            // Combine Animations and Begin
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(opacityAnimation);
            storyboard.Children.Add(colorAnimation);


            // Both animations share one storyboard, so each keeps its own BeginTime measured from
            // this Begin call.
            storyboard.Begin();
        }

        /// <summary>
        /// Last step: fades the brain animation over 0.3 s, waits 0.4 s, then swaps it for the
        /// analysis data view.
        /// </summary>
        private async void FinishAnimations()
        {
            // Fade out Analysis Screen over 0.3 seconds
            DoubleAnimation fadeOutAnimation = new DoubleAnimation
            {
                From = 1.0, // Start opacity
                To = 0.0,   // End opacity
                Duration = TimeSpan.FromSeconds(0.3)
            };

            AiBrainAnimation.BeginAnimation(Grid.OpacityProperty, fadeOutAnimation);

            // Wait for the fade-out animation to complete
            await Task.Delay(TimeSpan.FromSeconds(0.4));
            AiBrainAnimation.Visibility = Visibility.Collapsed;
            AnalysisDataView.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Empties the four analysis grids, runs a new optimization scan, saves and sends it, and
        /// builds one row per suggestion in the grid for its type. Suggestions of any other type
        /// are not shown. It can be called again, because rows and children are cleared first.
        /// </summary>
        public void setupAnalysisPage()
        {
            foreach (Grid list in new[] { AnalysisSuggestedActionsList, AnalysisPopularSettingsList, AnalysisUpgradesList, AnalysisGamesList })
            {
                list.Children.Clear();
                list.RowDefinitions.Clear();
            }
            // The placeholder of an emptied list goes with it, so that its name can be registered again.
            if (FindName("AnalysisSuggestedActionEmpty") != null)
                UnregisterName("AnalysisSuggestedActionEmpty");

            Optimizations op = new Optimizations();
            // The result is kept in suggestions, so other code of this window sees the same list
            // that is shown here.
            suggestions = op.FindOptimizations();
            op.SaveAndSendChanges(suggestions);

            // Only Action suggestions count toward the percentage; settings and upgrades are not
            // counted.
            float ActionCount = 0;
            float ActionCountComplete = 0;
            foreach (var suggestion in suggestions)
            {
                switch (suggestion.Type)
                {
                    case OptimizationType.Action:
                        ActionCount++;
                        addSuggestedAction(suggestion);
                        if (suggestion.Enabled) ActionCountComplete++;
                        break;
                    case OptimizationType.Setting:
                        addPopularGameSettings(suggestion);
                        break;
                    case OptimizationType.Upgrade:
                        addPossibleUpgrades(suggestion);
                        break;
                }

            }

 
            // The share of actions already enabled, truncated. For example, 3 of 4 gives 75; with
            // no actions there is nothing left to do, which gives 100.
            int percent = ActionCount > 0 ? (int)((ActionCountComplete / ActionCount) * 100) : 100;
            setOptimizationPercent(percent);
            addSuggestedGames("RocketLeague");
            addSuggestedGames("Fortnite");



        }
        /// <summary>
        /// Adds one Auto-height row to the suggested actions grid. Its background rectangle spans
        /// all columns, the text goes in column 0 and a control in column 1 calls
        /// suggestion.ActionFunction. Every element reads the row index from RowDefinitions.Count -
        /// 1, so the row must be added before them.
        /// </summary>
        public void addSuggestedActionOld(Suggestion suggestion)
        {
            //first add a row to the suggested actions list
            // Add a new row
            RowDefinition rd = new RowDefinition();
            rd.Height = GridLength.Auto;
            AnalysisSuggestedActionsList.RowDefinitions.Add(rd);

            // Add a colored rectangle spanning the new row
            Rectangle rect = new Rectangle();
            rect.Height = 30;
            // Rows are striped by the new row count. The first row (count 1) gets alpha 20 and the
            // second (count 2) gets alpha 10.
            rect.Fill = (AnalysisSuggestedActionsList.RowDefinitions.Count % 2 == 0) ?
                            new SolidColorBrush(Color.FromArgb(10, 220, 220, 220)) : // Fainter shade for even rows
                            new SolidColorBrush(Color.FromArgb(20, 220, 220, 220));  // Stronger shade for odd rows

            Grid.SetColumnSpan(rect, AnalysisSuggestedActionsList.ColumnDefinitions.Count);
            Grid.SetRow(rect, AnalysisSuggestedActionsList.RowDefinitions.Count - 1);
            // The rectangle is added before the text and control so that, as an earlier child in
            // the same cell, it is drawn beneath them.
            AnalysisSuggestedActionsList.Children.Add(rect);

            // Add the TextBlock on top of the rectangle
            TextBlock textBlock = new TextBlock();
            textBlock.Text = suggestion.Optimization;
            textBlock.FontWeight = FontWeights.Bold;
            textBlock.Foreground = new SolidColorBrush(Colors.White); // Example fixed white color
            textBlock.HorizontalAlignment = HorizontalAlignment.Left;
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            textBlock.Margin = new Thickness(5, 0, 0, 0); // Add some padding

            AnalysisSuggestedActionsList.Children.Add(textBlock);

            Grid.SetRow(textBlock, AnalysisSuggestedActionsList.RowDefinitions.Count - 1);
            Grid.SetColumn(textBlock, 0);

            // Add the button for this new row
            if(suggestion.Action == Dorvirel.ActionType.Button)
            {
                Button button = new Button();
                button.Content = "FIX";
                button.HorizontalAlignment = HorizontalAlignment.Center;
                button.VerticalAlignment = VerticalAlignment.Center;
                button.Height = 20;
                button.Width = 60;
                button.Background = new SolidColorBrush(Colors.Transparent);
                button.BorderBrush = new SolidColorBrush(Color.FromArgb(200, 0, 176, 251));
                button.FontSize = 12;
                button.Foreground = new SolidColorBrush(Colors.White);
                button.Cursor = System.Windows.Input.Cursors.Hand;
                // The lambda captures this suggestion, so each row's control runs its own action.
                button.Click += (sender, e) =>
                {
                    suggestion.ActionFunction();
                };
                AnalysisSuggestedActionsList.Children.Add(button);
                Grid.SetRow(button, AnalysisSuggestedActionsList.RowDefinitions.Count - 1);
                Grid.SetColumn(button, 1);
            }
            else if(suggestion.Action == ActionType.Link)
            {
                TextBlock tb = new TextBlock();
                tb.Text = "Learn How";
                tb.FontWeight = FontWeights.Bold;
                tb.Foreground = new SolidColorBrush(Color.FromArgb(200, 0, 176, 251));
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                tb.VerticalAlignment = VerticalAlignment.Center;
                tb.Cursor = System.Windows.Input.Cursors.Hand;
                tb.MouseDown += (sender, e) =>
                {
                    suggestion.ActionFunction();
                };
                AnalysisSuggestedActionsList.Children.Add(tb);
                Grid.SetRow(tb, AnalysisSuggestedActionsList.RowDefinitions.Count - 1);
                Grid.SetColumn(tb, 1);
            }
            else
            {
                TextBlock tb = new TextBlock();
                tb.Text = "Go Here";
                tb.FontWeight = FontWeights.Bold;
                tb.Foreground = new SolidColorBrush(Color.FromArgb(200, 0, 176, 251));
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                tb.VerticalAlignment = VerticalAlignment.Center;
                tb.Cursor = System.Windows.Input.Cursors.Hand;
                tb.MouseDown += (sender, e) =>
                {
                    suggestion.ActionFunction();
                };
                AnalysisSuggestedActionsList.Children.Add(tb);
                Grid.SetRow(tb, AnalysisSuggestedActionsList.RowDefinitions.Count - 1);
                Grid.SetColumn(tb, 1);
            }

        }

        
    }
}
