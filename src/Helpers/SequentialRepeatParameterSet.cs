/*
 * Groups six integer spinner selections for a sequential repeat setting into one object; it has no
 * logic or validation, so any int is accepted.
 */
namespace KinoStats.Helpers
{
    public class SequentialRepeatParameterSet
    {
        public int SequentialRepeatStartUntilSpinnerSelection { get; set; }
        public int SequentialRepeatNumOfRepeatsSpinnerSelection { get; set; }
        public int SequentialRepeatNumOfPlaysSpinnerSelection { get; set; }
        public int SequentialRepeatConditionCountSpinnerSelection { get; set; }
        public int SequentialRepeatConditionSpinnerSelection { get; set; }
        public int SequentialRepeatConditionsResetSpinnerSelection { get; set; }
    }
}
