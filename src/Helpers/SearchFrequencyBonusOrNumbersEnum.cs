/*
 * Chooses whether a frequency search counts main numbers or bonus numbers.
 */
namespace KinoStats.Helpers
{
    public enum SearchFrequencyBonusOrNumbersEnum
    {
        Numbers = 0,
        Bonus = 1
    }
}
