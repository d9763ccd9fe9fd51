/*
 * Holds a summoner's id, accountId, puuid, profile icon, revision date and level.
 */
namespace Dorvirel
{
	internal class SummonerInfo
	{
		public string id { get; set; }		
		public string accountId { get; set; }
		public string puuid { get; set; }
		public int profileIconId { get; set; }
		public ulong revisionDate { get; set; }
		public int sommonerLevel { get; set; }
	}
}
