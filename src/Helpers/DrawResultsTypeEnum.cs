/*
 * Two ways of reading draw results: all numbers, or any winning combination.
 */
namespace KinoStats.Helpers
{
    public enum DrawResultsTypeEnum
    {
        AllNumbers = 0,
        AnyWinningCombination = 1
    }
}
