/*
 * Two strings holding comparison output and its play-next suggestion.
 */
namespace KinoStats.Helpers.RestGR
{
    public class CompareResult
    {
        public string CompareResults { get; set; }
        public string ComparePlayNext { get; set; }
    }

}
