using System.Collections.Generic;

namespace KinoStats.Helpers
{
    /// <summary>
    /// A draw whose numbers crowd one column: its winning column, time (HH:mm), date (yyyy-MM-dd)
    /// and the numbers of the winning column.
    /// </summary>
    public class ColumnsNumCountsResult
    {
        public int Column { get; set; }
        public string Time { get; set; }
        public string Date { get; set; }
        public List<int> WinningNumbers { get; set; } = new List<int>();
    }
}
