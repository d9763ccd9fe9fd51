using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Dorvirel
{
    /// <summary>
    /// One Dota 2 match of the player, with the averages, ranks and win counts over all the
    /// matches read. Ranks count from 1 = best; ties share the best rank.
    /// </summary>
    class PlayerGameStats
    {
        public long matchid;
        public DateTime starttime;
        public bool win;
        public long duration;
        public string durationstring;
        public int durationrank;

        public long kills;
        public long deaths;
        public long assists;
        public long denies;
        public long gpm;
        public long xpm;
        public long hero_damage;
        public long tower_damage;
        public long gold;
        public long level;
        public long net_worth;
        public double kdratio;
        public double playerefficiencyscore;

        public int killsrank;
        public int deathsrank;
        public int assistsrank;
        public int deniesrank;
        public int gpmrank;
        public int xpmrank;
        public int hero_damagerank;
        public int tower_damagerank;
        public int goldrank;
        public int levelrank;
        public int net_worthrank;
        public int kdratiorank;
        public int playerefficiencyscorerank;

        public double avgkills;
        public double avgdeaths;
        public double avgtowerdamage;
        public double avgherodamage;
        public double avglevel;
        public double avggold;

        public int totalwins;
        public int winslast10;
        public double winpct;
    }

    /// <summary>
    /// Reads the recent matches of the Dota 2 player saved in dota2id.txt from the OpenDota API.
    /// GetDota2Stats starts a refresh in the background; instances read the latest results.
    /// </summary>
    class Dota2Stats
    {
        private const string BaseUrl = "https://api.opendota.com/api";

        private static List<PlayerGameStats> playerStats;
        private static string statsError = "";
        private static bool refreshing;

        /// <summary>
        /// Returns false when no refresh can start (no Dota 2 id saved).
        /// </summary>
        public static bool GetDota2Stats()
        {
            string filePath = Path.Combine(Directory.GetCurrentDirectory(), "dota2id.txt");
            string playerId = File.Exists(filePath) ? File.ReadAllText(filePath).Trim() : "";
            if (playerId == "")
            {
                statsError = "No Dota 2 ID saved. Enter your Dota 2 ID in Settings.";
                return false;
            }
            if (!refreshing)
            {
                refreshing = true;
                if (playerStats == null)
                    statsError = "Dota 2 matches are still loading.";
                Task.Run(() => RefreshStats(playerId));
            }
            return true;
        }

        /// <summary>
        /// A copy of the latest results, or null when there are none (see GetStatsError).
        /// </summary>
        public List<PlayerGameStats> GetPlayerStatsList()
        {
            List<PlayerGameStats> stats = playerStats;
            return stats == null ? null : new List<PlayerGameStats>(stats);
        }

        public string GetStatsError()
        {
            return statsError;
        }

        /// <summary>
        /// The latest match against the averages over all matches read.
        /// </summary>
        public string GetPlayerStatsString()
        {
            List<PlayerGameStats> stats = playerStats;
            if (stats == null || stats.Count == 0)
                return GetStatsError();

            PlayerGameStats last = stats[0];
            string ofTotal = " of " + stats.Count;
            return string.Format("Latest match ({0}): {1} in {2}.\r\n", last.starttime, last.win ? "Win" : "Loss", last.durationstring)
                + string.Format("Kills: {0} (average {1}, rank {2}{3})\r\n", last.kills, last.avgkills, last.killsrank, ofTotal)
                + string.Format("Deaths: {0} (average {1}, rank {2}{3})\r\n", last.deaths, last.avgdeaths, last.deathsrank, ofTotal)
                + string.Format("Tower damage: {0} (average {1}, rank {2}{3})\r\n", last.tower_damage, last.avgtowerdamage, last.tower_damagerank, ofTotal)
                + string.Format("Hero damage: {0} (average {1}, rank {2}{3})\r\n", last.hero_damage, last.avgherodamage, last.hero_damagerank, ofTotal)
                + string.Format("Level: {0} (average {1}, rank {2}{3})\r\n", last.level, last.avglevel, last.levelrank, ofTotal)
                + string.Format("Gold: {0} (average {1}, rank {2}{3})\r\n", last.gold, last.avggold, last.goldrank, ofTotal)
                + string.Format("Wins: {0}{1} ({2:0.00} %), {3} in the last 10 matches.", last.totalwins, ofTotal, last.winpct, last.winslast10);
        }

        private static async Task RefreshStats(string playerId)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    HttpResponseMessage response = await httpClient.GetAsync($"{BaseUrl}/players/{playerId}/recentMatches");
                    if (!response.IsSuccessStatusCode)
                    {
                        statsError = "Could not get Dota 2 matches: " + response.StatusCode;
                        Logger.Log("Dota2 stats Error: " + statsError);
                        return;
                    }
                    List<PlayerGameStats> stats = new List<PlayerGameStats>();
                    foreach (JToken recent in JArray.Parse(await response.Content.ReadAsStringAsync()))
                    {
                        // The match details hold denies, gold, level and net worth, which the
                        // recent matches list does not.
                        HttpResponseMessage matchResponse = await httpClient.GetAsync($"{BaseUrl}/matches/{recent["match_id"]}");
                        if (!matchResponse.IsSuccessStatusCode)
                        {
                            Logger.Log("Dota2 stats Error: match " + recent["match_id"] + " " + matchResponse.StatusCode);
                            continue;
                        }
                        PlayerGameStats match = ReadMatch(JObject.Parse(await matchResponse.Content.ReadAsStringAsync()), playerId);
                        if (match != null)
                            stats.Add(match);
                    }
                    ComputeStats(stats);
                    playerStats = stats.Count > 0 ? stats : null;
                    statsError = stats.Count > 0 ? "" : "No Dota 2 matches found for player " + playerId + ".";
                }
            }
            catch (Exception e)
            {
                statsError = "Could not get Dota 2 matches: " + e.Message;
                Logger.Log("Dota2 stats Error: " + e.Message);
            }
            finally
            {
                refreshing = false;
            }
        }

        /// <summary>
        /// The player's values in one match (OpenDota /matches/{id}); null when the player is not
        /// in it.
        /// </summary>
        private static PlayerGameStats ReadMatch(JObject match, string playerId)
        {
            JToken player = match["players"]?.FirstOrDefault(p => p["account_id"]?.ToString() == playerId);
            if (player == null)
                return null;

            return new PlayerGameStats
            {
                matchid = Value(match, "match_id"),
                starttime = DateTimeOffset.FromUnixTimeSeconds(Value(match, "start_time")).LocalDateTime,
                duration = Value(match, "duration"),
                // Slots below 128 play for Radiant.
                win = ((bool?)match["radiant_win"] ?? false) == (Value(player, "player_slot") < 128),
                kills = Value(player, "kills"),
                deaths = Value(player, "deaths"),
                assists = Value(player, "assists"),
                denies = Value(player, "denies"),
                gpm = Value(player, "gold_per_min"),
                xpm = Value(player, "xp_per_min"),
                hero_damage = Value(player, "hero_damage"),
                tower_damage = Value(player, "tower_damage"),
                gold = Value(player, "gold"),
                level = Value(player, "level"),
                net_worth = Value(player, "net_worth")
            };
        }

        private static long Value(JToken token, string name)
        {
            return (long?)token[name] ?? 0;
        }

        /// <summary>
        /// Sorts the matches newest first and fills each one's derived values, ranks, the averages
        /// and the win counts over all of them.
        /// </summary>
        public static void ComputeStats(List<PlayerGameStats> stats)
        {
            if (stats.Count == 0)
                return;
            stats.Sort((x, y) => DateTime.Compare(y.starttime, x.starttime));

            foreach (PlayerGameStats s in stats)
            {
                s.durationstring = string.Format("{0}:{1:D2}", s.duration / 60, s.duration % 60);
                s.kdratio = Math.Round((double)s.kills / Math.Max(1, s.deaths), 2);
                // KDA: kills and assists per death (plus one, so a deathless match counts).
                s.playerefficiencyscore = Math.Round((double)(s.kills + s.assists) / (s.deaths + 1), 2);
            }

            int totalwins = stats.Count(x => x.win);
            int winslast10 = stats.Take(10).Count(x => x.win);
            double winpct = 100.0 * totalwins / stats.Count;
            double avgkills = Math.Round(stats.Average(x => x.kills), 1);
            double avgdeaths = Math.Round(stats.Average(x => x.deaths), 1);
            double avgtowerdamage = Math.Round(stats.Average(x => x.tower_damage), 1);
            double avgherodamage = Math.Round(stats.Average(x => x.hero_damage), 1);
            double avglevel = Math.Round(stats.Average(x => x.level), 1);
            double avggold = Math.Round(stats.Average(x => x.gold), 1);

            foreach (PlayerGameStats s in stats)
            {
                s.totalwins = totalwins;
                s.winslast10 = winslast10;
                s.winpct = winpct;
                s.avgkills = avgkills;
                s.avgdeaths = avgdeaths;
                s.avgtowerdamage = avgtowerdamage;
                s.avgherodamage = avgherodamage;
                s.avglevel = avglevel;
                s.avggold = avggold;

                s.durationrank = Rank(stats, x => x.duration, s.duration);
                s.killsrank = Rank(stats, x => x.kills, s.kills);
                // Fewer deaths rank higher.
                s.deathsrank = stats.Count(x => x.deaths < s.deaths) + 1;
                s.assistsrank = Rank(stats, x => x.assists, s.assists);
                s.deniesrank = Rank(stats, x => x.denies, s.denies);
                s.gpmrank = Rank(stats, x => x.gpm, s.gpm);
                s.xpmrank = Rank(stats, x => x.xpm, s.xpm);
                s.hero_damagerank = Rank(stats, x => x.hero_damage, s.hero_damage);
                s.tower_damagerank = Rank(stats, x => x.tower_damage, s.tower_damage);
                s.goldrank = Rank(stats, x => x.gold, s.gold);
                s.levelrank = Rank(stats, x => x.level, s.level);
                s.net_worthrank = Rank(stats, x => x.net_worth, s.net_worth);
                s.kdratiorank = Rank(stats, x => x.kdratio, s.kdratio);
                s.playerefficiencyscorerank = Rank(stats, x => x.playerefficiencyscore, s.playerefficiencyscore);
            }
        }

        /// <summary>
        /// 1 + the number of matches with a higher value, so ties share the best rank.
        /// </summary>
        private static int Rank(List<PlayerGameStats> stats, Func<PlayerGameStats, double> stat, double value)
        {
            return stats.Count(x => stat(x) > value) + 1;
        }
    }
}
