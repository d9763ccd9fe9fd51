/*
 * Four read-only Suggestions, each calling ProcessUtils.GetWiFiInterfaceStats in its constructor
 * and grading one field: band, signal strength, transmit rate or receive rate. None overrides
 * ActionFunction, so each action is the base message box showing the Recommendation. Each is
 * disabled only for a poor reading and enabled otherwise, including when no WiFi interface is
 * found. Because each constructor queries on its own, the four can read different moments.
 */
using System;

namespace Dorvirel
{
    class WiFiBand: Suggestion
    {
        public WiFiBand()
        {
            Action = ActionType.MoreInfo;
            Type = OptimizationType.Action;
            Name = "WiFi Band";
            if (ProcessUtils.GetWiFiInterfaceStats(out WiFiInterfaceStats stats))
            {
                // Only the exact text "2.4 GHz" counts as poor; any other band text, empty or
                // unexpected, is treated as optimal.
                if (stats.Band == "2.4 GHz")
                {
                    Value = "2.4 GHz";
                    Optimization = "WiFi Band: " + stats.Band + ", channel: " + stats.Channel;
                    Recommendation = "Switch to 5 or 6 GHz network for better performance.";
                    Enabled = false;
                }
                else
                {
                    Value = stats.Band;
                    Optimization = "WiFi Band: " + stats.Band + ", channel: " + stats.Channel;
                    Recommendation = "Optimal for responsive gaming";
                    Action = ActionType.MoreInfo;
                    Enabled = true;
                }
            }
            else
            {
                // With no interface the check counts as fine, and this Value is what gets saved
                // for the setting.
                Value = "No WiFi";
                Optimization = "WiFi";
                Recommendation = "No WiFi interface found.";
                Enabled = true;
            }
        }
    }
    class WiFiSignalStrength : Suggestion
    {
        public WiFiSignalStrength()
        {
            Action = ActionType.MoreInfo;
            Type = OptimizationType.Action;
            Name = "WiFi Signal Strength";
            if (ProcessUtils.GetWiFiInterfaceStats(out WiFiInterfaceStats stats))
            {
                // Below 50 is poor, so 49 reads "Poor" and 50 reads "Good"; the message shows the
                // value as a percent.
                if (stats.SignalStrength < 50)
                {
                    Value = "Poor";
                    Optimization =$"Poor WiFi Signal Strength - ({ stats.SignalStrength}%) "; 
                    Recommendation = "Move closer to AP or get a WiFi extender";
                    Enabled = false;
                }
                else
                {
                    Value = "Good";
                    Optimization = $"Good WiFi Signal Strength - {stats.SignalStrength}";
                    Recommendation = "Optimal for responsive gaming";
                    Enabled = true;
                }
            }
            else
            {
                // This Value is spelled differently from the band check's, and it is saved as it
                // stands.
                Value = "No Wifi";
                Optimization = "WiFi";
                Recommendation = "No WiFi interface found.";
                Enabled = true;
            }
        }
    }
    class WiFiTransmitRate : Suggestion
    {
        public WiFiTransmitRate()
        {
            Action = ActionType.MoreInfo;
            Type = OptimizationType.Action;
            Name = "WiFi Transmit Rate";
            if (ProcessUtils.GetWiFiInterfaceStats(out WiFiInterfaceStats stats))
            {
                // Same cut-off of 50, in the mbps shown; for example, 48 is poor and 54 is good.
                if (stats.TransmitRate < 50)
                {
                    Value = "Poor";
                    Optimization = $"Poor WiFi transmit rate {stats.TransmitRate} mbps ";
                    Recommendation = "Try a different WiFi channel (rebooting the router will usually cause it to pick another channel).";
                    Enabled = false;
                }
                else
                {
                    Value = "Good";
                    Optimization = $"Good Wifi Transmision rate: {stats.TransmitRate} mbps ";
                    Recommendation = "Optimal for responsive gaming";
                    Enabled = true;
                }
            }
            else
            {
                // No interface counts as fine, as in the other checks.
                Value = "No Wifi";
                Optimization = "WiFi";
                Recommendation = "No WiFi interface found.";
                Enabled = true;
            }
        }
    }
    class WiFiReceiveRate : Suggestion
    {
        public WiFiReceiveRate()
        {
            Action = ActionType.MoreInfo;
            Type = OptimizationType.Action;
            Name = "WiFi Receive Rate";
            if (ProcessUtils.GetWiFiInterfaceStats(out WiFiInterfaceStats stats))
            {
                // Receive rate uses the same cut-off of 50 mbps as transmit.
                if (stats.ReceiveRate < 50)
                {
                    Value = "Poor";
                    Optimization = $"Poor WiFi receive rate {stats.ReceiveRate} mbps ";
                    Recommendation = "Try a different WiFi channel (rebooting the router will usually cause it to pick another channel).";
                    Enabled = false;
                }
                else
                {
                    Value = "Good";
                    Optimization = $"Good Wifi Receive rate: {stats.ReceiveRate} mbps ";
                    Recommendation = "Optimal for responsive gaming";
                    Enabled = true;
                }
            }
            else
            {
                // No interface counts as fine here too.
                Value = "No Wifi";
                Optimization = "WiFi";
                Recommendation = "No WiFi interface found.";
                Enabled = true;
            }
        }
    }

    /// <summary>
    /// Plain holder filled by ProcessUtils.GetWiFiInterfaceStats; Band is compared as exact text,
    /// the three numbers are compared against 50, and Channel is only shown.
    /// </summary>
    public class WiFiInterfaceStats
    {
        public string Band { get; set; }
        public string Channel { get; set; }
        public int SignalStrength { get; set; }
        public int TransmitRate { get; set; }
        public int ReceiveRate { get; set; }
    }
}
