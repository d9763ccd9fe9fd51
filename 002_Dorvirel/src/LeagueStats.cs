using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dorvirel
{
    /// <summary>
    /// One League of Legends match of the player (its result, and the figures the table compares),
    /// as kept in LOLMatchStats.json and sent to the service ("lolmetrics").
    /// </summary>
    public class LOLMatchStats : LeagueMatchSummary
    {
        public string MatchID { get; set; }
        public DateTime GameCreation { get; set; }
        public long GameDuration { get; set; }
        public string GameMode { get; set; }
        public long LongestTimeSpentLiving { get; set; }
        public long GoldEarned { get; set; }
        public long GoldSpent { get; set; }
    }

    /// <summary>
    /// Community averages for League ("complolmetrics").
    /// </summary>
    class CompLOLStats
    {
        public long Kills { get; set; }
        public long Assists { get; set; }
        public long Deaths { get; set; }
        public long LongestTimeSpentLiving { get; set; }
        public long GoldEarned { get; set; }
        public long GoldSpent { get; set; }
    }

    /// <summary>
    /// Loads stored matches, fetches new ones for the summoner named in lol.txt, and builds the
    /// six-row table comparing the newest match with averages, ranks and community figures.
    /// </summary>
    class LeagueStats : SpecificGameInfo
    {
        private const string ApiKey = "YOUR_RIOT_API_KEY";
        private const string SummonerUrl = "https://na1.api.riotgames.com/lol/summoner/v4/summoners/by-name/";
        private const string MatchUrl = "https://americas.api.riotgames.com/lol/match/v5/matches/";
        private static readonly string[] StatTitles = { "Kills", "Assists", "Deaths", "Longest Time Alive", "Gold Earned", "Gold Spent" };

        /// <summary>
        /// Kept newest first by creation time, and shared by every instance because it is static.
        /// </summary>
        public static List<LOLMatchStats> matchStats;
        static CompLOLStats compLOLStats;

        private string filename = "LOLMatchStats.json";
        List<List<string>> lastMatchRows = null;

        public LeagueStats()
        {
            ResetLeagueStats();
        }

        /// <summary>
        /// Blocks the calling thread until the fetch ends, so the constructor does not return
        /// before the data is loaded.
        /// </summary>
        public void ResetLeagueStats()
        {
            try
            {
                string filePath = Path.Combine(Directory.GetCurrentDirectory(), "lol.txt");
                if (File.Exists(filePath))
                {
                    string summonerName = File.ReadAllText(filePath).Trim();
                    if (summonerName != "")
                        GetLatestMatches(summonerName);
                }
            }
            catch (Exception e) { Logger.Log("League stats Error: " + e.Message); }
        }

        public List<LOLMatchStats> GetMatchStats()
        {
            return matchStats;
        }

        /// <summary>
        /// Matches older than six months are skipped on a first run; after that, only matches since
        /// the newest stored one are fetched.
        /// </summary>
        private bool GetLatestMatches(string summonerName)
        {
            if (matchStats == null)
                ReadMatchStats(out matchStats);
            DateTime startTime = matchStats.Count > 0 ? matchStats.Max(x => x.GameCreation) : DateTime.Now.AddMonths(-6);

            // Runs on the thread pool so its awaits never need the blocked calling thread.
            List<LOLMatchStats> newMatches = Task.Run(() => GetNewMatchStats(summonerName, startTime, matchStats)).Result;
            matchStats.AddRange(newMatches);
            matchStats.Sort((x, y) => y.GameCreation.CompareTo(x.GameCreation));
            if (newMatches.Count > 0)
                WriteMatchStats(matchStats, newMatches);

            return GetLastMatchStats(matchStats);
        }

        /// <summary>
        /// Returns false both when there is no file and when the file is unreadable; either way the
        /// out list comes back empty, never null.
        /// </summary>
        private bool ReadMatchStats(out List<LOLMatchStats> matchStats)
        {
            bool result = false;
            string filePath = Path.Combine(Environment.CurrentDirectory, filename);
            try
            {
                matchStats = new List<LOLMatchStats>();
                if (File.Exists(filePath))
                {
                    matchStats = JsonConvert.DeserializeObject<List<LOLMatchStats>>(File.ReadAllText(filePath)) ?? matchStats;
                    result = true;
                }
            }
            catch (Exception e)
            {
                Logger.Log("ReadMatchStats Error: " + e.Message);
                // A file that cannot be parsed is deleted, so the next run fetches a full history
                // again.
                File.Delete(filePath);
                matchStats = new List<LOLMatchStats>();
            }
            return result;
        }

        /// <summary>
        /// The full list goes to the file; only the new matches are sent to the service.
        /// </summary>
        private void WriteMatchStats(List<LOLMatchStats> matchStats, List<LOLMatchStats> newMatches)
        {
            File.WriteAllText(Path.Combine(Environment.CurrentDirectory, filename), JsonConvert.SerializeObject(matchStats));
            ServiceInterface.SendCommandToService("lolmetrics", JsonConvert.SerializeObject(newMatches), out string response, false);
        }

        /// <summary>
        /// Once one response succeeds, the result is cached in a static field and reused for the
        /// rest of the process.
        /// </summary>
        private bool GetCompData(out CompLOLStats compStats)
        {
            compStats = compLOLStats;
            if (compStats != null)
                return true;

            if (ServiceInterface.SendCommandToService("complolmetrics", " ", out string response, true) == true)
            {
                List<CompLOLStats> compLOLStatsList = JsonConvert.DeserializeObject<List<CompLOLStats>>(response);
                if (compLOLStatsList != null && compLOLStatsList.Count > 0)
                {
                    compLOLStats = compLOLStatsList[0];
                    compStats = compLOLStats;
                    return true;
                }
            }
            else
            {
                Logger.Log("Error getting comp data: " + response);
            }
            return false;
        }

        /// <summary>
        /// Builds the six rows for the newest match (index 0); the list must be sorted newest
        /// first.
        /// </summary>
        private bool GetLastMatchStats(List<LOLMatchStats> matchStats)
        {
            if (matchStats.Count == 0)
                return false;

            CompLOLStats compStats = null;
            try { GetCompData(out compStats); }
            catch (Exception e) { Logger.Log("Error getting comp data: " + e.Message); }
            // -1 marks community figures as unavailable.
            compStats = compStats ?? new CompLOLStats { Kills = -1, Assists = -1, Deaths = -1, LongestTimeSpentLiving = -1, GoldEarned = -1, GoldSpent = -1 };

            lastMatchRows = new List<List<string>>
            {
                StatRow(matchStats, x => x.Kills, compStats.Kills, false, false),
                StatRow(matchStats, x => x.Assists, compStats.Assists, false, false),
                StatRow(matchStats, x => x.Deaths, compStats.Deaths, false, true),
                StatRow(matchStats, x => x.LongestTimeSpentLiving, compStats.LongestTimeSpentLiving, true, false),
                StatRow(matchStats, x => x.GoldEarned, compStats.GoldEarned, false, false),
                StatRow(matchStats, x => x.GoldSpent, compStats.GoldSpent, false, false)
            };
            return true;
        }

        /// <summary>
        /// This match, the average (truncated), "rank of count" and the community figure. The rank
        /// is 1 + the number of better matches, so ties share the best rank; for deaths fewer is
        /// better.
        /// </summary>
        private static List<string> StatRow(List<LOLMatchStats> matches, Func<LOLMatchStats, long> stat, long comp, bool isTime, bool fewerIsBetter)
        {
            long value = stat(matches[0]);
            int rank = matches.Count(x => fewerIsBetter ? stat(x) < value : stat(x) > value) + 1;
            Func<long, string> text = v => isTime && v >= 0 ? string.Format("{0:D2}:{1:D2}", v / 60, v % 60) : v.ToString();
            return new List<string> { text(value), text((long)matches.Average(stat)), rank + " of " + matches.Count, text(comp) };
        }

        /// <summary>
        /// Fills six rows of four cells each: this match, average, "rank of count", and the
        /// community figure.
        /// </summary>
        public override bool UpdateTableData()
        {
            if (lastMatchRows == null)
                return false;
            titles = new List<string>(StatTitles);
            for (int i = 0; i < 6; i++)
                rowstringlist[i] = lastMatchRows[i];
            return true;
        }

        /// <summary>
        /// Looks up the summoner, then the IDs of the matches since matchesSince, and reads each
        /// match not yet in matchStatsList. Errors end the fetch with the matches read so far.
        /// </summary>
        private static async Task<List<LOLMatchStats>> GetNewMatchStats(string summonerName, DateTime matchesSince, List<LOLMatchStats> matchStatsList)
        {
            List<LOLMatchStats> newMatches = new List<LOLMatchStats>();
            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Add("X-Riot-Token", ApiKey);
                try
                {
                    HttpResponseMessage summonerResponse = await httpClient.GetAsync(SummonerUrl + Uri.EscapeDataString(summonerName));
                    if (!summonerResponse.IsSuccessStatusCode)
                    {
                        LogError(summonerResponse);
                        return newMatches;
                    }
                    SummonerInfo summoner = JsonConvert.DeserializeObject<SummonerInfo>(await summonerResponse.Content.ReadAsStringAsync());

                    long since = new DateTimeOffset(matchesSince).ToUnixTimeSeconds();
                    HttpResponseMessage idsResponse = await httpClient.GetAsync($"{MatchUrl}by-puuid/{summoner.puuid}/ids?startTime={since}&count=20");
                    if (!idsResponse.IsSuccessStatusCode)
                    {
                        LogError(idsResponse);
                        return newMatches;
                    }
                    foreach (string matchId in JsonConvert.DeserializeObject<List<string>>(await idsResponse.Content.ReadAsStringAsync()))
                    {
                        if (matchStatsList.FindIndex(x => x.MatchID == matchId) >= 0)
                            continue;
                        HttpResponseMessage matchResponse = await httpClient.GetAsync(MatchUrl + matchId);
                        if (!matchResponse.IsSuccessStatusCode)
                        {
                            LogError(matchResponse);
                            continue;
                        }
                        JToken info = JObject.Parse(await matchResponse.Content.ReadAsStringAsync())["info"];
                        JToken player = info["participants"].FirstOrDefault(p => p["puuid"]?.ToString() == summoner.puuid);
                        if (player == null)
                            continue;
                        newMatches.Add(new LOLMatchStats
                        {
                            MatchID = matchId,
                            GameCreation = DateTimeOffset.FromUnixTimeMilliseconds((long?)info["gameCreation"] ?? 0).LocalDateTime,
                            GameDuration = (long?)info["gameDuration"] ?? 0,
                            GameMode = info["gameMode"]?.ToString() ?? string.Empty,
                            ChampionId = (long?)player["championId"] ?? 0,
                            Win = (bool?)player["win"] ?? false,
                            Kills = (int?)player["kills"] ?? 0,
                            Assists = (int?)player["assists"] ?? 0,
                            Deaths = (int?)player["deaths"] ?? 0,
                            LongestTimeSpentLiving = (long?)player["longestTimeSpentLiving"] ?? 0,
                            GoldEarned = (long?)player["goldEarned"] ?? 0,
                            GoldSpent = (long?)player["goldSpent"] ?? 0
                        });
                    }
                }
                catch (Exception e) { Logger.Log("League API Error: " + e.Message); }
            }
            return newMatches;
        }

        private static void LogError(HttpResponseMessage response)
        {
            Logger.Log(string.Format("HTTP Request Failed. Status Code: {0}, Details: {1}",
                response.StatusCode, response.Content.ReadAsStringAsync().Result));
        }
    }
}
