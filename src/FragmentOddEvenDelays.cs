/*
 * Lets the user pick one day, downloads that day's Kino draws as JSON, and reports how many draws
 * passed between one occurrence of an odd, even or tied outcome and the next, with the draw times.
 * A click on the show button calls ShowDelaysAsync. That method runs OddEvenDelaysAsync on a
 * background task under the shared cancellation token held by MainApplication. The returned text
 * gets the day as a heading, is prepended to HistoryList, is saved under the
 * OddEvenDelaysHistoryListView key and is shown through MainActivity. The searched day lives in
 * MainApplication state: the date picker writes it, and OnResume and each search read it back.
 * Spinner positions and an HTML history are kept in Xamarin.Essentials Preferences through static
 * properties.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using AndroidX.Core.Text;
using AndroidX.Core.Content;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using AndroidX.Fragment.App;
using static Android.Views.View;
using static KinoStats.Helpers.DatabaseFunctions;
using static KinoStats.Helpers.DisplayFunctions;
using static KinoStats.Helpers.DateFunctions;
using static KinoStats.Helpers.GetDrawsFunctions;
using KinoStats.Helpers.RestGR;

namespace KinoStats
{
    /// <summary>
    /// OnCreateView must run before any handler or OnResume, since it assigns the view fields, the
    /// adapter and the Kino URL parts they all use.
    /// </summary>
    [Activity(Theme = "@style/AppTheme.NoActionBar")]
    public class FragmentOddEvenDelays : AndroidX.Fragment.App.Fragment
    {
        ProgressDialog progressDialog;
        ListView HistoryListView;
        HistoryListViewAdapter HistoryListViewAdapter;
        Switch ClearSwitch, DailySearchSwitch;
        AlertDialog UnlockDateRangeNotificationsAlertDialog;
        ImageButton ShowDateRangeUnlockImageButton, ShowInstructionsImageButton;
        RelativeLayout OptionsRelativeLayout;
        DateTime DateFrom, DateTo;
        TextView TimeToTextView, TimeFromTextView;
        Button TimeFromButton, TimeToButton, DateFromButton, DateToButton, ClearHistoryButton, EnableNotificationButton, ShowDelaysButton;
        Spinner Spinner, DateToSpinner;
        Spinner DrawsDelaysSpinner, OddEvenDelaysSpinner;
        CheckBox OddCheckBox, EvenCheckBox, DrawCheckBox;
        TextView HistoryTextView, DateToTextView;
        List<String> dates, options;
        List<int> months, kinoNums;
        HttpClient client;

        /// <summary>
        /// The setter stores the spinner position plus one and the getter returns the stored number
        /// unchanged, so setting position 2 reads back 3; -1 comes back only when nothing has been
        /// stored.
        /// </summary>
        public static int DrawsDelaysSpinnerSelection
        {
            get { return Xamarin.Essentials.Preferences.Get("DrawDelay", -1); }
            set { Xamarin.Essentials.Preferences.Set("DrawDelay", value + 1); }
        }

        /// <summary>
        /// Same scheme under the OddEvenDelay key: setting position 0 reads back 1, and -1 means
        /// nothing stored yet.
        /// </summary>
        public static int OddEvenDelaysSpinnerSelection
        {
            get { return Xamarin.Essentials.Preferences.Get("OddEvenDelay", -1); }
            set { Xamarin.Essentials.Preferences.Set("OddEvenDelay", value + 1); }
        }

        public static string NotificationID
        {
            get { return Xamarin.Essentials.Preferences.Get("NotificationID", "Notification"); }
            set { Xamarin.Essentials.Preferences.Set("NotificationID", value); }
        }

        /// <summary>
        /// HTML form of the history, written by SaveHistory and read by LoadHistory; it is kept
        /// apart from the list history that ShowDelaysAsync saves.
        /// </summary>
        public static string OddEvenDelaysHistory
        {
            get { return Xamarin.Essentials.Preferences.Get("OddEvenDelaysHistory", String.Empty); }
            set { Xamarin.Essentials.Preferences.Set("OddEvenDelaysHistory", value); }
        }

        public static string StoredDatesList
        {
            get { return Xamarin.Essentials.Preferences.Get("StoredDatesList", String.Empty); }
            set { Xamarin.Essentials.Preferences.Set("StoredDatesList", value); }
        }

        /// <summary>
        /// Newest entry first. UpdateHistoryList swaps in a new list instance, so the adapter has
        /// to be rebuilt whenever this reference changes.
        /// </summary>
        private List<String> HistoryList = new List<String>();
        /// <summary>
        /// Shared application object: it holds DateFrom/DateTo for the selected day and hands out
        /// the cancellation token that each search uses and ShowDelaysAsync disposes.
        /// </summary>
        MainApplication ApplicationState = (MainApplication)MainApplication.Context;
        private Dictionary<string, string> StoredDates = new Dictionary<string, string>();
        int OddEvenDelaysSpinnerPosition, DrawsDelaysSpinnerPosition, ChooseUnluckySpinnerPosition, UnluckyTimeToSpinnerPosition,
            UnluckyTimeFromSpinnerPosition, TimeFromSpinnerPosition, TimeToSpinnerPosition, LotteryFromSpinnerPosition,
            LotteryToSpinnerPosition, UnluckySpinnerPosition;

        int FixedDateSpinnerPosition, VariableDateSpinnerPosition;
        int NOTIFICATION = Resource.String.notification_scheduling;
        /// <summary>
        /// TextResult accumulates the report inside OddEvenDelaysAsync and is reset at the start of
        /// each call.
        /// </summary>
        string HistoryTextViewHTML, KinoUrl, KinoParams, TextResult;
        Uri url;
        string DayResults = "";

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A null inflater is replaced with the activity's system inflater so the layout can
            // still be built.
            if (inflater == null)
                inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);

            View view = inflater.Inflate(Resource.Layout.fragment_odd_even_delays, container, false);
            TimeToTextView = view.FindViewById<TextView>(Resource.Id.fromToOddEven);
            TimeFromTextView = view.FindViewById<TextView>(Resource.Id.fromTextViewOddEven);
            TimeFromButton = view.FindViewById<Button>(Resource.Id.todateButtonOddEven);
            TimeToButton = view.FindViewById<Button>(Resource.Id.dateToODDEVENButton);
            ShowDateRangeUnlockImageButton = view.FindViewById<ImageButton>(Resource.Id.showDateRangeUnlockImageButtonODD);
            ShowInstructionsImageButton = view.FindViewById<ImageButton>(Resource.Id.showInstructionsImageButtonODD);
            DailySearchSwitch = view.FindViewById<Switch>(Resource.Id.dailySearchSwitchODD);
            DateToTextView = view.FindViewById<TextView>(Resource.Id.dateToTextViewODD);
            DateFromButton = view.FindViewById<Button>(Resource.Id.fromdateButtonODD);
            DateToButton = view.FindViewById<Button>(Resource.Id.todateButtonODD);
            ShowDelaysButton = view.FindViewById<Button>(Resource.Id.showDelaysButtonODD);
            ClearHistoryButton = view.FindViewById<Button>(Resource.Id.clearHistoryButtonODD);
            OddCheckBox = view.FindViewById<CheckBox>(Resource.Id.oddCheckBox);
            EvenCheckBox = view.FindViewById<CheckBox>(Resource.Id.evenCheckBox);
            DrawCheckBox = view.FindViewById<CheckBox>(Resource.Id.drawCheckBox);
            ClearSwitch = view.FindViewById<Switch>(Resource.Id.deleteHistorySwitchODD);

            // These time, date-to and daily-search controls are handed to RemoveView as one group;
            // none of them gets a click handler below, only the date-from button does.
            List<View> views = new List<View>();
            views.Add(TimeToTextView);
            views.Add(TimeFromTextView);
            views.Add(TimeFromButton);
            views.Add(TimeToButton);
            views.Add(DateToTextView);
            views.Add(DateToButton);
            views.Add(DailySearchSwitch);
            views.Add(ShowDateRangeUnlockImageButton);

            RemoveView(views);

            // The stored history must be loaded before the adapter is built, because the adapter
            // is given this HistoryList instance.
            RestoreHistoryList("OddEvenDelaysHistoryListView");
            HistoryListView = view.FindViewById<ListView>(Resource.Id.listViewODD);

            HistoryListViewAdapter = new HistoryListViewAdapter(Activity, HistoryList);
            HistoryListView.Adapter = HistoryListViewAdapter;
            HistoryListViewAdapter.NotifyDataSetChanged();

            // Both parts are read once here and combined with the day's date by GetKinoUrl in
            // OddEvenDelaysAsync.
            KinoUrl = GetString(Resource.String.kinoGrUrl);
            KinoParams = GetString(Resource.String.kinoGrParams);

            // Each checkbox passes itself so CheckSelectedOptions can re-check the one just
            // cleared if that left none selected.
            OddCheckBox.Click += (object sender, EventArgs e) => CheckSelectedOptions(OddCheckBox);
            EvenCheckBox.Click += (object sender, EventArgs e) => CheckSelectedOptions(EvenCheckBox);
            DrawCheckBox.Click += (object sender, EventArgs e) => CheckSelectedOptions(DrawCheckBox);
            ShowInstructionsImageButton.Click += (object sender, EventArgs e) => ShowInstructions();
            DateFromButton.Click += (object sender, EventArgs e) => SelectDateFrom(DateFromButton);
            ClearHistoryButton.Click += (object sender, EventArgs e) => PromptClearHistory();
            // The delete-history switch is read at click time and passed by value, so flipping it
            // while a search runs does not affect that search.
            ShowDelaysButton.Click += async (object sender, EventArgs e) => await ShowDelaysAsync(ClearSwitch.Checked).ConfigureAwait(false);

            return view;
        }

        /// <summary>
        /// Replaces HistoryList with the list saved under the given key; an adapter built earlier
        /// keeps its old list until it is rebuilt.
        /// </summary>
        void RestoreHistoryList(string historyListViewKey)
        {
            HistoryList = RetrieveHistoryList(historyListViewKey);
        }

        /// <summary>
        /// The newest result goes first. This is called from the background search task, so a new
        /// list is built and the adapter is rebuilt on the UI thread.
        /// </summary>
        void UpdateHistoryList(String result)
        {
            HistoryList = HistoryList.Prepend(result).ToList();
            Activity.RunOnUiThread(() =>
            {
                HistoryListViewAdapter = new HistoryListViewAdapter(Activity, HistoryList);
                HistoryListView.Adapter = HistoryListViewAdapter;
                HistoryListViewAdapter.NotifyDataSetChanged();
            });
        }

        /// <summary>
        /// Unlike UpdateHistoryList this empties the current list in place. Called from the UI
        /// thread, as from the clear dialog, RunOnUiThread runs the action at once, so the list is
        /// already empty when ClearHistory saves it.
        /// </summary>
        void ClearHistoryList()
        {
            Activity.RunOnUiThread(() =>
            {
                HistoryList.Clear();
                HistoryListViewAdapter = new HistoryListViewAdapter(Activity, HistoryList);
                HistoryListView.Adapter = HistoryListViewAdapter;
                HistoryListViewAdapter.NotifyDataSetChanged();
            });
        }

        /// <summary>
        /// Shows a loading message, runs the search on the thread pool under the shared token, then
        /// disposes that token source and hides the message. An exception from OddEvenDelaysAsync,
        /// cancellation included, is caught and reported to Crashes inside the task. The outer
        /// catches therefore mainly apply when the token is cancelled before Task.Run starts the
        /// body.
        /// </summary>
        private async Task ShowDelaysAsync(bool IsDeleteHistoryChecked)
        {
            MainActivity MainActivity = (MainActivity)Activity;
            var CLASSNAME_METHOD = this.GetType().Name + ".ShowDelaysAsync";
            var Properties = new Dictionary<string, string>
                {
                    { "IsDeleteHistoryChecked", IsDeleteHistoryChecked.ToString() }
                };
            // Records which way the delete-history switch was set for this search.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(CLASSNAME_METHOD, Properties);

            MainActivity.DisplayLoadingMessage(true, GetString(Resource.String.title_getting_all_draws), GetString(Resource.String.text_Please_wait));
            Task t = Task.Run(async () =>
            {
                try
                {
                    // The day searched is ApplicationState.DateFrom, the value the date picker
                    // writes; the checkbox states choose which sections the report contains.
                    string delaysText = await OddEvenDelaysAsync(ApplicationState.DateFrom, OddCheckBox.Checked, EvenCheckBox.Checked, DrawCheckBox.Checked, ApplicationState.GetCancellationToken()).ConfigureAwait(false);
                    // An empty string comes back after a handled download failure or when no
                    // section was selected, and it leaves the history untouched.
                    if (!String.IsNullOrEmpty(delaysText))
                    {
                        // Both ends of the range are DateFrom, so the heading names a single day.
                        string SearchResult = BoldText(GetString(Resource.String.delays_for)) + ConvertDateRangeToGreekString(ApplicationState.DateFrom, ApplicationState.DateFrom, GetString(Resource.String.date_format_quality)) + NextLine() + delaysText;

                        // Clearing here, before the insert, leaves the new result as the only
                        // history entry when the delete switch is on; the list the adapter shows
                        // is left as it is.
                        if (IsDeleteHistoryChecked)
                            HistoryList = new List<string>();

                        UpdateHistoryList(SearchResult);
                        // Saving after the insert makes the persisted history include the new
                        // entry.
                        SaveHistoryList(HistoryList, "OddEvenDelaysHistoryListView");
                        MainActivity.ShowSearchResults(SearchResult);
                    }
                }
                catch (Exception exception)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
                }
            }, ApplicationState.GetCancellationToken());

            try
            {
                await t.ConfigureAwait(false);
            }
            catch (TaskCanceledException ex)
            {
                Console.WriteLine("TaskCanceledException thrown with message: " + ex.Message);
            }
            catch (ObjectDisposedException ex)
            {
                Console.WriteLine("ObjectDisposedException thrown with message: " + ex.Message);
                MainActivity.DisplayLoadingMessage(false, "Saving Data to the Server", "Please wait...");
            }
            catch (OperationCanceledException ex)
            {
                Console.WriteLine("OperationCanceledException thrown with message: " + ex.Message);
                MainActivity.DisplayLoadingMessage(false, "Saving Data to the Server", "Please wait...");
            }
            catch (NullReferenceException ex)
            {
                Console.WriteLine("NullReferenceException thrown with message: " + ex.Message);
            }
            finally
            {
                // Runs whether the task finished, failed or was cancelled, so the token source is
                // disposed after every search.
                ApplicationState.DisposeCancellationTokenSource();
                MainActivity.DisplayLoadingMessage(false, "Saving Data to the Server", "Please wait...");
            }
            MainActivity.DisplayLoadingMessage(false, "Saving Data to the Server", "Please wait...");
        }

        /// <summary>
        /// Called from OnResume so the buttons show the current ApplicationState dates each time
        /// the fragment resumes.
        /// </summary>
        void SetDateRange()
        {
            DateFromButton.Text = ConvertDateToGreekString(ApplicationState.DateFrom);
            DateToButton.Text = ConvertDateToGreekString(ApplicationState.DateTo);
        }

        /// <summary>
        /// The picker callback writes the chosen day straight into ApplicationState.DateFrom, which
        /// the next search reads, and relabels the button passed in.
        /// </summary>
        void SelectDateFrom(Button dateButton)
        {
            FragmentDateFromPicker newFragment = FragmentDateFromPicker.NewInstance(delegate (DateTime dateSelected) { ApplicationState.DateFrom = dateSelected; dateButton.Text = ConvertDateToGreekString(dateSelected); });
            AndroidX.Fragment.App.FragmentManager manager = Activity.SupportFragmentManager;
            newFragment.Show(manager, FragmentDateFromPicker.TAG);
        }

        /// <summary>
        /// Prepends the new result and two line breaks to the HTML history on the UI thread, so the
        /// newest entry appears at the top.
        /// </summary>
        void UpdateHistory(string resultMessage)
        {
            Activity.RunOnUiThread(() =>
            {
                HistoryTextViewHTML = resultMessage + NextLine() + NextLine() + HistoryTextViewHTML;
                HistoryTextView.SetText(AndroidX.Core.Text.HtmlCompat.FromHtml(HistoryTextViewHTML, AndroidX.Core.Text.HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);
            });
        }

        /// <summary>
        /// Loads the stored HTML into both the working string and the text view, so later
        /// UpdateHistory calls prepend onto it.
        /// </summary>
        void LoadHistory()
        {
            HistoryTextViewHTML = OddEvenDelaysHistory;
            HistoryTextView.SetText(AndroidX.Core.Text.HtmlCompat.FromHtml(OddEvenDelaysHistory, AndroidX.Core.Text.HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);
        }

        /// <summary>
        /// Downloads one day's draws, classifies each draw by how many odd winning numbers it has,
        /// and builds a text report of delays per outcome. A delay is the number of draws with
        /// other outcomes since the previous draw with the same outcome, or since the first draw of
        /// the day. For example E, E, O gives that O a delay of 2, and O, O gives the second O a
        /// delay of 0. Each delay is tallied together with the times of the draws that ended it.
        /// </summary>
        public async Task<string> OddEvenDelaysAsync(DateTime datefrom, bool showOdds, bool showEvens, bool showDraws, CancellationToken ct)
        {
            // Start and end date are the same day, so the request covers one day only.
            string date = ConvertDateToString(datefrom);
            string resultsJson = String.Empty;

            url = GetKinoUrl(KinoUrl, date, date, KinoParams);

            try
            {
                resultsJson = await GetDraws(url, date).ConfigureAwait(false);
                // GetDraws reports a missing connection with this marker string rather than an
                // exception; the caller then gets an empty string and adds nothing to the history.
                if (resultsJson == "Error_NoInternetConnection")
                {
                    var MainActivity = (MainActivity)Activity;
                    MainActivity.ShowNoInternetConnectionSnackbarMessage();
                    return String.Empty;
                }
            }
            catch (System.IO.IOException networkDownEx)
            {
                // I/O failures are reported and turned into an empty result. Any other exception
                // gets the same snackbar and is rethrown to the task body in ShowDelaysAsync.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(networkDownEx);
                Console.WriteLine("networkDownEx thrown with message: " + networkDownEx.Message);
                var MainActivity = (MainActivity)Activity;
                MainActivity.ShowUnableToGetDrawsErrorSnackbarMessage();

                return String.Empty;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                Console.WriteLine("ex thrown with message: " + ex.Message);
                var MainActivity = (MainActivity)Activity;
                MainActivity.ShowUnableToGetDrawsErrorSnackbarMessage();
                throw;
            }

            // Checks the shared ApplicationState token rather than the ct parameter; a
            // cancellation here throws OperationCanceledException before any parsing.
            if (ApplicationState.GetCancellationToken().IsCancellationRequested)
            {
                Console.WriteLine(GetString(Resource.String.task_cancelled));
                ApplicationState.GetCancellationToken().ThrowIfCancellationRequested();
            }

            // Delays follow the order in which content is returned; the code does not sort it.
            Helpers.RestGR.RootObject drawResults = JsonConvert.DeserializeObject<RootObject>(resultsJson);

            // The three counters ending in "analysis" hold the current run of draws since the last
            // odd, tied and even outcome; odds, evens and draws count outcomes for the section
            // headings.
            int odds = 0, evens = 0, draws = 0, result = 0, oddanalysis = 0, evenanalysis = 0, drawanalysis = 0;

            List<int> oddresult = new List<int>();
            List<int> evenresult = new List<int>();
            List<int> drawresult = new List<int>();

            List<String> odddate = new List<String>();
            List<String> evendate = new List<String>();
            List<String> drawdate = new List<String>();

            List<int> counter = new List<int>();
            List<int> totalwinners = new List<int>();

            // Indexed by last digit 0-9. lastnumcounter is reset for each draw and counts the
            // winning numbers ending in each digit. lastnumdelay keeps the position within the
            // draw of the latest such number and carries over between draws.
            List<int> lastnumdelay = new List<int>();
            List<int> lastnumcounter = new List<int>();

            for (int j = 0; j < 10; j++)
            {
                totalwinners.Add(0);
                lastnumdelay.Add(0);
                lastnumcounter.Add(0);
                counter.Add(0);
            }

            DayResults = String.Empty;
            TextResult = String.Empty;

            // Histograms indexed by delay: 71 slots hold delays of 0 to 70 draws, and the date
            // lists gather the matching draw times.
            for (int i = 0; i < 71; i++)
            {
                oddresult.Add(0);
                evenresult.Add(0);
                drawresult.Add(0);
                odddate.Add(String.Empty);
                evendate.Add(String.Empty);
                drawdate.Add(String.Empty);
            }

            for (int i = 0; i < drawResults.content.Count; i++)
            {
                string KinoTime = ConvertUnixTimeToStringTime(drawResults.content[i].drawTime);
                int oddnums = 0;

                for (int j = 0; j < 10; j++)
                {
                    lastnumcounter[j] = 0;
                }

                for (int j = 0; j < drawResults.content[i].winningNumbers.list.Count; j++)
                {
                    // For non-negative numbers val is 0-9, so the switch picks the slot for the
                    // number's last digit.
                    int val = drawResults.content[i].winningNumbers.list[j] % 10;
                    switch (val)
                    {
                        case 0: lastnumcounter[0]++; lastnumdelay[0] = j; break;
                        case 1: lastnumcounter[1]++; lastnumdelay[1] = j; break;
                        case 2: lastnumcounter[2]++; lastnumdelay[2] = j; break;
                        case 3: lastnumcounter[3]++; lastnumdelay[3] = j; break;
                        case 4: lastnumcounter[4]++; lastnumdelay[4] = j; break;
                        case 5: lastnumcounter[5]++; lastnumdelay[5] = j; break;
                        case 6: lastnumcounter[6]++; lastnumdelay[6] = j; break;
                        case 7: lastnumcounter[7]++; lastnumdelay[7] = j; break;
                        case 8: lastnumcounter[8]++; lastnumdelay[8] = j; break;
                        case 9: lastnumcounter[9]++; lastnumdelay[9] = j; break;
                    }

                    if (IsOdd(drawResults.content[i].winningNumbers.list[j])) oddnums++;
                }

                // More than 10 odd numbers makes an odd draw (-1), exactly 10 a tie (0), fewer an
                // even draw (1); for example 12 odd numbers gives -1 and 7 gives 1.
                if (oddnums > 10)
                {
                    result = -1;
                    odds++;
                }
                else if (oddnums == 10)
                {
                    result = 0;
                    draws++;
                }
                else
                {
                    result = 1;
                    evens++;
                }

                // Each outcome branch records the delay held in its own counter, resets that
                // counter, and advances the other two counters by one.
                if (result == -1)
                {
                    if (oddanalysis == 0)
                    {
                        oddresult[oddanalysis]++;
                        // Each time is written as (time) followed by a comma, which the report
                        // loop strips.
                        odddate[oddanalysis] += "(" + KinoTime + "),";
                    }
                    else if (oddanalysis > 0)
                    {
                        oddresult[oddanalysis]++;
                        odddate[oddanalysis] += "(" + KinoTime + "),";
                        oddanalysis = 0;
                    }
                    evenanalysis++;
                    drawanalysis++;
                }

                if (result == 0)
                {
                    if (drawanalysis == 0)
                    {
                        drawresult[drawanalysis]++;
                        drawdate[drawanalysis] += "(" + KinoTime + "),";
                    }
                    else if (drawanalysis > 0)
                    {
                        drawresult[drawanalysis]++;
                        drawdate[drawanalysis] += "(" + KinoTime + "),";
                        drawanalysis = 0;
                    }
                    evenanalysis++;
                    oddanalysis++;
                }

                if (result == 1)
                {
                    if (evenanalysis == 0)
                    {
                        evenresult[evenanalysis]++;
                        evendate[evenanalysis] += "(" + KinoTime + "),";
                    }
                    else if (evenanalysis > 0)
                    {
                        evenresult[evenanalysis]++;
                        evendate[evenanalysis] += "(" + KinoTime + "),";
                        evenanalysis = 0;
                    }
                    oddanalysis++;
                    drawanalysis++;
                }
            }

            // For each selected outcome, a heading with its total is followed by one line per
            // nonzero delay: the delay value, how many times it occurred, then the draw times.
            if (showOdds)
            {
                TextResult += GetString(Resource.String.odd, odds);
                for (int i = 0; i < oddresult.Count; i++)
                {
                    if (oddresult[i] != 0)
                    {
                        // GetQuantityString picks the plural form from the count: the first call
                        // from the delay value i, the second from the number of occurrences.
                        TextResult += GetString(Resource.String.delay_times, Resources.GetQuantityString(Resource.Plurals.delay_number, i, i), Resources.GetQuantityString(Resource.Plurals.delay_time, oddresult[i], oddresult[i]));
                        if (odddate[i].Length > 0)
                        {
                            // Remove(Length - 1) drops the final comma. The time list is non-empty
                            // whenever its count is nonzero, since both are updated together.
                            TextResult = TextResult + odddate[i].Remove(odddate[i].Length - 1) + NextLine();
                        }
                    }
                }
            }

            if (showEvens)
            {
                TextResult += GetString(Resource.String.even, evens);
                for (int i = 0; i < evenresult.Count; i++)
                {
                    if (evenresult[i] != 0)
                    {
                        TextResult += GetString(Resource.String.delay_times, Resources.GetQuantityString(Resource.Plurals.delay_number, i, i), Resources.GetQuantityString(Resource.Plurals.delay_time, evenresult[i], evenresult[i]));
                        if (evendate[i].Length > 0)
                        {
                            TextResult = TextResult + evendate[i].Remove(evendate[i].Length - 1) + NextLine();
                        }
                    }
                }
            }

            if (showDraws)
            {
                TextResult += GetString(Resource.String.draw, draws);

                for (int i = 0; i < drawresult.Count; i++)
                {
                    if (drawresult[i] != 0)
                    {
                        TextResult += GetString(Resource.String.delay_times, Resources.GetQuantityString(Resource.Plurals.delay_number, i, i), Resources.GetQuantityString(Resource.Plurals.delay_time, drawresult[i], drawresult[i]));
                        if (drawdate[i].Length > 0)
                        {
                            TextResult = TextResult + drawdate[i].Remove(drawdate[i].Length - 1) + NextLine();
                        }
                    }
                }
            }

            // Tidies the end of the report: the last line break is removed, then a trailing colon
            // if one is left.
            TextResult = RemoveLastBreakLine(TextResult).Trim();
            if (TextResult.Length > 0 && TextResult.Substring(TextResult.Length - 1) == ":")
            {
                TextResult = TextResult.Remove(TextResult.Length - 1);
            }

            return TextResult;
        }

        /// <summary>
        /// Runs after the click has toggled the box. If that click cleared the last checked option,
        /// the same box is checked again and a snackbar explains why, so at least one outcome stays
        /// selected.
        /// </summary>
        void CheckSelectedOptions(CheckBox checkBox)
        {
            if (!OddCheckBox.Checked && !EvenCheckBox.Checked && !DrawCheckBox.Checked)
            {
                checkBox.Checked = true;
                var MainActivity = (MainActivity)Activity;
                MainActivity.DisplaySnackBarMessage(GetString(Resource.String.at_least_one_option), (int)ToastLength.Short);
            }
        }

        private void LotteryFromSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            LotteryFromSpinnerPosition = e.Position;
        }

        /// <summary>
        /// Persists the HTML history after ReplaceFirst turns its first double break into a single
        /// one.
        /// </summary>
        public void SaveHistory()
        {
            HistoryTextViewHTML = ReplaceFirst(HistoryTextViewHTML, "<br><br>", "<br>");
            OddEvenDelaysHistory = HistoryTextViewHTML;
        }

        /// <summary>
        /// Refreshes the date labels from shared state on each resume, then asks MainActivity to
        /// load a full-screen ad.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            SetDateRange();
            MainActivity MainActivity = (MainActivity)Activity;
            MainActivity.LoadFullScreenAd();
        }

        /// <summary>
        /// History is cleared only when OK is pressed; Cancel does nothing.
        /// </summary>
        void PromptClearHistory()
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(Activity, Resource.Style.AlertDialogStyle);
            alert.SetTitle(Resource.String.ClearHistory);
            alert.SetIcon(Resource.Drawable.ic_warning_black_36dp);
            alert.SetMessage(Resource.String.text_cleanup_history);
            alert.SetNegativeButton(Resource.String.action_cancel, (s, e) => { });
            alert.SetPositiveButton(Resource.String.action_ok, (s, e) => { ClearHistory(); });
            alert.Show();
        }

        /// <summary>
        /// Empties the list, the HTML history string and the saved list under the same key that
        /// ShowDelaysAsync writes.
        /// </summary>
        void ClearHistory()
        {
            ClearHistoryList();
            HistoryTextViewHTML = String.Empty;
            SaveHistoryList(HistoryList, "OddEvenDelaysHistoryListView");
        }

        /// <summary>
        /// Builds a help dialog from string resources: a feature description, then the
        /// required-fields and history sections plus the shared history text, all rendered as
        /// legacy HTML.
        /// </summary>
        void ShowInstructions()
        {
            View instructionsView = this.LayoutInflater.Inflate(Resource.Layout.custom_oddeven_delays_instruction, null);

            TextView descriptionTextView = instructionsView.FindViewById<TextView>(Resource.Id.oddEvenDelays_descriptionTextView);
            TextView instructionsTextView = instructionsView.FindViewById<TextView>(Resource.Id.oddEvenDelays_howItWorks_TextView);

            string descriptionHtml = GetFeatureHtmlDescription(GetString(Resource.String.explain2_oddsEvenDelays), GetString(Resource.String.explain1_oddsEvenDelays), true);
            descriptionTextView.SetText(HtmlCompat.FromHtml(descriptionHtml, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);

            List<Helpers.Message> messages = new List<Helpers.Message>();
            messages.Add(new Helpers.Message {
                Title = GetString(Resource.String.explain4_requiredFields), Content = GetString(Resource.String.explain3_requiredFields) });
            messages.Add(new Helpers.Message {
                Title = GetString(Resource.String.action_history), Content = GetString(Resource.String.explain_history) });
            string instructionsHtml = GetHtmlText(messages) + GetHistoryHtmlDescription();
            instructionsTextView.SetText(HtmlCompat.FromHtml(instructionsHtml, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);

            TextView title = GetHTMLTitle(new TextView(Activity), GetString(Resource.String.title_how_it_works), (int)Resources.GetDimension(Resource.Dimension.text_size_title), GravityFlags.Center, Color.White);

            AlertDialog.Builder alert = new AlertDialog.Builder(Activity, Resource.Style.AlertDialogStyle);
            alert.SetCustomTitle(title);
            alert.SetView(instructionsView);

            alert.SetPositiveButton(Android.Resource.String.Ok, (s, e) => { });
            alert.Show();
        }

        /// <summary>
        /// The settings button appears only while the date-range purchase is missing. Its handler
        /// uses the dialog reference stored from alert.Show() to dismiss the dialog after switching
        /// MainActivity to the Settings page.
        /// </summary>
        void UnlockDateRange()
        {
            View DailyUnlockView = this.LayoutInflater.Inflate(Resource.Layout.custom_daily_unlock, null);

            Button SettingsButton = DailyUnlockView.FindViewById<Button>(Resource.Id.dailyGivethanks);

            AlertDialog.Builder alert = new AlertDialog.Builder(Activity, Resource.Style.AlertDialogStyle);
            alert.SetTitle(Resource.String.title_unlock_date_range);
            alert.SetIcon(Resource.Drawable.ic_add_alert_36dp);
            alert.SetView(DailyUnlockView);
            alert.SetCancelable(true);

            alert.SetPositiveButton(Android.Resource.String.Ok, (s, e) => { });
            if (!Helpers.PurchaseFunctions.HasPurchasedDateRangeSelection())
            {
                alert.SetNeutralButton(Resource.String.notification_go_to_settings, (s, e) =>
                {
                    if (UnlockDateRangeNotificationsAlertDialog != null)
                    {
                        var MainActivity = (MainActivity)Activity;
                        MainActivity.SetCurrentViewpager(Helpers.PagerAdapterTypesEnum.Settings);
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
        /// Keeps the position in the field and persists it through the property, which stores
        /// position plus one.
        /// </summary>
        private void OddEvenDelaysSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            OddEvenDelaysSpinnerPosition = e.Position;
            OddEvenDelaysSpinnerSelection = e.Position;
        }

        /// <summary>
        /// Same as OddEvenDelaysSpinner_ItemSelected, for the draws-delay spinner and the DrawDelay
        /// key.
        /// </summary>
        private void DrawsDelaysSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            DrawsDelaysSpinnerPosition = e.Position;
            DrawsDelaysSpinnerSelection = e.Position;
        }
    }
}
