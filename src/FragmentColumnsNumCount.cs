/*
 * Provides a Kino statistics screen that, for a chosen date range, finds draws in which several
 * winning numbers share the same last digit (their column) and lists the numbers of that draw's
 * winning column. A button click reads the dates from the shared application state and passes them
 * to the private ShowColumnsAsync, which shows a loading message and runs the public
 * ShowColumnsAsync on a worker task. That overload downloads the draws one day at a time, counts
 * the numbers per last digit and collects one result per qualifying draw. The results are
 * formatted as HTML, put at the top of the history list, saved and shown. The threshold persists
 * through Preferences, the dates through the application state and the history through
 * DatabaseFunctions, and a token from the application state lets a search stop between days.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using AndroidX.Core.Text;
using AndroidX.Fragment.App;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using KinoStats.Helpers;
using KinoStats.Helpers.RestGR;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace KinoStats
{
    [Activity(Theme = "@style/AppTheme.NoActionBar")]
    public class FragmentColumnsNumCount : AndroidX.Fragment.App.Fragment
    {
        private int NOTIFICATION = Resource.String.Local_service_notification_identifier;

        private ProgressDialog progressDialog;

        private ListView HistoryListView;
        private HistoryListViewAdapter HistoryListViewAdapter;

        private Switch DailySearchSwitch;

        /// <summary>
        /// Saved spinner index for the appearance threshold, kept in Preferences so it survives
        /// restarts; the default 2 selects the third label, the one for 5 appearances.
        /// </summary>
        public static int ShowColumnsPerNumbersSpinnerSelection { 
            get => Preferences.Get("ShowColumnsPerNumbersSpinner", 2);
            set => Preferences.Set("ShowColumnsPerNumbersSpinner", value);
        }

        public static string NotificationID
        {
            get => Preferences.Get("NotificationID", "Notification");
            set => Preferences.Set("NotificationID", value);
        }

        /// <summary>
        /// HTML of the text-view history, read by LoadHistory and written by SaveHistory; the
        /// list-view history is stored separately through DatabaseFunctions.
        /// </summary>
        public static string ColumnsNumCountHistory
        {
            get => Preferences.Get("ColumnsNumCountHistory", string.Empty);
            set => Preferences.Set("ColumnsNumCountHistory", value);
        }

        public static string StoredDatesList
        {
            get => Preferences.Get("StoredDatesList", string.Empty);
            set => Preferences.Set("StoredDatesList", value);
        }

        /// <summary>
        /// Result messages as HTML strings, newest first; UpdateHistoryList replaces this reference
        /// instead of changing the list, and the list is saved under the
        /// "ColumnsNumCountHistoryListView" key.
        /// </summary>
        List<string> HistoryList = new List<string>();

        AlertDialog UnlockDateRangeNotificationsAlertDialog;
        ImageButton ShowDateRangeUnlockImageButton, ShowInstructionsImageButton;

        RelativeLayout OptionsRelativeLayout;

        /// <summary>
        /// Shared application object that holds the selected dates and hands out the cancellation
        /// token used by searches.
        /// </summary>
        MainApplication ApplicationState = (MainApplication)Application.Context;

        DateTime DateFrom, DateTo;

        Dictionary<string, string> StoredDates = new Dictionary<string, string>();

        Button DateFromButton;
        Button DateToButton;
        Button ClearHistoryButton, EnableNotificationButton, ShowColumnsButton;

        TextView TimeToTextView, TimeFromTextView;
        Button TimeFromButton, TimeToButton;
        Spinner Spinner;

        Spinner DateToSpinner;

        Spinner ShowColumnsPerNumbersSpinner;

        CheckBox OddCheckBox, EvenCheckBox, DrawCheckBox;

        TextView HistoryTextView, DateToTextView;
        private string DayResults = "";

        List<string> dates, options;
        List<int> months, kinoNums;
        private HttpClient client;
        /// <summary>
        /// ShowColumnsPerNumbersSpinnerPosition is the spinner index 0 to 5; the search threshold
        /// is that index plus 3.
        /// </summary>
        private int ShowColumnsPerNumbersSpinnerPosition, ChooseUnluckySpinnerPosition, UnluckyTimeToSpinnerPosition, UnluckyTimeFromSpinnerPosition, TimeFromSpinnerPosition, TimeToSpinnerPosition, LotteryFromSpinnerPosition, LotteryToSpinnerPosition, UnluckySpinnerPosition, FixedDateSpinnerPosition, VariableDateSpinnerPosition;
        private string HistoryTextViewHTML;
        private string KinoUrl, KinoParams;
        private string TextResult;
        private Uri url;

        /// <summary>
        /// Finds the views, restores the history, wires the list adapter and attaches the click
        /// handlers; every handler depends on the fields set here.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A null inflater is replaced with the system inflater service so the layout can still
            // be inflated.
            if (inflater == null)
            {
                inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
            }
            View view = inflater.Inflate(Resource.Layout.fragment_columnsnumcount, container, false);

            TimeToTextView = view.FindViewById<TextView>(Resource.Id.timeToTextView);
            TimeFromTextView = view.FindViewById<TextView>(Resource.Id.timeFromTextView);
            TimeFromButton = view.FindViewById<Button>(Resource.Id.timefrombutton);
            TimeToButton = view.FindViewById<Button>(Resource.Id.timetobutton);
            DateFromButton = view.FindViewById<Button>(Resource.Id.lotteryfrombutton);
            DateToButton = view.FindViewById<Button>(Resource.Id.lotterytobutton);
            ShowColumnsPerNumbersSpinner = view.FindViewById<Spinner>(Resource.Id.ShowColumnsPerNumbers);
            ShowDateRangeUnlockImageButton = view.FindViewById<ImageButton>(Resource.Id.ShowDateRangeUnlockImageButton);            
            ShowInstructionsImageButton = view.FindViewById<ImageButton>(Resource.Id.unluckyinstructionsbutton);
            DailySearchSwitch = view.FindViewById<Switch>(Resource.Id.dailySearchSwitch);
            DateToTextView = view.FindViewById<TextView>(Resource.Id.lotterytotextview);
            ShowColumnsButton = view.FindViewById<Button>(Resource.Id.searchbutton);
            ClearHistoryButton = view.FindViewById<Button>(Resource.Id.clearhistorybutton);            
            OddCheckBox = view.FindViewById<CheckBox>(Resource.Id.checkboxOdd);
            EvenCheckBox = view.FindViewById<CheckBox>(Resource.Id.checkboxEven);
            DrawCheckBox = view.FindViewById<CheckBox>(Resource.Id.checkboxDraw);

            // The layout carries time controls that this search does not use, because it fetches
            // whole days, so they are taken out of the view.
            List<View> viewsToRemove = new List<View>();
            viewsToRemove.Add(TimeToTextView);
            viewsToRemove.Add(TimeFromTextView);
            viewsToRemove.Add(TimeFromButton);
            viewsToRemove.Add(TimeToButton);            
            DisplayFunctions.RemoveView(viewsToRemove);

            // History must be loaded before the adapter is built, so that the adapter wraps the
            // stored list.
            RestoreHistoryList("ColumnsNumCountHistoryListView");

            HistoryListView = (ListView)view.FindViewById(Resource.Id.unlucky10minutes_result_listview);
            HistoryListViewAdapter = new HistoryListViewAdapter(Activity, HistoryList);
            HistoryListView.Adapter = HistoryListViewAdapter;
            HistoryListViewAdapter.NotifyDataSetChanged();

            DisplayFunctions.LoadDailySearch(DailySearchSwitch, DateToButton, DateToTextView, ShowDateRangeUnlockImageButton, "DailySearchesColumnsNumCount");

            PurchaseFunctions.EnableDateRange(DateToTextView, DateToButton, ShowDateRangeUnlockImageButton);

            // Every request in ShowColumnsAsync builds its URL from these two resource strings, so
            // they are read before any click can start a search.
            KinoUrl = GetString(Resource.String.kino_url);
            KinoParams = GetString(Resource.String.kino_params);

            SetShowColumnsPerNumbersSpinner();

            ShowInstructionsImageButton.Click += delegate { ShowInstructions(); };
            ClearHistoryButton.Click += delegate { PromptClearHistory(); };            
            // Both dates come from the application state and depend on the daily-search switch, so
            // the switch decides which range is searched.
            ShowColumnsButton.Click += async delegate
            {                
                await ShowColumnsAsync(ShowColumnsPerNumbersSpinnerPosition, ApplicationState.GetDateFrom(DailySearchSwitch.Checked), ApplicationState.GetDateToIfEnabledAndPurchased(DailySearchSwitch.Checked)).ConfigureAwait(false);                
            };
            DateFromButton.Click += delegate { SelectDateFrom(DateFromButton);  };
            DateToButton.Click += delegate { SelectDateTo(DateToButton); };            
            DailySearchSwitch.Click += delegate { DisplayFunctions.SetDailySearch(DailySearchSwitch, DateToButton, DateToTextView, ShowDateRangeUnlockImageButton, "DailySearchesColumnsNumCount"); };
            ShowDateRangeUnlockImageButton.Click += delegate { UnlockDateRange(); };

            return view;
        }

        private void RestoreHistoryList(string historyListViewKey)
        {
            // Replaces the list reference; an adapter built earlier keeps the old list.
            HistoryList = DatabaseFunctions.RetrieveHistoryList(historyListViewKey);
        }

        /// <summary>
        /// The newest result goes at index 0, so the list shows the latest first. This is called
        /// from the worker thread, so it builds a new list and leaves the one the adapter shows
        /// unchanged; the new adapter is set on the UI thread.
        /// </summary>
        private void UpdateHistoryList(string result)
        {
            HistoryList = HistoryList.Prepend(result).ToList();
            Activity.RunOnUiThread(() =>
            {
                HistoryListViewAdapter = new HistoryListViewAdapter(Activity, HistoryList);
                HistoryListView.Adapter = HistoryListViewAdapter;
                HistoryListViewAdapter.NotifyDataSetChanged();
            });
        }

        private void ClearHistoryList()
        {
            // The existing list is emptied in place, and a new adapter is then set so the view
            // shows the empty list.
            Activity.RunOnUiThread(() =>
            {
                HistoryList.Clear();
                HistoryListViewAdapter = new HistoryListViewAdapter(Activity, HistoryList);
                HistoryListView.Adapter = HistoryListViewAdapter;
                HistoryListViewAdapter.NotifyDataSetChanged();
            });
        }

        /// <summary>
        /// Wraps the search with analytics, the loading message and error handling; the work itself
        /// runs in the overload that takes a cancellation token.
        /// </summary>
        private async Task ShowColumnsAsync(int showDrawsWithAtLeastColumns, DateTime dateFrom, DateTime dateTo)
        {            
            // The analytics event is named after the class and method, with the threshold index
            // and both dates as its properties.
            string ContextData = this.GetType().Name + ".ShowColumnsAsync";
            var TrackProperties = new Dictionary<string, string>
            {
                {"showDrawsWithAtLeastColumns", showDrawsWithAtLeastColumns.ToString() },
                {"dateFrom", dateFrom.ToString() },
                {"dateTo", dateTo.ToString() }
            };
            Analytics.TrackEvent(ContextData, TrackProperties);

            ((MainActivity)Activity).DisplayLoadingMessage(true, GetString(Resource.String.LoadingDataMessage), GetString(Resource.String.PleaseWaitMessage));

            // The work runs on a thread-pool task. Exceptions thrown inside it, including the
            // cancellation raised between days, are caught and reported to Crashes here, so they
            // do not reach the await below.
            Task task = Task.Run(async () =>
            {
                try
                {
                    List<ColumnsNumCountsResult> columnResults = await ShowColumnsAsync(showDrawsWithAtLeastColumns, dateFrom, dateTo, ApplicationState.GetCancellationToken()).ConfigureAwait(false);
                    // A null result means the fetch has already shown a network message, so
                    // nothing is added to the history.
                    if (columnResults != null)
                    {
                        // For a range, each line also carries the draw date, because draw times
                        // alone repeat across days.
                        string columnResultsText = ConvertColumnResultsToString(columnResults, DateFunctions.IsDateRange(dateFrom, dateTo));
                        string resultMessage = GetHtmlResults(dateFrom, dateTo, columnResultsText);
                        
                        // The list must be updated before it is saved. UpdateHistoryList swaps
                        // HistoryList synchronously, so the save writes the list that already
                        // includes the new result.
                        UpdateHistoryList(resultMessage);
                        DatabaseFunctions.SaveHistoryList(HistoryList, "ColumnsNumCountHistoryListView");
                        
                        ((MainActivity)Activity).ShowSearchResults(resultMessage);                        
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }, ApplicationState.GetCancellationToken());
            // These handlers see failures of the awaited task itself, such as a Task.Run cancelled
            // by its token before the lambda starts. A TaskCanceledException is caught by the
            // first handler, ahead of the more general OperationCanceledException.
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (TaskCanceledException ex)
            {
                System.Console.WriteLine("TaskCanceledException thrown with message: " + ex.Message);
            }
            catch (OperationCanceledException ex)
            {
                System.Console.WriteLine("OperationCanceledException thrown with message: " + ex.Message);
                ((MainActivity)Activity).DisplayLoadingMessage(false, "Saving Data to the Server", "Please wait...");
            }
            catch (ObjectDisposedException ex)
            {
                System.Console.WriteLine("ObjectDisposedException thrown with message: " + ex.Message);
                ((MainActivity)Activity).DisplayLoadingMessage(false, "Saving Data to the Server", "Please wait...");
            }
            catch(NullReferenceException ex)
            {
                System.Console.WriteLine("NullReferenceException thrown with message: " + ex.Message);
            }
            finally
            {
                // The token source is disposed after every search, whatever the outcome, and the
                // loading message is hidden.
                ApplicationState.DisposeCancellationTokenSource();
                ((MainActivity)Activity).DisplayLoadingMessage(false, "Saving Data to the Server", "Please wait...");
            }
            ((MainActivity)Activity).DisplayLoadingMessage(false, "Saving Data to the Server", "Please wait...");
        }

        /// <summary>
        /// Builds the result heading: the date or range, then the threshold line, then the result
        /// lines.
        /// </summary>
        private string GetHtmlResults(DateTime dateFrom, DateTime dateTo, string columnResultsText)
        {            
           // The threshold in the heading is the spinner field plus 3, not the search argument;
           // index 2 gives 5. Java.Lang.Integer boxes it because the Android format call takes
           // Java objects.
           return DisplayFunctions.BoldText(GetString(Resource.String.results_for)) 
                + DateFunctions.ConvertDateRangeToGreekString(dateFrom, dateTo, GetString(Resource.String.date)) 
                + DisplayFunctions.NextLine() 
                + DisplayFunctions.BoldText(GetString(Resource.String.results_for_n_appearance, new Java.Lang.Integer(ShowColumnsPerNumbersSpinnerPosition + 3))) 
                + DisplayFunctions.NextLine()
                + columnResultsText;

        }

        /// <summary>
        /// Each result becomes one line: the winning column, its time (with the date in front for a
        /// range) and its numbers joined by commas. An empty list produces only the empty-result
        /// message.
        /// </summary>
        private string ConvertColumnResultsToString(List<ColumnsNumCountsResult> columnResults, bool isDateRange)
        {
            string columnResultsText = string.Empty;            

            foreach (ColumnsNumCountsResult columnResult in columnResults)
            {
                if(isDateRange)
                {
                    columnResultsText += GetString(Resource.String.column_x_of_winning_drawtime_y, columnResult.Column, DateFunctions.ConvertStringDateToGreekString(columnResult.Date) + " - " + columnResult.Time, string.Join(", ", columnResult.WinningNumbers)) + DisplayFunctions.NextLine();
                }
                else
                {
                    columnResultsText += GetString(Resource.String.column_x_of_winning_drawtime_y, columnResult.Column, columnResult.Time, string.Join(", ", columnResult.WinningNumbers)) + DisplayFunctions.NextLine();
                }
            }
            if(columnResults.Count == 0)
            {
                columnResultsText += GetString(Resource.String.empty_result_column);
            }

            return DisplayFunctions.RemoveLastBreakLine(columnResultsText);
        }

        private void SetShowColumnsPerNumbersSpinner()
        {
            // Enumerable.Range(3, 6) yields 3 through 8, so spinner index i stands for i + 3
            // appearances.
            List<string> appearanceLabels = Enumerable.Range(3, 6).Select(n => n.ToString(CultureInfo.InvariantCulture) + " " + GetString(Resource.String.appearances)).ToList();

            // The handler is attached before the saved selection is restored, so the saved index
            // reaches ShowColumnsPerNumbersSpinnerPosition when the spinner reports it.
            ShowColumnsPerNumbersSpinner.ItemSelected += ShowColumnsPerNumbersSpinner_ItemSelected;
            var adapter = new ArrayAdapter(Activity, Android.Resource.Layout.SimpleSpinnerItem, appearanceLabels);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            ShowColumnsPerNumbersSpinner.Adapter = adapter;
            ShowColumnsPerNumbersSpinner.SetSelection(ShowColumnsPerNumbersSpinnerSelection);
        }

        /// <summary>
        /// Shows the date-range purchase dialog built from the PurchaseDialog layout.
        /// </summary>
        private void UnlockDateRange()
        {
            View purchaseDialogView = base.LayoutInflater.Inflate(Resource.Layout.PurchaseDialog, null);

            Button supportMeButton = purchaseDialogView.FindViewById<Button>(Resource.Id.buyVariableDatePackage);

            AlertDialog.Builder builder = new AlertDialog.Builder(Activity, Resource.Style.MyAlertDialog);
            builder.SetTitle(GetString(Resource.String.unlock_date_range_title));
            builder.SetIcon(Resource.Mipmap.ic_launcher);
            builder.SetView(purchaseDialogView);
            builder.SetCancelable(true);
           
            builder.SetPositiveButton(Android.Resource.String.Ok, delegate { });
            // Only users without the date-range purchase get the neutral button, which moves the
            // pager to the Settings page and closes this dialog.
            if (!PurchaseFunctions.HasPurchasedDateRangeSelection())
            {
                builder.SetNeutralButton(GetString(Resource.String.enable_notification_neutralbutton), delegate
                {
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
            // Keeping the shown dialog lets the neutral-button callback close it; the callback
            // does nothing while this reference is still null.
            UnlockDateRangeNotificationsAlertDialog = builder.Show();
        }

        private void UpdateHistory(string resultMessage)
        {
            Activity.RunOnUiThread(() =>
            {
                // A new result goes above the older HTML, separated from it by two breaks.
                HistoryTextViewHTML = resultMessage + DisplayFunctions.NextLine() + DisplayFunctions.NextLine() + HistoryTextViewHTML;
                HistoryTextView.SetText(HtmlCompat.FromHtml(HistoryTextViewHTML, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);
            });
        }

        private void LoadHistory()
        {
            // Keeps the loaded HTML in the field, so later results are added in front of it.
            HistoryTextViewHTML = ColumnsNumCountHistory;
            HistoryTextView.SetText(HtmlCompat.FromHtml(ColumnsNumCountHistory, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);
        }

        public override void OnResume()
        {
            base.OnResume();

            // Refreshes the date buttons from the application state, which the date pickers on
            // this screen write to.
            SetDateRange();

            ((MainActivity)Activity).LoadFullScreenAd();
        }

        private void ShowInstructions()
        {
            View instructionsView = base.LayoutInflater.Inflate(Resource.Layout.instructions, null);
            TextView instructionsTextView = instructionsView.FindViewById<TextView>(Resource.Id.InstructionsTextView);
            // A view from the instructions layout, separate from the HistoryTextView field.
            TextView HistoryTextView = instructionsView.FindViewById<TextView>(Resource.Id.HistoryTextView);

            string functionality = DisplayFunctions.GetFeatureHtmlDescription(GetString(Resource.String.columnsnumcount_title), GetString(Resource.String.columnsnumcount_instructions), true);
            instructionsTextView.SetText(HtmlCompat.FromHtml(functionality, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);

            List<KinoStats.Helpers.Message> messages = new List<KinoStats.Helpers.Message>
            {
                new KinoStats.Helpers.Message{ Title = GetString(Resource.String.columnsnumcount_bottomnote_title), Content = GetString(Resource.String.columnsnumcount_bottomnote_instructions) },
            };
            // The instructions body is the date-range text, two breaks, this feature's bottom note
            // and the history description, all rendered with the legacy HTML mode.
            string instructions = DisplayFunctions.GetDateRangeHtmlDescription() + DisplayFunctions.NextLine() + DisplayFunctions.NextLine();
            instructions += DisplayFunctions.GetHtmlText(messages) + DisplayFunctions.GetHistoryHtmlDescription();
            HistoryTextView.SetText(HtmlCompat.FromHtml(instructions, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);

            // The title is a white, centred TextView, padded by a dimension resource.
            TextView titleView = DisplayFunctions.GetHTMLTitle(new TextView(Activity), GetString(Resource.String.InstructionsTab), (int)Resources.GetDimension(Resource.Dimension.abc_dialog_title_divider_material), GravityFlags.Center, Android.Graphics.Color.White);
            
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity, Resource.Style.MyAlertDialog);
            builder.SetCustomTitle(titleView);            
            builder.SetView(instructionsView);            
            builder.SetPositiveButton(Android.Resource.String.Ok, delegate { });
            builder.Show();
        }

        /// <summary>
        /// Shows the dates currently held in the application state on the two date buttons.
        /// </summary>
        private void SetDateRange()
        {
            DateFromButton.Text = DateFunctions.ConvertDateToGreekString(ApplicationState.DateFrom);
            DateToButton.Text = DateFunctions.ConvertDateToGreekString(ApplicationState.DateTo);
        }

        /// <summary>
        /// The picker callback writes the chosen date into the application state, where searches
        /// and OnResume read it, and it also updates the button text.
        /// </summary>
        private void SelectDateFrom(Button dateButton)
        {
            FragmentDateFromPicker newFragment = FragmentDateFromPicker.NewInstance(delegate (DateTime dateSelected)
            {
                ApplicationState.DateFrom = dateSelected;
                dateButton.Text = DateFunctions.ConvertDateToGreekString(dateSelected);
            });

            AndroidX.Fragment.App.FragmentManager fragmentManager = Activity.SupportFragmentManager;
            newFragment.Show(fragmentManager, FragmentDateFromPicker.TAG);
        }

        private void SelectDateTo(Button dateButton)
        {
            FragmentDateToPicker newFragment = FragmentDateToPicker.NewInstance(delegate (DateTime dateSelected)
            {
                ApplicationState.DateTo = dateSelected;
                dateButton.Text = DateFunctions.ConvertDateToGreekString(dateSelected);
            });

            AndroidX.Fragment.App.FragmentManager fragmentManager = Activity.SupportFragmentManager;
            newFragment.Show(fragmentManager, FragmentDateToPicker.TAG);
        }

        /// <summary>
        /// Fetches each day of the range in turn and returns the qualifying draws. It returns null
        /// when there is no connection or an IOException occurs, and it throws on cancellation or
        /// on other fetch errors.
        /// </summary>
        public async Task<List<ColumnsNumCountsResult>> ShowColumnsAsync(int showDrawsWithAtLeastColumns, DateTime dateFrom, DateTime dateTo, System.Threading.CancellationToken ct)
        {
            // One entry for each day of the range; each day gets its own request, in order.
            List<string> datesSelectedList = DateFunctions.GetSelectedDates(dateFrom, dateTo);

            List<int> LotteryResults1 = new List<int>();
            List<int> LotteryResults2 = new List<int>();
            List<int> LotteryResults3 = new List<int>();
            List<string> NumOfColumns1 = new List<string>();
            List<string> NumOfColumns2 = new List<string>();
            List<string> NumOfColumns3 = new List<string>();
            List<ColumnsNumCountsResult> ColumnsNumCountsResults = new List<ColumnsNumCountsResult>();

            List<int> kinoDrawCounter = new List<int>();
            List<int> kinoDrawCounter3 = new List<int>();
            List<List<String>> ColumnsNumCountsList = new List<List<String>>();
            List<int> ColumnCounter = new List<int>();
            List<int> ColumnDelayTimeAppearance = new List<int>();
            Dictionary<string, string> BoughtTickets = new Dictionary<string, string>();

            // Ten slots, one for each last digit from 0 to 9.
            for (int i = 0; i < 10; i++)
            {
                kinoDrawCounter3.Add(0);
                ColumnCounter.Add(0);
                kinoDrawCounter.Add(0);

                ColumnDelayTimeAppearance.Add(0);
            }


            DayResults = string.Empty;
            TextResult = string.Empty;

            for (int i = 0; i < 71; i++)
            {
                LotteryResults1.Add(0);
                LotteryResults2.Add(0);
                LotteryResults3.Add(0);
                NumOfColumns1.Add(string.Empty);
                NumOfColumns2.Add(string.Empty);
                NumOfColumns3.Add(string.Empty);
            }

            for (int datesPos = 0; datesPos < datesSelectedList.Count; datesPos++)
            {

                string requestResult = string.Empty;

                // The URL uses the same day as its start and end, and it is stored in the url
                // field.
                url = GetDrawsFunctions.GetKinoUrl(KinoUrl, datesSelectedList[datesPos], datesSelectedList[datesPos], KinoParams);

                try
                {
                    requestResult = await GetDrawsFunctions.GetDraws(url, datesSelectedList[datesPos]).ConfigureAwait(false);
                    // The helper reports a missing connection with this sentinel string instead of
                    // throwing; the search then stops and returns null, the same as for an
                    // IOException.
                    if (requestResult == "Error_NoInternetConnection") { ((MainActivity)Activity).ShowNoInternetConnectionSnackbarMessage(); return null; }
                }
                catch (System.IO.IOException networkDownEx)
                {
                    Crashes.TrackError(networkDownEx);
                    System.Console.WriteLine("networkDownEx thrown with message: " + networkDownEx.Message);
                    ((MainActivity)Activity).ShowUnableToGetDrawsErrorSnackbarMessage();
                    return null;
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    System.Console.WriteLine("ex thrown with message: " + ex.Message);
                    ((MainActivity)Activity).ShowUnableToGetDrawsErrorSnackbarMessage();
                    // Other failures are reported and rethrown, which ends the search; the
                    // caller's task catches them.
                    throw;
                }

                // Cancellation is checked after each download and again after each day, so a
                // search stops between requests, never in the middle of one.
                if (ApplicationState.GetCancellationToken().IsCancellationRequested)
                {
                    System.Console.WriteLine(GetString(Resource.String.has_been_cancelled));
                    requestResult = string.Empty;
                    ApplicationState.GetCancellationToken().ThrowIfCancellationRequested(); ;
                }
                RootObject rootObject = JsonConvert.DeserializeObject<RootObject>(requestResult);

                for (int pos = 0; pos < rootObject.content.Count; pos++)
                {
                    string timestr = DisplayFunctions.ConvertUnixTimeToStringTime(rootObject.content[pos].drawTime);

                    int numOdd = 0;

                    // The counts are reset for every draw, because one list is reused for all
                    // draws.
                    for (int cnt = 0; cnt < 10; cnt++)
                    {
                        ColumnCounter[cnt] = 0;
                    }
                    for (int numbersPos = 0; numbersPos < rootObject.content[pos].winningNumbers.list.Count; numbersPos++)
                    {
                        // The column is the last digit: 47 % 10 gives 7, and 10, 20 and so on give
                        // 0.
                        int currentColumn = rootObject.content[pos].winningNumbers.list[numbersPos] % 10; //always less than 10

                        switch (currentColumn)
                        {
                            case 0:
                                ColumnCounter[0]++;
                                ColumnDelayTimeAppearance[0] = numbersPos;
                                break;
                            case 1:
                                ColumnCounter[1]++;
                                ColumnDelayTimeAppearance[1] = numbersPos;
                                break;
                            case 2:
                                ColumnCounter[2]++;
                                ColumnDelayTimeAppearance[2] = numbersPos;
                                break;
                            case 3:
                                ColumnCounter[3]++;
                                ColumnDelayTimeAppearance[3] = numbersPos;
                                break;
                            case 4:
                                ColumnCounter[4]++;
                                ColumnDelayTimeAppearance[4] = numbersPos;
                                break;
                            case 5:
                                ColumnCounter[5]++;                                
                                ColumnDelayTimeAppearance[5] = numbersPos;
                                break;
                            case 6:
                                ColumnCounter[6]++;
                                ColumnDelayTimeAppearance[6] = numbersPos;
                                break;
                            case 7:
                                ColumnCounter[7]++;
                                ColumnDelayTimeAppearance[7] = numbersPos;
                                break;
                            case 8:
                                ColumnCounter[8]++;
                                ColumnDelayTimeAppearance[8] = numbersPos;
                                break;
                            case 9:
                                ColumnCounter[9]++;
                                ColumnDelayTimeAppearance[9] = numbersPos;
                                break;
                        }
                        
                        if (DisplayFunctions.IsOdd(rootObject.content[pos].winningNumbers.list[numbersPos]))
                        {
                            numOdd++;
                        }
                    }

                    for (int numbersPos = 0; numbersPos < rootObject.content[pos].winningNumbers.list.Count; numbersPos++)
                    {
                        // A number passes when its last digit occurs at least threshold times in
                        // this draw. For example, index 0 needs 3; with 7, 17 and 27 drawn, column
                        // 7 has 3, so each of those three numbers passes.
                        if (ColumnCounter[rootObject.content[pos].winningNumbers.list[numbersPos] % 10] >= showDrawsWithAtLeastColumns + 3)
                        {
                            
                            ColumnsNumCountsResult currentColumnsNumCountsResult = new ColumnsNumCountsResult
                            {
                                Column = rootObject.content[pos].winningNumbers.sidebets.winningColumn,
                                Time = timestr,
                                Date = datesSelectedList[datesPos]
                            };
                            // Every passing number reaches this point, so the draw's entry is
                            // looked up by date and time and created only once; three passing
                            // numbers in one draw still give one entry.
                            int currentIndex = ColumnsNumCountsResults.FindIndex(x => x.Time == currentColumnsNumCountsResult.Time && x.Date == currentColumnsNumCountsResult.Date);

                            if(currentIndex == -1) //not exist
                            {                                
                                ColumnsNumCountsResults.Add(currentColumnsNumCountsResult);
                                currentIndex = ColumnsNumCountsResults.Count - 1;
                            }
                            
                            // Only numbers in the draw's winning column are stored, and a winning
                            // column of 10 matches numbers ending in 0. A draw is listed whenever
                            // any column passes, so it can be listed with no numbers when the
                            // passing column is not the winning one.
                            if (currentColumnsNumCountsResult.Column == rootObject.content[pos].winningNumbers.list[numbersPos] % 10 || (currentColumnsNumCountsResult.Column == 10 && rootObject.content[pos].winningNumbers.list[numbersPos] % 10 == 0)) //user 0 as a column 10
                            {
                                ColumnsNumCountsResults[currentIndex].WinningNumbers.Add(rootObject.content[pos].winningNumbers.list[numbersPos]);
                            }
                        }
                    }                    
                }                

                // Progress is reported after each day from the days done and the total; after the
                // first of four days these are 1 and 4.
                if (datesSelectedList.Count > 0)
                {
                    ((MainActivity)Activity).ChangeLoadingMessage(GetString(Resource.String.generating_message) + DisplayFunctions.GetPercentageOfCompletion((datesPos + 1), datesSelectedList.Count));                    
                }

                if (ApplicationState.GetCancellationToken().IsCancellationRequested)
                {
                    System.Console.WriteLine(GetString(Resource.String.has_been_cancelled));
                    requestResult = string.Empty;
                    ApplicationState.GetCancellationToken().ThrowIfCancellationRequested(); ;
                }
            }

            // Results follow the order of the days and, within each day, the order of the draws
            // the response returned.
            return ColumnsNumCountsResults;
        }

        void LotteryFromSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            LotteryFromSpinnerPosition = e.Position;
        }         

        public void SaveHistory()
        {
            // Only the first double break becomes a single break before the HTML is written to
            // Preferences.
            HistoryTextViewHTML = DisplayFunctions.ReplaceFirst(HistoryTextViewHTML, "<br><br>", "<br>");
            ColumnsNumCountHistory = HistoryTextViewHTML;
        }

        /// <summary>
        /// Asks before clearing; the negative button leaves the history as it is.
        /// </summary>
        private void PromptClearHistory()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity, Resource.Style.MyAlertDialog);
            builder.SetTitle(GetString(Resource.String.clearhistory_title));
            builder.SetIcon(Resource.Mipmap.ic_launcher);
            builder.SetMessage(GetString(Resource.String.clearhistory_content));
            builder.SetNegativeButton(GetString(Resource.String.clearhistory_negativebutton), delegate { return; });
            builder.SetPositiveButton(GetString(Resource.String.clearhistory_positivebutton), delegate { ClearHistory(); });
            builder.Show();
        }

        private void ClearHistory()
        {
            // Called from the dialog callback on the UI thread, the clear runs at once, so the
            // list saved next is already empty.
            ClearHistoryList();
            HistoryTextViewHTML = string.Empty;
            DatabaseFunctions.SaveHistoryList(HistoryList, "ColumnsNumCountHistoryListView");
        }

        private void ShowColumnsPerNumbersSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The field feeds the next search and its heading, and the preference restores the
            // choice on the next start.
            ShowColumnsPerNumbersSpinnerPosition = e.Position;
            ShowColumnsPerNumbersSpinnerSelection = e.Position;
        }
    }
}
