using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Dorvirel;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Norlevio.Tests
{
    /// <summary>The service's cloud commands, against the stand-in cloud server.</summary>
    public class DorvirelCloudTests : DorvirelTest
    {
        static string Send(string command, string data)
        {
            Assert.True(ServiceInterface.SendCommandToService(command, data, out string response, true));
            return response;
        }

        [Fact]
        public void WithoutTheCloudSettingEveryCloudCommandFails()
        {
            StartService();
            foreach (string command in new[] { "cloudcompdata", "cloudsystemdata", "getupgradeurl", "sendcomment", "pubgmetrics",
                "comppubgmetrics", "performancesetting", "lolmetrics", "complolmetrics" })
                Assert.True(Fails(command));
        }

        static bool Fails(string command) =>
            !ServiceInterface.SendCommandToService(command, "Beta", out string response, true) && response == "failure";

        string[] BenchmarkDataReceived() => new[] { "systemmetrics", "systemdata", "session" }.SelectMany(CloudReceived).ToArray();

        /// <summary>Waits (up to 30 s) until the cloud has received what the condition asks for.</summary>
        void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
                Thread.Sleep(100);
        }

        [Fact]
        public void BenchmarkDataIsSentOnlyWhileShared()
        {
            StartCloud();
            PrivacySetting.SetPolicy(PrivacyPolicy.Restricted);
            using (Process first = DorvirelServiceTests.StartSleep())
            using (Process second = DorvirelServiceTests.StartSleep())
                try
                {
                    DateTime start = DateTime.Now;
                    File.WriteAllText(PCLabsMain.SessionsFileName, JsonConvert.SerializeObject(new[]
                        { DorvirelServiceTests.Session(1, "sleep", first.Id, true, start, 0), DorvirelServiceTests.Session(2, "sleep", second.Id, true, start, 0) }));
                    StartService();
                    first.Kill();
                    DorvirelServiceTests.Ended(1);
                    Thread.Sleep(1000);
                    Assert.Empty(BenchmarkDataReceived());

                    PrivacySetting.SetPolicy(PrivacyPolicy.Open); // read at the next send
                    second.Kill();
                    WaitFor(() => CloudReceived("session").Length > 0);
                    Assert.Equal(2, (int)JObject.Parse(CloudReceived("session").Single())["SessionID"]);

                    StopService();
                    StartService();
                    WaitFor(() => CloudReceived("systemmetrics").Length > 0 && CloudReceived("systemdata").Length > 0);
                    Assert.Equal(3, BenchmarkDataReceived().Length);
                }
                finally
                {
                    foreach (Process p in new[] { first, second })
                        if (!p.HasExited) p.Kill();
                }
        }

        [Fact]
        public void CompDataIsComputedFromTheGameSessionsThatEnded()
        {
            StartCloud();
            PrivacySetting.SetPolicy(PrivacyPolicy.Open);
            DateTime start = DateTime.Now.AddMinutes(-10);
            using (Process game = DorvirelServiceTests.StartSleep())
            using (Process tool = DorvirelServiceTests.StartSleep())
                try
                {
                    AppInfoExtended played = DorvirelServiceTests.Session(1, "sleep", game.Id, true, start, 0);
                    played.FriendlyName = "Sleep Game";
                    played.bIsGame = true;
                    played.FPS = 900;
                    played.FPSSamples = 10;
                    played.Samples = 10;
                    played.totalCPU = 250;
                    AppInfoExtended other = DorvirelServiceTests.Session(2, "sleep", tool.Id, true, start, 0);
                    other.FriendlyName = "Sleep Tool"; // not a game
                    File.WriteAllText(PCLabsMain.SessionsFileName, JsonConvert.SerializeObject(new[] { played, other }));
                    StartService();
                    Assert.True(Fails("cloudcompdata"));

                    game.Kill();
                    tool.Kill();
                    int duration = DorvirelServiceTests.Ended(1).Duration;
                    DorvirelServiceTests.Ended(2);
                    WaitFor(() => CloudReceived("session").Length >= 2);
                    List<CompGameMetrics> comp = JsonConvert.DeserializeObject<List<CompGameMetrics>>(Send("cloudcompdata", ""));
                    Assert.Equal(new[] { "sleep", "All Games" }, comp.Select(c => c.GameName));
                    Assert.All(comp, c => Assert.Equal((90, 25.0, duration, duration), (c.FPS, c.CPU, c.GameTime, c.AllGamesTime)));
                }
                finally
                {
                    foreach (Process p in new[] { game, tool })
                        if (!p.HasExited) p.Kill();
                }
        }

        [Fact]
        public void UpgradeUrlNamesTheNewestPackageWhichDownloads()
        {
            StartCloud();
            string packages = Directory.CreateDirectory(Path.Combine(CloudData, "upgrades", "Beta")).FullName;
            File.WriteAllText(Path.Combine(packages, "NorleVio_202405061230.msi"), "newest");
            File.WriteAllText(Path.Combine(packages, "NorleVio_202312240900.msi"), "older");
            StartService();

            UpgradeInfo info = JsonConvert.DeserializeObject<UpgradeInfo>(Send("getupgradeurl", Branch.branch));
            Assert.Equal((new DateTime(2024, 5, 6, 12, 30, 0), "NorleVio_202405061230.msi"), (DateTime.Parse(info.Version), info.Filename));
            Assert.True(FileMover.DownloadFile(info.UpgradeURL, info.Filename));
            Assert.Equal("newest", File.ReadAllText(info.Filename));
            Assert.False(FileMover.DownloadFile(info.UpgradeURL + ".missing", "missing.msi"));
        }

        List<PerformanceSetting>[] SentSettings(int count)
        {
            WaitFor(() => CloudReceived("performancesetting").Length >= count);
            return CloudReceived("performancesetting").Select(JsonConvert.DeserializeObject<List<PerformanceSetting>>).ToArray();
        }

        [Fact]
        public void SuggestionsAreSentFirstInFullThenOnlyWhenChanged()
        {
            const string GameBar = @"HKEY_CURRENT_USER\Software\Microsoft\GameBar";
            object before = Registry.GetValue(GameBar, "AutoGameModeEnabled", null);
            Registry.SetValue(GameBar, "AutoGameModeEnabled", 0);
            try
            {
                StartCloud();
                StartService();
                var optimizations = new Optimizations();
                Func<List<Suggestion>> found = () => new List<Suggestion> { new GameMode(), new PointerPrecision() };

                Assert.True(optimizations.SaveAndSendChanges(found()));
                Assert.Equal(new[] { "Game Mode=Disabled", "Pointer Precision=" + new PointerPrecision().GetPerformanceSetting().SettingValue },
                    SentSettings(1).Single().Select(s => s.SettingName + "=" + s.SettingValue));
                Assert.True(File.Exists("PerformanceSettings.json"));

                Assert.True(optimizations.SaveAndSendChanges(found()));
                new GameMode().ActionFunction(); // the Fix button
                Assert.True(optimizations.SaveAndSendChanges(found()));
                List<PerformanceSetting>[] sent = SentSettings(2);
                Assert.Equal(2, sent.Length);
                Assert.Equal("Game Mode=Enabled;1", string.Join(",", sent[1].Select(s => s.SettingName + "=" + s.SettingValue + ";" + s.SettingChanged)));
                Assert.All(JsonConvert.DeserializeObject<List<PerformanceSetting>>(File.ReadAllText("PerformanceSettings.json")), s => Assert.Equal(0u, s.SettingChanged));
            }
            finally
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\GameBar"))
                {
                    if (before == null) key.DeleteValue("AutoGameModeEnabled", false);
                    else key.SetValue("AutoGameModeEnabled", before);
                    key.Flush();
                }
            }
        }
    }
}
