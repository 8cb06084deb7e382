/*
 * Marks whether a time picker sets the start or the end time.
 */
namespace KinoStats.Helpers
{
    public enum TimePickerEnum
    {
        From = 0,
        To = 1
    }
}
