/*
 * Daily draw counts for the current and older schedules; DownloadResults caches a day only when
 * its draw count matches one of these.
 */
namespace KinoStats.Helpers
{
    public enum DailyDrawsEnum
    { 
        AllDraws = 192,
        OldAllDraws = 180
    }
}
