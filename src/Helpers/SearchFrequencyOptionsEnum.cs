/*
 * Chooses whether a frequency search ranks by more or by fewer occurrences.
 */
namespace KinoStats.Helpers
{
    public enum SearchFrequencyOptionsEnum
    {
        More = 0,
        Less = 1
    }
}
