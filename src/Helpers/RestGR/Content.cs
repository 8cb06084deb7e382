namespace KinoStats.Helpers.RestGR
{
    /// <summary>
    /// One draw of the draws service's day list; drawTime is in epoch milliseconds.
    /// </summary>
    public class Content
    {
        public long drawId { get; set; }
        public long drawTime { get; set; }
        public WinningNumbers winningNumbers { get; set; }
    }
}
