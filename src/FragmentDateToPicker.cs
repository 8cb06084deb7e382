using System;
using Android.App;

namespace KinoStats
{
    /// <summary>
    /// Date picker dialog for the end of a date range; it opens on the end date already chosen.
    /// </summary>
    public class FragmentDateToPicker : FragmentDateFromPicker
    {
        public static new readonly string TAG = "X:" + typeof(FragmentDateToPicker).Name.ToUpper();

        public static new FragmentDateToPicker NewInstance(Action<DateTime> onDateSelected)
        {
            return new FragmentDateToPicker { DateSelectedHandler = onDateSelected };
        }

        protected override DateTime InitialDate => ((MainApplication)Application.Context).DateTo;
    }
}
