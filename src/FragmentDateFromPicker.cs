using System;
using Android.App;
using Android.OS;
using Android.Widget;

namespace KinoStats
{
    /// <summary>
    /// Date picker dialog for the start of a search; it opens on the date already chosen and hands
    /// the picked date to the action given to NewInstance.
    /// </summary>
    public class FragmentDateFromPicker : AndroidX.Fragment.App.DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        public static readonly string TAG = "X:" + typeof(FragmentDateFromPicker).Name.ToUpper();

        protected Action<DateTime> DateSelectedHandler = delegate { };

        public static FragmentDateFromPicker NewInstance(Action<DateTime> onDateSelected)
        {
            return new FragmentDateFromPicker { DateSelectedHandler = onDateSelected };
        }

        protected virtual DateTime InitialDate => ((MainApplication)Application.Context).DateFrom;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            DateTime date = InitialDate;
            // DatePickerDialog months are zero based.
            return new DatePickerDialog(Activity, this, date.Year, date.Month - 1, date.Day);
        }

        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            DateSelectedHandler(new DateTime(year, month + 1, dayOfMonth));
        }
    }
}
