/*
 * Output of a sequential-repeat search: the text, the next numbers to play, win and loss counters,
 * and first-completion markers.
 */
using System.Collections.Generic;

namespace KinoStats.Helpers.RestGR
{
    public class SequentialRepeatResult
    {
        public string TextResults { get; set; }
        public string PlayNext { get; set; }

        /// <summary>
        /// Starts as an empty list rather than null, so numbers can be added without creating it
        /// first.
        /// </summary>
        public List<int> PlayNextList { get; set; } = new List<int>();
        public int TimesWon { get; set; }
        public int TimesLost { get; set; }
        public int FirstToCompleteConditionsWon { get; set; }
        public int firstToCompleteConditionsWonAt { get; set; }
        public int FirstToCompleteConditionsRow { get; set; }
        /// <summary>
        /// Starts at -1 rather than 0, so it stays distinct from a real count of zero draws.
        /// </summary>
        public int FirstToCompleteConditionsWonAfterDraws { get; set; } = -1;
        public int TotalTimesPlayed { get; set; }
    }
}
