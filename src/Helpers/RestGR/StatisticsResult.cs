/*
 * Statistics for one search: win flag, win and play counters, result numbers, rows to play next
 * and a found-time string; both lists start null.
 */
using System.Collections.Generic;

namespace KinoStats.Helpers.RestGR
{
    public class StatisticsResult
    {
        public bool won { get; set; }
        public int olderTimeWon { get; set; }
        public int timesWon { get; set; }
        public int timesWePlayToWon { get; set; }
        public List<int> results { get; set; }
        public List<int> rowsToPlayNext { get; set; }
        public int timesPlayed { get; set; }
        public string timeFound { get; set; }
    }

}
