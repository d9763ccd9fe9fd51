using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Dorvirel;
using Newtonsoft.Json;
using Xunit;

namespace Norlevio.Tests
{
    /// <summary>The data service as the app starts it, through its pipe client.</summary>
    public class DorvirelServiceTests : DorvirelTest
    {
        internal static AppInfoExtended Session(int id, string name, int pid, bool running, DateTime start, int seconds) =>
            new AppInfoExtended { SessionID = id, Name = name, ProcessID = pid, IsRunning = running, Starttime = start,
                Endtime = start.AddSeconds(seconds), Duration = seconds };

        internal static List<AppInfoExtended> AppData()
        {
            Assert.True(ServiceInterface.GetDataFromService("appdata", out string json));
            return JsonConvert.DeserializeObject<List<AppInfoExtended>>(json);
        }

        /// <summary>Waits (up to 30 s: the service samples every 5 s) until the session is no longer running.</summary>
        internal static AppInfoExtended Ended(int sessionId)
        {
            for (int i = 0; i < 300; i++, Thread.Sleep(100))
            {
                AppInfoExtended s = AppData().Single(x => x.SessionID == sessionId);
                if (!s.IsRunning) return s;
            }
            throw new TimeoutException("session " + sessionId + " did not end");
        }

        /// <summary>A running process named "sleep", as the service finds it by ID and name.</summary>
        internal static Process StartSleep()
        {
            Process p = Process.Start(new ProcessStartInfo("sleep", "600") { UseShellExecute = false });
            for (int i = 0; i < 100 && Process.GetProcessById(p.Id).ProcessName != "sleep"; i++)
                Thread.Sleep(100);
            return p;
        }

        /// <summary>
        /// One sample of a process, as the service's timer takes it for each process with a main window
        /// (under Mono no process has one, so the test hands it its own).
        /// </summary>
        static void Sample(PCLabsMain service, Process process)
        {
            object sessionsLock = typeof(PCLabsMain).GetField("sessionsLock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
            lock (sessionsLock)
                typeof(PCLabsMain).GetMethod("SampleProcess", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(service, new object[] { process, DateTime.Now, new Dictionary<int, long>() });
        }

        [Fact]
        public void ServiceServesSavedSessionsAndSamplesAProcessUntilItEnds()
        {
            var saved = new[] { Session(1, "game", 0, false, DateTime.Now.AddHours(-5), 3600) };
            saved[0].FPS = 600;
            saved[0].FPSSamples = 10;
            File.WriteAllText(PCLabsMain.SessionsFileName, JsonConvert.SerializeObject(saved));
            using (Process sleep = StartSleep())
                try
                {
                    StartService();
                    Assert.Equal(JsonConvert.SerializeObject(saved[0]), JsonConvert.SerializeObject(AppData().Single()));

                    Sample(Service, sleep);
                    Sample(Service, sleep);
                    AppInfoExtended sampled = AppData().Single(x => x.ProcessID == sleep.Id);
                    Assert.Equal(("sleep", 2, 2, true), (sampled.Name, sampled.SessionID, sampled.Samples, sampled.IsRunning));
                    Assert.True(sampled.MemoryCurrent > 0 && sampled.Memory > sampled.MemoryCurrent);

                    sleep.Kill();
                    AppInfoExtended ended = Ended(2);
                    Assert.Equal(ended.Starttime.AddSeconds(ended.Duration), ended.Endtime, TimeSpan.FromSeconds(1));
                }
                finally
                {
                    if (!sleep.HasExited) sleep.Kill();
                }
        }

        [Fact]
        public void ServiceResetsClosesAndRefusesUnknownCommands()
        {
            File.WriteAllText(PCLabsMain.SessionsFileName, JsonConvert.SerializeObject(new[] { Session(1, "game", 0, false, DateTime.Now.AddHours(-1), 60) }));
            StartService();
            Assert.Single(AppData());

            Assert.True(ServiceInterface.GetDataFromService("resetdata", out string reset));
            Assert.NotEqual("failure", reset);
            Assert.Empty(AppData());
            Assert.Equal("[]", File.ReadAllText(PCLabsMain.SessionsFileName));

            Assert.True(ServiceInterface.GetDataFromService("appclosing", out string closing));
            Assert.Equal("true", closing);
            Assert.False(ServiceInterface.SendCommandToService("nosuchcommand", "", out string unknown, true));
            Assert.Equal("failure", unknown);
        }

        [Fact]
        public void StopSavesTheSessionsOfTheLastNinetyDays()
        {
            DateTime now = DateTime.Now;
            File.WriteAllText(PCLabsMain.SessionsFileName, JsonConvert.SerializeObject(new[]
            {
                Session(1, "old", 0, false, now.AddDays(-91), 60),
                Session(2, "gone", int.MaxValue, true, now.AddDays(-1), 60) // its process is not running
            }));
            StartService();
            Assert.Equal(new[] { 1, 2 }, AppData().Select(s => s.SessionID));
            StopService();

            AppInfoExtended kept = JsonConvert.DeserializeObject<List<AppInfoExtended>>(File.ReadAllText(PCLabsMain.SessionsFileName)).Single();
            Assert.Equal((2, false, 60), (kept.SessionID, kept.IsRunning, kept.Duration));
        }

        [Fact]
        public void WithoutTheServiceRequestsFail()
        {
            Assert.False(ServiceInterface.ConnectToService());
            Assert.False(ServiceInterface.GetDataFromService("appdata", out string response));
            Assert.Equal("failure", response);
        }
    }
}
