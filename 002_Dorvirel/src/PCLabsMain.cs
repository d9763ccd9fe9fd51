using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using Newtonsoft.Json;

namespace Dorvirel
{
    /// <summary>
    /// The data service the app hosts in its own process. It answers the app's commands on the
    /// pipe ServiceInterface.PipeName (one JSON request line, one JSON string reply line) and
    /// keeps one AppInfoExtended per run of each process that has a main window, sampled every
    /// SampleIntervalSeconds and kept KeepSessionsDays in SessionsFileName.
    /// </summary>
    public partial class PCLabsMain
    {
        public const int SampleIntervalSeconds = 5;
        public const int KeepSessionsDays = 90;
        public const string SessionsFileName = "AppSessions.json";
        public const string GuidFileName = "guid.txt";
        private const int PingTimeoutMs = 500;

        private readonly object sessionsLock = new object();
        private readonly object metricsLock = new object();
        private List<AppInfoExtended> sessions = new List<AppInfoExtended>();
        /// <summary>Per process ID: its processor time and when it was read.</summary>
        private readonly Dictionary<int, Tuple<TimeSpan, DateTime>> lastCpu = new Dictionary<int, Tuple<TimeSpan, DateTime>>();
        private readonly HashSet<string> failures = new HashSet<string>();
        private readonly List<NamedPipeServerStream> connections = new List<NamedPipeServerStream>();
        private readonly FPSCalc fpsCalc = new FPSCalc();
        private readonly RTInfo rtInfo = new RTInfo();
        private AudioDetection audioDetection;
        private GameSupport gameSupport;
        private KeySystemMetrics keySystemMetrics;
        private List<PropAttributes> systemData;
        private string sessionsPath;
        private Timer sampleTimer;
        private Thread listenerThread;
        private volatile bool running;
        private int sampling;

        // Readings of the current sample that are the same for every process; null when missing.
        private double? tickCPU, tickFreeMemory, tickGPU;
        private WiFiInterfaceStats tickWiFi;

        public void OnStart()
        {
            if (running) return;
            running = true;
            sessionsPath = Path.GetFullPath(SessionsFileName);
            LoadSessions();
            audioDetection = Read("AudioDetection", () => new AudioDetection(), null);
            gameSupport = new GameSupport();
            Try("FPSCalc", fpsCalc.Start);
            listenerThread = new Thread(Listen) { IsBackground = true };
            listenerThread.Start();
            sampleTimer = new Timer(state => Sample(), null, SampleIntervalSeconds * 1000, SampleIntervalSeconds * 1000);
            new Thread(() => Try("Startup data", () => SendStartupDataToCloud(GetKeySystemMetrics(), GetSystemData()))) { IsBackground = true }.Start();
        }

        public void OnStop()
        {
            if (!running) return;
            running = false;
            sampleTimer.Dispose();
            // Wakes the listener from WaitForConnection so that it sees the stop.
            Try("Stop", () =>
            {
                using (NamedPipeClientStream wake = new NamedPipeClientStream(".", ServiceInterface.PipeName))
                    wake.Connect(1000);
            });
            listenerThread.Join(2000);
            lock (connections)
            {
                foreach (NamedPipeServerStream connection in connections)
                    connection.Dispose();
                connections.Clear();
            }
            Try("FPSCalc", fpsCalc.Stop);
            SaveSessions();
        }

        private void Listen()
        {
            while (running)
            {
                NamedPipeServerStream server = null;
                try
                {
                    server = new NamedPipeServerStream(ServiceInterface.PipeName, PipeDirection.InOut,
                        NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                    server.WaitForConnection();
                }
                catch (Exception ex)
                {
                    server?.Dispose();
                    LogOnce("Listen", ex);
                    Thread.Sleep(1000);
                    continue;
                }
                if (!running)
                {
                    server.Dispose();
                    break;
                }
                lock (connections)
                    connections.Add(server);
                new Thread(() => Serve(server)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Answers one client until it disconnects: a reply line for each request that waits for one.
        /// </summary>
        private void Serve(NamedPipeServerStream server)
        {
            try
            {
                StreamReader reader = new StreamReader(server);
                StreamWriter writer = new StreamWriter(server) { AutoFlush = true };
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    ServiceRequest request = JsonConvert.DeserializeObject<ServiceRequest>(line);
                    string response = HandleCommand(request.Command, request.Data);
                    if (request.WaitForResponse)
                        writer.WriteLine(JsonConvert.SerializeObject(response));
                }
            }
            catch (Exception ex)
            {
                if (running)
                    Logger.Log("PCLabsMain.Serve: " + ex.Message);
            }
            lock (connections)
                connections.Remove(server);
            server.Dispose();
        }

        private string HandleCommand(string command, string data)
        {
            try
            {
                if (CloudCommands.Contains(command))
                    return HandleCloudCommand(command, data);
                switch (command)
                {
                    case "appdata":
                        lock (sessionsLock)
                            return JsonConvert.SerializeObject(sessions);
                    case "systemdata":
                        return JsonConvert.SerializeObject(GetSystemData());
                    case "systemmetrics":
                        return JsonConvert.SerializeObject(GetKeySystemMetrics());
                    case "resetdata":
                        lock (sessionsLock)
                        {
                            sessions.Clear();
                            SaveSessions();
                        }
                        return "true";
                    case "appclosing":
                        SaveSessions();
                        return "true";
                }
            }
            catch (Exception ex)
            {
                Logger.Log("PCLabsMain." + command + ": " + ex.Message);
            }
            return "failure";
        }

        private List<PropAttributes> GetSystemData()
        {
            lock (metricsLock)
                return systemData ?? (systemData = SystemData.GetSystemData());
        }

        private KeySystemMetrics GetKeySystemMetrics()
        {
            lock (metricsLock)
            {
                if (keySystemMetrics == null)
                {
                    keySystemMetrics = SystemData.ReadKeySystemMetrics();
                    keySystemMetrics.GUID = GetMachineGuid();
                }
                return keySystemMetrics;
            }
        }

        /// <summary>
        /// The machine id: made once and kept in GuidFileName in the current directory.
        /// </summary>
        private static string GetMachineGuid()
        {
            string guid = "";
            try
            {
                if (File.Exists(GuidFileName))
                    guid = File.ReadAllText(GuidFileName).Trim();
                if (guid.Length == 0)
                {
                    guid = Guid.NewGuid().ToString();
                    File.WriteAllText(GuidFileName, guid);
                }
            }
            catch (Exception ex)
            {
                Logger.Log("PCLabsMain.GetMachineGuid: " + ex.Message);
            }
            return guid;
        }

        private void Sample()
        {
            if (Interlocked.Exchange(ref sampling, 1) == 1) return;
            try
            {
                DateTime now = DateTime.Now;
                tickCPU = Read<double?>("CPU", () => rtInfo.GetTotalCPU(), null);
                tickFreeMemory = Read<double?>("Free memory", () => MemoryCache.GetTotalFreeMemory(), null);
                tickGPU = Read<double?>("GPU", () => rtInfo.GetTotalGPU(), null);
                tickWiFi = ProcessUtils.GetWiFiInterfaceStats(out WiFiInterfaceStats wifi) ? wifi : null;
                Try("Audio", () => audioDetection?.UpdateDetectionList());
                List<Process> windowed = Process.GetProcesses().Where(HasMainWindow).ToList();
                Dictionary<int, long> latencies = GetLatencies(windowed);

                List<AppInfoExtended> ended = new List<AppInfoExtended>();
                bool changed;
                lock (sessionsLock)
                {
                    int count = sessions.Count;
                    foreach (Process process in windowed)
                        SampleProcess(process, now, latencies);
                    foreach (AppInfoExtended session in sessions.Where(x => x.IsRunning && !IsAlive(x, true)))
                    {
                        session.IsRunning = false;
                        session.Endtime = now;
                        session.Duration = (int)Math.Round((now - session.Starttime).TotalSeconds);
                        lastCpu.Remove(session.ProcessID);
                        ended.Add(session);
                    }
                    changed = sessions.Count != count || ended.Count > 0;
                }
                if (changed)
                    SaveSessions();
                foreach (AppInfoExtended session in ended)
                    Try("Cloud session", () => SendSessionToCloud(session));
            }
            catch (Exception ex)
            {
                LogOnce("Sample", ex);
            }
            finally
            {
                sampling = 0;
            }
        }

        /// <summary>
        /// The processes that are sampled: those with a main window.
        /// </summary>
        private static bool HasMainWindow(Process process)
        {
            try
            {
                return process.MainWindowHandle != IntPtr.Zero;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Ping round trips (ms) to the remote address of an established TCP connection of each
        /// process that has one.
        /// </summary>
        private Dictionary<int, long> GetLatencies(List<Process> processes)
        {
            Dictionary<int, long> latencies = new Dictionary<int, long>();
            Dictionary<int, IPAddress> remotes = Read("TCP table", ProcessUtils.GetTcpRemoteAddresses, null);
            if (remotes == null) return latencies;
            using (Ping ping = new Ping())
            {
                foreach (Process process in processes)
                {
                    if (!remotes.TryGetValue(process.Id, out IPAddress remote)) continue;
                    PingReply reply = Read("Ping", () => ping.Send(remote, PingTimeoutMs), null);
                    if (reply != null && reply.Status == IPStatus.Success)
                        latencies[process.Id] = reply.RoundtripTime;
                }
            }
            return latencies;
        }

        private void SampleProcess(Process process, DateTime now, Dictionary<int, long> latencies)
        {
            try
            {
                // Read before a new session is made, so that no session exists without a sample.
                TimeSpan cpuTime = process.TotalProcessorTime;
                double memory = process.WorkingSet64 / (1024.0 * 1024.0);
                AppInfoExtended s = sessions.Find(x => x.IsRunning && x.ProcessID == process.Id && x.Name == process.ProcessName) ?? NewSession(process, now);

                // CPU % since the previous sample (the first one: since the process started).
                if (!lastCpu.TryGetValue(process.Id, out Tuple<TimeSpan, DateTime> last))
                    last = Tuple.Create(TimeSpan.Zero, s.Starttime);
                lastCpu[process.Id] = Tuple.Create(cpuTime, now);
                double elapsed = (now - last.Item2).TotalMilliseconds * Environment.ProcessorCount;
                double cpu = elapsed > 0 ? Math.Min(100, (cpuTime - last.Item1).TotalMilliseconds * 100 / elapsed) : 0;

                s.Samples++;
                s.CPU += cpu;
                s.CPUCurrent = cpu;
                s.Memory += memory;
                s.MemoryCurrent = memory;
                if (tickCPU.HasValue) s.totalCPU += tickCPU.Value;
                if (tickFreeMemory.HasValue) s.totalMemory += tickFreeMemory.Value;
                if (tickGPU.HasValue) s.totalGPU += tickGPU.Value;
                if (tickWiFi != null)
                {
                    s.Signal += tickWiFi.SignalStrength;
                    s.SignalSamples++;
                }
                if (latencies.TryGetValue(process.Id, out long latency))
                {
                    s.Latency += (int)latency;
                    s.LatencySamples++;
                }

                int fps = fpsCalc.GetFPS(process.Id);
                s.FPSCurrent = fps;
                if (fps > 0)
                {
                    s.FPS += fps;
                    s.FPSSamples++;
                    if (!s.bIsGame)
                        s.bIsGame = Read("Foreground", () => ProcessUtils.IsFullScreenForeground(process.MainWindowHandle), false);
                }
                fpsCalc.GetNetworkBytes(process.Id, out long sent, out long received);
                s.BytesSentCurrent = sent;
                s.BytesReceivedCurrent = received;
                s.BytesSent += sent;
                s.BytesReceived += received;

                if (audioDetection != null && (audioDetection.IsAudioActive(process.Id) || audioDetection.IsSpeakerActive(process.Id)))
                    s.AudioActiveCount++;
                Try("GeneralCompInfo", () =>
                {
                    GeneralCompInfo.UpdateCompInfo(s);
                    GeneralCompInfo.UpdateBatteryStatus(s);
                });

                s.Endtime = now;
                s.Duration = (int)Math.Round((now - s.Starttime).TotalSeconds);
            }
            catch (Exception ex)
            {
                LogOnce("Process " + process.Id, ex);
            }
        }

        private AppInfoExtended NewSession(Process process, DateTime now)
        {
            AppInfoExtended s = new AppInfoExtended
            {
                Name = process.ProcessName,
                ProcessID = process.Id,
                SessionID = sessions.Count > 0 ? sessions.Max(x => x.SessionID) + 1 : 1,
                Starttime = Read("Start time", () => process.StartTime, now),
                Endtime = now,
                IsRunning = true,
                FriendlyName = GetFriendlyName(process)
            };
            s.bAudioApp = audioDetection != null && audioDetection.IsVoiceApp(s.Name, s.FriendlyName);
            s.bGameSupportApp = gameSupport.IsGameSupportApp(s.Name, s.FriendlyName);
            sessions.Add(s);
            return s;
        }

        /// <summary>
        /// The display name of a known game, else the file description of the executable;
        /// "File not found" when that cannot be read.
        /// </summary>
        private static string GetFriendlyName(Process process)
        {
            string name = ProcessUtils.TranslateFriendlyName(process.ProcessName);
            if (name != null) return name;
            try
            {
                return FileVersionInfo.GetVersionInfo(process.MainModule.FileName).FileDescription ?? "";
            }
            catch (Exception)
            {
                return "File not found";
            }
        }

        /// <summary>
        /// Whether the session's process still runs; with sameProgram also that its ID was not
        /// taken by another program.
        /// </summary>
        private static bool IsAlive(AppInfoExtended session, bool sameProgram)
        {
            try
            {
                using (Process process = Process.GetProcessById(session.ProcessID))
                    return !sameProgram || process.ProcessName == session.Name;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Loads the kept sessions. A session that was running when the service stopped ends at
        /// its last sample, unless its process ID still runs (the name is checked at the next
        /// sample: a process that has just been started may not have its name yet).
        /// </summary>
        private void LoadSessions()
        {
            lock (sessionsLock)
            {
                try
                {
                    sessions = File.Exists(sessionsPath)
                        ? JsonConvert.DeserializeObject<List<AppInfoExtended>>(File.ReadAllText(sessionsPath)) ?? new List<AppInfoExtended>()
                        : new List<AppInfoExtended>();
                }
                catch (Exception ex)
                {
                    Logger.Log("PCLabsMain.LoadSessions: " + ex.Message);
                    sessions = new List<AppInfoExtended>();
                }
                foreach (AppInfoExtended session in sessions.Where(x => x.IsRunning && !IsAlive(x, false)))
                    session.IsRunning = false;
            }
        }

        /// <summary>
        /// Drops the sessions that ended more than KeepSessionsDays ago and writes the rest.
        /// </summary>
        private void SaveSessions()
        {
            lock (sessionsLock)
            {
                try
                {
                    DateTime limit = DateTime.Now.AddDays(-KeepSessionsDays);
                    sessions.RemoveAll(x => !x.IsRunning && x.Endtime < limit);
                    File.WriteAllText(sessionsPath, JsonConvert.SerializeObject(sessions));
                }
                catch (Exception ex)
                {
                    Logger.Log("PCLabsMain.SaveSessions: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Runs a reading that may not exist on this machine; a failure is logged once per name.
        /// </summary>
        private T Read<T>(string what, Func<T> read, T fallback)
        {
            try
            {
                return read();
            }
            catch (Exception ex)
            {
                LogOnce(what, ex);
                return fallback;
            }
        }

        private bool Try(string what, Action action)
        {
            return Read(what, () => { action(); return true; }, false);
        }

        private void LogOnce(string what, Exception ex)
        {
            lock (failures)
                if (!failures.Add(what)) return;
            Logger.Log("PCLabsMain " + what + ": " + ex.Message);
        }
    }
}
