/*
 * Reports Game Mode as a Suggestion by reading the per-user AutoGameModeEnabled value under
 * HKCU\Software\Microsoft\GameBar, and turns it on when the action runs. The constructor reads the
 * registry once, so the labels show the state at construction. ActionFunction writes the value
 * through CheckAndSetGameMode and raises Changed, which GetPerformanceSetting passes on to the
 * saved settings.
 */
using Microsoft.Win32;
using System;

namespace Dorvirel
{
    class GameMode:Suggestion
    {
        public GameMode() 
        {
            Name = "Game Mode";
            // A failed read also counts as disabled, so the button is offered whenever the value
            // can't be read as 1.
            if (!IsGameModeEnabled() )
            {
                Optimization = "Game Mode - Disabled";
                Recommendation = "Enable Game Mode to improve performance.";
                Action = ActionType.Button;
                Type = OptimizationType.Action;
                Value = "Disabled";
                Enabled = false;
            }
            else
            {
                Optimization = "Game Mode - Enabled";
                Recommendation = "Optimal for responsive gaming";
                Action = ActionType.MoreInfo;
                Type = OptimizationType.Action;
                Value = "Enabled";
                Enabled= true;
            }
        }
        /// <summary>
        /// Enabled becomes true whether or not the write worked, because SetGameMode only logs its
        /// errors.
        /// </summary>
        public override bool ActionFunction()
        {
            //Turn on Game mode
            CheckAndSetGameMode();
            Enabled=true;
            // Changed is raised only on the move away from the "Disabled" label the constructor
            // set.
            if (Value=="Disabled")
            {
                Value = "Enabled";
                Changed = 1;
            }
            return Enabled;
        }
        private static void CheckAndSetGameMode()
        {
            // Check if Game Mode is enabled
            bool isGameModeEnabled = IsGameModeEnabled();

            if (!isGameModeEnabled)
            {
                Logger.Log("Game Mode is off. Turning it on...");

                // Turn on Game Mode
                SetGameMode(true);

                Logger.Log("Game Mode is now on.");
            }
            else
            {
                Logger.Log("Game Mode is already on.");
            }
        }
        public static bool IsGameModeEnabled()
        {
            // A missing value returns the -1 default and so reads as off; a missing key makes
            // GetValue return null, and the int cast then throws into the catch.
            try
            {
                // Get the value of AutoGameModeEnabled from the registry
                int autoGameModeEnabled = (int)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\GameBar", "AutoGameModeEnabled", -1);

                // Check if Game Mode is enabled
                return autoGameModeEnabled == 1;
            }
            catch (Exception ex)
            {
                // Handle exceptions
                Logger.Log("IsGameModeEnabled: An error occurred: " + ex.Message);
                return false;
            }
        }
        private static void SetGameMode(bool enable)
        {
            try
            {
                // An int is written as a DWORD, and SetValue creates the key if it is absent;
                // disabling writes -1, the same value the read uses as its default.
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\GameBar", "AutoGameModeEnabled", enable ? 1 : -1);
            }
            catch (Exception ex)
            {
                // Handle exceptions
                Logger.Log("IsGameModeEnabled: An error occurred: " + ex.Message);
            }
        }
    }
}
