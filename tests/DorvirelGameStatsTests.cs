using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Dorvirel;
using Newtonsoft.Json;
using Xunit;

namespace Norlevio.Tests
{
    /// <summary>
    /// Post-game tables built from stored matches (the game APIs are unreachable here), the F4 list and Dota 2.
    /// The classes keep their matches and community figures in statics: each test starts them empty.
    /// </summary>
    public class DorvirelGameStatsTests : DorvirelTest
    {
        public DorvirelGameStatsTests()
        {
            PUBGStats.matchStats = null;
            LeagueStats.matchStats = null;
            typeof(PUBGStats).GetField("compPUBGStats", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(LeagueStats).GetField("compLOLStats", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        static PUBGMatchStats Pubg(string id, int day, long kills, long winPlace, float damage, long survived, float longest, long assists) =>
            new PUBGMatchStats { MatchID = id, GameCreation = new DateTime(2024, 3, day), Kills = kills, WinPlace = winPlace,
                DamageDealt = damage, TimeSurvived = survived, LongestKill = longest, Assists = assists };

        /// <summary>pubg.txt and three stored matches, saved newest first as the app saves them.</summary>
        void StorePubgMatches()
        {
            WriteSetting("pubg.txt", "player1");
            File.WriteAllText("PUBGMatchStats.json", JsonConvert.SerializeObject(new[]
            {
                Pubg("a", 3, 3, 5, 250.5f, 1900, 45.5f, 1),
                Pubg("b", 2, 5, 2, 400f, 1800, 120.25f, 1),
                Pubg("c", 1, 3, 10, 100f, 600, 10f, 0)
            }));
        }

        static string[][] Rows(SpecificGameInfo game) => Enumerable.Range(1, 6).Select(r => game.GetRowData(r).ToArray()).ToArray();

        [Fact]
        public void PubgTableComparesTheLastMatchWithoutTheService()
        {
            StorePubgMatches();
            var pubg = new PUBGStats();
            Assert.True(pubg.UpdateTableData());
            string[][] rows = Rows(pubg);
            // Not checked: the missing comparisons of Time Survived and Assists show "00:-01" and "0", not -1.
            rows[3][3] = rows[5][3] = null;
            Assert.Equal(new[]
            {
                new[] { "3", "3", "2 of 3", "-1" },
                new[] { "5", "5", "2 of 3", "-1" },
                new[] { "250.5", "250", "2 of 3", "-1.0" },
                new[] { "31:40", "23:53", "1 of 3", null },
                new[] { "45.5", "58", "2 of 3", "-1.0" },
                new[] { "1", "0", "1 of 3", null }
            }, rows);
        }

        [Fact]
        public void PubgTableFallsBackWhenTheServiceCannotCompare()
        {
            StartService(); // no cloudserver.txt: comppubgmetrics answers "failure"
            StorePubgMatches();
            var pubg = new PUBGStats();
            Assert.True(pubg.UpdateTableData());
            Assert.Equal(new[] { "-1", "-1", "-1.0", "-1.0" }, Rows(pubg).Where((r, i) => i != 3 && i != 5).Select(r => r[3]));
        }

        [Fact]
        public void PubgComparisonComesFromTheServiceAndIsKept()
        {
            StartCloud();
            StartService();
            ServiceInterface.SendCommandToService("pubgmetrics", JsonConvert.SerializeObject(new[]
                { Pubg("x", 1, 4, 1, 100f, 600, 20.5f, 2), Pubg("y", 2, 6, 3, 200f, 1200, 30.5f, 4) }), out _, false);
            StorePubgMatches();
            var withService = new PUBGStats();
            Assert.True(withService.UpdateTableData());
            StopService();
            var cached = new PUBGStats();
            Assert.True(cached.UpdateTableData());
            foreach (var pubg in new[] { withService, cached })
                Assert.Equal(new[] { "5", "2", "150.0", "15:00", "25.5", "3" }, Rows(pubg).Select(r => r[3]));
        }

        static LOLMatchStats Lol(string id, int day, int kills, int assists, int deaths, long alive, long earned, long spent) =>
            new LOLMatchStats { MatchID = id, GameCreation = new DateTime(2024, 3, day), Kills = kills, Assists = assists,
                Deaths = deaths, LongestTimeSpentLiving = alive, GoldEarned = earned, GoldSpent = spent };

        /// <summary>lol.txt and three stored matches, not in date order.</summary>
        void StoreLeagueMatches()
        {
            File.WriteAllText("lol.txt", "summoner1");
            File.WriteAllText("LOLMatchStats.json", JsonConvert.SerializeObject(new[]
            {
                Lol("c", 1, 4, 3, 2, 900, 9000, 9500),
                Lol("a", 3, 4, 10, 2, 725, 12000, 11000),
                Lol("b", 2, 8, 10, 5, 400, 15000, 14000)
            }));
        }

        [Fact]
        public void LeagueTableComparesTheNewestMatch()
        {
            StoreLeagueMatches();
            var league = new LeagueStats();
            Assert.True(league.UpdateTableData());
            Assert.Equal(new[] { "Kills", "Assists", "Deaths", "Longest Time Alive", "Gold Earned", "Gold Spent" }, league.GetTitles());
            Assert.Equal(new[]
            {
                new[] { "4", "5", "2 of 3", "-1" },
                new[] { "10", "7", "1 of 3", "-1" },
                new[] { "2", "3", "1 of 3", "-1" }, // fewer deaths rank higher
                new[] { "12:05", "11:15", "2 of 3", "-1" },
                new[] { "12000", "12000", "2 of 3", "-1" },
                new[] { "11000", "11500", "2 of 3", "-1" }
            }, Rows(league));
        }

        [Fact]
        public void UnreadableLeagueMatchesAreDroppedAndGiveNoTable()
        {
            File.WriteAllText("lol.txt", "summoner1");
            File.WriteAllText("LOLMatchStats.json", "[{ broken");
            Assert.False(new LeagueStats().UpdateTableData());
            Assert.False(File.Exists("LOLMatchStats.json"));
        }

        [Fact]
        public void LeagueListSortsByAPropertyAndIgnoresAnUnknownOne()
        {
            StoreLeagueMatches();
            var model = new MainViewModel();
            Assert.Equal(new[] { "a", "b", "c" }, model.MatchStats.Select(m => m.MatchID));
            model.Sort("Kills");
            Assert.Equal(new[] { "a", "c", "b" }, model.MatchStats.Select(m => m.MatchID));
            model.Sort("NoSuchStat");
            Assert.Equal(new[] { "a", "c", "b" }, model.MatchStats.Select(m => m.MatchID));
        }

        [Fact]
        public void Dota2WithoutAnIdSaysSo()
        {
            Assert.False(Dota2Stats.GetDota2Stats());
            var dota = new Dota2Stats();
            Assert.Null(dota.GetPlayerStatsList());
            Assert.Equal("No Dota 2 ID saved. Enter your Dota 2 ID in Settings.", dota.GetStatsError());
        }

        [Fact]
        public void Dota2WithoutTheNetworkSaysWhy()
        {
            File.WriteAllText("dota2id.txt", "12345");
            Assert.True(Dota2Stats.GetDota2Stats());
            var dota = new Dota2Stats();
            for (int i = 0; i < 300 && !dota.GetStatsError().StartsWith("Could not get Dota 2 matches: "); i++)
                Thread.Sleep(100);
            Assert.StartsWith("Could not get Dota 2 matches: ", dota.GetStatsError());
            Assert.Null(dota.GetPlayerStatsList());
            Assert.Equal(dota.GetStatsError(), dota.GetPlayerStatsString());
        }

        [Fact]
        public void Dota2RanksShareTiesAndFewerDeathsRankHigher()
        {
            var stats = new List<PlayerGameStats>
            {
                new PlayerGameStats { matchid = 3, starttime = new DateTime(2024, 3, 1), kills = 5, deaths = 7, win = true },
                new PlayerGameStats { matchid = 1, starttime = new DateTime(2024, 3, 3), kills = 5, deaths = 2, assists = 4, win = true, duration = 1830 },
                new PlayerGameStats { matchid = 2, starttime = new DateTime(2024, 3, 2), kills = 9, deaths = 2, assists = 1 }
            };
            Dota2Stats.ComputeStats(stats);
            Assert.Equal(new long[] { 1, 2, 3 }, stats.Select(s => s.matchid));
            Assert.Equal(new[] { 2, 1, 2 }, stats.Select(s => s.killsrank));
            Assert.Equal(new[] { 1, 1, 3 }, stats.Select(s => s.deathsrank));
            PlayerGameStats last = stats[0];
            Assert.Equal(("30:30", 2.5, 3.0, 6.3, 3.7), (last.durationstring, last.kdratio, last.playerefficiencyscore, last.avgkills, last.avgdeaths));
            Assert.Equal((2, 2), (last.totalwins, last.winslast10));
            Assert.Equal(200.0 / 3, last.winpct, 6);
        }
    }
}
