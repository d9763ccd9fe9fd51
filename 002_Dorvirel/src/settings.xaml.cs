/*
 * Backs the settings window and several small flags that keep their state as text files in the
 * process's current working directory. The MainWindow constructor loads the four game ids, the
 * Benchmark box from the privacy policy, the version text and the auto-update box. It then clears
 * bIgnoreInputs so that later checkbox changes are saved. Save_Click writes all four id files and
 * closes the window. AutoUpdate and LastWindowState store a bool as its ToString text, while
 * CheckForUpgradeFlag keeps its value only in memory.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Dorvirel
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : Window
    {        
        /// <summary>
        /// Stays null when the parameterless constructor is used, and then ResetButton_Click does
        /// nothing.
        /// </summary>
        MainWindow mWindow = null;

        /// <summary>
        /// Starts true so that setting Autoupdate.IsChecked during construction does not write
        /// autoupdate.txt. Only the MainWindow constructor clears it, so with the parameterless
        /// constructor the auto-update box never saves.
        /// </summary>
        bool bIgnoreInputs = true;

        public Settings()
        {
            InitializeComponent();
            // Saves the Steam and dota2 ids as soon as either box loses focus, without waiting for
            // Save.
            SteamID.LostFocus += TextBox_LostFocus;
            dota2ID.LostFocus += TextBox_LostFocus;

            if (PrivacySetting.GetPolicy() == PrivacyPolicy.Open)
            {
                Benchmark.IsChecked = true;
            }
            else
            {
                Benchmark.IsChecked = false;
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            string txt = SteamID.Text;
            string dota2 = dota2ID.Text;
            // Paths are resolved against the current working directory, not the base directory
            // Logger uses. Starting the process from another directory therefore reads and writes
            // a different set of files.
            string curr = System.IO.Directory.GetCurrentDirectory();

            File.WriteAllText(curr + "\\steamid.txt", txt);
            File.WriteAllText(curr + "\\dota2id.txt", dota2);           
        }

        public Settings(MainWindow mWindow)
        {
            InitializeComponent();
            this.mWindow = mWindow;
            string curr = System.IO.Directory.GetCurrentDirectory();

            if (File.Exists(curr + "\\steamid.txt"))
            {
                string txt = File.ReadAllText(curr + "\\steamid.txt");

                // A file that exists but is empty leaves the box at its initial text rather than
                // clearing it.
                if (txt != null && txt != "")
                {
                    SteamID.Text = txt;
                }
            }

            if (File.Exists(curr + "\\dota2id.txt"))
            {
                string dota2 = File.ReadAllText(curr + "\\dota2id.txt");

                if (dota2 != null && dota2 != "")
                {
                    dota2ID.Text = dota2;
                }
            }

            if (File.Exists(curr + "\\lol.txt"))
            {
                string ID = File.ReadAllText(curr + "\\lol.txt");

                if (ID != null && ID != "")
                {
                    LeagueID.Text = ID;
                }
            }

            if (File.Exists(curr + "\\pubg.txt"))
            {
                string ID = File.ReadAllText(curr + "\\pubg.txt");

                if (ID != null && ID != "")
                {
                    PUBGID.Text = ID;
                }
            }

            if (PrivacySetting.GetPolicy() == PrivacyPolicy.Open)
            {
                Benchmark.IsChecked = true;
            }
            else
            {
                Benchmark.IsChecked = false;
            }

            System.Version ver = Assembly.GetExecutingAssembly().GetName().Version;

            // The assembly version is followed by a space and Branch.branch.
            versiontext.Text = string.Format("Current Version:{0} {1}", ver, Branch.branch);
            versiontextdate.Text = "Build Date:" + BuildInfo.BuildDate;


            Autoupdate.IsChecked = AutoUpdate.Get();
            bIgnoreInputs = false;
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            if (mWindow != null)
                mWindow.ResetAppData();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            string txt = SteamID.Text;
            string dota2 = dota2ID.Text;
            string id = LeagueID.Text;
            string pubgid = PUBGID.Text;

            string curr = System.IO.Directory.GetCurrentDirectory();
            // Each WriteAllText replaces its file. An I/O failure throws before Close, leaving the
            // files written so far and the window still open.
            File.WriteAllText(curr + "\\lol.txt", id);
            File.WriteAllText(curr + "\\pubg.txt", pubgid);
            File.WriteAllText(curr + "\\steamid.txt", txt);
            File.WriteAllText(curr + "\\dota2id.txt", dota2);
            
            this.Close();
        }

        private void upgrade_Click(object sender, RoutedEventArgs e)
        {
            Upgrade u = new Upgrade();
            u.upgrade_if_available(Branch.branch, true, false);
        }

        private void Feedback_Click(object sender, RoutedEventArgs e)
        {
            BetaFeedback f = new BetaFeedback();
            f.Show();
        }

        private void SteamID_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void Autoupdate_Checked(object sender, RoutedEventArgs e)
        {
            // Ignores the events raised while the constructor is still loading the saved value.
            if (!bIgnoreInputs)
            {
                CheckBox c = (CheckBox)sender;
                
                if (c.IsChecked == true)
                    AutoUpdate.Set(true);
                else
                    AutoUpdate.Set(false);
            }
        }

        private void Benchmark_Checked(object sender, RoutedEventArgs e)
        {
            // Has no bIgnoreInputs check, so every time it runs the policy is written again,
            // including runs caused by IsChecked changes in the constructors.
            CheckBox c = (CheckBox)sender;

            if (c.IsChecked == true)
            {
                PrivacySetting.SetPolicy(PrivacyPolicy.Open);
            }
            else
            {
                PrivacySetting.SetPolicy(PrivacyPolicy.Restricted);
            }
        }

        
    }

    /// <summary>
    /// Enabled reflects only the last Set call. Get reads the file each time and neither reads nor
    /// updates Enabled.
    /// </summary>
    internal static class AutoUpdate
    {
        public static bool Enabled {get; set;}


        public static void Set(bool bEnabled)
        {
            Enabled = bEnabled;
            string curr = System.IO.Directory.GetCurrentDirectory();
            File.WriteAllText(curr + "\\autoupdate.txt", bEnabled.ToString());
        }

        public static bool Get()
        {
            string curr = System.IO.Directory.GetCurrentDirectory();

            if (File.Exists(curr + "\\autoupdate.txt"))
            {
                string ab = File.ReadAllText(curr + "\\autoupdate.txt");
                // Only the exact text "False" written by bool.ToString turns auto-update off. A
                // missing file, "false" or any other content gives true.
                if (ab == "False")
                    return false;
            }

            return true;
        }
    }
    /// <summary>
    /// Follows the AutoUpdate pattern: Set updates Minimized, logs it and writes windowstate.txt,
    /// while Get ignores Minimized and reads the file.
    /// </summary>
    internal static class LastWindowState
    {
        public static bool Minimized=false;

        public static void Set(bool bMinimize)
        {
            Minimized = bMinimize;
            Logger.Log("Setting minimized to " + Minimized.ToString());
            string curr = System.IO.Directory.GetCurrentDirectory();
            File.WriteAllText(curr + "\\windowstate.txt", Minimized.ToString());
        }

        public static bool Get()
        {
            string curr = System.IO.Directory.GetCurrentDirectory();

            if (File.Exists(curr + "\\windowstate.txt"))
            {
                string ab = File.ReadAllText(curr + "\\windowstate.txt");
                if (ab == "False")
                    return false;
            }

            // With no file yet, Get returns true, so a first run counts as minimized.
            return true;
        }
    }

    /// <summary>
    /// Kept only in memory: Upgrade is true at every process start, and Set only changes it and
    /// logs the new value.
    /// </summary>
    internal static class CheckForUpgradeFlag
    {
        public static bool Upgrade=true;
        public static void Set(bool upgrade)
        {
            Upgrade=upgrade;
            Logger.Log("Setting upgrade to " + upgrade.ToString());
        }

        public static bool Get()
        {
            return Upgrade;
        }
    }
}
