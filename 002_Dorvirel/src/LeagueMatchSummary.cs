/*
 * Holds one match's champion id, kills, deaths, assists and win flag.
 */
namespace Dorvirel
{
	public class LeagueMatchSummary
	{
		public long ChampionId { get; set; }
		public int Kills { get; set; }
		public int Deaths { get; set; }
		public int Assists { get; set; }
		public bool Win { get; set; }
	}
}
