/*
 * Lets the user pick a date and a range of draw times, fetches that day's lottery draws over HTTP
 * and labels each draw odd, even or tied by how many of its winning numbers are odd. Each label is
 * listed with the draw's two bonus values. Click handlers wired in OnCreateView store picker
 * choices in FromDrawNumber, ToDrawNumber and the shared ApplicationState.DateFrom. The search
 * button reads them when clicked and hands them to ShowDrawsAsync, which runs ShowDraws on a
 * background task. The result is put at the top of an HTML history list, which is saved through
 * DatabaseFunctions and shown by HistoryListViewAdapter after a rebind posted to the UI thread.
 */
using System.Diagnostics;

namespace KinoStats
{
    using Android.App;
    using Android.Content;
    using Android.Views;
    using Android.Widget;
    using AndroidX.Core.Content;
    using AndroidX.Core.Text;
    using AndroidX.Fragment.App;
    using KinoStats.Helpers;
    using Microsoft.AppCenter.Analytics;
    using Microsoft.AppCenter.Crashes;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Android.Graphics;

    [Activity(Theme = "@style/AppTheme.NoActionBar")]
    public class FragmentOddEvenResults : AndroidX.Fragment.App.Fragment
    {
        #region Data

        private ProgressDialog progressDialog;
        /// <summary>
        /// Draw index for the start of the range; the default 0 opens the time picker at 08:00 (0 /
        /// 12 + 8 hours, picker slot 0 % 12 + 1 = 1, shown as "00").
        /// </summary>
        private int FromDrawNumber;
        /// <summary>
        /// Draw index for the end of the range; with 191 the time picker opens at 23:55 (191 / 12 +
        /// 8 = 23 hours, slot 191 % 12 + 1 = 12, shown as "55").
        /// </summary>
        private int ToDrawNumber = 191;

        private ListView HistoryListView;
        /// <summary>
        /// The list the adapter is bound to; it is replaced rather than edited when results arrive,
        /// so every replacement needs a new adapter to be seen.
        /// </summary>
        List<string> HistoryList = new List<string>();
        HistoryListViewAdapter HistoryListViewAdapter;

        private Switch DailySearchSwitch;
        private Spinner TimeFromSpinner;
        private Spinner TimeToSpinner;
        private AlertDialog UnlockDateRangeNotificationsAlertDialog;
        private ImageButton ShowDateRangeUnlockImageButton;
        private ImageButton ShowInstructionsImageButton;
        RelativeLayout OptionsRelativeLayout;
        private DateTime DateFrom;
        private DateTime DateTo;
        Button DateFromButton;
        Button DateToButton;
        Button ClearHistoryButton;
        Button ShowDrawsButton;
        private Spinner Spinner;
        private Spinner DateToSpinner;
        private Switch ClearSwitch;
        TextView DateTextView;
        TextView HistoryTextView;
        TextView DateToTextView;
        TextView TimeToTextView;
        TextView TimeFromTextView;
        Button TimeFromButton;
        Button TimeToButton;
        List<String> dates;
        List<String> options;
        List<int> months;
        List<int> kinoNums;
        /// <summary>
        /// Application-wide state that holds the selected date and the cancellation token source
        /// used by a search.
        /// </summary>
        MainApplication ApplicationState = (MainApplication)Android.App.Application.Context;
        Dictionary<string, string> StoredDates = new Dictionary<string, string>();
        System.Net.Http.HttpClient client;
        Uri url;
        int NOTIFICATION = Resource.String.NOTIFICATION;
        int ChooseUnluckySpinnerPosition;
        int UnluckyTimeToSpinnerPosition;
        int UnluckyTimeFromSpinnerPosition;
        int TimeFromSpinnerPosition;
        int TimeToSpinnerPosition;
        int LotteryFromSpinnerPosition;
        int LotteryToSpinnerPosition;
        int UnluckySpinnerPosition;
        int FixedDateSpinnerPosition;
        int VariableDateSpinnerPosition;
        string HistoryTextViewHTML;
        string DayResults = "";
        string KinoUrl, KinoParams;

        #endregion Data

        #region StoredValues

        /// <summary>
        /// Kept in Xamarin.Essentials preferences under the key "NotificationID"; it reads
        /// "Notification" until something is stored.
        /// </summary>
        public static string NotificationID
        {
            get
            {
                return Xamarin.Essentials.Preferences.Get("NotificationID", "Notification");
            }
            set
            {
                Xamarin.Essentials.Preferences.Set("NotificationID", value);
            }
        }

        /// <summary>
        /// HTML history text kept in preferences; it reads as an empty string until SaveHistory
        /// first writes it.
        /// </summary>
        public static string OddEvenResultsHistory
        {
            get
            {
                return Xamarin.Essentials.Preferences.Get("OddEvenResultsHistory", string.Empty);
            }
            set
            {
                Xamarin.Essentials.Preferences.Set("OddEvenResultsHistory", value);
            }
        }

        /// <summary>
        /// Preference-backed string that reads as empty when nothing has been stored.
        /// </summary>
        public static string StoredDatesList
        {
            get
            {
                return Xamarin.Essentials.Preferences.Get("StoredDatesList", string.Empty);
            }
            set
            {
                Xamarin.Essentials.Preferences.Set("StoredDatesList", value);
            }
        }

        #endregion StoredValues

        #region Methods

        private void data_TimePickerCallback(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            int hour = e.HourOfDay;
            int minute = e.Minute;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // Falls back to the activity's inflater service when the framework passes no inflater.
            if (inflater == null)
                inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);

            View view = inflater.Inflate(Resource.Layout.FragmentOddEvenResults, container, false);
            ShowInstructionsImageButton = view.FindViewById<ImageButton>(Resource.Id.showInstructionsImageButton);
            DateFromButton = view.FindViewById<Button>(Resource.Id.dateFromButton);
            TimeToTextView = view.FindViewById<TextView>(Resource.Id.timeToTextView);
            DateTextView = view.FindViewById<TextView>(Resource.Id.dateTextView);
            TimeFromTextView = view.FindViewById<TextView>(Resource.Id.timeFromTextView);
            TimeFromButton = view.FindViewById<Button>(Resource.Id.timeFromButton);
            TimeToButton = view.FindViewById<Button>(Resource.Id.timeToButton);
            ClearHistoryButton = view.FindViewById<Button>(Resource.Id.clearHistoryButton);
            ShowDrawsButton = view.FindViewById<Button>(Resource.Id.showDrawsButton);
            ClearSwitch = view.FindViewById<Switch>(Resource.Id.clearSwitch);

            TimeFromButton.Text = GetString(Resource.String.TimeFrom);
            TimeToButton.Text = GetString(Resource.String.TimeTo);

            KinoUrl = GetString(Resource.String.KinoUrl);
            KinoParams = GetString(Resource.String.KinoParams);

            // The saved history is loaded before the adapter is built, because the adapter keeps a
            // reference to whatever list HistoryList holds at that moment.
            RestoreHistoryList("OddEvenResultsHistoryListView");
            HistoryListView = view.FindViewById<ListView>(Resource.Id.HistoryListView);
            HistoryListViewAdapter = new HistoryListViewAdapter(this.Activity, HistoryList);
            HistoryListView.Adapter = HistoryListViewAdapter;
            HistoryListViewAdapter.NotifyDataSetChanged();

            ShowInstructionsImageButton.Click += (sender, e) =>
            {
                ShowInstructions();
            };

            // The lambdas read FromDrawNumber and ToDrawNumber when clicked, not when registered,
            // so each picker opens at the latest chosen time.
            TimeFromButton.Click += (sender, e) =>
            {
                ShowTimePicker(TimePickerEnum.From, FromDrawNumber, TimeFromButton);
            };

            TimeToButton.Click += (sender, e) =>
            {
                ShowTimePicker(TimePickerEnum.To, ToDrawNumber, TimeToButton);
            };

            DateFromButton.Click += (sender, e) =>
            {
                SelectDateFrom(DateFromButton);
            };

            // The handler is async, and ConfigureAwait(false) lets the remainder of ShowDrawsAsync
            // continue off the UI thread; UI updates there go through RunOnUiThread.
            ShowDrawsButton.Click += async (a, b) =>
            {
                // The switch state is read at click time: when it is on, the older history entries
                // are dropped and only the new result is kept.
                await ShowDrawsAsync(ClearSwitch.Checked, FromDrawNumber, ToDrawNumber).ConfigureAwait(false);
            };

            ClearHistoryButton.Click += (a, b) =>
            {
                PromptClearHistory();
            };

            return view;
        }

        private void SetTimeSelectionVisibility(ViewStates visibility, TextView textviewFromTime, TextView textviewToTime, Button buttonFromTime, Button buttonToTime, int topTextViewId)
        {
            textviewFromTime.Visibility = visibility;
            textviewToTime.Visibility = visibility;
            buttonFromTime.Visibility = visibility;
            buttonToTime.Visibility = visibility;
        }

        /// <summary>
        /// Builds 180 time labels spaced 5 minutes apart from the first draw time, covering 900
        /// minutes (15 hours), and binds them to the spinner with the first entry selected.
        /// </summary>
        private void SetTimeFromSpinner(Spinner spinner)
        {
            DateTime firstDrawTime = DateFunctions.GetFirstDrawTime();

            string[] times = new string[180];

            for (int i = 0; i < 180; i++)
            {
                times[i] = ConversionFunctions.ConvertDrawToTime(firstDrawTime);
                firstDrawTime = firstDrawTime.AddMinutes(5);
            }

            var adapter = new ArrayAdapter(this.Activity, Android.Resource.Layout.SimpleSpinnerItem, times);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spinner.Adapter = adapter;
            spinner.SetSelection(0);
        }

        /// <summary>
        /// Builds the same 180 five-minute labels as SetTimeFromSpinner; only the preselected
        /// position differs.
        /// </summary>
        private void SetTimeToSpinner(Spinner spinner)
        {
            DateTime firstDrawTime = DateFunctions.GetFirstDrawTime();

            string[] times = new string[180];

            for (int i = 0; i < 180; i++)
            {
                times[i] = ConversionFunctions.ConvertDrawToTime(firstDrawTime);
                firstDrawTime = firstDrawTime.AddMinutes(5);
            }

            var adapter = new ArrayAdapter(this.Activity, Android.Resource.Layout.SimpleSpinnerItem, times);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spinner.Adapter = adapter;
            spinner.SetSelection(191);
        }

        private void RestoreHistoryList(string historyListViewKey)
        {
            // Replaces the list reference, so it must run before an adapter is bound to
            // HistoryList.
            HistoryList = DatabaseFunctions.RetrieveHistoryList(historyListViewKey);
        }

        private void UpdateHistoryList(string result)
        {
            // The newest result goes to the top. The calling thread builds a new list, so the one
            // the adapter shows never changes under it, and the rebind is posted to the UI thread.
            HistoryList = HistoryList.Prepend(result).ToList();

            Activity.RunOnUiThread(() => {
                HistoryListViewAdapter = new HistoryListViewAdapter(this.Activity, HistoryList);
                HistoryListView.Adapter = HistoryListViewAdapter;
                HistoryListViewAdapter.NotifyDataSetChanged();
            });
        }

        private void ClearHistoryList()
        {
            // Runs on the UI thread so the list the adapter is showing is emptied there, then
            // rebinds a fresh adapter over it.
            Activity.RunOnUiThread(() => {
                HistoryList.Clear();
                HistoryListViewAdapter = new HistoryListViewAdapter(this.Activity, HistoryList);
                HistoryListView.Adapter = HistoryListViewAdapter;
                HistoryListViewAdapter.NotifyDataSetChanged();
            });
        }

        /// <summary>
        /// Shows the loading message, puts the draw range in order, and runs the fetch and count on
        /// a background task tied to the shared cancellation token. Any exception thrown inside the
        /// task is recorded with Crashes and goes no further, so the await mainly sees cancellation
        /// from the token before the task starts.
        /// </summary>
        private async Task ShowDrawsAsync(bool isDeleteHistoryChecked, int timeFromPosition, int timeToPosition)
        {
            Analytics.TrackEvent(typeof(FragmentOddEvenResults).Name + ".ShowDrawsAsync");
            ((MainActivity)Activity).DisplayLoadingMessage(true, GetString(Resource.String.DialogMessageSearchingDraws), GetString(Resource.String.PleaseWait));
            // Makes the range ascending, so picking the end time before the start time still
            // searches the same span; for example, 30 and 10 become 10 and 30.
            SwapTimePositionsIfFromLargerThanTo(ref timeFromPosition, ref timeToPosition);

            Task task = Task.Run(async () => {
                try
                {
                    // Reads ApplicationState.DateFrom when the task runs, so the date picked in
                    // SelectDateFrom or elsewhere is used.
                    string dayResults = await ShowDraws(ApplicationState.DateFrom, timeFromPosition, timeToPosition, ApplicationState.GetCancellationToken()).ConfigureAwait(false);

                    // ShowDraws returns an empty string after a network failure or a no-connection
                    // reply. A day with no matching draws still returns a message, so that case is
                    // stored in the history.
                    if (!string.IsNullOrEmpty(dayResults))
                    {
                        // The date range is built from DateFrom to DateFrom, because a search
                        // covers exactly one day.
                        string resultsMessage = DisplayFunctions.BoldText(GetString(Resource.String.Results)) + DateFunctions.ConvertDateRangeToGreekString(ApplicationState.DateFrom, ApplicationState.DateFrom, GetString(Resource.String.To)) + DisplayFunctions.NextLine() + dayResults;

                        // Clearing happens before the insert below, so when the switch is on, the
                        // new result is the only entry left. A new empty list is taken, so the
                        // list the adapter shows is not emptied from this thread.
                        if (isDeleteHistoryChecked)
                        {
                            HistoryList = new List<string>();
                        }

                        UpdateHistoryList(resultsMessage);
                        // The history is saved after UpdateHistoryList has swapped in the new list
                        // on this thread, so the stored copy already includes the new entry.
                        DatabaseFunctions.SaveHistoryList(HistoryList, "OddEvenResultsHistoryListView");

                        ((MainActivity)Activity).ShowSearchResults(resultsMessage);
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }, ApplicationState.GetCancellationToken());

            try
            {
                await task.ConfigureAwait(false);
            }
            catch (TaskCanceledException canceledEx)
            {
                System.Console.WriteLine("TaskCanceledException thrown with message: " + canceledEx.Message);
            }
            catch (ObjectDisposedException disposedEx)
            {
                System.Console.WriteLine("ObjectDisposedException thrown with message: " + disposedEx.Message);
                ((MainActivity)Activity).DisplayLoadingMessage(false, "Saving Data to the Server", "Please wait...");
            }
            catch (OperationCanceledException opCancelledEx)
            {
                System.Console.WriteLine("OperationCanceledException thrown with message: " + opCancelledEx.Message);
                ((MainActivity)Activity).DisplayLoadingMessage(false, "Saving Data to the Server", "Please wait...");
            }
            finally
            {
                // The finally block disposes the token source and hides the loading message
                // whether the task completed, failed or was cancelled.
                ApplicationState.DisposeCancellationTokenSource();
                ((MainActivity)Activity).DisplayLoadingMessage(false, "Saving Data to the Server", "Please wait...");
            }

            ((MainActivity)Activity).DisplayLoadingMessage(false, "Saving Data to the Server", "Please wait...");
        }


        private static void SwapTimePositionsIfFromLargerThanTo(ref int timeFromPosition, ref int timeToPosition)
        {
            if (timeFromPosition > timeToPosition)
            {
                int tmpPosition = timeFromPosition;
                timeFromPosition = timeToPosition;
                timeToPosition = tmpPosition;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Refreshes the date button from the shared ApplicationState.DateFrom each time the
            // fragment comes back, so a date changed while it was paused is shown.
            SetDateRange();

            ((MainActivity)Activity).LoadFullScreenAd();
        }

        private void UpdateHistory(string resultMessage)
        {
            Activity.RunOnUiThread(() => {
                // Puts the new message ahead of the earlier HTML with two line breaks between
                // them; SaveHistory later turns the first double break into a single one.
                HistoryTextViewHTML = resultMessage + DisplayFunctions.NextLine() + DisplayFunctions.NextLine() + HistoryTextViewHTML;
                HistoryTextView.SetText(HtmlCompat.FromHtml(HistoryTextViewHTML, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);
            });
        }

        private void LoadHistory()
        {
            // Reads the stored HTML back into the in-memory copy that UpdateHistory prepends to,
            // so new results are added on top of the saved ones.
            HistoryTextViewHTML = FragmentOddEvenResults.OddEvenResultsHistory;
            HistoryTextView.SetText(HtmlCompat.FromHtml(FragmentOddEvenResults.OddEvenResultsHistory, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);
        }

        private void ShowTimePicker(TimePickerEnum timePickerEnum, int drawNumber, Button button)
        {
            // Opens two pickers for a draw index: hours run from 8 to 23, and minutes use slots 1
            // to 12 shown as five-minute labels.
            View view = this.LayoutInflater.Inflate(Resource.Layout.TimePickerSelector, null);

            NumberPicker hoursNumberPicker = view.FindViewById<NumberPicker>(Resource.Id.timeFromNumberPicker);
            NumberPicker minutesNumberPicker = view.FindViewById<NumberPicker>(Resource.Id.timeToNumberPicker);
            string[] stringMinutes = new string[] { "00", "05", "10", "15", "20", "25", "30", "35", "40", "45", "50", "55" };
            // Twelve draws per hour starting at 08:00. For example, draw 14 gives 14 / 12 + 8 = 9
            // hours and slot 14 % 12 + 1 = 3, which is shown as "10", so 09:10.
            int hours = (drawNumber / 12) + 8;
            int minutes = ((drawNumber % 12) + 1);

            hoursNumberPicker.MinValue = 8;
            hoursNumberPicker.MaxValue = 23;
            hoursNumberPicker.Value = hours;

            minutesNumberPicker.MinValue = 1;
            minutesNumberPicker.MaxValue = 12;
            minutesNumberPicker.Value = minutes;
            minutesNumberPicker.SetDisplayedValues(stringMinutes);

            new AlertDialog.Builder(this.Activity, Resource.Style.alertDialogTheme)
                .SetTitle(GetString(Resource.String.SelectTime))
                .SetView(view)
                .SetPositiveButton(GetString(Android.Resource.String.Ok), (s, ex) =>
                {
                    // Picker slots are 1-based, so the slot is reduced by one to index
                    // stringMinutes; slot 12 maps to "55".
                    SetTimePicker(timePickerEnum, button, hoursNumberPicker.Value, stringMinutes[minutesNumberPicker.Value - 1]);
                })
                .Show();
        }
        /// <summary>
        /// Turns the chosen hour and minute label back into a draw index for the From or To end of
        /// the range, then shows the time on the button with the hour zero-padded, for example 9
        /// and "05" give "09" + separator + "05".
        /// </summary>
        private void SetTimePicker(TimePickerEnum timePickerEnum, Button button, int hour, string minute)
        {
            if (timePickerEnum == TimePickerEnum.From)
            {
                FromDrawNumber = ConversionFunctions.ConvertTimePickerSelectionToDrawNumber(hour, minute);
            }
            else if (timePickerEnum == TimePickerEnum.To)
            {
                ToDrawNumber = ConversionFunctions.ConvertTimePickerSelectionToDrawNumber(hour, minute);
            }

            button.Text = hour.ToString("00", CultureInfo.InvariantCulture) + GetString(Resource.String.Colon) + minute;
        }

        private void ShowInstructions()
        {
            // Builds the instructions dialog from HTML: a feature title and instruction text, then
            // a single note message followed by the shared history description, under a centred
            // white custom title. OK only closes it.
            View view = this.LayoutInflater.Inflate(Resource.Layout.HtmlTextview, null);
            TextView textviewInstructionsTitle = view.FindViewById<TextView>(Resource.Id.textviewDescriptionTitle);
            TextView textviewInstructions = view.FindViewById<TextView>(Resource.Id.textviewDescription);
            string instructionsTitleHtml = DisplayFunctions.GetFeatureHtmlDescription(GetString(Resource.String.Instructions2), GetString(Resource.String.InstructionsText, GetString(Resource.String.SearchCriteriaCaption)), true);
            textviewInstructionsTitle.SetText(HtmlCompat.FromHtml(instructionsTitleHtml, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);

            List<Message> messages = new List<Message>();
            messages.Add(new Message() { Content = GetString(Resource.String.InstructionsNote), Title = GetString(Resource.String.ResultDescriptionMistake) });
            string instructionsHtml = DisplayFunctions.GetHtmlText(messages) + DisplayFunctions.GetHistoryHtmlDescription();
            textviewInstructions.SetText(HtmlCompat.FromHtml(instructionsHtml, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);

            TextView title = DisplayFunctions.GetHTMLTitle(new TextView(this.Activity), GetString(Resource.String.SearchCriteriaCaption2), (int)Resources.GetDimension(Resource.Dimension.AlertTitleFontSize), GravityFlags.Center, Android.Graphics.Color.White);

            new AlertDialog.Builder(this.Activity, Resource.Style.alertDialogTheme)
                .SetCustomTitle(title)
                .SetView(view)
                .SetPositiveButton(GetString(Android.Resource.String.Ok), (s, ex) => { })
                .Show();
        }

        private void SetDateRange()
        {
            // Only the start date is shown, because searches cover a single day.
            DateFromButton.Text = DateFunctions.ConvertDateToGreekString(ApplicationState.DateFrom);
        }

        /// <summary>
        /// Fetches one day's draws, keeps those between the two draw indexes, and returns one HTML
        /// line per draw. Each line has the draw time, an odd, even or tied label and the two bonus
        /// values. The result is also left in the DayResults field. It returns an empty string
        /// after a no-connection reply or an IOException, and rethrows other fetch errors after
        /// showing an error message.
        /// </summary>
        private async Task<string> ShowDraws(DateTime dateFrom, int timeFromPosition, int timeToPosition, CancellationToken ct)
        {
            string processDate = DateFunctions.ConvertDateToString(dateFrom);
            // The same date is used for both ends of the query, so the request covers exactly one
            // day.
            url = GetDrawsFunctions.GetKinoUrl(KinoUrl, processDate, processDate, KinoParams);
            string resultsJson = "";

            try
            {
                resultsJson = await GetDrawsFunctions.GetDraws(url, processDate).ConfigureAwait(false);

                // GetDraws reports a missing connection with this marker string rather than an
                // exception, so it is checked before the text is parsed as JSON.
                if (resultsJson == "Error_NoInternetConnection")
                {
                    ((MainActivity)Activity).ShowNoInternetConnectionSnackbarMessage();
                    return string.Empty;
                }
            }
            catch (IOException networkDownEx)
            {
                Crashes.TrackError(networkDownEx);
                System.Console.WriteLine("networkDownEx thrown with message: " + networkDownEx.Message);
                ((MainActivity)Activity).ShowUnableToGetDrawsErrorSnackbarMessage();
                return string.Empty;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                System.Console.WriteLine("ex thrown with message: " + ex.Message);
                ((MainActivity)Activity).ShowUnableToGetDrawsErrorSnackbarMessage();
                throw;
            }

            // Cancellation is checked only after the download finishes.
            // ThrowIfCancellationRequested raises OperationCanceledException, which leaves this
            // method before any parsing.
            if (ApplicationState.GetCancellationToken().IsCancellationRequested)
            {
                System.Console.WriteLine(GetString(Resource.String.TaskCancelledMessage));
                ApplicationState.GetCancellationToken().ThrowIfCancellationRequested();
            }

            Helpers.RestGR.RootObject jsonResult = JsonConvert.DeserializeObject<Helpers.RestGR.RootObject>(resultsJson);
            // The draw indexes are turned into times of day so that draws outside the chosen range
            // are dropped before counting.
            jsonResult = ConversionFunctions.RemoveUnselectedDraws(
                ConversionFunctions.ConvertDrawNumberToTimeSpan(timeFromPosition),
                ConversionFunctions.ConvertDrawNumberToTimeSpan(timeToPosition),
                jsonResult);

            int drawsNumber = 0;
            int drawsEvenNumber = 0;
            int drawsOddNumber = 0;
            int drawsTiedNumber = 0;

            List<int> drawsTotalMax = new List<int>();
            List<int> drawsTotalOdd = new List<int>();
            List<int> drawsTotalEven = new List<int>();
            List<int> drawTotalTied = new List<int>();
            List<String> drawTotalNumberMax = new List<String>();
            List<String> drawTotalNumberOdd = new List<String>();
            List<String> drawTotalNumberEven = new List<String>();
            List<int> lastWinningNumberOccurence = new List<int>();
            List<int> drawsTotalDigits = new List<int>();
            List<int> firstWinningNumbers = new List<int>();

            for (int k = 0; k < 10; k++)
            {
                lastWinningNumberOccurence.Add(0);
                drawsTotalMax.Add(0);
                drawsTotalDigits.Add(0);
                firstWinningNumbers.Add(0);
            }

            // DayResults is a field, so it is cleared here; otherwise text from an earlier search
            // would be kept.
            DayResults = string.Empty;

            for (int i = 0; i < 71; i++)
            {
                drawTotalTied.Add(0);
                drawsTotalEven.Add(0);
                drawsTotalOdd.Add(0);
                drawTotalNumberMax.Add(string.Empty);
                drawTotalNumberEven.Add(string.Empty);
                drawTotalNumberOdd.Add(string.Empty);
            }

            drawsNumber = 0;

            for (; drawsNumber < jsonResult.content.Count; drawsNumber++)
            {
                if (drawsNumber + 1 <= jsonResult.content.Count)
                {
                    int currentDrawOdd = 0;

                    // Only the digit counts are reset for each draw. The positions in
                    // lastWinningNumberOccurence carry over from earlier draws until they are
                    // overwritten.
                    for (int j = 0; j < 10; j++)
                    {
                        drawsTotalMax[j] = 0;
                    }

                    // Counts the odd winning numbers in this draw and tallies the last digit of
                    // each number in drawsTotalMax, recording the position where each digit was
                    // last seen.
                    for (int i = 0; i < jsonResult.content[drawsNumber].winningNumbers.list.Count; i++)
                    {
                        if (KinoStats.Helpers.DisplayFunctions.IsOdd(jsonResult.content[drawsNumber].winningNumbers.list[i]))
                        {
                            currentDrawOdd++;
                        }

                        switch (jsonResult.content[drawsNumber].winningNumbers.list[i] % 10)
                        {
                            case 0: drawsTotalMax[0]++; lastWinningNumberOccurence[0] = i; break;
                            case 1: drawsTotalMax[1]++; lastWinningNumberOccurence[1] = i; break;
                            case 2: drawsTotalMax[2]++; lastWinningNumberOccurence[2] = i; break;
                            case 3: drawsTotalMax[3]++; lastWinningNumberOccurence[3] = i; break;
                            case 4: drawsTotalMax[4]++; lastWinningNumberOccurence[4] = i; break;
                            case 5: drawsTotalMax[5]++; lastWinningNumberOccurence[5] = i; break;
                            case 6: drawsTotalMax[6]++; lastWinningNumberOccurence[6] = i; break;
                            case 7: drawsTotalMax[7]++; lastWinningNumberOccurence[7] = i; break;
                            case 8: drawsTotalMax[8]++; lastWinningNumberOccurence[8] = i; break;
                            case 9: drawsTotalMax[9]++; lastWinningNumberOccurence[9] = i; break;
                            default: break;
                        }
                    }
                    short maxTotal = (short)drawsTotalMax.Max();
                    int topItem = drawsTotalMax.IndexOf(maxTotal);
                    short firstOccurence = (short)lastWinningNumberOccurence[topItem];

                    for (int j = 0; j < 10; j++)
                    {
                        if (drawsTotalMax[j] == maxTotal)
                        {
                            int currentOccurence = lastWinningNumberOccurence[j];

                            if (currentOccurence < firstOccurence)
                            {
                                topItem = j;
                                firstOccurence = (short)currentOccurence;
                            }
                        }
                    }

                    string drawTime = DisplayFunctions.ConvertUnixTimeToStringTime(jsonResult.content[drawsNumber].drawTime);

                    // For a 20-number draw, more than 10 odd numbers is labelled odd and exactly
                    // 10 is a tie; anything else, for example 9 odd and 11 even, is labelled even.
                    if (currentDrawOdd > 10)
                    {
                        DayResults += DisplayFunctions.BoldText(drawTime) + ": " + GetString(Resource.String.OddEvenResultsText) + GetString(Resource.String.OddDrawsResults);
                        drawsOddNumber++;
                    }
                    else if (currentDrawOdd == 10)
                    {
                        DayResults += DisplayFunctions.BoldText(drawTime) + ": " + GetString(Resource.String.OddEvenResultsText) + GetString(Resource.String.TiedDrawsResults);
                        drawsTiedNumber++;
                    }
                    else
                    {
                        DayResults += DisplayFunctions.BoldText(drawTime) + ": " + GetString(Resource.String.OddEvenResultsText) + GetString(Resource.String.EvenDrawsResults);
                        drawsEvenNumber++;
                    }

                    // Appends the first bonus entry and the winning column of the side bets, then
                    // a line break that ends this draw's line.
                    DayResults += GetString(Resource.String.BonusAmountLabel) + jsonResult.content[drawsNumber].winningNumbers.bonus[0].ToString() + ", ";
                    DayResults += GetString(Resource.String.BonuxXAmountLabel) + jsonResult.content[drawsNumber].winningNumbers.sidebets.winningColumn.ToString() + DisplayFunctions.NextLine();
                }
            }

            if (string.IsNullOrEmpty(DayResults))
            {
                // A day or time range with no draws gives a non-empty message, so the caller still
                // records the search in the history.
                DayResults = GetString(Resource.String.NoWinningNumbers);
            }

            // Strips the trailing line break left after the last draw.
            DayResults = DisplayFunctions.RemoveLastBreakLine(DayResults);

            return DayResults;
        }
        /// <summary>
        /// Opens a date dialog whose callback writes the chosen date into the shared
        /// ApplicationState.DateFrom, which the next search reads, and updates the button label.
        /// </summary>
        private void SelectDateFrom(Button dateButton)
        {
            FragmentDateFromPicker dialog = FragmentDateFromPicker.NewInstance(dateSelected => {
                ApplicationState.DateFrom = dateSelected;
                dateButton.Text = DateFunctions.ConvertDateToGreekString(dateSelected);
            });

            AndroidX.Fragment.App.FragmentManager fm = Activity.SupportFragmentManager;
            dialog.Show(fm, FragmentDateFromPicker.TAG);
        }
        private void LotteryFromSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Stores the selected position for later use.
            LotteryFromSpinnerPosition = e.Position;
        }
        /// <summary>
        /// Turns the first double line break into a single one and writes the HTML history to
        /// preferences.
        /// </summary>
        public void SaveHistory()
        {
            HistoryTextViewHTML = DisplayFunctions.ReplaceFirst(HistoryTextViewHTML, "<br><br>", "<br>");
            FragmentOddEvenResults.OddEvenResultsHistory = HistoryTextViewHTML;
        }
        private void PromptClearHistory()
        {
            // Asks for confirmation before deleting; Cancel does nothing.
            new AlertDialog.Builder(this.Activity, Resource.Style.alertDialogTheme)
                .SetTitle(GetString(Resource.String.ClearHistory))
                .SetIcon(Resource.Mipmap.ic_launcher)
                .SetMessage(GetString(Resource.String.ClearHistoryMessage))
                .SetNegativeButton(GetString(Resource.String.Cancel), (s, ex) => { })
                .SetPositiveButton(GetString(Resource.String.Ok), (s, ex) =>
                {
                    ClearHistory();
                })
                .Show();
        }
        /// <summary>
        /// The OK handler runs on the UI thread, where RunOnUiThread runs its action at once, so
        /// the list is already empty when it is saved here.
        /// </summary>
        private void ClearHistory()
        {
            ClearHistoryList();
            HistoryTextViewHTML = "";
            DatabaseFunctions.SaveHistoryList(HistoryList, "OddEvenResultsHistoryListView");
        }

        #endregion Methods
    }

    /// <summary>
    /// Shows each history string as a row whose HTML is rendered with the legacy HtmlCompat mode.
    /// It holds the list it was given by reference, so changes made to that list appear after
    /// NotifyDataSetChanged.
    /// </summary>
    public class HistoryListViewAdapter : BaseAdapter<string>
    {
        private readonly Activity Activity;
        private readonly List<string> Data;
        public HistoryListViewAdapter(Activity Activity, List<string> Data)
        {
            this.Activity = Activity;
            this.Data = Data;
        }
        public override string this[int position]
        {
            get
            {
                return Data[position];
            }
        }
        public override int Count
        {
            get
            {
                return Data.Count;
            }
        }
        public override long GetItemId(int position)
        {
            // Positions double as row ids, because entries carry no ids of their own.
            return position;
        }
        public override Java.Lang.Object GetItem(int position)
        {
            return Data[position];
        }
        public override View GetView(int position, View convertView, Android.Views.ViewGroup parent)
        {
            // Reuses a recycled row view when the list offers one and inflates a new row only when
            // none is passed in.
            if (convertView == null)
            {
                convertView = Activity.LayoutInflater.Inflate(Resource.Layout.HistoryListviewItem, parent, false);
            }

            TextView HistoryItemTextView = convertView.FindViewById<TextView>(Resource.Id.historyItemTextView);
            // GetItem wraps the string as a Java object, and ToString gives back the HTML text.
            string currentItem = GetItem(position).ToString();

            // The text is set through a call queued on the main thread; the row view is returned
            // before that call runs.
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(
                () => {
                    HistoryItemTextView.SetText(AndroidX.Core.Text.HtmlCompat.FromHtml(currentItem, AndroidX.Core.Text.HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);
                });

            return convertView;
        }
    }
}
