/*
 * A Suggestion that reads the active Windows power scheme and switches to a high-performance one
 * using powercfg.exe. The constructor calls IsHighPowerProfile, which parses the active scheme
 * name and scans the list of schemes. That scan stores the matching scheme in
 * highperformanceprofile and each scheme's GUID in schemeGuids. ActionFunction depends on both
 * static fields having been filled by that earlier scan, because SetPowerProfile looks up the GUID
 * by name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Dorvirel
{
    class PowerProfile: Suggestion
    {
        /// <summary>
        /// Static and shared by all instances; it stays null until a scan finds a match and keeps
        /// an earlier match if a later scan finds none.
        /// </summary>
        static string highperformanceprofile;
        /// <summary>
        /// Keyed by display name, so two schemes with the same name keep only the GUID listed last.
        /// </summary>
        static Dictionary<string, string> schemeGuids = new Dictionary<string, string>(); // scheme name -> GUID, from powercfg /l
        public PowerProfile()
        {
            string powerprofile = "";
            Type = OptimizationType.Action;
            Action = ActionType.Button;
            Name = "Power Profile";
            // The button is offered only when plugged in; on battery the else branch shows the
            // scheme as optimal whatever it is.
            if (!IsHighPowerProfile(out powerprofile)&&ProcessUtils.IsPluggedIn())
            {
                Value = powerprofile;
                Optimization = "Power Profile: "+ powerprofile;
                Recommendation = "Switch profile to 'Best Performance'.";
                Enabled = false;
            }
            else
            {
                Value = powerprofile;
                Optimization = "Power Profile: "+ powerprofile;
                Recommendation = "Optimal for responsive gaming";
                Action = ActionType.MoreInfo;
                Enabled = true;
            }
        }

        /// <summary>
        /// Returns true when no matching scheme is listed, so such machines are never prompted.
        /// GetActivePowerProfile handles its own errors and returns null, so powerprofile can come
        /// back null rather than "unknown".
        /// </summary>
        public bool IsHighPowerProfile(out string powerprofile)
        {
            try
            {
                powerprofile = GetActivePowerProfile();
            }
            catch(Exception e)
            {
                Logger.Log("IsHighPowerProfile - An error occurred: " + e.Message);
                powerprofile = "unknown";
                return false;
            }
            List<string> profiles = EnumeratePowerProfiles();
            if (profiles.Count > 0)
            {
                foreach (string p in profiles)
                {
                    // The standard name is matched ignoring case and the other name exactly; the
                    // first match in powercfg's listing order wins.
                    if (string.Equals(p, "High Performance", StringComparison.OrdinalIgnoreCase) || p == "Alienware")
                    {
                        highperformanceprofile = p;
                        break;
                    }
                }
                
            }
            // The active name is compared exactly and case-sensitively with the matched name.
            if (highperformanceprofile != null&& powerprofile!=highperformanceprofile)
                return false;
            return true;
        }

        public static string GetActivePowerProfile()
        {
            try
            {
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "powercfg.exe";
                startInfo.Arguments = "/getactivescheme";
                startInfo.RedirectStandardOutput = true;
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                process.StartInfo = startInfo;
                process.Start();

                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                // Takes the text between the first "(" and the first ")", so "Power Scheme GUID:
                // <guid>  (Balanced)" gives "Balanced"; a missing ")" makes Substring throw, and
                // the method returns null.
                int startIndex = output.IndexOf("(") + 1;
                int endIndex = output.IndexOf(")");
                string powerProfile = output.Substring(startIndex, endIndex - startIndex).Trim();

                return powerProfile;
            }
            catch (Exception ex)
            {
                // Handle exceptions
                Logger.Log("GetActivePowerProfile: An error occurred: " + ex.Message);
                return null;
            }

        }

        public static List<string> EnumeratePowerProfiles()
        {
            List<string> profiles = new List<string>();

            Process process = new Process();
            process.StartInfo.FileName = "powercfg.exe";
            process.StartInfo.Arguments = "/l";
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.Start();

            while (!process.StandardOutput.EndOfStream)
            {
                string line = process.StandardOutput.ReadLine();

                // "Power Scheme GUID: <guid>  (<name>)", with a trailing * on the active scheme
                if (line.Contains("GUID:"))
                {
                    int startIndex = line.IndexOf("(");
                    // LastIndexOf keeps a name that contains ")" whole, and the trailing "*" on
                    // the active line lies outside the parentheses.
                    int endIndex = line.LastIndexOf(")");

                    if (startIndex != -1 && endIndex != -1 && endIndex > startIndex)
                    {
                        string profile = line.Substring(startIndex + 1, endIndex - startIndex - 1).Trim();
                        profiles.Add(profile);
                        int guidStart = line.IndexOf(":") + 1;
                        // The GUID is the trimmed text between the first ":" and the opening
                        // parenthesis.
                        schemeGuids[profile] = line.Substring(guidStart, startIndex - guidStart).Trim();
                    }
                }
            }

            // All output is read before waiting, so a full output pipe can't block the child
            // process.
            process.WaitForExit();

            return profiles;
        }

        public static void SetPowerProfile(string powerProfile)
        {
            Process process = new Process();
            process.StartInfo.FileName = "powercfg.exe";
            // A name not seen by the last EnumeratePowerProfiles call throws KeyNotFoundException,
            // and a null name throws ArgumentNullException.
            process.StartInfo.Arguments = "/s " + schemeGuids[powerProfile]; // powercfg /s takes the scheme's GUID
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
            process.WaitForExit();

            // This is logged whatever exit code powercfg returned.
            Logger.Log("Power profile '" + powerProfile + "' set successfully.");
        }

        public override bool ActionFunction()
        {
            //Use High Performance
            PowerProfile.SetPowerProfile(highperformanceprofile);
            // Changed is raised only when the shown scheme differs from the target, and that flag
            // is what SaveAndSendChanges forwards.
            if (Value != highperformanceprofile)
            {
                Value = highperformanceprofile;
                Changed = 1;
            }
            Enabled = true;
            return Enabled;
        }
    }
}
