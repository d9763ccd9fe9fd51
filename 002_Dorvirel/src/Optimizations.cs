/*
 * Builds the fixed list of eight Suggestion checks and saves their results to
 * PerformanceSettings.json, forwarding changed settings to a local service. SaveAndSendChanges
 * turns each suggestion into a PerformanceSetting, serializes the list and compares the text with
 * the file. When the text matches, nothing is sent or written. Otherwise the first run sends every
 * setting, and later runs send those whose value differs from the saved one or whose suggestion
 * flagged Changed. The file is then rewritten with every flag cleared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Dorvirel
{
    class Optimizations
    {
        /// <summary>
        /// The order of the adds sets the order of the list and of the saved JSON array, and each
        /// constructor probes the system at once, so this call waits on every check.
        /// </summary>
        public List<Suggestion> FindOptimizations()
        {
            List<Suggestion> optimizations = new List<Suggestion>();
            //Loads deafult settings

            //Game mode
            GameMode gamemode = new GameMode();
            optimizations.Add(gamemode);

            //Power profile
            PowerProfile powerprofile = new PowerProfile();
            optimizations.Add(powerprofile);

            //Pointer Precision
            PointerPrecision pointerPrecision = new PointerPrecision();
            optimizations.Add(pointerPrecision);

            //MemoryCache 
            MemoryCache memoryCache = new MemoryCache();
            optimizations.Add(memoryCache);

            //WiFi Band 
            WiFiBand wiFiBand = new WiFiBand();
            optimizations.Add(wiFiBand);

            //WiFi Signal Strength
            WiFiSignalStrength wiFiSignalStrength = new WiFiSignalStrength();
            optimizations.Add(wiFiSignalStrength);

            //WiFi Transmit Rate
            WiFiTransmitRate wiFiTransmitRate = new WiFiTransmitRate();
            optimizations.Add(wiFiTransmitRate);

            //WiFi Receive Rate
            WiFiReceiveRate wiFiReceiveRate = new WiFiReceiveRate();
            optimizations.Add(wiFiReceiveRate);

            return optimizations;
        }
        public bool SaveAndSendChanges(List<Suggestion> suggestions)
        {

            List<PerformanceSetting> newsettings = new List<PerformanceSetting>();
            List<PerformanceSetting> prevsettings = new List<PerformanceSetting>();


            bool rc = false;
            try
            {
                foreach (Suggestion sug in suggestions)
                {
                    newsettings.Add(sug.GetPerformanceSetting());
                }
                // An empty list goes to the catch, so the method returns false and leaves the file
                // alone.
                if (newsettings.Count == 0)
                    throw new Exception("No settings to save");

                string folderPath = Directory.GetCurrentDirectory();
                string filePath = folderPath + "\\PerformanceSettings.json";
                var newjson = JsonConvert.SerializeObject(newsettings);
                bool sendtocloud = true;
                // The relative name resolves against the current directory, the same folder used
                // to build filePath.
                if (File.Exists("PerformanceSettings.json"))
                {
                    //Compare new and old
                    var oldjson = File.ReadAllText("PerformanceSettings.json");
                    // The whole JSON text is compared; any difference sends the run into the
                    // per-setting diff below, while equal text skips writing and still returns
                    // true.
                    if (oldjson == newjson)
                        sendtocloud = false;
                    else
                        prevsettings = JsonConvert.DeserializeObject<List<PerformanceSetting>>(oldjson);
                    Logger.Log($"PerformanceSettings.json found.  Send to cloud:{sendtocloud}");
                }
                else
                    Logger.Log($"PerformanceSettings.json not found");

                if (sendtocloud)
                {

                    // Create or open the file for writing
                    using (StreamWriter writer = new StreamWriter(filePath))
                    {
                        /*Scenarios
                         * 
                         * No previous settings - send all of them
                         * Some settings changed - send only changed settings
                         */


                        List<PerformanceSetting> pendingchanges;
                        
                        //See if the user has changed any of the settings
                        if (prevsettings.Count > 0)
                        {
                            // Settings are matched by SettingName. For example, a saved "Balanced"
                            // and a new "High Performance" under the same name set SettingChanged
                            // to 1. A name with no saved entry keeps only the flag its suggestion
                            // set.
                            foreach (PerformanceSetting setting in newsettings)
                            {
                                var prevsetting = prevsettings.Find(s => s.SettingName == setting.SettingName);
                                if (prevsetting != null)
                                {
                                    if (prevsetting.SettingValue != setting.SettingValue)
                                    {
                                        setting.SettingChanged = 1;
                                    }
                                }
                            }
                            pendingchanges = newsettings.Where(s => s.SettingChanged != 0).ToList();
                        }
                        else
                        {
                            // No usable previous list means every setting is sent, flagged or not.
                            pendingchanges = newsettings;
                        }

                        // The send's result isn't checked; the file below is written either way.
                        if (pendingchanges.Count>0)
                            SendtoCloud(pendingchanges);

                        //Reset the changed flag since we don't want to pester the learner over and over
                        foreach (PerformanceSetting setting in newsettings)
                        {
                            // These are fresh objects from GetPerformanceSetting, so clearing them
                            // leaves each suggestion's own Changed field as it was; only the saved
                            // JSON holds zeros.
                            setting.SettingChanged = 0;
                        }
                        newjson = JsonConvert.SerializeObject(newsettings);
                        // Write text to the file
                        writer.WriteLine(newjson);
                    }

                }
                rc = true;
            }
            catch (Exception ex)
            {
                Logger.Log("SaveandSendChanges: An error occurred: " + ex.Message);
            }
            return rc;
        }
        private bool SendtoCloud(List<PerformanceSetting> settings)
        {
            var json = JsonConvert.SerializeObject(settings);
            Logger.Log("Sending PerformanceStats to cloud");
            // The service's reply text is discarded, and the return value only says whether the
            // call succeeded.
            return ServiceInterface.SendCommandToService("performancesetting", json,out _,false);
        }
        private static void SetOptimizations()
        {
            //Monitor refresh rate
            CheckAndSetMonitorRefreshRate();
        }

        /// <summary>
        /// A highest rate of zero or less counts as unknown and nothing is changed; for example, a
        /// current rate of 60 and a highest of 144 sets 144. Progress goes to the console, not the
        /// Logger.
        /// </summary>
        private static void CheckAndSetMonitorRefreshRate()
        {
            // Get the highest monitor refresh rate
            int highestRefreshRate = ProcessUtils.GetHighestMonitorRefreshRate();

            if (highestRefreshRate > 0)
            {
                // Get the current monitor refresh rate
                int currentRefreshRate = ProcessUtils.GetCurrentMonitorRefreshRate();

                // Check if the current refresh rate is lower than the highest
                if (currentRefreshRate < highestRefreshRate)
                {
                    Console.WriteLine($"Current refresh rate is {currentRefreshRate} Hz. Setting it to the highest available refresh rate ({highestRefreshRate} Hz)...");

                    // Set the monitor refresh rate to the highest
                    ProcessUtils.SetMonitorRefreshRate(highestRefreshRate);

                    Console.WriteLine("Refresh rate set to the highest available.");
                }
                else
                {
                    Console.WriteLine($"Current refresh rate is already set to the highest available ({highestRefreshRate} Hz).");
                }
            }
            else
            {
                Console.WriteLine("Could not determine the highest refresh rate of the monitor.");
            }
        }
    }
}
