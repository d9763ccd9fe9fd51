using System.Collections.Generic;
using System.IO;
using Dorvirel;
using Microsoft.Win32;
using Xunit;

namespace Norlevio.Tests
{
    /// <summary>
    /// Settings kept between starts, the voice and game-support app lists, the Real Time readings, and the
    /// mouse setting that the Analysis tab fixes.
    /// </summary>
    public class DorvirelSettingsTests : DorvirelTest
    {
        [Fact]
        public void PrivacyPolicyIsNoneUntilAccepted()
        {
            Assert.Equal(PrivacyPolicy.None, PrivacySetting.GetPolicy());
            PrivacySetting.SetPolicy(PrivacyPolicy.Restricted);
            Assert.Equal(PrivacyPolicy.Restricted, PrivacySetting.GetPolicy());
            WriteSetting("privacy.txt", "accepted");
            Assert.Equal(PrivacyPolicy.None, PrivacySetting.GetPolicy());
        }

        [Fact]
        public void BuiltInVoiceAppsMatchByProcessOrFriendlyName()
        {
            var audio = new AudioDetection();
            Assert.True(audio.IsVoiceApp("Discord", null));
            Assert.True(audio.IsVoiceApp("app", "Discord PTB"));
            Assert.False(audio.IsVoiceApp("chrome", "Google Chrome"));
            Assert.False(audio.IsVoiceApp(null, "Discord"));
        }

        [Fact]
        public void VoiceAppsReadFromTheListReplaceTheBuiltInOnes()
        {
            File.WriteAllText("VoiceApps.json", "[\"mumble\"]");
            var audio = new AudioDetection();
            Assert.True(audio.IsVoiceApp("Mumble", null));
            Assert.False(audio.IsVoiceApp("discord", null));
        }

        [Fact]
        public void AnUnreadableVoiceListFallsBackToTheBuiltInOnes()
        {
            File.WriteAllText("VoiceApps.json", "{ not a list");
            Assert.True(new AudioDetection().IsVoiceApp("discord", null));
        }

        [Fact]
        public void GameSupportAppsMatchTheBuiltInOrTheListRead()
        {
            var builtIn = new GameSupport();
            Assert.True(builtIn.IsGameSupportApp("Overwolf", null));
            Assert.True(builtIn.IsGameSupportApp("ow-electron", "Overwolf Launcher"));
            Assert.False(builtIn.IsGameSupportApp(null, "Overwolf"));

            File.WriteAllText("GameSupportApps.json", "[\"medal\"]");
            var read = new GameSupport();
            Assert.True(read.IsGameSupportApp("app", "Medal Clips"));
            Assert.False(read.IsGameSupportApp("overwolf", null));
        }

        [Fact]
        public void RealTimeSectionsHaveSafeNamesAndKeepTheirMaxima()
        {
            var rt = new RTInfo();
            List<RealTimePageSection> first = rt.GetSensorInfo(null);
            Assert.NotEmpty(first);
            var names = new HashSet<string>();
            foreach (RealTimePageSection section in first)
            {
                Assert.Matches("^[A-Za-z][A-Za-z0-9 ]*$", section.SectionTitle);
                foreach (RealTimePageSubsection sub in section.Subsections)
                {
                    Assert.Matches("^[A-Za-z][A-Za-z0-9 ]*$", sub.SubsectionTitle);
                    Assert.True(names.Add(sub.SubsectionTitle), sub.SubsectionTitle + " twice");
                    sub.MaxValue = "1000000000.0 " + sub.MaxValue.Split(' ')[1];
                    foreach (CoreInfo core in sub.SubValues)
                        core.MaxValue = "2000000000.0 " + core.MaxValue.Split(' ')[1];
                }
            }

            foreach (RealTimePageSection section in rt.GetSensorInfo(first))
                foreach (RealTimePageSubsection sub in section.Subsections)
                {
                    Assert.StartsWith("1000000000.0 ", sub.MaxValue);
                    Assert.All(sub.SubValues, core => Assert.StartsWith("2000000000.0 ", core.MaxValue));
                }
        }

        [Fact]
        public void PointerPrecisionIsTheMouseSpeedFlagAndItsFixTurnsItOff()
        {
            const string Mouse = @"HKEY_CURRENT_USER\Control Panel\Mouse";
            object before = Registry.GetValue(Mouse, "MouseSpeed", null);
            try
            {
                Registry.SetValue(Mouse, "MouseSpeed", "0");
                Assert.Equal("Off", new PointerPrecision().GetPerformanceSetting().SettingValue);
                Registry.SetValue(Mouse, "MouseSpeed", "1");
                var suggestion = new PointerPrecision();
                Assert.Equal("On", suggestion.GetPerformanceSetting().SettingValue);
                suggestion.ActionFunction(); // the Fix button
                Assert.Equal("0", Registry.GetValue(Mouse, "MouseSpeed", null));
            }
            finally
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Control Panel\Mouse"))
                {
                    if (before == null) key.DeleteValue("MouseSpeed", false);
                    else key.SetValue("MouseSpeed", before);
                }
            }
        }
    }
}
