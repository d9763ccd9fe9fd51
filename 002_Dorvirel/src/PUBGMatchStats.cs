using System;

namespace Dorvirel
{
    /// <summary>
    /// One PUBG match of the player, as read from the PUBG API and kept in PUBGMatchStats.json.
    /// </summary>
    class PUBGMatchStats
    {
        public string MatchID { get; set; }
        public DateTime GameCreation { get; set; }
        public int Duration { get; set; }
        public bool IsCustomMatch { get; set; }
        public string GameMode { get; set; }
        public string ShardId { get; set; }
        public string MapName { get; set; }
        public string TitleId { get; set; }
        public string DeathType { get; set; }
        public long DBNOs { get; set; }
        public long Assists { get; set; }
        public long HeadshotKills { get; set; }
        public long Heals { get; set; }
        public long KillPlace { get; set; }
        public long KillStreaks { get; set; }
        public long Kills { get; set; }
        public long Revives { get; set; }
        public long RoadKills { get; set; }
        public long SwimKills { get; set; }
        public long TimeSurvived { get; set; }
        public long VehicleDestroys { get; set; }
        public long WeaponsAcquired { get; set; }
        public long WinPlace { get; set; }
        public float DamageDealt { get; set; }
        public float LongestKill { get; set; }
        public float RideDistance { get; set; }
        public float SwimDistance { get; set; }
        public float WalkDistance { get; set; }
    }

    /// <summary>
    /// Community averages for PUBG ("comppubgmetrics").
    /// </summary>
    class CompPUBGStats
    {
        public long Kills { get; set; }
        public long WinPlace { get; set; }
        public long TimeSurvived { get; set; }
        public long Assists { get; set; }
        public double DamageDealt { get; set; }
        public double LongestKill { get; set; }
    }
}
