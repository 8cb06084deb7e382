/*
 * Sets up and runs a screen for odd/even delay notifications in a Kino statistics app, keeping its
 * settings in Xamarin.Essentials Preferences so they outlive the fragment. OnCreateView inflates
 * the layout, fills two delay spinners, restores their saved positions, wires the sound and
 * vibration switches to preferences, and wires a button that starts LocalService.
 * OddEvenDelaysAsync downloads one day's draws and sorts each draw as odd, even or a tie. It
 * counts how many draws passed between draws of the same kind, and writes a text report into the
 * history view. The history is then stored as HTML through SaveHistory; LoadHistory and
 * UpdateHistory read and extend that same stored string, and the static properties are the only
 * state kept across sessions.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Text;
using Google.Android.Material.Snackbar;
using KinoStats.Helpers;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
namespace KinoStats
{
    [Activity(Label = "KinoStats", Theme = "@style/AppTheme.NoActionBar")]
    public class FragmentOddEvenNotifications : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Stores the spinner position plus one, and the getter returns the stored value unchanged,
        /// or -1 if nothing was ever saved. Callers must subtract one to get the position back.
        /// Example: position 9 (delay 10) is saved as 10, and SetDrawsDelaysSpinner selects 10 - 1
        /// = 9.
        /// </summary>
        public static int DrawsDelaysSpinnerSelection
        {
            get
            {
                return Preferences.Get("DrawDelay", -1);
            }
            set
            {
                Preferences.Set("DrawDelay", value + 1);
            }
        }

        /// <summary>
        /// Uses the same off-by-one storage as DrawsDelaysSpinnerSelection, under its own key. -1
        /// means no choice has been saved, so SetOddEvenDelaysSpinner falls back to its default.
        /// </summary>
        public static int OddEvenDelaysSpinnerSelection
        {
            get
            {
                return Preferences.Get("OddEvenDelay", -1);
            }
            set
            {
                Preferences.Set("OddEvenDelay", value + 1);
            }
        }

        /// <summary>
        /// Reads back "Notification" until something is saved. EnableNotifications overwrites it
        /// with the app_name string just before it starts the service.
        /// </summary>
        public static string NotificationID
        {
            get
            {
                return Preferences.Get("NotificationID", "Notification");
            }
            set => Preferences.Set("NotificationID", value);
        }

        /// <summary>
        /// Holds the history as an HTML string, empty until SaveHistory first writes it.
        /// LoadHistory renders this value as it is.
        /// </summary>
        public static string OddEvenNotificatiosHistory
        {
            get
            {
                return Preferences.Get("OddEvenNotificatiosHistory", string.Empty);
            }
            set => Preferences.Set("OddEvenNotificatiosHistory", value);
        }
        /// <summary>
        /// Plain string preference that is empty by default.
        /// </summary>
        public static string StoredDatesList
        {
            get
            {
                return Preferences.Get("StoredDatesList", string.Empty);
            }
            set => Preferences.Set("StoredDatesList", value);
        }

        private ProgressDialog progressDialog;
        private Switch ClearSwitch;
        private Switch DailySearchSwitch;


        private AlertDialog UnlockDateRangeNotificationsAlertDialog;
        private ImageButton ShowDateRangeUnlockImageButton;
        private ImageButton ShowInstructionsImageButton;
        private SwitchCompat NotificationType_SoundSwitch;
        private SwitchCompat NotificationType_VibrationSwitch;
        private RelativeLayout OptionsRelativeLayout;
        private AlertDialog ShowBuyOddEvenNotificationsAlertDialog;


        /// <summary>
        /// Shared application object whose DateFrom is read by SetDateRange and written by the date
        /// picker callback in SelectDateFrom.
        /// </summary>
        private MainApplication ApplicationState = (MainApplication)MainApplication.Context;
        private Button DateFromButton;
        private Button DateToButton;
        private Button BuyNotificationsButton;
        private Button ClearHistoryButton;
        private Button EnableNotificationsButton;
        private Button ShowDelaysButton;
        private TextView TimeToTextView, TimeFromTextView;
        private Button TimeFromButton, TimeToButton;
        Spinner Spinner, DateToSpinner, DrawsDelaysSpinner, OddEvenDelaysSpinner;
        private CheckBox OddCheckBox, EvenCheckBox, DrawCheckBox, ClrCheckBox;
        private TextView OddEvenSpinnerDelayTextView, DrawSpinnerDelayTextView;
        private TextView HistoryTextView, DateToTextView;
        /// <summary>
        /// Date strings indexed by LotteryFromSpinnerPosition when OddEvenDelaysAsync builds the
        /// request.
        /// </summary>
        private List<string> dates;
        private List<string> options;
        private List<int> months;
        private List<int> kinoNums;
        private HttpClient client;
        private int
            OddEvenDelaysSpinnerPosition,
            DrawsDelaysSpinnerPosition, ChooseUnluckySpinnerPosition,
            UnluckyTimeToSpinnerPosition,
            UnluckyTimeFromSpinnerPosition, TimeFromSpinnerPosition,
            TimeToSpinnerPosition, LotteryFromSpinnerPosition,
            LotteryToSpinnerPosition, UnluckySpinnerPosition,
            FixedDateSpinnerPosition, VariableDateSpinnerPosition;

        private string HistoryTextViewHTML;
        /// <summary>
        /// Holds the resource id of app_name, an int, not the text itself.
        /// </summary>
        private int NOTIFICATION = Resource.String.app_name;
        string KinoUrl, KinoParams, TextResult;
        private string DayResults = "";
        Uri url;
        /// <summary>
        /// Starts empty; nothing in this class adds entries.
        /// </summary>
        private Dictionary<string, string> StoredDates = new Dictionary<string, string>();

        /// <summary>
        /// The vibration switch comes first in the parameter order. Both settings default to true,
        /// so before the user touches them both switches show as on.
        /// </summary>
        private void LoadOptions(SwitchCompat vibrate, SwitchCompat sound)
        {
            sound.Checked = Preferences.Get("OddEvenNotificationsSoundEnabled", true);
            vibrate.Checked = Preferences.Get("OddEvenNotificationsVibrationEnabled", true);
        }

        /// <summary>
        /// The order matters: views are looked up first, then unused views are removed, then the
        /// spinners are filled. Only after that are they handed to PurchaseFunctions, and the saved
        /// switch states are applied last.
        /// </summary>
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            // If no inflater is passed in, it falls back to the activity's system layout inflater
            // service so that Inflate below still has one to use.
            if (inflater == null)
            {
                inflater = (Android.Views.LayoutInflater)Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);
            }
            Android.Views.View view = inflater.Inflate(Resource.Layout.FragmentNotifications, container, false);
            TimeToTextView = view.FindViewById<TextView>(Resource.Id.unlucky_eval_time_to_textview);
            TimeFromTextView = view.FindViewById<TextView>(Resource.Id.unlucky_eval_time_from_textview);
            TimeFromButton = view.FindViewById<Button>(Resource.Id.unlucky_eval_time_from_button);
            TimeToButton = view.FindViewById<Button>(Resource.Id.unlucky_eval_time_to_button);
            ShowInstructionsImageButton = view.FindViewById<ImageButton>(Resource.Id.fragment_odd_even_notifications_show_instructions_image_button);
            DrawsDelaysSpinner = view.FindViewById<Spinner>(Resource.Id.odd_even_notifications_draws_delays_spinner);
            OddEvenDelaysSpinner = view.FindViewById<Spinner>(Resource.Id.odd_even_notifications_delays_spinner);
            OddEvenSpinnerDelayTextView = view.FindViewById<TextView>(Resource.Id.odd_even_notifications_delays_spinner_textview);
            DrawSpinnerDelayTextView = view.FindViewById<TextView>(Resource.Id.odd_even_notifications_draws_delays_spinner_textview);
            EnableNotificationsButton = view.FindViewById<Button>(Resource.Id.buttonEnableNotifications);
            NotificationType_SoundSwitch = view.FindViewById<SwitchCompat>(Resource.Id.notification_type_sound_switch);
            NotificationType_VibrationSwitch = view.FindViewById<SwitchCompat>(Resource.Id.notification_type_vibration_switch);

            // The layout holds time-range controls, and this screen detaches them before anything
            // else is set up.
            List<Android.Views.View> viewsToRemove = new List<Android.Views.View>();
            viewsToRemove.Add(TimeToTextView);
            viewsToRemove.Add(TimeFromTextView);
            viewsToRemove.Add(TimeFromButton);
            viewsToRemove.Add(TimeToButton);
            DisplayFunctions.RemoveView(viewsToRemove);

            // Both spinners get their adapters and restored selections here, before
            // PurchaseFunctions.EnableOddEvenNotifications receives them below.
            SetOddEvenDelaysSpinner();
            SetDrawsDelaysSpinner();


            // Saves on Click, not on a checked-change event. By the time Click fires the switch
            // has already toggled, so Checked holds the new value.
            NotificationType_SoundSwitch.Click += (sender, e) =>
            {
                Preferences.Set("OddEvenNotificationsSoundEnabled", NotificationType_SoundSwitch.Checked);
            };
            NotificationType_VibrationSwitch.Click += (sender, e) =>
            {
                Preferences.Set("OddEvenNotificationsVibrationEnabled", NotificationType_VibrationSwitch.Checked);
            };

            ShowInstructionsImageButton.Click += (sender, e) => ShowInstructions();
            EnableNotificationsButton.Click += (a, b) => EnableNotifications();

            // Receives both delay labels, both delay spinners and the enable button together.
            PurchaseFunctions.EnableOddEvenNotifications(OddEvenSpinnerDelayTextView, DrawSpinnerDelayTextView, OddEvenDelaysSpinner, DrawsDelaysSpinner, EnableNotificationsButton);
            // Setting Checked from code does not raise Click, so loading the saved values does not
            // write them back through the handlers above.
            LoadOptions(NotificationType_VibrationSwitch, NotificationType_SoundSwitch);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
        }
        /// <summary>
        /// Shows the shared ApplicationState.DateFrom on DateFromButton as a Greek-formatted date
        /// string.
        /// </summary>
        private void SetDateRange()
        {
            DateFromButton.Text = DateFunctions.ConvertDateToGreekString(ApplicationState.DateFrom);
        }

        /// <summary>
        /// Items are the delays 1 to 80, so position p shows a delay of p + 1 draws. With no saved
        /// value, position 9 is selected, which is a delay of 10.
        /// </summary>
        private void SetDrawsDelaysSpinner()
        {
            List<int> delays = Enumerable.Range(1, 80).ToList();
            // The handler is attached before the adapter and the selection are set. If restoring
            // the selection raises ItemSelected, the handler stores the same position again.
            DrawsDelaysSpinner.ItemSelected += DrawsDelaysSpinner_ItemSelected;
            var adapter = new ArrayAdapter(this.Activity, Android.Resource.Layout.SimpleSpinnerItem, delays);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            DrawsDelaysSpinner.Adapter = adapter;
            // -1 is the getter's "never saved" value. Any other stored value is position + 1,
            // hence the subtraction.
            if (DrawsDelaysSpinnerSelection != -1)
            {
                DrawsDelaysSpinner.SetSelection(DrawsDelaysSpinnerSelection - 1);
            }
            else
            {
                DrawsDelaysSpinner.SetSelection(9);
            }
        }
        /// <summary>
        /// Built the same way as the draws spinner, with items 1 to 80. Its default is position 4,
        /// a delay of 5.
        /// </summary>
        private void SetOddEvenDelaysSpinner()
        {
            List<int> delays = Enumerable.Range(1, 80).ToList();
            OddEvenDelaysSpinner.ItemSelected += OddEvenDelaysSpinner_ItemSelected;
            var adapter = new ArrayAdapter(this.Activity, Android.Resource.Layout.SimpleSpinnerItem, delays);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            OddEvenDelaysSpinner.Adapter = adapter;
            if (OddEvenDelaysSpinnerSelection != -1)
            {
                OddEvenDelaysSpinner.SetSelection(OddEvenDelaysSpinnerSelection - 1);
            }
            else
            {
                OddEvenDelaysSpinner.SetSelection(4);
            }
        }

        /// <summary>
        /// Records an analytics event, then checks the network, then checks the time of day. It
        /// starts LocalService only if there is internet and the local time lies inside the draw
        /// window.
        /// </summary>
        private void EnableNotifications()
        {
            Analytics.TrackEvent(typeof(FragmentOddEvenNotifications).Name + ".EnableNotifications");

            // Without internet it shows the activity's no-connection snackbar and does nothing
            // else.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                ((MainActivity)Activity).ShowNoInternetConnectionSnackbarMessage();
                return;
            }
            // Both comparisons are strict, so exactly 09:00 or 23:55 counts as outside the window.
            // Example: at 23:56 the else branch shows the wait-for-draws snackbar, which stays up
            // until dismissed.
            TimeSpan start = new TimeSpan(9, 0, 0);
            TimeSpan end = new TimeSpan(23, 55, 0);
            TimeSpan now = DateTime.Now.TimeOfDay;

            if (now > start && now < end)
            {
                var intent = new Android.Content.Intent(Activity, typeof(LocalService));
                // The notification id is saved to preferences before the service starts.
                NotificationID = GetString(Resource.String.app_name);
                Activity.StartService(intent);
                // After the service is started, a home-category ACTION_MAIN intent takes the user
                // to the launcher.
                Android.Content.Intent homeScreenIntent = new Android.Content.Intent(Android.Content.Intent.ActionMain);
                homeScreenIntent.AddCategory(Android.Content.Intent.CategoryHome);
                StartActivity(homeScreenIntent);
            }
            else
            {
                ((MainActivity)Activity).DisplaySnackBarMessage(GetString(Resource.String.wait_draw_results_alert_text), Snackbar.LengthIndefinite);
            }
        }

        /// <summary>
        /// Shows a dialog built from the help layout, whose buy button jumps to the Settings pager
        /// page. The dialog is kept in ShowBuyOddEvenNotificationsAlertDialog so the button can
        /// close it.
        /// </summary>
        private void BuyOddEvenNotifications()
        {
            Android.Views.View view = LayoutInflater.Inflate(Resource.Layout.FragmentNotifications_operation_help_layout, null);
            Button buyNotificationButton = view.FindViewById<Button>(Resource.Id.notification_period_buy_button);
            buyNotificationButton.Click += (a, b) =>
            {
                // The field is assigned when alert.Show() returns. The button can only be clicked
                // once the dialog is on screen, so the check passes by then.
                if (ShowBuyOddEvenNotificationsAlertDialog != null)
                {
                    ((MainActivity)Activity).SetCurrentViewpager(PagerAdapterTypesEnum.Settings);
                    if (ShowBuyOddEvenNotificationsAlertDialog.IsShowing)
                    {
                        ShowBuyOddEvenNotificationsAlertDialog.Dismiss();
                    }
                }
            };

            AlertDialog.Builder alert = new AlertDialog.Builder(Activity, Resource.Style.AlertDialogStyle);
            alert.SetTitle(GetString(Resource.String.buy_offer_not_available_title));
            alert.SetIcon(Resource.Mipmap.ic_payment_white_36dp);

            alert.SetView(view);
            alert.SetCancelable(true);
            alert.SetPositiveButton(GetString(Android.Resource.String.Ok), (s, ex) =>
            {
                return;
            });
            // This overwrites the same field that ShowInstructions uses, so only the most recently
            // shown dialog can be dismissed from a buy button.
            ShowBuyOddEvenNotificationsAlertDialog = alert.Show();
        }

        /// <summary>
        /// Fetches the draws of one date and classifies each draw by how many of its numbers are
        /// odd. For each class it tallies how many draws passed since the previous draw of that
        /// class. It then appends a report for the checked classes to the history view and saves
        /// it.
        /// </summary>
        public async Task OddEvenDelaysAsync()
        {
            List<int> odddraws, evendraws, drawdraws;
            List<string> oddhistory, evenhistory, drawhistory;
            List<int> lastDigitCounts, lastDigitPositions;
            List<List<string>> alldates;
            List<int> oddLevel, evenLevel;

            // Without internet it shows a long toast and returns before any request is made.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Toast.MakeText(this.Activity, "Δεν υπάρχει σύνδεση στο Ίντερνετ.", ToastLength.Long).Show();
                return;
            }
            try
            {
                // The same date is passed as both the start and the end of the range, so only that
                // one day's draws are requested.
                url = GetDrawsFunctions.GetKinoUrl(KinoUrl, dates[LotteryFromSpinnerPosition], dates[LotteryFromSpinnerPosition], KinoParams);
                var json = await GetDrawsFunctions.GetDraws(url, dates[LotteryFromSpinnerPosition]);
                // Each element of content is one draw, and its winningNumbers.list holds that
                // draw's numbers.
                var rootObject = JsonConvert.DeserializeObject<Helpers.RestGR.RootObject>(json);
                int numDrawsOdd, numDrawsEven, numDrawsDraw, delayOdd, delayEven, delayDraw;
                numDrawsOdd = 0;
                numDrawsEven = 0;
                numDrawsDraw = 0;
                delayOdd = delayEven = delayDraw = 0;
                odddraws = new List<int>();
                evendraws = new List<int>();
                drawdraws = new List<int>();
                oddhistory = new List<string>();
                evenhistory = new List<string>();
                drawhistory = new List<string>();
                oddLevel = new List<int>();
                evenLevel = new List<int>();
                alldates = new List<List<string>>();
                lastDigitCounts = new List<int>();
                lastDigitPositions = new List<int>();
                int
                    i, oddevenregion;
                // Ten slots, one for each possible final digit from 0 to 9.
                for (i = 0; i < 10; i++)
                {
                    evenLevel.Add(0);
                    lastDigitCounts.Add(0);
                    oddLevel.Add(0);
                    lastDigitPositions.Add(0);
                }
                // Clearing these means the report holds only this run's results before it is
                // merged with older history.
                DayResults = string.Empty;
                TextResult = string.Empty;
                // Base time for labelling draws. Each draw's time is worked out from its index,
                // not read from the response.
                var FirstDrawTime = Helpers.DateFunctions.GetFirstDrawTime();


                // The buckets are indexed by delay, so delays from 0 to 70 have a slot. Any
                // exception in the try block is reported and ends the method with the error
                // message.
                for (i = 0; i < 71; i++)
                {
                    odddraws.Add(0);
                    evendraws.Add(0);
                    drawdraws.Add(0);
                    oddhistory.Add(string.Empty);
                    evenhistory.Add(string.Empty);
                    drawhistory.Add(string.Empty);
                }
                int drawIndex, numberIndex;
                // Draws are handled in the order content lists them, and the delay counts depend
                // on that order.
                for (drawIndex = 0; drawIndex < rootObject.content.Count; drawIndex++)
                {
                    int oddCount = 0;
                    // The per-digit counts start again for every draw. lastDigitPositions is never
                    // reset, so each slot keeps the last index that had that final digit, even
                    // across draws.
                    for (int q = 0; q < 10; q++)
                    {
                        lastDigitCounts[q] = 0;
                    }
                    for (numberIndex = 0; numberIndex < rootObject.content[drawIndex].winningNumbers.list.Count; numberIndex++)
                    {
                        // For a number of 0 or more, % 10 gives 0 to 9, and each case records one
                        // count and the latest index. Example: 37 gives 7.
                        int lastDigit = rootObject.content[drawIndex].winningNumbers.list[numberIndex] % 10;
                        switch (lastDigit)
                        {
                            case 0:
                                lastDigitCounts[0]++;
                                lastDigitPositions[0] = numberIndex;
                                break;
                            case 1:
                                lastDigitCounts[1]++;
                                lastDigitPositions[1] = numberIndex;
                                break;
                            case 2:
                                lastDigitCounts[2]++;
                                lastDigitPositions[2] = numberIndex;
                                break;
                            case 3:
                                lastDigitCounts[3]++;
                                lastDigitPositions[3] = numberIndex;
                                break;
                            case 4:
                                lastDigitCounts[4]++;
                                lastDigitPositions[4] = numberIndex;
                                break;
                            case 5:
                                lastDigitCounts[5]++;
                                lastDigitPositions[5] = numberIndex;
                                break;
                            case 6:
                                lastDigitCounts[6]++;
                                lastDigitPositions[6] = numberIndex;
                                break;
                            case 7:
                                lastDigitCounts[7]++;
                                lastDigitPositions[7] = numberIndex;
                                break;
                            case 8:
                                lastDigitCounts[8]++;
                                lastDigitPositions[8] = numberIndex;
                                break;
                            case 9:
                                lastDigitCounts[9]++;
                                lastDigitPositions[9] = numberIndex;
                                break;
                        }

                        if (DisplayFunctions.IsOdd(rootObject.content[drawIndex].winningNumbers.list[numberIndex])) //odd
                        {
                            oddCount++;
                        }
                    }
                    // A draw with more than 10 odd numbers is marked odd (-1). Exactly 10 makes it
                    // a tie (0), and fewer makes it even (1). Example: 11 odd numbers gives -1.
                    if (oddCount > 10) //odd
                    {
                        oddevenregion = -1;
                        numDrawsOdd++;
                    }
                    else if (oddCount == 10) //ισοπαλία
                    {
                        oddevenregion = 0;
                        numDrawsDraw++;
                    }
                    else
                    {
                        oddevenregion = 1;
                        numDrawsEven++;
                    }

                    // Each delay counter is the number of draws since the last draw of its class,
                    // and it is reset when that class appears again. Example for odd, even, even,
                    // odd: the first odd lands in bucket 0, then even in bucket 1, then even in
                    // bucket 0. The second odd lands in bucket 2, because two draws passed since
                    // the last odd one.
                    if (oddevenregion == -1) //odd
                    {
                        // Back-to-back odd draws land in bucket 0, and the counter is already 0,
                        // so only the non-zero branch needs to reset it.
                        if (delayOdd == 0)
                        {
                            // A delay above 70 would index outside the lists, and the catch below
                            // would report it.
                            odddraws[delayOdd]++;
                            // The draw time is the first draw time plus five minutes per draw
                            // index. Example: drawIndex = 3 gives the first draw time plus 15 minutes.
                            oddhistory[delayOdd] += "(" + FirstDrawTime.AddMinutes(drawIndex * 5).ToString("HH:mm", CultureInfo.InvariantCulture) + "),";
                        }
                        else if (delayOdd > 0)
                        {
                            odddraws[delayOdd]++;
                            oddhistory[delayOdd] += "(" + FirstDrawTime.AddMinutes(drawIndex * 5).ToString("HH:mm", CultureInfo.InvariantCulture) + "),";
                            delayOdd = 0;
                        }
                        // The two classes that did not occur each move one draw further from their
                        // last appearance.
                        delayEven++;
                        delayDraw++;
                    }
                    // Tie draws use the same tally rule, with drawdraws and drawhistory.
                    if (oddevenregion == 0) //ισοπαλία
                    {
                        if (delayDraw == 0)
                        {
                            drawdraws[delayDraw]++;
                            drawhistory[delayDraw] += "(" + FirstDrawTime.AddMinutes(drawIndex * 5).ToString("HH:mm", CultureInfo.InvariantCulture) + "),";
                        }
                        else if (delayDraw > 0)
                        {
                            drawdraws[delayDraw]++;
                            drawhistory[delayDraw] += "(" + FirstDrawTime.AddMinutes(drawIndex * 5).ToString("HH:mm", CultureInfo.InvariantCulture) + "),";
                            delayDraw = 0;
                        }

                        delayEven++;
                        delayOdd++;
                    }
                    // Even draws use the same tally rule, with evendraws and evenhistory.
                    if (oddevenregion == 1) //even
                    {
                        if (delayEven == 0)
                        {
                            evendraws[delayEven]++;
                            evenhistory[delayEven] += "(" + FirstDrawTime.AddMinutes(drawIndex * 5).ToString("HH:mm", CultureInfo.InvariantCulture) + "),";
                        }
                        else if (delayEven > 0)
                        {
                            evendraws[delayEven]++;
                            evenhistory[delayEven] += "(" + FirstDrawTime.AddMinutes(drawIndex * 5).ToString("HH:mm", CultureInfo.InvariantCulture) + "),";
                            delayEven = 0;
                        }
                        delayOdd++;
                        delayDraw++;

                    }
                }


                // Each checked class adds a header with its total draw count. It then adds one
                // line per delay that occurred at least once, followed by the times of those
                // draws.
                if (OddCheckBox.Checked)
                {
                    TextResult += "- Μονά - (" + numDrawsOdd.ToString() + "):\n";
                    for (int o = 0; o < odddraws.Count; o++)
                    {
                        if (odddraws[o] != 0)
                        {
                            TextResult += "Καθυστέρηση " + o.ToString() + " κληρ.: " + odddraws[o].ToString();
                            // Uses the singular word when the count is exactly 1 and the plural
                            // word otherwise.
                            if (odddraws[o] == 1)
                            {
                                TextResult += " φορά. ";
                            }
                            else
                            {
                                TextResult += " φορές. ";
                            }
                            TextResult += oddhistory[o] + "\n";
                        }
                    }
                }
                // Same layout as the odd section, built from the even tallies.
                if (EvenCheckBox.Checked)
                {
                    TextResult += "- Ζυγά - (" + numDrawsEven.ToString() + "):\n";
                    for (int o = 0; o < evendraws.Count; o++)
                    {
                        if (evendraws[o] != 0)
                        {
                            TextResult += "Καθυστέρηση " + o.ToString() + " κληρ.: " + evendraws[o].ToString();
                            if (evendraws[o] == 1)
                            {
                                TextResult += " φορά. ";
                            }
                            else
                            {
                                TextResult += " φορές. ";
                            }
                            TextResult += evenhistory[o] + "\n";
                        }
                    }
                }
                // Same layout as the odd section, built from the tie tallies.
                if (DrawCheckBox.Checked)
                {
                    TextResult += "- Ισοπαλία - (" + numDrawsDraw.ToString() + "):\n";
                    for (int o = 0; o < drawdraws.Count; o++)
                    {
                        if (drawdraws[o] != 0)
                        {
                            TextResult += "Καθυστέρηση " + o.ToString() + " κληρ.: " + drawdraws[o].ToString();
                            if (drawdraws[o] == 1)
                            {
                                TextResult += " φορά. ";
                            }
                            else
                            {
                                TextResult += " φορές. ";
                            }
                            TextResult += drawhistory[o] + "\n";
                        }
                    }
                }

                // When ClearSwitch is on, the new report replaces the history. Otherwise it is put
                // above the existing text, so the newest results are at the top.
                if (ClearSwitch.Checked)
                {
                    HistoryTextView.Text = TextResult + "\n";
                }
                else
                {
                    HistoryTextView.Text = TextResult + "\n" + HistoryTextView.Text;
                }
                // The shown text, its lines as breaks, is what SaveHistory stores.
                HistoryTextViewHTML = HistoryTextView.Text.Replace("\n", DisplayFunctions.NextLine());
                // Writes the updated HTML to the preference behind OddEvenNotificatiosHistory.
                SaveHistory();
            }
            catch (Exception ex)
            {
                // Any failure in fetching, parsing or tallying is sent to App Center as a handled
                // error. The user then sees the unable-to-get-draws snackbar, and the history is
                // left unchanged.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                ((MainActivity)Activity).ShowUnableToGetDrawsErrorSnackbarMessage();
            }

        }
        /// <summary>
        /// Keeps the chosen position, which OddEvenDelaysAsync uses to pick the date from dates.
        /// </summary>
        private void LotteryFromSpinner_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            LotteryFromSpinnerPosition = e.Position;
        }

        /// <summary>
        /// Builds the help dialog. If the delay notification is not yet purchased, the dialog's buy
        /// button leads to Settings; if it is purchased, the purchase details block is removed.
        /// </summary>
        private void ShowInstructions()
        {
            Android.Views.View view = LayoutInflater.Inflate(Resource.Layout.FragmentNotifications_operation_help_layout, null);
            TextView result_instructions = view.FindViewById<TextView>(Resource.Id.notifications_result_instructions_text);
            TextView history_instructions = view.FindViewById<TextView>(Resource.Id.notifications_history_instructions_text);
            LinearLayout details = view.FindViewById<LinearLayout>(Resource.Id.linearlayout_notifications_help);
            // Only users without the purchase get a working buy button. For buyers the whole
            // details layout is dropped instead.
            if (!PurchaseFunctions.HasPurchasedOddEvenDelayNotification())
            {
                Button buyNotificationButton = view.FindViewById<Button>(Resource.Id.notifications_buy_button);
                buyNotificationButton.Click += (a, b) =>
                {
                    if (ShowBuyOddEvenNotificationsAlertDialog != null)
                    {
                        ((MainActivity)Activity).SetCurrentViewpager(PagerAdapterTypesEnum.Settings);
                        if (ShowBuyOddEvenNotificationsAlertDialog.IsShowing)
                        {
                            ShowBuyOddEvenNotificationsAlertDialog.Dismiss();
                        }
                    }
                };
            }
            else
            {
                DisplayFunctions.RemoveView(details);
            }
            // The instructions text is a format string whose argument is another string resource,
            // the features-after-purchase text.
            string instructionsHtml = DisplayFunctions.GetFeatureHtmlDescription(GetString(Resource.String.odd_even_notifications_instructions_title), GetString(Resource.String.odd_even_notifications_instructions_text, GetString(Resource.String.features_after_purchase_text)), false);
            result_instructions.SetText(HtmlCompat.FromHtml(instructionsHtml, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);
            List<Helpers.Message> messages = new List<Helpers.Message>();

            messages.Add(new Helpers.Message { Title = GetString(Resource.String.odd_even_notifications_instructions_title_1), Content = GetString(Resource.String.odd_even_notifications_instructions_text_1) });
            messages.Add(new Helpers.Message { Title = GetString(Resource.String.odd_even_notifications_instructions_title_2), Content = GetString(Resource.String.odd_even_notifications_instructions_text_2) });
            messages.Add(new Helpers.Message { Title = GetString(Resource.String.odd_even_notifications_instructions_title_3), Content = GetString(Resource.String.odd_even_notifications_instructions_text_3) });
            messages.Add(new Helpers.Message { Title = GetString(Resource.String.odd_even_notifications_instructions_title_4), Content = GetString(Resource.String.odd_even_notifications_instructions_text_4) });
            // The four title and content pairs are turned into HTML, and the shared history
            // description is added after them.
            string instructionsHistoryHtml = DisplayFunctions.GetHtmlText(messages) + DisplayFunctions.GetHistoryHtmlDescription();
            history_instructions.SetText(HtmlCompat.FromHtml(instructionsHistoryHtml, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);

            // A custom TextView title, centred and white, is used instead of SetTitle. Its top
            // padding comes from a material dialog dimension.
            var titleView = DisplayFunctions.GetHTMLTitle(new TextView(Activity), GetString(Resource.String.procedure_info_text), (int)Resources.GetDimension(Resource.Dimension.abc__alert_dialog_padding_top_material), Android.Views.GravityFlags.Center, Android.Graphics.Color.White);
            AlertDialog.Builder alert = new AlertDialog.Builder(Activity, Resource.Style.AlertDialogStyle);
            alert.SetCustomTitle(titleView);
            alert.SetView(view);
            alert.SetPositiveButton(GetString(Android.Resource.String.Ok), (s, ex) =>
            {
                return;
            });
            // The result is stored in the same field the buy button handler checks, which lets
            // that handler dismiss this dialog.
            ShowBuyOddEvenNotificationsAlertDialog = alert.Show();
        }

        /// <summary>
        /// Runs on the UI thread, so it can be called from other threads. It puts the message and
        /// two line breaks in front of the current HTML, renders the result and saves it.
        /// </summary>
        private void UpdateHistory(string resultMessage)
        {
            Activity.RunOnUiThread(() =>
            {
                HistoryTextViewHTML = resultMessage + DisplayFunctions.NextLine() + DisplayFunctions.NextLine() + HistoryTextViewHTML;
                HistoryTextView.SetText(HtmlCompat.FromHtml(HistoryTextViewHTML, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);
                SaveHistory();
            });


        }


        /// <summary>
        /// Sets HistoryTextViewHTML from the stored preference, so later UpdateHistory calls build
        /// on the saved text.
        /// </summary>
        private void LoadHistory()
        {
            HistoryTextViewHTML = OddEvenNotificatiosHistory;
            HistoryTextView.SetText(HtmlCompat.FromHtml(OddEvenNotificatiosHistory, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);
        }
        /// <summary>
        /// Writes HistoryTextViewHTML to preferences. Callers must update that field first, since
        /// it is the only thing saved.
        /// </summary>
        public void SaveHistory()
        {
            // The HTML goes through DisplayFunctions.ReplaceFirst with a double <br> pattern and a
            // single <br> before it is stored. The stored value is assigned back to the field as
            // well.
            HistoryTextViewHTML = DisplayFunctions.ReplaceFirst(HistoryTextViewHTML, "<br><br>", "<br>");
            OddEvenNotificatiosHistory = HistoryTextViewHTML;
        }

        /// <summary>
        /// Opens the date picker. The chosen date is stored in the shared ApplicationState and
        /// shown on the given button.
        /// </summary>
        private void SelectDateFrom(Button dateButton)
        {

            FragmentDateFromPicker fragment = FragmentDateFromPicker.NewInstance(delegate (DateTime dateSelected)
            {
                ApplicationState.DateFrom = dateSelected;
                dateButton.Text = DateFunctions.ConvertDateToGreekString(dateSelected);

            });
            AndroidX.Fragment.App.FragmentManager fragmentManager = Activity.SupportFragmentManager;
            fragment.Show(fragmentManager, FragmentDateFromPicker.TAG);
        }


        /// <summary>
        /// Keeps the position both in the field and in preferences. The preference setter adds one
        /// to it before storing.
        /// </summary>
        private void OddEvenDelaysSpinner_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            OddEvenDelaysSpinnerPosition = e.Position;
            OddEvenDelaysSpinnerSelection = e.Position;
        }

        /// <summary>
        /// Same as the odd/even handler, but for the draws-delay spinner and its own preference
        /// key.
        /// </summary>
        private void DrawsDelaysSpinner_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            DrawsDelaysSpinnerPosition = e.Position;
            DrawsDelaysSpinnerSelection = e.Position;
        }
    }

}
