/*
 * Builds the app's info screen: OnCreateView inflates the layout, shows the app version and wires
 * each button to a dialog, the email composer, the browser or an in-app review request on the
 * hosting MainActivity. The probability calculator chains two spinners: picking how many numbers
 * are played refills the second spinner with 1 to that count, and picking that second value
 * computes the chance of matching exactly that many when 20 of 80 numbers are drawn. A second
 * dialog of 80 toggle buttons lets the user pick up to 12 numbers, takes its starting state from
 * ListTextView and writes the result back there and to Preferences. Spinner positions, the
 * selection counter, the progress dialog and the ShowPropabilityAlertDialog field are instance
 * state shared between these handlers, and several static properties keep values in
 * Xamarin.Essentials Preferences across launches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Text.Style;
using Android.Runtime;
using Android.Widget;
using Android.OS;
using AndroidX.AppCompat.App;
using System.Net.Http;
using AndroidX.ViewPager.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Newtonsoft.Json;
using System.Diagnostics;
using Android.Views;
using Android.Content.PM;
using Xamarin.Essentials;
using Plugin.InAppBilling;
using Android.Util;
using Android.Views.InputMethods;
using Android.Gms.Ads;
using Google.Android.Material.Snackbar;
using System.Globalization;
using AndroidX.AppCompat.Content.Res;
using AndroidX.Core.Graphics.Drawable;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace KinoStats
{
    [Activity(Label = "KinoStats", Theme = "@style/AppTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleInstance)]
    public class FragmentInfo : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Shared by DisplayLoadingMessage, which creates and clears it, and ChangeLoadingMessage,
        /// which only updates it while it is showing; null means no loading dialog is open.
        /// </summary>
        ProgressDialog progressDialog;
        /// <summary>
        /// Base address that GetKinoUrl joins with two date segments and KinoParams.
        /// </summary>
        string KinoUrl = "https://bgonline.bg/bg/kino/archive/";
        string KinoParams = "/1/numbers";

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Falls back to the activity's inflater service when the framework passes no inflater.
            if (inflater == null) { inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService); }
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            View view = inflater.Inflate(Resource.Layout.fragment_info, container, false);

            VersionTextView = view.FindViewById<TextView>(Resource.Id.textViewVersion);
            ShowProbabilityButton = view.FindViewById<Button>(Resource.Id.ShowProbability);
            PrivacyPolicyButton = view.FindViewById<Button>(Resource.Id.PrivacyPolicyButton);
            AskForAFeatureButton = view.FindViewById<Button>(Resource.Id.AskForAFeatureButton);
            WhyNoResultsButton = view.FindViewById<Button>(Resource.Id.WhyNoResultsButton);
            ShowUserGuideButton = view.FindViewById<Button>(Resource.Id.ShowUserGuideButton);

            // The version label is the localized prefix followed directly by the installed version
            // string, with no separator added here.
            VersionTextView.Text = GetString(Resource.String.app_version) + AppInfo.VersionString;

            // Builds a one-recipient list from the support address resource and opens the email
            // composer; the task is discarded, and ShowAskForAFeatureDialog catches its own
            // exceptions so none escape through it.
            AskForAFeatureButton.Click += (sender, e) =>
            {
                string subject = GetString(Resource.String.ReportErrors);
                List<string> recipients = new List<string>();
                recipients.Add(GetString(Resource.String.SupportEmail));

                _ = ShowAskForAFeatureDialog(subject, null, recipients);
            };

            // The cast requires the fragment to be hosted by MainActivity; any other host throws
            // InvalidCastException on tap.
            VersionTextView.Click += (sender, e) =>
            {
                ((MainActivity)Activity).RequestInAppReview();
            };

            WhyNoResultsButton.Click += (sender, e) =>
            {
                ShowWhyNoResultsDialog();
            };

            ShowProbabilityButton.Click += (sender, e) =>
            {
                GetProbabilityOfWinning();
            };

            PrivacyPolicyButton.Click += async delegate
            {
                // ConfigureAwait(false) lets the continuation run off the UI thread, which is fine
                // because nothing follows the await in this handler.
                await OpenPrivacyPolicyURL(new Uri(GetString(Resource.String.PrivacyPolicyUrl))).ConfigureAwait(continueOnCapturedContext: false);
            };

            ShowUserGuideButton.Click += delegate
            {
                ShowUserGuideDialog();
            };

            return view;
        }

        async Task OpenPrivacyPolicyURL(Uri uri)
        {
            await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Builds and shows the probability calculator; the first spinner lists 1 to 12 numbers
        /// played as localized plural labels.
        /// </summary>
        void GetProbabilityOfWinning()
        {
            // The entry at index n-1 is the plural label for n, so a spinner position p always
            // means p+1 numbers.
            var allNumbers = Enumerable.Range(1, 12).Select(n => Resources.GetQuantityString(Resource.Plurals.howManyNumbersToPlay, n, n));

            View viewInflated = LayoutInflater.Inflate(Resource.Layout.ShowPropabilityAlertDialog, null);

            ShowPropabilityNumberToPlaySpinner = viewInflated.FindViewById<Spinner>(Resource.Id.spinnerShowPropabilityNumberToPlay);
            ShowPropabilityNumberWinningSpinner = viewInflated.FindViewById<Spinner>(Resource.Id.spinnerShowPropabilityNumberWinning);
            ShowPropabilityResultTextView = viewInflated.FindViewById<TextView>(Resource.Id.textViewShowPropabilityResult);

            // The handler is attached before the adapter and the default selection are set, so the
            // winning spinner gets filled when that selection is applied.
            ShowPropabilityNumberToPlaySpinner.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(SelectDrawNumberForPropability_ItemSelected);

            var adapter = new ArrayAdapter(Activity, Resource.Layout.support_simple_spinner_dropdown_item, allNumbers.ToList());
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            ShowPropabilityNumberToPlaySpinner.Adapter = adapter;

            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(Activity, Resource.Style.AlertDialogStyle);
            builder.SetTitle(GetString(Resource.String.calculationTitle));
            builder.SetIcon(Resource.Mipmap.ic_launcher);
            builder.SetView(viewInflated);
            builder.SetCancelable(true);
            // The empty OK handler only closes the dialog; the result is shown live in the text
            // view as the spinners change.
            builder.SetPositiveButton(GetString(Android.Resource.String.Ok), (s, ex) => { });

            // Kept in the same field that NumberSelection also writes and
            // NumberSelectionAlertDialog_CancelClick dismisses.
            ShowPropabilityAlertDialog = builder.Show();

            // With 12 entries this passes, so index 5, six numbers played, becomes the default
            // selection and starts the chain of spinner handlers.
            if (allNumbers.Count() >= 6)
            {
                ShowPropabilityNumberToPlaySpinner.SetSelection(5);
            }
        }

        void ShowWhyNoResultsDialog()
        {
            // Tints the info icon white before using it as the dialog title icon.
            Drawable drawable = AppCompatResources.GetDrawable(Activity, Resource.Drawable.infobutton);
            DrawableCompat.SetTint(drawable, (int)Color.White);

            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(Activity, Resource.Style.AlertDialogStyle);
            builder.SetTitle(GetString(Resource.String.WhyNoResults));
            builder.SetIcon(drawable);
            builder.SetMessage(GetString(Resource.String.WhyNoResultsDialogText));
            builder.SetPositiveButton(GetString(Android.Resource.String.Ok), (s, ex) => { });
            builder.Show();
        }

        /// <summary>
        /// Shows the user guide text from its layout with the info icon drawn in place of the final
        /// character, and a white-tinted overflow icon in the title.
        /// </summary>
        public void ShowUserGuideDialog()
        {
            var viewInflated = LayoutInflater.Inflate(Resource.Layout.UserGuideDialog, null);

            Drawable drawableInfoButton = AppCompatResources.GetDrawable(Activity, Resource.Drawable.infobutton);
            Drawable drawableMoreButton = AppCompatResources.GetDrawable(Activity, Resource.Drawable.ic_more_vert_black_24dp);
            // ImageSpan draws the drawable inside its bounds, so without a size set here the
            // inline icon would not appear; 50 by 50 is in pixels.
            drawableInfoButton.SetBounds(0, 0, 50, 50);
            DrawableCompat.SetTint(drawableMoreButton, (int)Color.White);
            DrawableCompat.SetTint(drawableInfoButton, (int)Color.White);

            TextView TextViewUserGuideDialog = viewInflated.FindViewById<TextView>(Resource.Id.TextViewUserGuideDialog);
            ImageSpan imageSpan = new ImageSpan(drawableInfoButton, SpanAlign.Baseline);
            SpannableString spannable = new SpannableString(TextViewUserGuideDialog.Text);
            // Spans only the last character, Length-1 to Length; ExclusiveExclusive keeps the span
            // from growing if text is inserted at either edge.
            spannable.SetSpan(imageSpan, TextViewUserGuideDialog.Text.Length - 1, TextViewUserGuideDialog.Text.Length, SpanTypes.ExclusiveExclusive);
            // TextFormatted is needed to keep the span; assigning Text would store a plain string.
            TextViewUserGuideDialog.TextFormatted = spannable;

            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(Activity, Resource.Style.AlertDialogStyle);
            builder.SetTitle(GetString(Resource.String.UserGuide));
            builder.SetIcon(drawableMoreButton);
            builder.SetView(viewInflated);
            builder.SetPositiveButton(GetString(Android.Resource.String.Ok), (s, ex) => { });
            builder.Show();
        }

        /// <summary>
        /// Rasterizes a drawable, such as a vector resource, into an ARGB_8888 bitmap at its
        /// intrinsic pixel size.
        /// </summary>
        public static Bitmap GetBitmapFromVectorDrawable(Context context, int drawableId)
        {
            Drawable drawable = AppCompatResources.GetDrawable(context, drawableId);
            Bitmap bitmap = Bitmap.CreateBitmap(drawable.IntrinsicWidth,
                    drawable.IntrinsicHeight, Bitmap.Config.Argb8888);

            var canvas = new Canvas(bitmap);
            // Bounds match the canvas so the drawable fills the whole bitmap.
            drawable.SetBounds(0, 0, canvas.Width, canvas.Height);
            drawable.Draw(canvas);

            return bitmap;
        }

        /// <summary>
        /// Opens the device email composer with the given subject, body and recipients; body may be
        /// null, as the feature-request button passes.
        /// </summary>
        async Task ShowAskForAFeatureDialog(string subject, string body, List<string> recipients)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = recipients,
                };
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // Email is not supported on this device
                ((MainActivity)Activity).DisplaySnackBarMessage(GetString(Resource.String.NoEmailOnDevice), Snackbar.LengthLong);
                // Also recorded as a handled error in App Center, after the user has been shown
                // the snackbar.
                Crashes.TrackError(fbsEx);
            }
            catch (Exception ex)
            {
                // Some other exception occurred
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Zero-based positions of the two calculator spinners; the calculation adds 1 to each to
        /// get counts.
        /// </summary>
        int SelectWinningDrawNumberForPropabilityPosition;
        int SelectDrawNumberForPropabilityPosition;

        /// <summary>
        /// Runs when the played count changes: stores the position and rebuilds the winning spinner
        /// with entries 1 to the played count, since no more numbers than were played can match.
        /// </summary>
        private void SelectDrawNumberForPropability_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            SelectDrawNumberForPropabilityPosition = e.Position;

            // For position 5 this yields the labels for 1 through 6.
            var allNumbers = Enumerable.Range(1, SelectDrawNumberForPropabilityPosition + 1).Select(n => Resources.GetQuantityString(Resource.Plurals.howManyNumbersToPlay, n, n));

            ShowPropabilityNumberWinningSpinner.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(SelectWinningDrawNumberForPropability_ItemSelected);

            var adapter = new ArrayAdapter(Activity, Resource.Layout.support_simple_spinner_dropdown_item, allNumbers.ToList());
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            ShowPropabilityNumberWinningSpinner.Adapter = adapter;

            // Preselects the last entry, so by default the result is for matching every played
            // number.
            ShowPropabilityNumberWinningSpinner.SetSelection(SelectDrawNumberForPropabilityPosition);
        }

        /// <summary>
        /// Recomputes the result text from both stored positions; the 1-based counts are passed as
        /// matched first, played second.
        /// </summary>
        private void SelectWinningDrawNumberForPropability_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            SelectWinningDrawNumberForPropabilityPosition = e.Position;

            ShowPropabilityResultTextView.Text = CalculateProbabilityOfDrawNumbersFromAllNumbers(SelectWinningDrawNumberForPropabilityPosition + 1, SelectDrawNumberForPropabilityPosition + 1);
        }

        /// <summary>
        /// Hypergeometric probability, in percent, of matching exactly drawNumbers of the
        /// allNumbers played when 20 of 80 are drawn: C(played, matched) times C(80-played,
        /// 20-matched), divided by C(80, 20).
        /// </summary>
        static string CalculateProbabilityOfDrawNumbersFromAllNumbers(double drawNumbers, double allNumbers)
        {
            // Trace for 1 played, 1 matched: 1 * C(79,19) / C(80,20) = 20/80 = 0.25, times 100
            // gives 25. Every factorial stays at or below 80!, about 7.2e118, well inside the
            // double range.
            var result = ((Factorial(allNumbers) / (Factorial(drawNumbers) * Factorial(allNumbers - drawNumbers))) * ((Factorial(80 - allNumbers)) / (Factorial(20 - drawNumbers) * Factorial(80 - allNumbers - (20 - drawNumbers))))) / (Factorial(80) / (Factorial(20) * Factorial(60))) * 100;
            // F7 always has a decimal point, so trimming zeros and then the point only drops the
            // fractional tail: 25 becomes "25.0000000", then "25.", then "25%", and 1.25 ends as
            // "1.25%". InvariantCulture keeps '.' as the separator regardless of the device
            // locale.
            return result.ToString("F7", CultureInfo.InvariantCulture).TrimEnd('0').TrimEnd('.') + "%";
        }

        /// <summary>
        /// Iterative factorial in double; inputs of 1 or less, including 0, return 1, so C(n,0) and
        /// C(n,n) come out as 1.
        /// </summary>
        static double Factorial(double x)
        {
            double total = 1;
            while (x > 1)
            {
                // Post-decrement multiplies by the current x and then lowers it: for 4 the total
                // goes 4, 12, 24 and the loop stops at x = 1.
                total *= x--; // same as: total = total * x--;
            }
            return total;
        }

        /// <summary>
        /// Inserts both date strings verbatim with no encoding or format check: dates "A" and "B"
        /// give the base address, then "A/B", then KinoParams.
        /// </summary>
        public Uri GetKinoUrl(string dateFrom, string dateTo)
        {
            return new Uri(KinoUrl + dateFrom + "/" + dateTo + KinoParams);
        }

        /// <summary>
        /// Forwards the result to Xamarin.Essentials first so any permission request it is awaiting
        /// can complete, then to the base fragment.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Stores the position in the field and also persists it through the
        /// UnluckyNumbersSelection preference so it survives restarts.
        /// </summary>
        private void unluckySpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            unluckySpinnerPosition = e.Position;
            UnluckyNumbersSelection = e.Position;
        }

        /// <summary>
        /// Like the two handlers below, only records the zero-based position for later reads.
        /// </summary>
        private void ShowResultsSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            ShowResultsSpinnerPosition = e.Position;
        }

        private void spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            spinnerPosition = e.Position;
        }

        private void spinnerDateTo_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            spinnerDateToPosition = e.Position;
        }

        /// <summary>
        /// show = true shows a new dialog and false closes the current one. Everything runs
        /// through RunOnUiThread, so it may be called from a background thread.
        /// </summary>
        private void DisplayLoadingMessage(bool show, string Title = "Saving Data to the Server", string Message = "Please wait...")
        {
            // The whole body is marshalled to the UI thread because dialogs may only be touched
            // there.
            Activity.RunOnUiThread(() =>
            {
                if (show)
                {
                    // A new dialog replaces the field each time, so a later hide dismisses only
                    // the most recent one.
                    progressDialog = new ProgressDialog(Activity);
                    progressDialog.SetTitle(Title);
                    progressDialog.SetMessage(Message);
                    // Not cancelable, so only a DisplayLoadingMessage(false) call closes it.
                    progressDialog.SetCancelable(false);
                    progressDialog.Show();
                }
                else
                {
                    // After dismissing, the Java peer is disposed and the field cleared so
                    // ChangeLoadingMessage sees no dialog.
                    if (progressDialog != null && progressDialog.IsShowing)
                    {
                        progressDialog.Dismiss();
                        progressDialog.Dispose();
                        progressDialog = null;
                    }
                }
            });
        }

        /// <summary>
        /// Reports missing connectivity; the WiFi settings button is added only when wifiButton is
        /// true, otherwise the dialog has no buttons.
        /// </summary>
        private void DisplayNoConnectivityMessage(bool wifiButton = false)
        {
            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(Activity, Resource.Style.AlertDialogStyle);
            // The intent is built up front but only started from the button handler.
            var intent = new Intent(Android.Provider.Settings.ActionWifiSettings);
            builder.SetTitle("Network error on Loading Lists");
            builder.SetMessage("Connection with the Internet is always required. Please check your connectivity.");

            if (wifiButton)
            {
                builder.SetPositiveButton("Open WiFi Settings", (s, ex) =>
                {
                    StartActivity(intent);
                });
            }

            builder.Show();
        }

        private void DisplayErrorMessage(string message)
        {
            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(Activity, Resource.Style.AlertDialogStyle);
            builder.SetTitle("Error on Saving Changes");
            // The raw message is appended after a line break.
            builder.SetMessage("The Server is not responding, please try again later or contact the System Administrator.\nError: " + message);
            builder.Show();
        }

        /// <summary>
        /// Updates the text only while a loading dialog exists and is showing; calls at any other
        /// time are ignored.
        /// </summary>
        private void ChangeLoadingMessage(string message)
        {
            if (progressDialog != null && progressDialog.IsShowing)
            {
                progressDialog.SetMessage(message);
            }
        }

        private Dictionary<string, string> StoredDates = new Dictionary<string, string>();

        /// <summary>
        /// Hides the soft keyboard tied to the field's window; a null field does nothing.
        /// </summary>
        private void HideKeyboard(EditText userInput)
        {
            if (userInput != null)
            {
                InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(userInput.WindowToken, HideSoftInputFlags.None);
            }
        }

        HttpClient client = new HttpClient();

        Uri url;

        /// <summary>
        /// Reassigned on every NumberSelection call.
        /// </summary>
        AndroidX.AppCompat.App.AlertDialog.Builder NumberSelectionAlertDialogBuilder;

        /// <summary>
        /// Holds whichever dialog was shown last, the calculator or the number picker; the Cancel
        /// handler dismisses through it.
        /// </summary>
        AndroidX.AppCompat.App.AlertDialog ShowPropabilityAlertDialog;

        /// <summary>
        /// Persisted in Xamarin.Essentials Preferences; -1 is returned when never set.
        /// </summary>
        public static int UnluckyNumbersSelection
        {
            get => Preferences.Get("UnluckyNumbersSelection", -1);
            set => Preferences.Set("UnluckyNumbersSelection", value);
        }

        /// <summary>
        /// Empty string when nothing has been saved; SaveHistory writes it from HistoryTextView.
        /// </summary>
        public static string MainHistoryFragmentSearch
        {
            get => Preferences.Get("MainHistoryFragmentSearch", String.Empty);
            set => Preferences.Set("MainHistoryFragmentSearch", value);
        }

        /// <summary>
        /// Stored as a single string; empty when never written.
        /// </summary>
        public static string StoredDatesList
        {
            get => Preferences.Get("StoredDatesList", String.Empty);
            set => Preferences.Set("StoredDatesList", value);
        }

        /// <summary>
        /// The toggle at index i stands for number i + 1; filled by NumberSelection and read by the
        /// OK handler.
        /// </summary>
        List<ToggleButton> AllNumbersList;

        public void SaveHistory()
        {
            MainHistoryFragmentSearch = HistoryTextView.Text;
        }

        #region Other Methods
        /// <summary>
        /// Shows the 80-number picker: toggles are collected in order, limited to 12 checked,
        /// pre-checked from ListTextView, and the OK button writes the result back.
        /// </summary>
        private void NumberSelection()
        {
            var view = LayoutInflater.Inflate(Resource.Layout.AlertDialogSearchNumberSelection, null);
            ToggleButton Number1 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton1);
            ToggleButton Number2 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton2);
            ToggleButton Number3 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton3);
            ToggleButton Number4 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton4);
            ToggleButton Number5 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton5);
            ToggleButton Number6 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton6);
            ToggleButton Number7 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton7);
            ToggleButton Number8 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton8);
            ToggleButton Number9 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton9);
            ToggleButton Number10 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton10);

            ToggleButton Number11 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton11);
            ToggleButton Number12 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton12);
            ToggleButton Number13 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton13);
            ToggleButton Number14 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton14);
            ToggleButton Number15 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton15);
            ToggleButton Number16 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton16);
            ToggleButton Number17 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton17);
            ToggleButton Number18 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton18);
            ToggleButton Number19 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton19);
            ToggleButton Number20 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton20);

            ToggleButton Number21 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton21);
            ToggleButton Number22 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton22);
            ToggleButton Number23 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton23);
            ToggleButton Number24 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton24);
            ToggleButton Number25 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton25);
            ToggleButton Number26 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton26);
            ToggleButton Number27 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton27);
            ToggleButton Number28 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton28);
            ToggleButton Number29 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton29);
            ToggleButton Number30 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton30);

            ToggleButton Number31 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton31);
            ToggleButton Number32 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton32);
            ToggleButton Number33 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton33);
            ToggleButton Number34 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton34);
            ToggleButton Number35 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton35);
            ToggleButton Number36 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton36);
            ToggleButton Number37 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton37);
            ToggleButton Number38 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton38);
            ToggleButton Number39 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton39);
            ToggleButton Number40 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton40);

            ToggleButton Number41 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton41);
            ToggleButton Number42 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton42);
            ToggleButton Number43 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton43);
            ToggleButton Number44 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton44);
            ToggleButton Number45 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton45);
            ToggleButton Number46 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton46);
            ToggleButton Number47 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton47);
            ToggleButton Number48 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton48);
            ToggleButton Number49 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton49);
            ToggleButton Number50 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton50);

            ToggleButton Number51 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton51);
            ToggleButton Number52 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton52);
            ToggleButton Number53 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton53);
            ToggleButton Number54 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton54);
            ToggleButton Number55 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton55);
            ToggleButton Number56 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton56);
            ToggleButton Number57 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton57);
            ToggleButton Number58 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton58);
            ToggleButton Number59 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton59);
            ToggleButton Number60 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton60);

            ToggleButton Number61 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton61);
            ToggleButton Number62 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton62);
            ToggleButton Number63 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton63);
            ToggleButton Number64 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton64);
            ToggleButton Number65 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton65);
            ToggleButton Number66 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton66);
            ToggleButton Number67 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton67);
            ToggleButton Number68 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton68);
            ToggleButton Number69 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton69);
            ToggleButton Number70 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton70);

            ToggleButton Number71 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton71);
            ToggleButton Number72 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton72);
            ToggleButton Number73 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton73);
            ToggleButton Number74 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton74);
            ToggleButton Number75 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton75);
            ToggleButton Number76 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton76);
            ToggleButton Number77 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton77);
            ToggleButton Number78 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton78);
            ToggleButton Number79 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton79);
            ToggleButton Number80 = view.FindViewById<ToggleButton>(Resource.Id.toggleButton80);

            // Order matters: list position defines the number each toggle means, both when
            // pre-checking from text and when building the result.
            AllNumbersList = new List<ToggleButton>()
            {
                Number1,
                Number2,
                Number3,
                Number4,
                Number5,
                Number6,
                Number7,
                Number8,
                Number9,
                Number10,
                Number11,
                Number12,
                Number13,
                Number14,
                Number15,
                Number16,
                Number17,
                Number18,
                Number19,
                Number20,
                Number21,
                Number22,
                Number23,
                Number24,
                Number25,
                Number26,
                Number27,
                Number28,
                Number29,
                Number30,
                Number31,
                Number32,
                Number33,
                Number34,
                Number35,
                Number36,
                Number37,
                Number38,
                Number39,
                Number40,
                Number41,
                Number42,
                Number43,
                Number44,
                Number45,
                Number46,
                Number47,
                Number48,
                Number49,
                Number50,
                Number51,
                Number52,
                Number53,
                Number54,
                Number55,
                Number56,
                Number57,
                Number58,
                Number59,
                Number60,
                Number61,
                Number62,
                Number63,
                Number64,
                Number65,
                Number66,
                Number67,
                Number68,
                Number69,
                Number70,
                Number71,
                Number72,
                Number73,
                Number74,
                Number75,
                Number76,
                Number77,
                Number78,
                Number79,
                Number80
            };

            foreach (var element in AllNumbersList)
            {
                // Click runs after the toggle has flipped, so Checked is the new state and the
                // counter follows it.
                element.Click += delegate
                {
                    if (element.Checked)
                    {
                        TotalNumbersSelected++;
                    }
                    else
                    {
                        TotalNumbersSelected--;
                    }

                    // Thirteenth pick: the counter goes from 12 to 13, is put back to 12, a toast
                    // is shown and the toggle is unchecked, so at most 12 stay checked.
                    if (TotalNumbersSelected > 12 && element.Checked)
                    {
                        TotalNumbersSelected--;
                        Toast.MakeText(Activity, GetString(Resource.String.messageNumbersToSearchTooMany), ToastLength.Long).Show();
                        element.Checked = false;
                    }
                };
            }

            // The handlers above only run on clicks, so resetting after attaching them still
            // starts the count from zero.
            TotalNumbersSelected = 0; //Do this to reset if Cancel button is pressed and another instance of the Dialog is opened.

            if (!string.IsNullOrEmpty(ListTextView.Text))
            {
                // Splits on commas and keeps pieces that parse as integers; int.TryParse accepts
                // surrounding spaces, so the ", " separated text written by the OK handler reads
                // back, e.g. "3, 17" gives 3 and 17.
                var ListTextViewNumberList = ListTextView.Text.Split(new[] { ',' }).Where(x => int.TryParse(x, out int r)).Select(int.Parse).ToList();
                foreach (int number in ListTextViewNumberList)
                {
                    // Setting Checked in code does not raise Click, so the counter is bumped here
                    // by hand.
                    AllNumbersList[number - 1].Checked = true;
                    TotalNumbersSelected++;
                }
            }

            NumberSelectionAlertDialogBuilder = new AndroidX.AppCompat.App.AlertDialog.Builder(Activity, Resource.Style.CustomAlertDialogStyle);
            NumberSelectionAlertDialogBuilder.SetTitle(GetString(Resource.String.NumberSelection));
            NumberSelectionAlertDialogBuilder.SetIcon(Resource.Mipmap.ic_launcher);
            NumberSelectionAlertDialogBuilder.SetView(view);
            // Not cancelable, so the dialog closes only through OK or Cancel.
            NumberSelectionAlertDialogBuilder.SetCancelable(false);
            NumberSelectionAlertDialogBuilder.SetPositiveButton(GetString(Android.Resource.String.Ok), (s, ex) => { NumberSelectionAlertDialog_OkClick(s, ex); });
            NumberSelectionAlertDialogBuilder.SetNegativeButton(GetString(Resource.String.cancel), (s, ex) => { NumberSelectionAlertDialog_CancelClick(s, ex); });

            // Stored in the shared field so the Cancel handler can dismiss it.
            ShowPropabilityAlertDialog = NumberSelectionAlertDialogBuilder.Show();
        }

        private void NumberSelectionAlertDialog_CancelClick(object sender, EventArgs e)
        {
            // Dismisses only when a dialog is present and still showing.
            if (ShowPropabilityAlertDialog != null && ShowPropabilityAlertDialog.IsShowing)
            {
                ShowPropabilityAlertDialog.Dismiss();
            }
        }

        /// <summary>
        /// Walks the toggles in list order with a 1-based counter, so chosen numbers come out
        /// ascending, e.g. toggles 3 and 17 checked give "3, 17".
        /// </summary>
        private void NumberSelectionAlertDialog_OkClick(object sender, EventArgs e)
        {
            List<int> ChosenNumbersList = new List<int>();
            int i = 0;
            foreach (var element in AllNumbersList)
            {
                i++;
                if (element.Checked)
                {
                    ChosenNumbersList.Add(i);
                }
            }
            String ChosenText = string.Join(", ", ChosenNumbersList);
            ListTextView.Text = ChosenText;

            // The same text is saved under the Search_NumberSelection preference key.
            Preferences.Set("Search_NumberSelection", ChosenText);
        }
        #endregion

        private int ShowResultsSpinnerPosition;
        /// <summary>
        /// Count of checked toggles in the open number picker, kept at 12 or below by the click
        /// handlers.
        /// </summary>
        private int TotalNumbersSelected;
        private int spinnerPosition;
        private int spinnerDateToPosition;
        private int unluckySpinnerPosition;
        private Button AskForAFeatureButton;
        private Button PrivacyPolicyButton;
        private Button WhyNoResultsButton;
        private Button ShowUserGuideButton;
        private Button ShowProbabilityButton;
        private Button SelectNumbersButton;
        private Button ClearHistoryButton;
        private Button SearchBonus;
        private Button RandromGeneratorButton;
        private Button Super3Button;
        private Button SearchButton;
        private Button searchLeastButton;
        private Button savedListButton;
        private Button oddEvenButton;
        private Spinner unluckySpinner;
        private Spinner spinner;
        private Spinner dateToSpinner;
        private Spinner ShowResultsSpinner;
        private List<string> dates;
        private Spinner ShowPropabilityNumberToPlaySpinner;
        private Spinner ShowPropabilityNumberWinningSpinner;
        private TextView ShowPropabilityTitleTextView;
        private TextView ShowPropabilityNumberToPlayTextView;
        private TextView ShowPropabilityNumberWinningTextView;
        private TextView ShowPropabilityResultTitleTextView;
        private TextView ShowPropabilityResultTextView;
        private TextView VersionTextView;
        private TextView ListTextView;
        private TextView ListNameTextView;
        private TextView HistoryTextView;
        private List<int> kinoNums;
        private int[] numsFoundedCount;
        private int[] numsFoundedSorted;
        private Random rnd;
    }
}
