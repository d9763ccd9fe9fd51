// Stand-in for the RiotSharp library (not served): the two types Dorvirel names as field types; no member is called.
namespace RiotSharp
{
    public class RiotApi
    {
    }
}

namespace RiotSharp.Endpoints.SummonerEndpoint
{
    public class Summoner
    {
    }
}
