/*
 * Tracks which processes have active audio sessions on microphone (capture) and speaker (render)
 * endpoints through NAudio's Core Audio wrappers, and matches process or window names against a
 * list of voice-chat apps. The constructor loads that list and takes a first microphone snapshot.
 * UpdateDetectionList refreshes both snapshots, and IsAudioActive and IsSpeakerActive answer only
 * from the PIDs stored by the latest refresh. Caught errors are logged or printed and end in a
 * false result rather than being thrown.
 */
using System;
using System.Collections.Generic;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;

namespace Dorvirel
{
    internal class AudioDetection
    {
        private string filename = "VoiceApps.json";
        /// <summary>
        /// Static, so every new AudioDetection reloads it and replaces the list for all instances.
        /// </summary>
        private static List<string> KnownVoiceApps;
        /// <summary>
        /// PIDs of processes with an active capture session, rebuilt on each microphone
        /// enumeration.
        /// </summary>
        private List<uint> activePIDs = new List<uint>();
        private List<uint> activeSpeakerPIDs = new List<uint>();

        /// <summary>
        /// Uses the list read from the file when ReadList.GetList succeeds and the built-in names
        /// otherwise, then fills activePIDs so microphone queries work before the first update.
        /// </summary>
        public AudioDetection()
        {
            if (ReadList.GetList(filename, out List<string> strings)) KnownVoiceApps = strings;
            else KnownVoiceApps = new List<string>
            {
                "discord",
                "teamspeak",
                "skype",
                "zoom",
                "slack",
                "webex",
                "gotomeeting",
                "google meet",
                "ms-teams",
                "bluejeans",
                "ringcentral",
                "vonage",
                "8x8",
                "dialpad",
                "nextiva",
                "ooma",
                "grasshopper",
                "jive",
            };
            EnumerateMicrophoneSessions();
        }

        /// <summary>
        /// Refreshes speakers first, then microphones, and returns the microphone enumeration's
        /// result.
        /// </summary>
        public bool UpdateDetectionList() 
        {
            EnumerateSpeakerSessions();
            return EnumerateMicrophoneSessions();
        }

        /// <summary>
        /// Method: Determines if the app is a known voice app.
        /// </summary>
        public bool IsVoiceApp(string processName, string friendlyName)
        {
            // A processName match must equal a list entry after lowercasing, so it relies on
            // lowercase entries. The friendlyName substring loop lowercases each entry, so
            // "Discord Updater" becomes "discord updater", contains "discord", and returns true. A
            // null processName throws inside the try, which is logged and yields false.
            bool result = false;
            try
            {
                if (KnownVoiceApps.Contains(processName.ToLower()))
                {
                    result = true;
                }
                else
                {
                    if (friendlyName != null)
                    {
                        if (friendlyName.Length > 0)
                        {
                            var chk = friendlyName.ToLower();
                            if (KnownVoiceApps.Contains(chk))
                            {
                                result = true;
                            }
                            foreach (var voiceApp in KnownVoiceApps)
                            {
                                var chkVoice = voiceApp.ToLower();
                                if (chk.Contains(chkVoice))
                                {
                                    result = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                Logger.Log("AudioDetection.IsVoiceApp:Error: " + error.Message);
            }
            return result;
        }

        /// <summary>
        /// The answer can be stale: it reflects only the last EnumerateMicrophoneSessions pass.
        /// </summary>
        public bool IsAudioActive(int pid)
        {
            bool result = false;
            try
            {
                if (activePIDs.Contains((uint)pid))
                {
                    result = true;
                }
            }
            catch (Exception error)
            {
                Logger.Log("AudioDetection.IsAudioActive:Error: " + error.Message);
            }
            return result;
        }

        /// <summary>
        /// Same lookup as IsAudioActive but against the render-session snapshot.
        /// </summary>
        public bool IsSpeakerActive(int pid)
        {
            bool result = false;
            try
            {
                if (activeSpeakerPIDs.Contains((uint)pid))
                {
                    result = true;
                }
            }
            catch (Exception error)
            {
                Logger.Log("AudioDetection.IsAudioActive:Error: " + error.Message);
            }
            return result;
        }

        private bool EnumerateMicrophoneSessions()
        {
            bool result = false;
            try
            {
                // Clearing first keeps PIDs from earlier passes out. If an exception stops the
                // loop, the list holds only the PIDs added before it.
                activePIDs.Clear();
                MMDeviceEnumerator devEnum = new MMDeviceEnumerator();
                MMDeviceCollection devices = devEnum.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
                foreach (MMDevice device in devices)
                {
                    Console.WriteLine("Microphone Device Name: " + device.FriendlyName);
                    Console.WriteLine(String.Format("- Total sessions: {0}", device.AudioSessionManager.Sessions.Count));
                    for (int i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
                    {
                        var session = device.AudioSessionManager.Sessions[i];
                        // Sessions that exist but are inactive or expired are skipped. A process
                        // with sessions on several devices is added once per session, which
                        // Contains tolerates.
                        if (session.State == AudioSessionState.AudioSessionStateActive)
                        {
                            activePIDs.Add(session.GetProcessID);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + error.Message);
            }
            return result;
        }

        private bool EnumerateSpeakerSessions()
        {
            bool result = false;
            try
            {
                // Same pattern as the microphone pass, but over active render endpoints and with
                // no console output.
                activeSpeakerPIDs.Clear();
                MMDeviceEnumerator devEnum = new MMDeviceEnumerator();
                MMDeviceCollection devices = devEnum.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active);
                foreach (MMDevice device in devices)
                {
                    for (int i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
                    {
                        var session = device.AudioSessionManager.Sessions[i];
                        if (session.State == AudioSessionState.AudioSessionStateActive)
                        {
                            activeSpeakerPIDs.Add(session.GetProcessID);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + error.Message);
            }
            return result;
        }
    }
}
