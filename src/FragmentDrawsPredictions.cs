/*
 * Shows a screen where the user picks a day or a date range, a draw-time window and how many
 * numbers to suggest. It then downloads each selected day's draws, counts how often each number
 * from 1 to 80 came up, and turns that tally into a list of suggested numbers. A button click runs
 * the work on a background task: each day's fetch adds into one shared count array, the counts are
 * sorted, and GetPredictions picks numbers from both ends of that order. The time window is held
 * as draw numbers set through the time pickers, while the dates live in the shared application
 * state. Each result goes to the top of a history list that is saved under a fixed key and
 * reloaded when the view is created.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using KinoStats.Helpers;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace KinoStats
{
    [Android.App.Activity(Theme = "@style/AppTheme.NoActionBar")]
    public class FragmentDrawsPredictions : AndroidX.Fragment.App.Fragment
    {
        private ProgressDialog progressDialog;

        /// <summary>
        /// Newest entry first. The field is replaced, not edited in place, when an entry is added,
        /// so any adapter must be rebuilt around the current instance.
        /// </summary>
        private List<string> HistoryList = new List<string>();
        private ListView HistoryListView;

        private HistoryListViewAdapter HistoryListViewAdapter;

        /// <summary>
        /// Shared application object that holds the selected dates and the cancellation token that
        /// the prediction run checks.
        /// </summary>
        private MainApplication ApplicationState = (MainApplication)MainApplication.Context;

        private Switch DailySearchSwitch;

        private AlertDialog UnlockDateRangeNotificationsAlertDialog;

        private ImageButton ShowDateRangeUnlockImageButton;

        private ImageButton ShowInstructionsImageButton;

        private RelativeLayout OptionsRelativeLayout;

        private DateTime DateFrom;
        private DateTime DateTo;

        private Dictionary<string, string> StoredDates = new Dictionary<string, string>();

        private Button DateFromButton;
        private Button DateToButton;

        private Button ClearHistoryButton;

        private Button ShowPredictionsButton;

        private TextView TimeToTextView;
        private TextView TimeFromTextView;

        /// <summary>
        /// End of the time window as a draw number. In ShowTimePicker's mapping, 191 opens as
        /// 23:55: 191 / 12 + 8 = 23, and 191 % 12 = 11 selects the twelfth slot, "55".
        /// </summary>
        private int ToDrawNumber = 191;
        /// <summary>
        /// Set while draws are fetched to the latest draw inside the window on the most recently
        /// fetched day. The result text uses it as the shown end time.
        /// </summary>
        private int LastDrawNumber;
        /// <summary>
        /// Start of the time window. 0 maps to 08:00 (0 / 12 + 8 = 8, first minute slot "00").
        /// </summary>
        private int FromDrawNumber = 0;

        private Button TimeFromButton;
        private Button TimeToButton;

        private Spinner Spinner;
        private Spinner DateToSpinner;
        private Spinner ShowPredictionsSpinner;

        private CheckBox OddCheckBox;
        private CheckBox EvenCheckBox;
        private CheckBox DrawCheckBox;

        private int NOTIFICATION = Resource.String._42949290;
        /// <summary>
        /// The Preferences key is the property name itself, so renaming this property leaves the
        /// stored value behind under the old key. The same holds for the two properties below.
        /// </summary>
        public static string NotificationID
        {
            get => Preferences.Get(nameof(NotificationID), "Notification");
            set => Preferences.Set(nameof(NotificationID), value);
        }

        /// <summary>
        /// HTML history text kept in Preferences, read by LoadHistory and written by SaveHistory.
        /// It is empty until first saved.
        /// </summary>
        public static string DrawsPredictionsHistory
        {
            get => Preferences.Get(nameof(DrawsPredictionsHistory), string.Empty);
            set => Preferences.Set(nameof(DrawsPredictionsHistory), value);
        }

        public static string StoredDatesList
        {
            get => Preferences.Get(nameof(StoredDatesList), string.Empty);
            set => Preferences.Set(nameof(StoredDatesList), value);
        }

        private TextView HistoryTextView;
        private TextView DateToTextView;

        private List<string> dates;
        private List<string> options;
        private List<int> months;
        private List<int> kinoNums;

        private HttpClient client;

        /// <summary>
        /// Number of suggestions to produce, 1 to 12, set from the spinner position plus one. It
        /// stays 0 until the spinner raises its first selection event.
        /// </summary>
        private int ShowPredictionsSpinnerSelection = 0;
        private int LotteryFromSpinnerPosition = 0;
        /// <summary>
        /// Accumulated HTML history with the newest message first, each followed by two line
        /// breaks.
        /// </summary>
        private string HistoryTextViewHTML;
        private string DayResults = "";

        private string KinoUrl;
        private string KinoParams;

        private string TextResult;

        private Uri url;

        /// <summary>
        /// Wires the views and click handlers. Work starts only from the click handlers, after the
        /// URL strings and spinner are set up here.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (inflater == null)
            {
                // Falls back to the activity's system inflater when none is supplied.
                inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
            }

            var view = inflater.Inflate(Resource.Layout.drawspredictions_fragment, container, false);

            TimeToTextView = view.FindViewById<TextView>(Resource.Id.timeToTextView);
            TimeFromTextView = view.FindViewById<TextView>(Resource.Id.timeFromTextView);
            TimeFromButton = view.FindViewById<Button>(Resource.Id.timeFromButton);
            TimeToButton = view.FindViewById<Button>(Resource.Id.timeToButton);

            DateFromButton = view.FindViewById<Button>(Resource.Id.dateFromButton);
            DateToButton = view.FindViewById<Button>(Resource.Id.dateToButton);

            ShowPredictionsSpinner = view.FindViewById<Spinner>(Resource.Id.showPredictionsNumsSpinner);

            ShowDateRangeUnlockImageButton = view.FindViewById<ImageButton>(Resource.Id.showDateRangeUnlockImageButton);
            ShowInstructionsImageButton = view.FindViewById<ImageButton>(Resource.Id.showInstructionsImageButton);

            DailySearchSwitch = view.FindViewById<Switch>(Resource.Id.dailySwitch);
            DateToTextView = view.FindViewById<TextView>(Resource.Id.dateToTextView);
            ShowPredictionsButton = view.FindViewById<Button>(Resource.Id.showPredictionsButton);
            ClearHistoryButton = view.FindViewById<Button>(Resource.Id.clearHistoryButton);

            TimeFromButton.Text = GetString(Resource.String.fromTime);
            TimeToButton.Text = GetString(Resource.String.toTime);

            // Must run before the adapter below is created, because the adapter is given the list
            // instance that exists at that moment.
            RestoreHistoryList("DrawsPredictionsHistoryListView");

            HistoryListView = view.FindViewById<ListView>(Resource.Id.historyListView);
            HistoryListViewAdapter = new HistoryListViewAdapter(Activity, HistoryList);
            HistoryListView.Adapter = this.HistoryListViewAdapter;
            HistoryListViewAdapter.NotifyDataSetChanged();

            // Restores the daily-search switch state and shows or hides the date-to controls and
            // unlock button to match it.
            DisplayFunctions.LoadDailySearch(DailySearchSwitch, DateToButton, DateToTextView, ShowDateRangeUnlockImageButton, nameof(ApplicationState.DailySearchesColumnsNumCount));

            PurchaseFunctions.EnableDateRange(DateToTextView, DateToButton, ShowDateRangeUnlockImageButton);


            // Base URL and query parameters that each day's request URL is built from. They must
            // be loaded before any prediction run.
            KinoUrl = GetString(Resource.String.KinoUrl);
            KinoParams = GetString(Resource.String.KinoParams);

            // Fills the count spinner and restores its saved position, which also sets
            // ShowPredictionsSpinnerSelection through the selection handler.
            SetShowPredictionsSpinner();

            TimeFromButton.Click += (sender, e) =>
            {
                // The lambda reads FromDrawNumber when clicked, so the picker opens at the last
                // chosen start time.
                ShowTimePicker(TimePickerEnum.From, FromDrawNumber, TimeFromButton);
            };
            TimeToButton.Click += (sender, e) =>
            {
                ShowTimePicker(TimePickerEnum.To, ToDrawNumber, TimeToButton);
            };

            ShowInstructionsImageButton.Click += (sender, e) => ShowInstructions();

            ClearHistoryButton.Click += (a, b) => PromptClearHistory();
            // Dates and draw numbers are read at click time. With the daily switch checked,
            // ApplicationState decides which dates are used, so a single day or a range can be
            // searched.
            ShowPredictionsButton.Click += async (a, b) => await ShowPredictionsAsync(ShowPredictionsSpinnerSelection, ApplicationState.GetDateFrom(DailySearchSwitch.Checked), ApplicationState.GetDateToIfEnabledAndPurchased(DailySearchSwitch.Checked), FromDrawNumber, ToDrawNumber).ConfigureAwait(false);
            DateFromButton.Click += (sender, e) => this.SelectDateFrom(DateFromButton);
            DateToButton.Click += (sender, e) => this.SelectDateTo(DateToButton);
            // Toggling the switch re-applies the same visibility rules as on load.
            DailySearchSwitch.Click += (sender, e) => DisplayFunctions.SetDailySearch(DailySearchSwitch, DateToButton, DateToTextView, ShowDateRangeUnlockImageButton, nameof(ApplicationState.DailySearchesColumnsNumCount));
            // Opens the unlock dialog for the date-range feature.
            ShowDateRangeUnlockImageButton.Click += (sender, e) => UnlockDateRange();

            return view;
        }

        /// <summary>
        /// Shows an hour picker (8 to 23) and a minute picker whose values 1 to 12 display as "00"
        /// to "55" in five-minute steps. Both start at the position given by drawNumber.
        /// </summary>
        void ShowTimePicker(TimePickerEnum timePickerEnum, int drawNumber, Button button)
        {
            View timePickerByHour = LayoutInflater.Inflate(Resource.Layout.time_picker_by_hours_and_minutes, null);

            NumberPicker hoursNumberPicker = timePickerByHour.FindViewById<NumberPicker>(Resource.Id.hoursNumberPicker);
            NumberPicker minutesNumberPicker = timePickerByHour.FindViewById<NumberPicker>(Resource.Id.minutesNumberPicker);
            string[] stringMinutes = { "00", "05", "10", "15", "20", "25", "30", "35", "40", "45", "50", "55" };

            int hourRangeFrom = 8;
            int hourRangeTo = 23;

            int minutesRangeFrom = 1;
            int minutesRangeTo = 12;

            // Example: drawNumber 30 gives hour 30 / 12 + 8 = 10 and minute slot 30 % 12 + 1 = 7,
            // which displays "30", so the picker opens at 10:30.
            int hourSelection = (drawNumber / 12) + 8;
            int minutesSelection = (drawNumber % 12 + 1);

            hoursNumberPicker.MinValue = hourRangeFrom;
            hoursNumberPicker.MaxValue = hourRangeTo;
            hoursNumberPicker.Value = hourSelection;

            minutesNumberPicker.MinValue = minutesRangeFrom;
            minutesNumberPicker.MaxValue = minutesRangeTo;
            minutesNumberPicker.Value = minutesSelection;
            minutesNumberPicker.SetDisplayedValues(stringMinutes);

            AlertDialog.Builder alert = new AlertDialog.Builder(Activity, Resource.Style.MyAlertDialogTheme);
            alert.SetTitle(GetString(Resource.String.defaultHistoryFileName));
            alert.SetView(timePickerByHour);
            // The minute picker value is 1-based, so one is subtracted to index stringMinutes.
            // Slot 7 passes "30".
            alert.SetPositiveButton(GetString(Android.Resource.String.Ok), (s, ex) =>
            {
                SetTimePicker(timePickerEnum, button, hoursNumberPicker.Value, stringMinutes[minutesNumberPicker.Value - 1]);
            });

            alert.Show();

        }

        /// <summary>
        /// Stores the chosen time as a draw number in the field named by the enum and writes the
        /// time to the button. Any other enum value changes no field but still updates the button
        /// text.
        /// </summary>
        void SetTimePicker(TimePickerEnum timePickerEnum, Button button, int hour, string minute)
        {
            switch (timePickerEnum)
            {
                case TimePickerEnum.From:

                    FromDrawNumber = ConversionFunctions.ConvertTimePickerSelectionToDrawNumber(hour, minute);

                    break;
                case TimePickerEnum.To:

                    ToDrawNumber = ConversionFunctions.ConvertTimePickerSelectionToDrawNumber(hour, minute);

                    break;
                default:
                    break;
            }

            // The hour is zero-padded, so 9 with minute "05" shows as "09", the divider string,
            // then "05".
            button.Text = hour.ToString("00", CultureInfo.InvariantCulture) + GetString(Resource.String.timeDivider) + minute;

        }

        /// <summary>
        /// Replaces HistoryList with the stored list for the given key. Adapters built earlier keep
        /// the old instance.
        /// </summary>
        private void RestoreHistoryList(string historyListViewKey)
        {
            HistoryList = DatabaseFunctions.RetrieveHistoryList(historyListViewKey);
        }

        private void UpdateHistoryList(string result)
        {
            // Newest entry goes on top, matching the order the history is saved and shown in. A new
            // list is built, so the one the adapter shows does not change off the UI thread.
            HistoryList = HistoryList.Prepend(result).ToList();
            // Called from the background prediction task, so the adapter swap is posted to the UI
            // thread. A fresh adapter is bound to the new list instance.
            Activity.RunOnUiThread(() =>
            {
                HistoryListViewAdapter = new HistoryListViewAdapter(Activity, HistoryList);
                HistoryListView.Adapter = this.HistoryListViewAdapter;
                HistoryListViewAdapter.NotifyDataSetChanged();
            });
        }

        /// <summary>
        /// Empties the list and rebinds the view on the UI thread. When called from a UI-thread
        /// handler, RunOnUiThread runs the action at once, so the list is already empty when the
        /// caller continues.
        /// </summary>
        private void ClearHistoryList()
        {
            Activity.RunOnUiThread(() =>
            {
                HistoryList.Clear();
                HistoryListViewAdapter = new HistoryListViewAdapter(Activity, HistoryList);
                HistoryListView.Adapter = this.HistoryListViewAdapter;
                HistoryListViewAdapter.NotifyDataSetChanged();
            });
        }


        /// <summary>
        /// Fetches one day's draws, keeps only those inside the draw-number window, and adds how
        /// often each number was drawn into currentResults. The same array is changed and returned.
        /// A one-element array is returned as a failure marker, which the caller detects by its
        /// length.
        /// </summary>
        public async Task<int[]> UnluckyNumbers(int[] currentResults, string date, int fromDrawNumber, int toDrawNumber, Uri url = null)
        {
            if (url == null)
            {
                // Without an explicit URL, the request covers just the given date as both the
                // start and the end.
                url = GetDrawsFunctions.GetKinoUrl(KinoUrl, date, date, KinoParams);
            }

            string data = string.Empty;

            try
            {
                data = await GetDrawsFunctions.GetDraws(url, date).ConfigureAwait(false);

                // GetDraws reports a missing connection with this string instead of throwing. The
                // snackbar is shown and the failure marker is returned.
                if (data == "Error_NoInternetConnection")
                {
                    ((MainActivity)Activity).ShowNoInternetConnectionSnackbarMessage();

                    // new int[1] holds a single 0. ShowPredictionsAsync checks for Length 1 with
                    // element 0 and stops the whole run.
                    return new int[1];
                }
            }
            catch (System.IO.IOException networkDownEx)
            {
                // Network errors are tracked, shown to the user, and turned into the failure
                // marker.
                Crashes.TrackError(networkDownEx);

                Console.WriteLine("networkDownEx thrown with message: " + networkDownEx.Message);

                ((MainActivity)Activity).ShowUnableToGetDrawsErrorSnackbarMessage();

                return new int[1];
            }
            catch (HttpRequestException httpRequestEx)
            {
                Crashes.TrackError(httpRequestEx);

                Console.WriteLine("networkDownEx thrown with message: " + httpRequestEx.Message);

                ((MainActivity)Activity).ShowUnableToGetDrawsErrorSnackbarMessage();

                return new int[1];
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);

                Console.WriteLine("ex thrown with message: " + ex.Message);

                ((MainActivity)Activity).ShowUnableToGetDrawsErrorSnackbarMessage();

                // Any other exception is tracked and shown, then rethrown to the background task
                // in ShowPredictionsAsync, which catches and tracks it again.
                throw;
            }

            Helpers.RestGR.RootObject rootObject = JsonConvert.DeserializeObject<Helpers.RestGR.RootObject>(data);

            // The window ends are turned into times of day, and draws outside them are removed
            // before anything is counted.
            rootObject = ConversionFunctions.RemoveUnselectedDraws(ConversionFunctions.ConvertDrawNumberToTimeSpan(fromDrawNumber), ConversionFunctions.ConvertDrawNumberToTimeSpan(toDrawNumber), rootObject);

            // With no draws left in the window, the requested end stands as the last draw number.
            if (rootObject.content.Count == 0)
            {
                LastDrawNumber = toDrawNumber;
            }
            else
            {
                // Otherwise the latest drawTime still present, a Unix time, is turned into a time
                // of day and then back into a draw number. Later days overwrite this value, so
                // after a range it reflects the last day fetched.
                LastDrawNumber = ConversionFunctions.ConvertTimeSpanToDrawNumber(
                                DateFunctions.ConvertUnixTimeToTimeSpan(rootObject.content
                                .Select(x => x.drawTime)
                                .DefaultIfEmpty(toDrawNumber)
                                .Max((x) => x)));
            }

            int count = rootObject.content.Count;

            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < rootObject.content[i].winningNumbers.list.Count; j++)
                {
                    // Scans all 80 slots for the one whose 1-based number equals the drawn number.
                    // Drawn number 17 increments index 16, and values outside 1 to 80 match no
                    // slot and are ignored.
                    for (int k = 0; k < 80; k++)
                    {
                        if (k + 1 == rootObject.content[i].winningNumbers.list[j])
                        {
                            currentResults[k]++;
                        }
                    }
                }
            }


            return currentResults;
        }

        /// <summary>
        /// Click entry point. It logs the request, shows the loading message, puts the window in
        /// order, and runs the fetch-and-predict overload on a background task tied to the shared
        /// cancellation token. It then cleans up whatever the outcome.
        /// </summary>
        private async Task ShowPredictionsAsync(int showHowManyPredictionNumbers, DateTime dateFrom, DateTime dateTo, int fromDrawNumber, int toDrawNumber)
        {

            string key = GetType().Name + $".{nameof(ShowPredictionsAsync)}";
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { nameof(showHowManyPredictionNumbers), showHowManyPredictionNumbers.ToString() },
                { nameof(dateFrom), dateFrom.ToString() },
                { nameof(dateTo), dateTo.ToString() },
                { nameof(fromDrawNumber), fromDrawNumber.ToString() },
                { nameof(toDrawNumber), toDrawNumber.ToString() }
            };
            // Parameters are recorded before the swap below, so they show the times as the user
            // entered them.
            Analytics.TrackEvent(key, parameters);

            ((MainActivity)Activity).DisplayLoadingMessage(true, GetString(Resource.String.gettingPredictions), GetString(Resource.String.pleaseWaitWithDotsAppended));

            // Swaps the two draw numbers when the start is later than the end, so a reversed
            // window such as 150 to 20 becomes 20 to 150.
            ConversionFunctions.SwapTimePositionsIfFromLargerThanTo(ref fromDrawNumber, ref toDrawNumber);

            Task showPredictionsTask = Task.Run(async () =>
            {
                try
                {
                    // Passing a CancellationToken selects the public overload that does the real
                    // work.
                    string result = await ShowPredictionsAsync(showHowManyPredictionNumbers, dateFrom, dateTo, fromDrawNumber, toDrawNumber, ApplicationState.GetCancellationToken()).ConfigureAwait(false);

                    // An empty string means a day's fetch failed, so nothing is added, saved or
                    // shown.
                    if (!string.IsNullOrEmpty(result))
                    {
                        // UpdateHistoryList replaces HistoryList before it posts the UI work, so
                        // the save on the next line already includes the new entry.
                        UpdateHistoryList(result);

                        DatabaseFunctions.SaveHistoryList(HistoryList, "DrawsPredictionsHistoryListView");

                        //Save Message
                        ((MainActivity)Activity).ShowSearchResults(result);
                    }
                }
                catch (Exception ex)
                {
                    // Every exception inside the task, cancellation included, is caught and
                    // tracked here, so the awaited task normally completes without throwing.
                    Crashes.TrackError(ex);
                }
            }, ApplicationState.GetCancellationToken());

            try
            {
                await showPredictionsTask.ConfigureAwait(false);
            }
            catch (TaskCanceledException ex)
            {
                Console.WriteLine("TaskCanceledException thrown with message: " + ex.Message);
            }
            catch (ObjectDisposedException ex)
            {
                Console.WriteLine("ObjectDisposedException thrown with message: " + ex.Message);
            }
            catch (OperationCanceledException ex)
            {
                Console.WriteLine("OperationCanceledException thrown with message: " + ex.Message);
            }
            catch (NullReferenceException ex)
            {
                Console.WriteLine("NullReferenceException thrown with message: " + ex.Message);
            }
            finally
            {
                // The token source is disposed once the run ends, whether it succeeded, failed or
                // was canceled.
                ApplicationState.DisposeCancellationTokenSource();

                ((MainActivity)Activity).DisplayLoadingMessage(false, "Saving Data to the Server", "Please wait...");
            }

            ((MainActivity)Activity).DisplayLoadingMessage(false, "Saving Data to the Server", "Please wait...");

        }

        /// <summary>
        /// Formats one line per column result from the ColumnAPPEARANCE resource, with column, time
        /// and comma-joined winning numbers. For a date range, the date is put before the time. An
        /// empty list yields the empty-line text instead.
        /// </summary>
        private string ConvertColumnResultsToString(List<ColumnsNumCountsResult> columnResults, bool isDateRange)
        {
            var returnString = string.Empty;

            foreach (var columnResult in columnResults)
            {
                if (isDateRange)
                {
                    returnString += GetString(Resource.String.ColumnAPPEARANCE, new Java.Lang.Object[] { columnResult.Column, DateFunctions.ConvertStringDateToGreekString(columnResult.Date) + " - " + columnResult.Time, string.Join(", ", columnResult.WinningNumbers) });
                }
                else
                {
                    returnString += GetString(Resource.String.ColumnAPPEARANCE, new Java.Lang.Object[] { columnResult.Column, columnResult.Time, string.Join(", ", columnResult.WinningNumbers) });
                }

                returnString += DisplayFunctions.NextLine();
            }

            if (columnResults.Count == 0)
            {
                returnString += GetString(Resource.String.lineIsEmptyDotted);
            }

            // Each entry adds a line break, so the trailing one is removed before returning.
            return DisplayFunctions.RemoveLastBreakLine(returnString);
        }

        /// <summary>
        /// Spinner items are 1 to 12. Position p means p + 1 numbers, so position 5 asks for 6
        /// suggestions.
        /// </summary>
        private void SetShowPredictionsSpinner()
        {
            List<int> spinnerArray = Enumerable.Range(1, 12).ToList();

            // The handler is attached before the adapter and selection are set, so the selection
            // event for the restored position reaches it.
            ShowPredictionsSpinner.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(SetShowPredictionsSpinner_ItemSelected);
            var adapter = new ArrayAdapter(Activity, Android.Resource.Layout.SimpleSpinnerItem, spinnerArray);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            ShowPredictionsSpinner.Adapter = adapter;
            ShowPredictionsSpinner.SetSelection(Preferences.Get(nameof(ApplicationState.HowManyPredictionNumbersPosition), Settings.HowManyPredictionNumbersPositionDefault));
        }

        /// <summary>
        /// Shows the date-range unlock dialog. The OK button only closes it, and the extra button
        /// appears only while the feature is not purchased.
        /// </summary>
        private void UnlockDateRange()
        {
            View unlockDateRange = LayoutInflater.Inflate(Resource.Layout.unlock_feature, null);
            var notNowButton = unlockDateRange.FindViewById<Button>(Resource.Id.notNowButton);

            AlertDialog.Builder alert = new AlertDialog.Builder(Activity, Resource.Style.MyAlertDialogTheme);
            alert.SetTitle(GetString(Resource.String.unlockDateRange));
            alert.SetIcon(Resource.Drawable.lockedImage);
            alert.SetView(unlockDateRange);
            alert.SetCancelable(true);
            alert.SetPositiveButton(GetString(Android.Resource.String.Ok), (s, ex) =>
            {

            });

            if (!PurchaseFunctions.HasPurchasedDateRangeSelection())
            {
                // Switches to the settings page and dismisses this dialog. The field is assigned
                // from alert.Show() below, so it is set before any button can be pressed.
                alert.SetNeutralButton(GetString(Resource.String.unlockNotifications), (s, ex) =>
                {
                    //Go to purchase setting
                    if (UnlockDateRangeNotificationsAlertDialog != null)
                    {
                        ((MainActivity)Activity).SetCurrentViewpager(PagerAdapterTypesEnum.Settings);

                        if (UnlockDateRangeNotificationsAlertDialog.IsShowing)
                        {
                            UnlockDateRangeNotificationsAlertDialog.Dismiss();
                        }
                    }
                });
            }

            UnlockDateRangeNotificationsAlertDialog = alert.Show();
        }

        /// <summary>
        /// Puts the new message before the existing HTML with two line breaks between them and
        /// renders the result.
        /// </summary>
        private void UpdateHistory(string resultMessage)
        {
            Activity.RunOnUiThread(() =>
            {
                HistoryTextViewHTML = resultMessage + DisplayFunctions.NextLine() + DisplayFunctions.NextLine() + HistoryTextViewHTML;

                HistoryTextView.SetText(AndroidX.Core.Text.HtmlCompat.FromHtml(HistoryTextViewHTML, AndroidX.Core.Text.HtmlCompat.FromHtmlModeLegacy),
                TextView.BufferType.Spannable);

            });
        }

        private void LoadHistory()
        {
            // Starts the in-memory HTML from the stored history, so later additions build on what
            // was saved.
            HistoryTextViewHTML = DrawsPredictionsHistory;
            HistoryTextView.SetText(AndroidX.Core.Text.HtmlCompat.FromHtml(DrawsPredictionsHistory, AndroidX.Core.Text.HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);
        }

        public override void OnResume()
        {

            base.OnResume();

            // The date buttons are refreshed from the shared application state on each resume, so
            // dates changed elsewhere show here.
            SetDateRange();

            ((MainActivity)Activity).LoadFullScreenAd();

        }

        /// <summary>
        /// Builds the help dialog from an HTML title, two instruction messages and the shared
        /// history description.
        /// </summary>
        private void ShowInstructions()
        {
            View instruction = LayoutInflater.Inflate(Resource.Layout.instructions, null);
            TextView featureTitle = instruction.FindViewById<TextView>(Resource.Id.featureTitle);
            TextView featureDescription = instruction.FindViewById<TextView>(Resource.Id.featureDescription);

            string featureTitleHtml = DisplayFunctions.GetFeatureHtmlDescription(GetString(Resource.String.image10), GetString(Resource.String.viewFeatureDescription), true);

            featureTitle.SetText(AndroidX.Core.Text.HtmlCompat.FromHtml(featureTitleHtml, AndroidX.Core.Text.HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);

            var messages = new List<Message>();
            messages.Add(new Message { Title = GetString(Resource.String.order), Content = GetString(Resource.String.clickXToStartOrderingYButton, GetString(Resource.String.syncDatabase)) });
            messages.Add(new Message { Title = GetString(Resource.String.clear), Content = GetString(Resource.String.clickXToClearAllHistoryInfo) });

            string featureDescriptionHtml = DisplayFunctions.GetHtmlText(messages) +
                                            DisplayFunctions.GetHistoryHtmlDescription();

            featureDescription.SetText(AndroidX.Core.Text.HtmlCompat.FromHtml(featureDescriptionHtml, AndroidX.Core.Text.HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);

            var textTitle = DisplayFunctions.GetHTMLTitle(new TextView(Activity), GetString(Resource.String.infoTitle), (int)Resources.GetDimension(Resource.Dimension.textSize), GravityFlags.Center, Color.White);

            AlertDialog.Builder alert = new AlertDialog.Builder(Activity, Resource.Style.MyAlertDialogTheme);
            alert.SetCustomTitle(textTitle);
            alert.SetView(instruction);
            alert.SetPositiveButton(GetString(Android.Resource.String.Ok), (s, ex) =>
            {
            });

            alert.Show();

        }

        /// <summary>
        /// Writes the shared DateFrom and DateTo to the buttons in the display format used by
        /// DateFunctions.
        /// </summary>
        void SetDateRange()
        {
            DateFromButton.Text = DateFunctions.ConvertDateToGreekString(ApplicationState.DateFrom);
            DateToButton.Text = DateFunctions.ConvertDateToGreekString(ApplicationState.DateTo);
        }

        void SelectDateFrom(Button dateButton)
        {
            // The picker callback stores the date in the shared application state, which later
            // prediction clicks read.
            FragmentDateFromPicker frag = FragmentDateFromPicker.NewInstance(delegate (DateTime dateSelected)
            {
                ApplicationState.DateFrom = dateSelected;
                dateButton.Text = DateFunctions.ConvertDateToGreekString(dateSelected);
            });

            AndroidX.Fragment.App.FragmentManager fragmentManager = Activity.SupportFragmentManager;
            frag.Show(fragmentManager, FragmentDateFromPicker.TAG);
        }

        void SelectDateTo(Button dateButton)
        {
            // Same as SelectDateFrom, but for the end date.
            FragmentDateToPicker frag = FragmentDateToPicker.NewInstance(delegate (DateTime dateSelected)
            {
                ApplicationState.DateTo = dateSelected;
                dateButton.Text = DateFunctions.ConvertDateToGreekString(dateSelected);
            });

            AndroidX.Fragment.App.FragmentManager fragmentManager = Activity.SupportFragmentManager;
            frag.Show(fragmentManager, FragmentDateToPicker.TAG);
        }

        /// <summary>
        /// Runs the fetch loop over each selected date, sums how often each number was drawn in the
        /// window, orders the numbers from least to most drawn, and builds the HTML result. Returns
        /// an empty string when any day's fetch fails.
        /// </summary>
        public async Task<string> ShowPredictionsAsync(int howManyPredictionNumbersToShow, DateTime dateFrom, DateTime dateTo, int fromDrawNumber, int toDrawNumber, CancellationToken ct)
        {
            // Starts from the ToDrawNumber field. UnluckyNumbers overwrites it with each day's
            // actual last draw.
            LastDrawNumber = ToDrawNumber;

            // Index i of the count array belongs to number i + 1. The second array holds the
            // numbers themselves and is reordered alongside the counts.
            int[] numsFoundedCount = new int[80];
            int[] numsFoundedSorted = new int[80];

            for (int i = 0; i < 80; i++)
            {
                numsFoundedSorted[i] = i + 1;
                numsFoundedCount[i] = 0;
            }

            // Each entry is one day's date string, used both as the request date and in the URL.
            var datesSelectedList = DateFunctions.GetSelectedDates(dateFrom, dateTo);

            for (int datesPos = 0; datesPos < datesSelectedList.Count; datesPos++)
            {
                // Cancellation is checked before and after each day's request, so a cancel stops
                // the loop at the next boundary by throwing OperationCanceledException.
                if (ApplicationState.GetCancellationToken().IsCancellationRequested)
                {
                    Console.WriteLine(GetString(Resource.String.taskCanceled));
                    ApplicationState.GetCancellationToken().ThrowIfCancellationRequested();
                }

                // The running totals are passed in and returned, so after the loop each slot holds
                // the count over every selected day.
                numsFoundedCount = await UnluckyNumbers(
                                        numsFoundedCount,
                                        datesSelectedList[datesPos],
                                        fromDrawNumber,
                                        toDrawNumber,
                                        GetDrawsFunctions.GetKinoUrl(KinoUrl, datesSelectedList[datesPos], datesSelectedList[datesPos], KinoParams)
                                    ).ConfigureAwait(false);

                // A real tally always has 80 elements, so Length 1 with a 0 can only be the
                // failure marker.
                if (numsFoundedCount.Length == 1 && numsFoundedCount[0] == 0)
                {
                    return string.Empty;
                }

                // Progress is shown as days done over total days. For example, after the 3rd of 10
                // days, 3 of 10 goes to the percentage helper.
                if (datesSelectedList.Count > 0)
                {
                    ((MainActivity)Activity).ChangeLoadingMessage(GetString(Resource.String.gettingPredictions3Dotted) + DisplayFunctions.GetPercentageOfCompletion(datesPos + 1, datesSelectedList.Count));
                }

                if (ApplicationState.GetCancellationToken().IsCancellationRequested)
                {
                    Console.WriteLine(GetString(Resource.String.taskCanceled));
                    ApplicationState.GetCancellationToken().ThrowIfCancellationRequested();
                }

            }

            // Sorts the counts ascending and moves each number along with its count. Array.Sort is
            // not stable, so numbers with equal counts can end up in any order.
            Array.Sort(numsFoundedCount, numsFoundedSorted);

            // numsFoundedCount is now sorted, so index idx still pairs each number with its count.
            // Re-sorting by count, then by number, fixes the tie order: if 3 and 5 were both drawn
            // 10 times, 3 comes first.
            numsFoundedSorted = numsFoundedSorted
                                    .Select((item, idx) => new { Index = idx, Value = item })
                                    .OrderBy(tuple => numsFoundedCount[tuple.Index])
                                    .ThenBy(tuple => tuple.Value)
                                    .Select(tuple => tuple.Value)
                                    .ToArray();

            string result = string.Empty;

            // Falls back to the requested end if the last draw number was left at -1.
            if (LastDrawNumber == -1)
            {
                LastDrawNumber = toDrawNumber;
            }

            result = DisplayFunctions.BoldText(GetString(Resource.String.selection)) + DateFunctions.ConvertDateRangeWithTimeRangeToGreekString(dateFrom, dateTo, fromDrawNumber, LastDrawNumber, DisplayFunctions.BoldText(GetString(Resource.String.from)), DisplayFunctions.BoldText(GetString(Resource.String.to)), GetString(Resource.String.draw)) + DisplayFunctions.NextLine();

            // For a range whose last fetched day ended before the requested end time, the header
            // uses the variable-time form to show that end.
            if (DateFunctions.IsDateRange(dateFrom, dateTo) && LastDrawNumber != toDrawNumber)
            {
                result = DisplayFunctions.BoldText(GetString(Resource.String.selection)) + DateFunctions.ConvertDateRangeWithVariableTimeRangeToGreekString(dateFrom, dateTo, fromDrawNumber, LastDrawNumber, DisplayFunctions.BoldText(GetString(Resource.String.from)), DisplayFunctions.BoldText(GetString(Resource.String.to)), GetString(Resource.String.draw)) + DisplayFunctions.NextLine();
            }

            // A zero total means no draw fell inside the window on any day, so the no-results text
            // is shown instead of numbers.
            if (numsFoundedCount.Sum() != 0)
            {
                // numsFoundedSorted runs from least to most drawn, which is the order
                // GetPredictions expects.
                List<int> predictions = GetPredictions(numsFoundedSorted.ToList<int>(), howManyPredictionNumbersToShow);
                result += (DisplayFunctions.BoldText(GetString(Resource.String.possibleNumbers)) + string.Join(", ", predictions));
            }
            else
            {
                result += DisplayFunctions.BoldText(GetString(Resource.String.possibleNumbers)) + GetString(Resource.String.noResultsFounded);
            }

            return result;
        }

        /// <summary>
        /// Builds the suggestion list from numbers ordered from least to most drawn. Picks
        /// alternate between the least-drawn end and the most-drawn end: picksFromStart counts picks
        /// from the start and picksFromEnd counts picks from the end. The list is kept balanced between
        /// numbers up to 40 and numbers above 40. Stops at numbersToReturn entries or when the two
        /// positions cross.
        /// </summary>
        private static List<int> GetPredictions(List<int> numbersByLessFrequency, int numbersToReturn)
        {
            // posFromStart and posFromEnd move inward from the two ends. The loop stops once they
            // cross.
            int posFromStart = 0;
            int posFromEnd = numbersByLessFrequency.Count - 1;
            int picksFromStart = 0;
            int picksFromEnd = 0;

            List<int> results = new List<int>();

            // Each pass looks at one position from one side. Skipped numbers are passed over for
            // good, and the side switches only when a number is accepted.
            while (true)
            {
                // Equal pick counts mean it is the least-drawn side's turn.
                if (picksFromStart == picksFromEnd)
                {
                    // With as many numbers up to 40 as above 40, the next number is taken whatever
                    // its value.
                    if (results.Count(x => x <= 40) == results.Count(y => y > 40))
                    {
                        results.Add(numbersByLessFrequency[posFromStart]);

                        posFromStart++;

                        picksFromStart++;
                    }
                    else if (results.Count(x => x <= 40) > results.Count(y => y > 40))
                    {
                        // With more low numbers than high, only a number above 40 is accepted.
                        // Otherwise it is skipped and the next start position is tried.
                        if (numbersByLessFrequency[posFromStart] > 40)
                        {
                            results.Add(numbersByLessFrequency[posFromStart]);
                            picksFromStart++;
                        }
                        posFromStart++;
                    }
                    else
                    {
                        // More high than low: only a number up to 40 is accepted here.
                        if (numbersByLessFrequency[posFromStart] <= 40)
                        {
                            results.Add(numbersByLessFrequency[posFromStart]);
                            picksFromStart++;
                        }
                        posFromStart++;
                    }
                }

                else if (picksFromStart > picksFromEnd)
                {

                    // Most-drawn side's turn. The same low/high balance rule applies, moving
                    // posFromEnd down.
                    if (results.Count(x => x <= 40) == results.Count(y => y > 40))
                    {

                        results.Add(numbersByLessFrequency[posFromEnd]);
                        posFromEnd--;

                        picksFromEnd++;
                    }
                    else if (results.Count(x => x <= 40) > results.Count(y => y > 40))
                    {

                        // Example: with results [3] (one low, no high), the last number 8 is
                        // skipped, then 70 is accepted, and the turn goes back to the start side.
                        if (numbersByLessFrequency[posFromEnd] > 40)
                        {
                            results.Add(numbersByLessFrequency[posFromEnd]);

                            picksFromEnd++;
                        }
                        posFromEnd--;
                    }
                    else
                    {

                        if (numbersByLessFrequency[posFromEnd] <= 40)
                        {
                            results.Add(numbersByLessFrequency[posFromEnd]);

                            picksFromEnd++;
                        }
                        posFromEnd--;
                    }
                }

                // If numbersToReturn is 0, the count check never matches after the first add, so
                // the loop runs until the positions cross.
                if (results.Count == numbersToReturn || posFromStart > posFromEnd)
                {
                    break;
                }

            }

            return results;
        }

        private void LotteryFromSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Stores the selected position.
            LotteryFromSpinnerPosition = e.Position;
        }

        /// <summary>
        /// Before storing, the first double line break in the HTML is reduced to a single one.
        /// </summary>
        public void SaveHistory()
        {
            HistoryTextViewHTML = DisplayFunctions.ReplaceFirst(HistoryTextViewHTML, "<br><br>", "<br>");

            DrawsPredictionsHistory = HistoryTextViewHTML;
        }

        /// <summary>
        /// Confirms before clearing. Declining does nothing, and confirming clears both the shown
        /// list and the stored list.
        /// </summary>
        private void PromptClearHistory()
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(Activity, Resource.Style.MyAlertDialogTheme);
            alert.SetTitle(GetString(Resource.String.deleteAll));
            alert.SetIcon(Resource.Drawable.red_trash_can);
            alert.SetMessage(GetString(Resource.String.areYouSureAboutClearingAllHistoryInfo));
            alert.SetNegativeButton(GetString(Resource.String.decline), (s, ex) =>
            {

            });
            alert.SetPositiveButton(GetString(Resource.String.sure), (s, ex) =>
            {
                ClearHistory();
            });

            alert.Show();
        }

        private void ClearHistory()
        {
            // Runs from the dialog's UI-thread handler, so the list is already empty when it is
            // saved below.
            ClearHistoryList();

            HistoryTextViewHTML = string.Empty;
            // Saving the now-empty list replaces the stored history under the same key used when
            // loading.
            DatabaseFunctions.SaveHistoryList(HistoryList, "DrawsPredictionsHistoryListView");
        }

        private void SetShowPredictionsSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Converts the zero-based position to a count, so position 0 means one suggestion.
            ShowPredictionsSpinnerSelection = e.Position + 1;
            // The zero-based position is stored, which is what SetShowPredictionsSpinner passes
            // back to SetSelection.
            Preferences.Set(nameof(ApplicationState.HowManyPredictionNumbersPosition), e.Position);
        }
    }
}
