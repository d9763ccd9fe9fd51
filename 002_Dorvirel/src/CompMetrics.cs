/*
 * Holds an Id, a Region and JSON text. A new instance starts as 0, "None" and "None" rather than
 * nulls.
 */
namespace Dorvirel
{
    public class CompMetrics
    {
        public int Id { get; set; }
        public string Region { get; set; }
        public string JSONString { get; set; }
        public CompMetrics()
        {
            Id = 0;
            Region = "None";
            JSONString = "None";
        }
    }
}
