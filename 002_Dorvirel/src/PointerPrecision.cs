using Microsoft.Win32;
using System;
using System.Management;

namespace Dorvirel
{
    /// <summary>
    /// State is read once at construction. The button turns the flag off and then opens the mouse
    /// control panel.
    /// </summary>
    class PointerPrecision: Suggestion
    {
        public PointerPrecision()
        {
            Type = OptimizationType.Setting;
            Action = ActionType.Button;
            Name = "Pointer Precision";
            if (IsEnhancedPointerPrecisionEnabled())
            {
                Value = "On";
                Optimization = "Mouse Pointer Precision - On";
                Recommendation = "Turn off for better performance";
                Enabled = false;
            }
            else
            {
                Value = "Off";
                Optimization = "Mouse Pointer Precision - Off";
                Recommendation = "Optimal for responsive gaming";
                Action = ActionType.MoreInfo;
                Enabled = true;
            }
        }
        /// <summary>
        /// Returns Enabled as set at construction, not the outcome of the change.
        /// </summary>
        public override bool ActionFunction()
        {
            //Show Mouse settings to turn off pointer precision
            OpenMouseSettings();
            return Enabled;
        }
        /// <summary>
        /// A missing key, a missing value or any read error all count as off.
        /// </summary>
        public static bool IsEnhancedPointerPrecisionEnabled()
        {
            try
            {
                // Read the mouse speed value from the registry
                using (RegistryKey mouseKey = Registry.CurrentUser.OpenSubKey("Control Panel\\Mouse"))
                {
                    if (mouseKey != null)
                    {
                        object mouseSpeedValue = mouseKey.GetValue("MouseSpeed");

                        if (mouseSpeedValue != null)
                        {
                            // Convert.ToInt32 accepts the string form Windows stores, such as "1",
                            // as well as a number.
                            int mouseSpeed = Convert.ToInt32(mouseSpeedValue);
                            // MouseSpeed is the Enhanced Pointer Precision flag: 0 is off, anything else on
                            return mouseSpeed != 0;
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                // Handle exceptions
                Logger.Log("IsEnhancedPointerPrecisionEnabled: An error occurred: " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Returns false and writes nothing when the key or MouseSpeed is absent, so the value is
        /// never created here.
        /// </summary>
        public static bool TurnOffEnhancedPointerPrecision()
        {
            try
            {
                // Read the mouse speed value from the registry
                using (RegistryKey mouseKey = Registry.CurrentUser.OpenSubKey("Control Panel\\Mouse", true))
                {
                    if (mouseKey != null)
                    {
                        object mouseSpeedValue = mouseKey.GetValue("MouseSpeed");

                        if (mouseSpeedValue != null)
                        {
                            int mouseSpeed = Convert.ToInt32(mouseSpeedValue);
                               
                            // Enhanced Pointer Precision is disabled when the flag is 0, kept as the string Windows stores
                            mouseSpeedValue = "0";
                            mouseKey.SetValue("MouseSpeed", mouseSpeedValue);
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                // Handle exceptions
                Logger.Log("IsEnhancedPointerPrecisionEnabled: An error occurred: " + ex.Message);
                return false;
            }
        }
        private bool GetEnhancedPointerPrecision()
        {
            try
            {
                // First, we check if the key "Control Panel\Mouse" with value "MouseSpeed" exists.
                // If the value is 1, the Enhanced Pointer Precision is enabled; otherwise, it's disabled.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Control Panel\Mouse", false);

                // When the key exists, the registry decides even if MouseSpeed is missing, with a
                // default of 0. WMI is queried only when the key is absent, and the first device
                // returned decides.
                if (key != null)
                {
                    return Convert.ToBoolean(key.GetValue("MouseSpeed", 0));
                }

                // If the key doesn't exist, we try to check the mouse settings using WMI.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_PointingDevice");

                foreach (ManagementObject queryObj in searcher.Get())
                {
                    return Convert.ToBoolean(queryObj["EnhancedPointerPrecision"]);
                }
            }
            catch (Exception ex)
            {
                // Handle exceptions
                Logger.Log("GetEnhancedPointerPrecision - An error occurred: " + ex.Message);
            }

            return false;
        }
        /// <summary>
        /// Writes the registry flag first, then opens main.cpl at the page in cplPage. Failures are
        /// only logged.
        /// </summary>
        public static void OpenMouseSettings()
        {
            try
            {
                //Disable Pointer precision
                TurnOffEnhancedPointerPrecision();

                string cplFile = "main.cpl";
                string cplPage = "@0,2";
                System.Diagnostics.ProcessStartInfo s = new System.Diagnostics.ProcessStartInfo();
                // control passes the applet file and page argument to Control Panel.
                s.FileName = "control";
                s.Arguments = cplFile + " " + cplPage;
                System.Diagnostics.Process.Start(s);
            }
            catch (Exception e)
            {
                // Handle exceptions
                Logger.Log("Error opening Mouse settings: " + e.Message);
            }
        }

    }
}
