/*
 * Plain property bag of lists of per-day results, win counts and play counts; it has no behaviour,
 * and every list starts null until a caller assigns it.
 */
using System.Collections.Generic;

namespace KinoStats.Helpers.RestGR
{
    public class AllDayResults
    {
        public List<int> results { get; set; }
        public List<int> timesWonFromAllDays { get; set; }
        public List<int> olderTimeWonFromAllDays { get; set; }
        public List<int> timesPlayedFromAllDays { get; set; }
        public List<string> resultsFromAllDays { get; set; }
    }

}
