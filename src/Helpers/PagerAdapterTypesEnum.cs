/*
 * Five pager adapter kinds with fixed integer values from 0 to 4.
 */
namespace KinoStats.Helpers
{
    public enum PagerAdapterTypesEnum
    {
        OddEven = 0,
        Search = 1,
        Columns = 2,
        Settings = 3,
        Information = 4
    }
}
