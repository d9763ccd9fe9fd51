using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using RiotSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dorvirel
{
    public class AppUsage
    {
        public string Name { get; set; }
        public string DurationToday { get; set; }
        public string Duration30Day { get; set; }
        public int duration { get; set; }
        public int totalduration { get; set; }
        public float percentduration { get; set; }
    }
    /// <summary>
    /// Loads stored matches, fetches new ones for the player named in pubg.txt, and builds the
    /// six-row table comparing the newest match with averages, ranks and community figures.
    /// </summary>
    class PUBGStats : SpecificGameInfo
    {
        private static RiotApi api;
        private static RiotSharp.Endpoints.SummonerEndpoint.Summoner summoner;
        /// <summary>
        /// Set by GetAllMatchStats when it finishes; GetLatestMatches polls it because it does not
        /// await that task.
        /// </summary>
        private static bool listcomplete;

        private const string ApiKey = "YOUR_PUBG_API_KEY";
        private const string BaseUrl = "https://api.pubg.com/shards/steam";

        /// <summary>
        /// Kept newest first by creation time between calls, and shared by every instance because
        /// it is static.
        /// </summary>
        public static List<PUBGMatchStats> matchStats;
        static CompPUBGStats compPUBGStats;

        private string filename = "PUBGMatchStats.json";


        public PUBGStats()
        {
            ResetPUBGStats();
        }
        /// <summary>
        /// Blocks the calling thread until the fetch ends, so the constructor does not return
        /// before the data is loaded.
        /// </summary>
        public void ResetPUBGStats()
        {
            try
            {
                string strCurrentDir;
                strCurrentDir = Directory.GetCurrentDirectory();
                //read playername
                if (File.Exists(strCurrentDir + "\\pubg.txt"))
                {
                    string playername = File.ReadAllText(strCurrentDir + "\\pubg.txt");

                    // An empty file means no player, so nothing is fetched and the table stays
                    // empty.
                    if (playername != null && playername != "")
                    {
                        GetLatestMatches(playername).Wait();
                    }
                }
            }
            catch (Exception e) { Logger.Log("PUBG stats Error: " + e.Message); }
        }

        public List<PUBGMatchStats> GetMatchStats()
        {
            return matchStats;
        }

        /// <summary>
        /// Matches older than six months are skipped on a first run. When a file is loaded, the
        /// newest stored match's creation time becomes the cutoff, so older matches returned by the
        /// service are left out.
        /// </summary>
        private async Task<bool> GetLatestMatches(string playerName)
        {
            bool result = false;
            try
            {
                DateTime startTime = DateTime.Now.AddMonths(-6);
                int OldMatches = 0;
                int NewMatches = 0;
                // get match stats in old matches list
                if (matchStats == null)
                {
                    if (ReadMatchStats(out matchStats))
                    {
                        // Index 0 is the newest match because the list is saved newest first. If
                        // the file holds an empty list, this throws and the catch ends the update.
                        startTime = matchStats[0].GameCreation;
                        OldMatches = matchStats.Count;
                    }
                }
                else
                {
                    OldMatches = matchStats.Count;
                }
                listcomplete = false;
                // The task receives the shared list and appends to it. The loop below checks the
                // flag once a second until that task sets it, and the flag is set even when the
                // request fails.
                Task.Run(() => GetAllMatchStats(playerName, startTime, matchStats));
                while (!listcomplete)
                {
                    Task.Delay(1000).Wait();
                }
                // Counts only the matches appended on this run.
                NewMatches = matchStats.Count - OldMatches;
                // Newest first, so the new matches lead the list that is written and sent.
                matchStats.Sort((PUBGMatchStats x, PUBGMatchStats y) => y.GameCreation.CompareTo(x.GameCreation));
                if (NewMatches > 0)
                    WriteMatchStats(matchStats,NewMatches);

                // On return the list is sorted newest first again; the next run depends on that
                // order.
                if (GetLastMatchStats(matchStats))
                {
                    UpdateTableData();
                    result = true;
                }
            }
            catch (Exception e) { Logger.Log("PUBG stats Error: " + e.Message); }
            return result;
        }

        /// <summary>
        /// Returns false both when there is no file and when the file is unreadable; either way the
        /// out list comes back empty, never null.
        /// </summary>
        private bool ReadMatchStats(out List<PUBGMatchStats> matchStats)
        {
            bool result=false;
            try
            {
                string filePath = Path.Combine(Environment.CurrentDirectory, filename);
                if (File.Exists(filePath))
                {
                    string jsonData = File.ReadAllText(filePath);
                    matchStats = JsonConvert.DeserializeObject<List<PUBGMatchStats>>(jsonData);
                    result = true;
                }
                else
                {
                    matchStats = new List<PUBGMatchStats>();
                }                
            }
            catch (Exception e) { 
                Logger.Log("ReadMatchStats Error: " + e.Message);
                // A file that cannot be parsed is deleted, so the next run fetches a full history
                // again.
                File.Delete(filename);
                matchStats = new List<PUBGMatchStats>();
            }
            return result;
        }
        /// <summary>
        /// The first newMatchCount entries of the list are sent to the service, so those must be
        /// the new matches.
        /// </summary>
        private bool WriteMatchStats(List<PUBGMatchStats> matchStats, int newMatchCount)
        {
            bool result = false;
            string filePath = Path.Combine(Environment.CurrentDirectory, filename);
            if (newMatchCount > 0)
            {
                string matchstats = JsonConvert.SerializeObject(matchStats);
                File.WriteAllText(filePath, matchstats);
                result = true;
                List<PUBGMatchStats> LatestMatches = new List<PUBGMatchStats>();
                for (int i= 0;i < newMatchCount;i++)
                {
                    LatestMatches.Add(matchStats[i]);
                }
                string newmatches = JsonConvert.SerializeObject(LatestMatches);
                // Only the matches not yet sent are forwarded; the full list goes to the file.
                ServiceInterface.SendCommandToService("pubgmetrics", newmatches, out string response, false);
            }
            return result;
        }
        /// <summary>
        /// Once one response succeeds, the result is cached in a static field and reused for the
        /// rest of the process.
        /// </summary>
        private bool GetCompData(out CompPUBGStats compStats)
        {
            bool result = false;
            compStats = null;

            if (compPUBGStats != null)
            {
                compStats = compPUBGStats;
                return true;
            }

            if (ServiceInterface.SendCommandToService("comppubgmetrics", " ", out string response, true) == true)
            {
                List<CompPUBGStats> compPUBGStatsList = JsonConvert.DeserializeObject<List<CompPUBGStats>>(response);
                // A null or empty list leaves compStats null; the caller then falls back to
                // placeholder values.
                if (compPUBGStatsList == null) return false;
                if (compPUBGStatsList.Count > 0)
                {
                    compPUBGStats = compPUBGStatsList[0];
                    compStats = compPUBGStats;
                    result = true;
                }
            }
            else
            {
                Logger.Log("Error getting comp data: " + response);
            }
            return result;
        }

        LastMatchStats playerGameStats = null;
        int indexer = 0;
        int indexj = 0;
        string lastmatchid = "";
        public class LastMatchStats
        {
            public long Count;
            public long kills;
            public long avgkills;
            public string killsrank;
            public long compkills;
            public long winplace;
            public long avgwinplace;
            public string winplacerank;
            public long compwinplace;
            public double damagedealt;
            public long avgdamagedealt;
            public string damagedealtrank;
            public double compdamagedealt;
            public long timesurvived;
            public long avgtimesurvived;
            public long timesurvivedrank;
            public long comptimesurvived;
            public double longestkill;
            public double avglongestkill;
            public long longestkillrank;
            public double complongestkill;
            public long assists;
            public long avgassists;
            public long assistsrank;
            public long compassists;
        }
        /// <summary>
        /// Sorts the shared list in place once per stat and restores newest-first order at the end,
        /// even after an error. The newest match must be read before the first sort.
        /// </summary>
        private bool GetLastMatchStats(List<PUBGMatchStats> matchStats)
        {
            bool result = false;
            // Get the last played game stats (also an average over all stored games)
            playerGameStats = new LastMatchStats();
            try
            {
                if (GetCompData(out CompPUBGStats compStats) == false)
                {
                    // -1 marks community figures as unavailable. Assists uses 0, which cannot be
                    // told apart from a real zero.
                    compStats = new CompPUBGStats();
                    compStats.Kills = -1;
                    compStats.WinPlace = -1;
                    compStats.DamageDealt = -1;
                    compStats.TimeSurvived = -1;
                    compStats.LongestKill = -1;
                    compStats.Assists = 0;
                }

                playerGameStats.Count = matchStats.Count;
                // Index 0 must still be the newest match here, before any sort reorders the list.
                playerGameStats.kills = matchStats[0].Kills;
                playerGameStats.winplace = matchStats[0].WinPlace;
                playerGameStats.damagedealt = matchStats[0].DamageDealt;
                playerGameStats.timesurvived = matchStats[0].TimeSurvived;
                playerGameStats.longestkill = matchStats[0].LongestKill;
                playerGameStats.assists = matchStats[0].Assists;

                // kills stats
                matchStats.Sort((PUBGMatchStats x, PUBGMatchStats y) => y.Kills.CompareTo(x.Kills));
                // Averages are truncated to whole numbers. Kills 3, 4, 4 average 3.67, which shows
                // as 3.
                playerGameStats.avgkills = (long)matchStats.Average(x => x.Kills);
                // Rank is the first position holding an equal value, so ties share the best rank.
                // Kills of 5, 3, 3 give the newest 3 a rank of 2.
                playerGameStats.killsrank = (matchStats.FindIndex(x => x.Kills == playerGameStats.kills) + 1).ToString();
                playerGameStats.compkills = compStats.Kills;

                // winplace stats
                matchStats.Sort((PUBGMatchStats x, PUBGMatchStats y) => x.WinPlace.CompareTo(y.WinPlace));
                playerGameStats.avgwinplace = (long)matchStats.Average(x => x.WinPlace);
                playerGameStats.winplacerank = (matchStats.FindIndex(x => x.WinPlace == playerGameStats.winplace) + 1).ToString();
                playerGameStats.compwinplace = compStats.WinPlace;

                // damage dealt stats
                matchStats.Sort((PUBGMatchStats x, PUBGMatchStats y) => y.DamageDealt.CompareTo(x.DamageDealt));
                playerGameStats.avgdamagedealt = (long)matchStats.Average(x => x.DamageDealt);
                playerGameStats.damagedealtrank = (matchStats.FindIndex(x => x.DamageDealt == playerGameStats.damagedealt) + 1).ToString();
                playerGameStats.compdamagedealt = compStats.DamageDealt;

                // time survived stats
                matchStats.Sort((PUBGMatchStats x, PUBGMatchStats y) => y.TimeSurvived.CompareTo(x.TimeSurvived));
                playerGameStats.avgtimesurvived = (long)matchStats.Average(x => x.TimeSurvived);
                playerGameStats.timesurvivedrank = (matchStats.FindIndex(x => x.TimeSurvived == playerGameStats.timesurvived) + 1);
                playerGameStats.comptimesurvived = compStats.TimeSurvived;

                // longest kill stats
                matchStats.Sort((PUBGMatchStats x, PUBGMatchStats y) => y.LongestKill.CompareTo(x.LongestKill));
                // Cast to long, then stored as a double, so the average longest kill loses its
                // fraction: 123.7 becomes 123.
                playerGameStats.avglongestkill = (long)matchStats.Average(x => x.LongestKill);
                playerGameStats.longestkillrank = (matchStats.FindIndex(x => x.LongestKill == playerGameStats.longestkill) + 1);
                playerGameStats.complongestkill = compStats.LongestKill;

                // assists stats
                matchStats.Sort((PUBGMatchStats x, PUBGMatchStats y) => y.Assists.CompareTo(x.Assists));
                playerGameStats.avgassists = (long)matchStats.Average(x => x.Assists);
                playerGameStats.assistsrank = (matchStats.FindIndex(x => x.Assists == (int)playerGameStats.assists) + 1);
                playerGameStats.compassists = compStats.Assists;
                result = true;

            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + e.Message);
            }

            // put the matches back in order, newest first
            matchStats.Sort((PUBGMatchStats x, PUBGMatchStats y) => y.GameCreation.CompareTo(x.GameCreation));

            return result;
        }

        /// <summary>
        /// Fills six rows of four cells each: this match, average, "rank of count", and the
        /// community figure.
        /// </summary>
        public override bool UpdateTableData()
        {
            bool result = false;
            if (playerGameStats != null)
            {
                for (int i = 0; i < 6; i++)
                {
                    rowstringlist[i] = new List<string>();
                    switch (i)
                    {
                        case 0:
                            titles.Add("Kills");
                            rowstringlist[i].Add(playerGameStats.kills.ToString());
                            rowstringlist[i].Add(playerGameStats.avgkills.ToString());
                            rowstringlist[i].Add(playerGameStats.killsrank.ToString() + " of " + playerGameStats.Count.ToString());
                            rowstringlist[i].Add(playerGameStats.compkills.ToString());
                            break;
                        case 1:
                            titles.Add("Win Place");
                            rowstringlist[i].Add(playerGameStats.winplace.ToString());
                            rowstringlist[i].Add(playerGameStats.avgwinplace.ToString());
                            rowstringlist[i].Add(playerGameStats.winplacerank.ToString() + " of " + playerGameStats.Count.ToString());
                            rowstringlist[i].Add(playerGameStats.compwinplace.ToString());
                            break;
                        case 2:
                            titles.Add("Damage Dealt");
                            rowstringlist[i].Add(playerGameStats.damagedealt.ToString());
                            rowstringlist[i].Add(playerGameStats.avgdamagedealt.ToString());
                            rowstringlist[i].Add(playerGameStats.damagedealtrank.ToString() + " of " + playerGameStats.Count.ToString());
                            rowstringlist[i].Add(playerGameStats.compdamagedealt.ToString("0.0"));
                            break;
                        case 3:
                            titles.Add("Time Survived");
                            rowstringlist[i].Add(ConvertSecondsToString(playerGameStats.timesurvived));
                            rowstringlist[i].Add(ConvertSecondsToString(playerGameStats.avgtimesurvived));
                            rowstringlist[i].Add(playerGameStats.timesurvivedrank.ToString() + " of " + playerGameStats.Count.ToString());
                            rowstringlist[i].Add(ConvertSecondsToString(playerGameStats.comptimesurvived));
                            break;
                        case 4:
                            titles.Add("Longest Kill (m)");
                            rowstringlist[i].Add(playerGameStats.longestkill.ToString());
                            rowstringlist[i].Add(playerGameStats.avglongestkill.ToString());
                            rowstringlist[i].Add(playerGameStats.longestkillrank.ToString() + " of " + playerGameStats.Count.ToString());
                            rowstringlist[i].Add(playerGameStats.complongestkill.ToString("0.0"));
                            break;
                        case 5:
                            titles.Add("Assists");
                            rowstringlist[i].Add(playerGameStats.assists.ToString());
                            rowstringlist[i].Add(playerGameStats.avgassists.ToString());
                            rowstringlist[i].Add(playerGameStats.assistsrank.ToString() + " of " + playerGameStats.Count.ToString());
                            rowstringlist[i].Add(playerGameStats.compassists.ToString());
                            break;
                    }
                    result = true;
                }
            }
            return result;
        }

        private static string ConvertSecondsToString(long timeSurvived)
        {
            TimeSpan t = TimeSpan.FromSeconds(timeSurvived);

            // Minutes only, with hours dropped: 3725 seconds shows as 02:05, not 62:05.
            return string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
        }

        /// <summary>
        /// Appends into the caller's list, skipping IDs that are already present, and sets
        /// listcomplete when it ends, even after an error.
        /// </summary>
        private static async Task<int> GetAllMatchStats(string playerName, DateTime MatchesSince, List<PUBGMatchStats> matchStatsList)
        {
            int count = 0;
            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + ApiKey);
                httpClient.DefaultRequestHeaders.Add("Accept", "application/vnd.api+json");

                try
                {
                    HttpResponseMessage playerResponse = await httpClient.GetAsync($"{BaseUrl}/players?filter[playerNames]={playerName}");
                    if (playerResponse.IsSuccessStatusCode)
                    {
                        string playerResponseBody = await playerResponse.Content.ReadAsStringAsync();
                        JObject playerData = JObject.Parse(playerResponseBody);
                        // Takes the first player the name filter returns. An empty data array
                        // throws and the catch ends the fetch.
                        string playerId = playerData["data"][0]["id"].ToString();
                        HttpResponseMessage matchResponse = await httpClient.GetAsync($"{BaseUrl}/players/{playerId}/seasons/lifetime");

                        if (matchResponse.IsSuccessStatusCode)
                        {
                            string matchResponseBody = await matchResponse.Content.ReadAsStringAsync();
                            JObject matchData = JObject.Parse(matchResponseBody);
                            var nextlevel = matchData["data"]["relationships"];
                            // Reads only relationship keys that start with "match", whatever their
                            // case.
                            var matches = GetNextLevelTokens(nextlevel as JObject, "match");
                            List<string> matchIds = new List<string>();
                            foreach (string matchtitle in matches)
                            {
                                Console.WriteLine(matchtitle);
                                foreach (var match in matchData["data"]["relationships"][matchtitle]["data"])
                                {
                                    if (matchStatsList.FindIndex(x => x.MatchID == match["id"].ToString()) < 0)
                                        matchIds.Add(match["id"].ToString());
                                }
                            }
                            foreach (string matchId in matchIds)
                            {
                                PUBGMatchStats matchStats = await GetMatchStats(httpClient, playerName, matchId, MatchesSince);
                                if (matchStats != null)
                                {
                                    matchStatsList.Add(matchStats);
                                    count++;
                                }
                            }
                        }
                        else
                        {
                            LogError(matchResponse);
                        }
                    }
                    else
                    {
                        LogError(playerResponse);
                    }
                }
                catch (Exception e) { Logger.Log("PUBG API Error: " + e.Message); }
            }
            listcomplete = true;

            return count;
        }
        /// <summary>
        /// Replaces the static list with a new one instead of merging into it, and does not check
        /// for IDs already stored.
        /// </summary>
        private static async Task<int> GetAllMatchStats(string playerName,DateTime MatchesSince)
        {
            int count = 0;
            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + ApiKey);
                httpClient.DefaultRequestHeaders.Add("Accept", "application/vnd.api+json");

                try
                {
                    HttpResponseMessage playerResponse = await httpClient.GetAsync($"{BaseUrl}/players?filter[playerNames]={playerName}");
                    if (playerResponse.IsSuccessStatusCode)
                    {
                        string playerResponseBody = await playerResponse.Content.ReadAsStringAsync();
                        JObject playerData = JObject.Parse(playerResponseBody);
                        string playerId = playerData["data"][0]["id"].ToString();
                        HttpResponseMessage matchResponse = await httpClient.GetAsync($"{BaseUrl}/players/{playerId}/seasons/lifetime");

                        if (matchResponse.IsSuccessStatusCode)
                        {
                            string matchResponseBody = await matchResponse.Content.ReadAsStringAsync();
                            JObject matchData = JObject.Parse(matchResponseBody);
                            var nextlevel = matchData["data"]["relationships"];
                            var matches = GetNextLevelTokens(nextlevel as JObject, "match");
                            List<string> matchIds = new List<string>();
                            matchStats = new List<PUBGMatchStats>();
                            foreach (string matchtitle in matches)
                            {
                                Console.WriteLine(matchtitle);
                                foreach (var match in matchData["data"]["relationships"][matchtitle]["data"])
                                {
                                    matchIds.Add(match["id"].ToString());
                                }
                            }
                            foreach (string matchId in matchIds)
                            {
                                PUBGMatchStats matchdata = await GetMatchStats(httpClient, playerName, matchId, MatchesSince);
                                if (matchdata != null)
                                {
                                    matchStats.Add(matchdata);
                                    count++;
                                }
                            }
                        }
                        else
                        {
                            LogError(matchResponse);
                        }
                    }
                    else
                    {
                        LogError(playerResponse);
                    }
                }
                catch (Exception e) { Console.WriteLine("PUBG API Error: " + e.Message); }
            }
            listcomplete = true;

            return count;
        }

        /// <summary>
        /// Returns null when the match request fails or the match was created before matchessince.
        /// Stats stay zero if no included entry has a name equal to playername, case-sensitive.
        /// </summary>
        private static async Task<PUBGMatchStats> GetMatchStats(HttpClient httpClient, string playername, string matchId, DateTime matchessince)
        {
            HttpResponseMessage matchResponse = await httpClient.GetAsync($"{BaseUrl}/matches/{matchId}");

            if (matchResponse.IsSuccessStatusCode)
            {
                string matchResponseBody = await matchResponse.Content.ReadAsStringAsync();
                JObject matchData = JObject.Parse(matchResponseBody);
                JObject matchAttributes = GetNestedValue(matchData, "data", "attributes") as JObject;

                PUBGMatchStats stats = new PUBGMatchStats
                {
                    MatchID = matchId,
                    GameCreation = DateTime.Parse(GetNestedValue(matchAttributes, "createdAt")?.ToString() ?? DateTime.MinValue.ToString()),
                    Duration = GetNestedValue(matchAttributes, "duration")?.ToObject<int>() ?? 0,
                    IsCustomMatch = GetNestedValue(matchAttributes, "isCustomMatch")?.ToObject<bool>() ?? false,
                    GameMode = GetNestedValue(matchAttributes, "gameMode")?.ToString() ?? string.Empty,
                    ShardId = GetNestedValue(matchAttributes, "shardId")?.ToString() ?? string.Empty,
                    MapName = GetNestedValue(matchAttributes, "mapName")?.ToString() ?? string.Empty,
                    TitleId = GetNestedValue(matchAttributes, "titleId")?.ToString() ?? string.Empty
                };
                if (matchessince > stats.GameCreation)
                {
                    return null;
                }
                JArray included = GetNestedValue(matchData, "included") as JArray;
                if (included != null)
                {
                    foreach (JToken matchinfo in included)
                    {
                        if (!(GetNestedValue(matchinfo as JObject, "attributes") is JObject player))
                        {
                            continue;
                        }

                        string currentplayer = GetNestedValue(player, "stats", "name")?.ToString();

                        if (currentplayer == playername)
                        {
                            stats.DBNOs = GetNestedValue(player, "stats", "DBNOs")?.ToObject<long>() ?? 0;
                            stats.Assists = GetNestedValue(player, "stats", "assists")?.ToObject<long>() ?? 0;
                            stats.DamageDealt = GetNestedValue(player, "stats", "damageDealt")?.ToObject<float>() ?? 0.0f;
                            stats.DeathType = GetNestedValue(player, "stats", "deathType")?.ToString() ?? string.Empty;
                            stats.HeadshotKills = GetNestedValue(player, "stats", "headshotKills")?.ToObject<long>() ?? 0;
                            stats.Heals = GetNestedValue(player, "stats", "heals")?.ToObject<long>() ?? 0;
                            stats.KillPlace = GetNestedValue(player, "stats", "killPlace")?.ToObject<long>() ?? 0;
                            stats.KillStreaks = GetNestedValue(player, "stats", "killStreaks")?.ToObject<long>() ?? 0;
                            stats.Kills = GetNestedValue(player, "stats", "kills")?.ToObject<long>() ?? 0;
                            stats.LongestKill = GetNestedValue(player, "stats", "longestKill")?.ToObject<float>() ?? 0.0f;
                            stats.Revives = GetNestedValue(player, "stats", "revives")?.ToObject<long>() ?? 0;
                            stats.RideDistance = GetNestedValue(player, "stats", "rideDistance")?.ToObject<float>() ?? 0.0f;
                            stats.RoadKills = GetNestedValue(player, "stats", "roadKills")?.ToObject<long>() ?? 0;
                            stats.SwimDistance = GetNestedValue(player, "stats", "swimDistance")?.ToObject<float>() ?? 0.0f;
                            stats.SwimKills = GetNestedValue(player, "stats", "swimKills")?.ToObject<long>() ?? 0;
                            stats.TimeSurvived = GetNestedValue(player, "stats", "timeSurvived")?.ToObject<long>() ?? 0;
                            stats.VehicleDestroys = GetNestedValue(player, "stats", "vehicleDestroys")?.ToObject<long>() ?? 0;
                            stats.WalkDistance = GetNestedValue(player, "stats", "walkDistance")?.ToObject<float>() ?? 0.0f;
                            stats.WeaponsAcquired = GetNestedValue(player, "stats", "weaponsAcquired")?.ToObject<long>() ?? 0;
                            stats.WinPlace = GetNestedValue(player, "stats", "winPlace")?.ToObject<long>() ?? 0;
                        }
                    }
                }

                return stats;
            }

            LogError(matchResponse);
            return null;
        }

        /// <summary>
        /// Walks the keys one level at a time. It returns null on a missing key or on a non-object
        /// along the way; with no keys, it returns the token itself.
        /// </summary>
        private static JToken GetNestedValue(JToken jToken, params string[] keys)
        {
            foreach (var key in keys)
            {
                if (jToken is JObject obj && obj.TryGetValue(key, out jToken))
                    continue;

                return null;
            }
            return jToken;
        }

        private static void LogError(HttpResponseMessage response)
        {
            string taskDetails = response.Content.ReadAsStringAsync().Result;
            Logger.Log(string.Format("HTTP Request Failed. Status Code: {0}, Details: {1}",
                response.StatusCode, taskDetails));
        }
        private static IEnumerable<string> GetNextLevelTokens(JObject jObject, string prefix)
        {
            // Evaluated lazily, so the properties are read when the caller enumerates.
            return jObject.Properties()
                          .Where(p => p.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                          .Select(p => p.Name);
        }
    }
}
