/*
 * Hosts the app's single screen: a drawer, a tab strip and a view pager whose adapter is swapped
 * per navigation choice, plus banner and interstitial ads, the ad-consent form, rate, share and
 * guide dialogs, and in-app purchase checks. OnCreate wires the views, then starts ads, the
 * review, guide and pending-purchase prompts, and consent in that order, and finally publishes
 * itself through the static instance field. The toast, loading-dialog and search-result helpers
 * post their work to the UI thread. Long-running work is cancelled through the application
 * object's shared cancellation token source, which is disposed on each navigation choice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Gms.Ads;
using Android.Gms.Ads.Initialization;
using Android.Gms.Ads.Interstitial;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Content.Res;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Graphics.Drawable;
using AndroidX.Core.Text;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using AndroidX.ViewPager.Widget;
using ConsentLibrary;
using Google.Android.Material.Navigation;
using Google.Android.Material.Snackbar;
using Google.Android.Material.Tabs;
using Java.Lang;
using KinoStats.Helpers;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.InAppBilling;
using Plugin.StoreReview;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace KinoStats
{
    /// <summary>
    /// Launcher activity locked to portrait. SingleInstance keeps one instance in its own task.
    /// Because Orientation and ScreenSize changes are declared as handled, those changes do not
    /// recreate the activity, so the pager, dialogs and fields survive them.
    /// </summary>
    [Activity(Label = "KinoStats", Theme = "@style/AppTheme.NoActionBar", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleInstance, MainLauncher = true, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainActivity : AppCompatActivity, NavigationView.IOnNavigationItemSelectedListener, ConsentFormListener
    {
        /// <summary>
        /// Static, so DisplayFullScreenAd can reach the interstitial without an instance reference.
        /// It stays null until something assigns it, and DisplayFullScreenAd shows nothing while it
        /// is null.
        /// </summary>
        public static InterstitialAd FullScreenAd;
        private const string TAG = "MainActivity";
        private ConsentForm form;
        /// <summary>
        /// The cast requires the app's Application object to be a MainApplication. It carries the
        /// per-run click count, the last-ad time and the shared cancellation token source used
        /// below.
        /// </summary>
        private readonly MainApplication ApplicationState = (MainApplication)Application.Context;
        private protected AdView CurrentAdView;
        private AdRequest CurrentAdRequest;
        private NotificationManager nm;
        private ProgressDialog progressDialog;
        private ViewPager CurrentViewPager;
        private PagerAdapter CurrentViewPagerAdapter;
        private string KinoUrl;
        private string KinoParams;
        private EditText listEditText;
        private Button SearchBonus;
        private Button RandromGeneratorButton;
        private Button Super3Button;
        private Button searchButton;
        private Button searchLeastButton;
        private Button savedListButton;
        private Button oddEvenButton;
        private CheckBox ClearCheckBox;
        private CheckBox seperateCheckBox;
        private CheckBox showListsCheckBox;
        private CheckBox saveCheckBox;
        private CheckBox searchFromListCheckBox;
        private Spinner spinner;
        private Spinner dateToSpinner;
        private Spinner unluckySpinner;
        private TextView ListNameTextView;
        private TextView historyTextView;
        private List<string> dates;
        private List<int> kinoNums;
        private Random rnd;
        private Dictionary<string, string> StoredDates = new Dictionary<string, string>();
        /// <summary>
        /// Set as the last step of OnCreate. DisplayFullScreenAd shows the interstitial on this
        /// reference and does nothing while it is null.
        /// </summary>
        public static MainActivity instance;
        private HttpClient client = new HttpClient();
        private TabLayout CurrentTabLayout;
        /// <summary>
        /// The integer id of a string resource doubles as the notification id that
        /// CancelNotificationsService cancels.
        /// </summary>
        private int NOTIFICATION = Resource.String.Notification;
        /// <summary>
        /// Thresholds read from Preferences in OnCreate. LoadFullScreenAd shows an interstitial
        /// only once the per-run and stored click counts reach them.
        /// </summary>
        private int MaximumDisplayAdAfterFeaturesClickedInOneRun;
        private int MaximumDisplayAdAfterFeaturesClicked;
        private int SelectWinningDrawNumberForPropabilityPosition;
        private int SelectDrawNumberForPropabilityPosition;
        private int spinnerPosition;
        private int spinnerDateToPosition;
        private int unluckySpinnerPosition;
        private int[] numsFoundedCount;
        private int[] numsFoundedSorted;
        private RelativeLayout CurrentLayout;
        private CancellationTokenSource ActiveCancellationTokenSource;
        /// <summary>
        /// Filled by WasItemPurchased with a localized message chosen from the billing error it
        /// caught.
        /// </summary>
        private string RestorePurchasesStatusMessage;
        private string url;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Essentials must be initialized before its Preferences, MainThread and DeviceDisplay
            // calls below.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            // Keeps the display on while this activity is in the foreground.
            Xamarin.Essentials.DeviceDisplay.KeepScreenOn = true;

            // Starts the ads SDK, then requests an interstitial. The callback object passed to
            // Load receives the loaded ad or the failure.
            MobileAds.Initialize(this, new MyADInit());
            InterstitialAd.Load(this, GetString(Resource.String.InterstitialAdUnitId), new AdRequest.Builder().Build(), new InterstitialCallbackinherit());

            // The content view must be set before any FindViewById call, which would otherwise
            // find no views.
            SetContentView(Resource.Layout.activity_main);
            CurrentLayout = FindViewById<RelativeLayout>(Resource.Id.main_layout);
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            // Ad frequency thresholds. A missing key falls back to the defaults in Settings.
            MaximumDisplayAdAfterFeaturesClickedInOneRun = Xamarin.Essentials.Preferences.Get("DisplayAdAfterFeaturesClickedInOneRun", Settings.DisplayAdAfterFeaturesClickedInOneRunDefault);
            MaximumDisplayAdAfterFeaturesClicked = Xamarin.Essentials.Preferences.Get("DisplayAdAfterFeaturesClicked", Settings.DisplayAdAfterFeaturesClickedDefault);

            DrawerLayout drawer = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            // Adds the drawer icon to the toolbar. SyncState matches the icon to the drawer's
            // current open state.
            ActionBarDrawerToggle toggle = new ActionBarDrawerToggle(this, drawer, toolbar, Resource.String.navigation_drawer_open, Resource.String.navigation_drawer_close);
            drawer.AddDrawerListener(toggle);
            toggle.SyncState();

            CurrentAdView = FindViewById<AdView>(Resource.Id.adView);
            NavigationView navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);
            navigationView.SetNavigationItemSelectedListener(this);
            CurrentTabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);
            // Keeps the drawer's highlighted entry in step with the tab strip. It checks the menu
            // item at the same index as the selected tab, whichever pager group is shown.
            CurrentTabLayout.TabSelected += delegate (object sender, TabLayout.TabSelectedEventArgs e) { navigationView.Menu.GetItem(e.Tab.Position).SetChecked(true); };
            CurrentViewPager = FindViewById<ViewPager>(Resource.Id.pager);
            // Needs CurrentTabLayout and CurrentViewPager assigned above. The search group is the
            // starting screen.
            SetCurrentViewpager(PagerAdapterTypesEnum.Search);
            // Assigned here so CancelNotificationsService has a manager when OnResume calls it
            // after OnCreate.
            nm = (NotificationManager)GetSystemService(Context.NotificationService);

            // ShowReviewAppDialog and ShowPendingPurchasesAlert are async void, so they continue
            // after OnCreate returns.
            LoadAds();
            ShowReviewAppDialog();
            ShowFirstTimeUserDialog();
            ShowPendingPurchasesAlert();

            // Starts the consent chain: status update, then form load, then OnConsentFormLoaded
            // shows the form.
            InitConsent();

            // Published last, so the static reference only ever points to an activity whose views
            // are already set up.
            instance = this;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Passes the results to Xamarin.Essentials so its pending permission requests
            // complete, then to the normal base handling.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Asks the consent SDK for the status tied to this publisher id. On success the form is
        /// loaded whatever the status is; on failure the error is only logged.
        /// </summary>
        private async void InitConsent()
        {
            ConsentInformation consentInformation = ConsentInformation.GetInstance(this.ApplicationContext);
            string[] publisherIds = { this.BaseContext.GetString(Resource.String.admob_publisher_id) };
            await consentInformation.RequestConsentInfoUpdate(publisherIds, consentStatus =>
            {
                Android.Util.Log.Info(TAG, "Status = " + consentStatus);

                // User's consent status successfully updated.
                // Load and show the consent form.
                LoadConsentForm();
            }, errorDescription =>
            {
                Android.Util.Log.Error(TAG, errorDescription);

            // User's consent status failed to update.
        }).ConfigureAwait(false);
        }


        private void LoadConsentForm()
        {
            string privacyUrl = this.BaseContext.GetString(Resource.String.privacy_url);

            // This activity is the listener, so the OnConsentForm callbacks below receive the
            // form's events. The form offers both personalized and non-personalized ads.
            form = new ConsentForm.Builder(this, privacyUrl)
                            .WithListener(this)
                            .WithPersonalizedAdsOption()
                            .WithNonPersonalizedAdsOption()
                            .Build();

            // Loading is asynchronous. The form is shown only from OnConsentFormLoaded once
            // loading finishes.
            form.Load();
        }

        public void OnConsentFormLoaded()
        {
            Android.Util.Log.Info(TAG, "Loaded");
            // Shows the form that LoadConsentForm kept in the field.
            form.Show();
        }

        public void OnConsentFormError(string reason)
        {
            Android.Util.Log.Info(TAG, "Error: " + reason);
        }

        public void OnConsentFormOpened()
        {
            Android.Util.Log.Info(TAG, "Opened");
        }
        public void OnConsentFormClosed(ConsentStatus consentStatus, bool userPrefersAdFree)
        {
            // The chosen status and the ad-free preference are only logged here.
            Android.Util.Log.Info(TAG, "Closed. Status: " + consentStatus + ", user prefers ad free " + userPrefersAdFree);
        }

        /// <summary>
        /// The guide appears only while the stored IsFirstTimeUser flag (or its Settings default)
        /// is false. The flag is then set true, so each later launch skips the guide.
        /// </summary>
        void ShowFirstTimeUserDialog()
        {
            var userGuideShown = Xamarin.Essentials.Preferences.Get("IsFirstTimeUser", Settings.IsFirstTimeUserDefault);
            if (!userGuideShown)
            {
                ShowUserGuideDialog();
            }
            Xamarin.Essentials.Preferences.Set("IsFirstTimeUser", true);
        }

        /// <summary>
        /// The dialog icon is the launcher foreground tinted white. The message's last character is
        /// drawn as a white plus icon sized to 50 by 50 pixels.
        /// </summary>
        public void ShowUserGuideDialog()
        {
            var view = this.LayoutInflater.Inflate(Resource.Layout.userguideview, null);
            var messageTextView = view.FindViewById<TextView>(Resource.Id.messageTextView);
            var iconDrawable = AppCompatResources.GetDrawable(this, Resource.Drawable.img_launch_foreground);
            var plusIconDrawable = AppCompatResources.GetDrawable(this, Resource.Drawable.baseline_add_24);
            plusIconDrawable.SetBounds(0, 0, 50, 50);
            DrawableCompat.SetTint(iconDrawable, Color.White);
            DrawableCompat.SetTint(plusIconDrawable, Color.White);
            ImageSpan imageSpan = new ImageSpan(plusIconDrawable, SpanAlign.Baseline);
            SpannableString content = new SpannableString(messageTextView.Text);
            // The span covers only the final character of the message, which the plus icon is
            // drawn in place of.
            content.SetSpan(imageSpan, messageTextView.Text.Length - 1, messageTextView.Text.Length, SpanTypes.InclusiveExclusive);
            messageTextView.TextFormatted = content;
            AlertDialog.Builder builder = new AlertDialog.Builder(this, Resource.Style.MyAlertDialogTheme);
            builder.SetTitle(GetString(Resource.String.paidfeatures));
            builder.SetIcon(iconDrawable);
            builder.SetView(view);
            // The OK button only closes the dialog.
            builder.SetPositiveButton(global::Android.Resource.String.Ok, (s, ex) =>
            {
                return;
            });
            builder.Show();
        }

        /// <summary>
        /// Hides and disables the banner on the main thread. The null check covers a layout without
        /// an ad view.
        /// </summary>
        public void UnLoadAds()
        {
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
            {
                if(CurrentAdView!=null)
                {
                    CurrentAdView.Visibility = ViewStates.Gone;
                    CurrentAdView.Enabled = false;
                }
            });

        }

        /// <summary>
        /// Posted to the main thread because it touches the view. With the ad-removal purchase
        /// recorded, the banner is hidden; otherwise a fresh request is built, kept in
        /// CurrentAdRequest and loaded into the banner.
        /// </summary>
        private void LoadAds()
        {
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
            {
                bool hasPurchased = PurchaseFunctions.HasPurchasedAdRemoval();
                if (!hasPurchased)
                {
                    if(CurrentAdView!=null)
                    {
                        CurrentAdRequest = new AdRequest.Builder().Build();
                        CurrentAdView.LoadAd(CurrentAdRequest);
                    }                    
                }
                else
                {
                    if(CurrentAdView!=null)
                    {
                        CurrentAdView.Visibility = ViewStates.Gone;
                    }                    
                }
            });
        }

        /// <summary>
        /// Swaps the pager to one of five screen groups and rebuilds the tab strip to match. Each
        /// case first checks the current adapter type, so choosing the group already shown changes
        /// nothing and keeps its page. Tabs are added before the adapter is created because the
        /// adapter is sized from TabCount.
        /// </summary>
        public void SetCurrentViewpager(PagerAdapterTypesEnum pagerAdapterType = PagerAdapterTypesEnum.OddEven)
        {
            switch (pagerAdapterType)
            {
                case PagerAdapterTypesEnum.OddEven:
                    if (!(CurrentViewPagerAdapter is PagerAdapterOddEven))
                    {
                        Title = GetString(Resource.String.Settings) + GetString(Resource.String.TitleSeparator) + GetString(Resource.String.analysis);
                        CurrentTabLayout.RemoveAllTabs();
                        CurrentTabLayout.Visibility = ViewStates.Visible;
                        CurrentTabLayout.AddTab(CurrentTabLayout.NewTab().SetText(Resource.String.OddEvenwins));
                        CurrentTabLayout.AddTab(CurrentTabLayout.NewTab().SetText(Resource.String.OddEvenDelays));
                        CurrentTabLayout.AddTab(CurrentTabLayout.NewTab().SetText(Resource.String.NotifyOnOddEvenEqual));
                        CurrentTabLayout.TabGravity = TabLayout.GravityFill;
                        CurrentViewPagerAdapter = new PagerAdapterOddEven(SupportFragmentManager, CurrentTabLayout.TabCount);
                        CurrentViewPager.Adapter = CurrentViewPagerAdapter;
                        CurrentViewPager.AddOnPageChangeListener(null);
                    }
                    break;
                case PagerAdapterTypesEnum.Search:
                    if (!(CurrentViewPagerAdapter is PagerAdapterSearch))
                    {
                        Title = GetString(Resource.String.Settings) + GetString(Resource.String.TitleSeparator) + GetString(Resource.String.SearchDrawsFor);
                        CurrentTabLayout.RemoveAllTabs();
                        CurrentTabLayout.Visibility = ViewStates.Visible;
                        CurrentTabLayout.AddTab(CurrentTabLayout.NewTab().SetText(Resource.String.SearchDraws));
                        CurrentTabLayout.AddTab(CurrentTabLayout.NewTab().SetText(Resource.String.DrawsPerFrequency));
                        CurrentTabLayout.AddTab(CurrentTabLayout.NewTab().SetText(Resource.String.DrawsPredictions));
                        CurrentTabLayout.TabGravity = TabLayout.GravityFill;
                        CurrentViewPagerAdapter = new PagerAdapterSearch(SupportFragmentManager, CurrentTabLayout.TabCount);
                        CurrentViewPager.Adapter = CurrentViewPagerAdapter;
                        // Links the two views both ways: swiping the pager moves the tab
                        // indicator, and tapping a tab moves the pager.
                        CurrentViewPager.AddOnPageChangeListener(new TabLayout.TabLayoutOnPageChangeListener(CurrentTabLayout));
                        CurrentTabLayout.TabSelected += delegate (object sender, TabLayout.TabSelectedEventArgs e) { CurrentViewPager.SetCurrentItem(e.Tab.Position, true); };
                    }
                    break;
                case PagerAdapterTypesEnum.Columns:
                    if (!(CurrentViewPagerAdapter is PagerAdapterColumns))
                    {
                        Title = GetString(Resource.String.Settings) + GetString(Resource.String.TitleSeparator) + GetString(Resource.String.ShowResults);
                        CurrentTabLayout.RemoveAllTabs();
                        CurrentTabLayout.Visibility = ViewStates.Visible;
                        CurrentTabLayout.AddTab(CurrentTabLayout.NewTab().SetText(Resource.String.Statistics));
                        CurrentTabLayout.AddTab(CurrentTabLayout.NewTab().SetText(Resource.String.ResultsPerNumbers));
                        CurrentTabLayout.TabGravity = TabLayout.GravityFill;
                        CurrentViewPagerAdapter = new PagerAdapterColumns(SupportFragmentManager, CurrentTabLayout.TabCount);
                        CurrentViewPager.Adapter = CurrentViewPagerAdapter;
                        CurrentViewPager.AddOnPageChangeListener(new TabLayout.TabLayoutOnPageChangeListener(CurrentTabLayout));
                        CurrentTabLayout.TabSelected += delegate (object sender, TabLayout.TabSelectedEventArgs e) { CurrentViewPager.SetCurrentItem(e.Tab.Position, true); };
                    }
                    break;

                case PagerAdapterTypesEnum.Settings:
                    if (!(CurrentViewPagerAdapter is PagerAdapterSettings))
                    {
                        Title = GetString(Resource.String.Settings) + GetString(Resource.String.TitleSeparator) + GetString(Resource.String.GeneralSettings);
                        CurrentTabLayout.RemoveAllTabs();
                        // The tab strip is hidden, but one tab is still added so TabCount gives
                        // the adapter a page count of one.
                        CurrentTabLayout.Visibility = ViewStates.Gone;
                        CurrentTabLayout.AddTab(CurrentTabLayout.NewTab().SetText(Resource.String.Statistics));
                        CurrentViewPagerAdapter = new PagerAdapterSettings(SupportFragmentManager, CurrentTabLayout.TabCount);
                        CurrentViewPager.Adapter = CurrentViewPagerAdapter;
                        CurrentViewPager.AddOnPageChangeListener(new TabLayout.TabLayoutOnPageChangeListener(CurrentTabLayout));
                        CurrentTabLayout.TabSelected += delegate (object sender, TabLayout.TabSelectedEventArgs e) { CurrentViewPager.SetCurrentItem(e.Tab.Position, true); };
                    }
                    break;
                case PagerAdapterTypesEnum.Information:
                    if (!(CurrentViewPagerAdapter is PagerAdapterInfo))
                    {
                        Title = GetString(Resource.String.Settings) + GetString(Resource.String.TitleSeparator) + GetString(Resource.String.Info);
                        CurrentTabLayout.RemoveAllTabs();
                        CurrentTabLayout.Visibility = ViewStates.Gone;
                        // With no tabs at all, the page count of one is passed directly.
                        CurrentViewPagerAdapter = new PagerAdapterInfo(SupportFragmentManager, 1);
                        CurrentViewPager.Adapter = CurrentViewPagerAdapter;
                    }
                    break;

            }
        }

        public void SetDisplayAsUp()
        {
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        /// <summary>
        /// Back first closes an open drawer. Only with the drawer already closed does it fall
        /// through to normal back handling.
        /// </summary>
        public override void OnBackPressed()
        {
            DrawerLayout drawer = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            if (drawer.IsDrawerOpen(GravityCompat.Start))
            {
                drawer.CloseDrawer(GravityCompat.Start);
            }
            else
                base.OnBackPressed();
        }

        /// <summary>
        /// Handles a drawer choice. It first disposes the shared cancellation token source, then
        /// switches the pager group and selects a tab, or starts the rate or share action. Finally
        /// it sends the chosen screen name to App Center Analytics and closes the drawer. Returning
        /// true marks the item as selected.
        /// </summary>
        public bool OnNavigationItemSelected(IMenuItem item)
        {
            ApplicationState.DisposeCancellationTokenSource();
            if (item == null)
            {
                return false;
            }

            int id = item.ItemId;

            // Name sent with the analytics event when the id matches none of the branches.
            string viewTo = "Nav_DrawSearch";
            DrawerLayout drawer = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            if (id == Resource.Id.Nav_DrawSearch)
            {
                viewTo = "Nav_DrawSearch";
                // The group switch must come first because it rebuilds the tabs, so GetTabAt
                // indexes into the new strip. Selecting the tab then moves the pager through its
                // TabSelected handler.
                SetCurrentViewpager(PagerAdapterTypesEnum.Search);
                CurrentTabLayout.GetTabAt(0).Select();
            }
            else if (id == Resource.Id.Nav_DrawsPerFrequency)
            {
                viewTo = "Nav_DrawsPerFrequency";
                SetCurrentViewpager(PagerAdapterTypesEnum.Search);
                CurrentTabLayout.GetTabAt(1).Select();
            }
            else if (id == Resource.Id.Nav_DrawsPredictions)
            {
                viewTo = "Nav_DrawsPredictions";
                SetCurrentViewpager(PagerAdapterTypesEnum.Search);
                CurrentTabLayout.GetTabAt(2).Select();
            }
            else if (id == Resource.Id.Nav_OddEvenResults)
            {
                viewTo = "Nav_OddEvenResults";
                SetCurrentViewpager(PagerAdapterTypesEnum.OddEven);
                CurrentTabLayout.GetTabAt(0).Select();
            }
            else if (id == Resource.Id.Nav_OddEvenDelays)
            {
                viewTo = "Nav_OddEvenDelays";
                SetCurrentViewpager(PagerAdapterTypesEnum.OddEven);
                CurrentTabLayout.GetTabAt(1).Select();
            }
            else if (id == Resource.Id.Nav_OddEvenNotifications)
            {
                viewTo = "Nav_OddEvenNotifications";
                SetCurrentViewpager(PagerAdapterTypesEnum.OddEven);
                CurrentTabLayout.GetTabAt(2).Select();
            }
            else if (id == Resource.Id.Nav_ColumnsStatistics)
            {
                viewTo = "Nav_ColumnsStatistics";
                SetCurrentViewpager(PagerAdapterTypesEnum.Columns);
                CurrentTabLayout.GetTabAt(0).Select();
            }
            else if (id == Resource.Id.Nav_ColumnsResultsPerNumbers)
            {
                viewTo = "Nav_ColumnsResultsPerNumbers";
                SetCurrentViewpager(PagerAdapterTypesEnum.Columns);
                CurrentTabLayout.GetTabAt(1).Select();
            }
            else if (id == Resource.Id.Nav_Settings)
            {
                viewTo = "Nav_Settings";
                SetCurrentViewpager(PagerAdapterTypesEnum.Settings);
            }
            else if (id == Resource.Id.Nav_Info)
            {
                viewTo = "Nav_Info";
                SetCurrentViewpager(PagerAdapterTypesEnum.Information);
            }
            else if (id == Resource.Id.Nav_Rate)
            {
                viewTo = "Nav_Rate";
                // Opens the store listing and records that the review prompt was acted on.
                RequestReview();
            }
            else if (id == Resource.Id.Nav_Share)
            {
                viewTo = "Nav_Share";
                string appId = Xamarin.Essentials.AppInfo.PackageName;
                string sharingUrl = "https://play.google.com/store/apps/details?id=" + appId;
                // Not awaited, so the drawer closes at once. The shared link is the Play Store
                // page for this package.
                _ = ShareUri(sharingUrl, GetString(Resource.String.Share));
            }

            string eventName = "SetCurrentView";
            var properties = new Dictionary<string, string>
                        {
                            { "SettingViewTo", viewTo },
                        };
            Analytics.TrackEvent(eventName, properties);

            drawer.CloseDrawer(GravityCompat.Start);
            return true;
        }

        /// <summary>
        /// When the activity leaves the foreground, the banner is paused and any running search is
        /// cancelled. CancelSearch acts only if the loading dialog is up.
        /// </summary>
        protected override void OnPause()
        {
            //Clean resources when app minimizes
            if (CurrentAdView != null)
            {
                CurrentAdView.Pause();
            }
            CancelSearch();
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            //Clean resources.
            if (CurrentAdView != null)
            {
                CurrentAdView.Destroy();
            }
            base.OnDestroy();
            //Cancel Notification services
            CancelNotificationsService();
        }

        /// <summary>
        /// Resumes the banner. Each return to the foreground clears the notification, stops
        /// LocalService and completes any purchase acknowledgements still outstanding.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();            
            if (CurrentAdView != null)
            {
                CurrentAdView.Resume();
            }
            //Cancel Notification services
            CancelNotificationsService();
            AcknowledgePurchasesPendingAcknowledgement();
        }

        /// <summary>
        /// Forwards the ad-closed event to RequestNewInterstitial on the owning activity.
        /// </summary>
        private class AdListener : global::Android.Gms.Ads.AdListener
        {
            MainActivity that;

            public AdListener(MainActivity t)
            {
                that = t;
            }

            public override void OnAdClosed()
            {
                that.RequestNewInterstitial();
            }
        }

        protected void RequestNewInterstitial()
        {
            var adRequestInterstitial = new AdRequest.Builder().Build();
        }

        /// <summary>
        /// Cancels the notification posted under NOTIFICATION and stops LocalService. An
        /// IllegalArgumentException from either call is only written to debug output.
        /// </summary>
        private void CancelNotificationsService()
        {
            try
            {
                nm.Cancel(NOTIFICATION);
                StopService(new Intent(this, typeof(LocalService)));
            }
            catch (IllegalArgumentException exIllegal)
            {
                System.Diagnostics.Debug.WriteLine("Exception in stopping Notifications service: " + exIllegal.Message);
            }
        }

        /// <summary>
        /// Counts a feature use and may show an interstitial; nothing happens once ad removal is
        /// purchased. Otherwise the stored and per-run counts each rise by one. The ad shows only
        /// when the minimum delay since the last ad has passed and both counts reach their
        /// thresholds; the stored count then resets to 0 and the time is recorded. Example:
        /// thresholds 3 per run and 5 stored, counts 2 and 4 become 3 and 5, both pass, so the ad
        /// shows if the delay allows.
        /// </summary>
        public void LoadFullScreenAd()
        {
            if (!PurchaseFunctions.HasPurchasedAdRemoval())
            {
                var FeaturesClicked = Xamarin.Essentials.Preferences.Get("FeaturesClicked", Settings.FeaturesClickedDefault);
                FeaturesClicked = FeaturesClicked + 1;
                ApplicationState.FeaturesClickedInOneRun = ApplicationState.FeaturesClickedInOneRun + 1;
                DatabaseFunctions.SaveFeaturesClickedCount(FeaturesClicked);
                var now = DateTime.Now;
                if (ApplicationState.MinimumDelayInMinutesBetweenAdsPassed(now) && ApplicationState.FeaturesClickedInOneRun >= MaximumDisplayAdAfterFeaturesClickedInOneRun && FeaturesClicked >= MaximumDisplayAdAfterFeaturesClicked)
                {
                    DatabaseFunctions.SaveFeaturesClickedCount(0);
                    DisplayFullScreenAd();
                    ApplicationState.LastDateTimeAdDisplayed = now;
                }
            }

        }

        /// <summary>
        /// Shows the interstitial on the activity kept in instance. If either static field is null
        /// nothing is shown. Any exception from Show is reported to App Center Crashes instead of
        /// propagating.
        /// </summary>
        public void DisplayFullScreenAd()
        {
            try
            {
                if (instance != null && FullScreenAd != null)
                {
                    FullScreenAd.Show(instance);
                }
            }
            catch (NullReferenceException ex)
            {
                Crashes.TrackError(ex);
            }
            catch (System.Exception ex)
            {
                Crashes.TrackError(ex);
            }


        }

        /// <summary>
        /// Posts the toast to the UI thread so callers on any thread can use it. No toast appears
        /// once the activity is finishing, and exceptions are reported to App Center Crashes.
        /// </summary>
        public void DisplayToast(string message, ToastLength toastLength)
        {
            try
            {
                RunOnUiThread(() =>
                {
                    if (!this.IsFinishing)
                    {
                        Toast.MakeText(Application.Context, message, toastLength).Show();
                    }
                });
            }
            catch (global::Android.Views.WindowManagerBadTokenException ex)
            {
                Crashes.TrackError(ex);
            }
            catch (System.Exception ex)
            {
                Crashes.TrackError(ex);
            }

        }

        /// <summary>
        /// Asks the store whether productId has an in-app purchase. A found purchase is stored as
        /// true in Preferences under the product id, and the method returns true. Billing errors
        /// set RestorePurchasesStatusMessage. The finally block disconnects from billing on every
        /// path, including a failed or throwing connect.
        /// </summary>
        public async Task<bool> WasItemPurchased(string productId)
        {
            var billing = CrossInAppBilling.Current;

            var result = false;
            try
            {
                var connected = await billing.ConnectAsync(false).ConfigureAwait(false);
                // A failed connection returns false and leaves RestorePurchasesStatusMessage
                // unchanged.
                if (!connected)
                {
                    return false;
                }
                var billingVerify = new InAppBillingVerify();

                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase).ConfigureAwait(false);
                // The null-conditional check treats a null purchase list like an empty one: not
                // purchased.
                if (purchases?.Any(p => p.ProductId == productId) == true) //Product Purchased
                {
                    Xamarin.Essentials.Preferences.Set(productId, true);
                    return true;
                }


                return false;
            }
            catch (InAppBillingPurchaseException idbPurchaseException)
            {
                var purchaseError = "";
                switch (idbPurchaseException.PurchaseError)
                {
                    case PurchaseError.AppStoreUnavailable:
                        RestorePurchasesStatusMessage = GetString(Resource.String.RestorePurchasesGeneralError);
                        break;
                    case PurchaseError.BillingUnavailable:
                        RestorePurchasesStatusMessage = GetString(Resource.String.RestorePurchasesUserCancelled);
                        break;
                    case PurchaseError.PaymentInvalid:
                        RestorePurchasesStatusMessage = GetString(Resource.String.RestorePurchasesAlreadyOwned);
                        break;
                    case PurchaseError.PaymentNotAllowed:
                        RestorePurchasesStatusMessage = GetString(Resource.String.RestorePurchasesItemNotAvailable);
                        break;
                    case PurchaseError.AlreadyOwned:
                        RestorePurchasesStatusMessage = GetString(Resource.String.RestorePurchasesPurchasePending);
                        // An already-owned product is recorded in Preferences as purchased, the
                        // same as a found purchase.
                        Xamarin.Essentials.Preferences.Set(productId, true);
                        result = true;
                        break;
                }
                if (string.IsNullOrWhiteSpace(purchaseError))
                {
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                // Any other failure is reported to App Center Crashes and gets the general error
                // message.
                Crashes.TrackError(ex);
                RestorePurchasesStatusMessage = GetString(Resource.String.RestorePurchasesGeneralError);
            }
            finally
            {
                await billing.DisconnectAsync().ConfigureAwait(false);
            }
            return result;
        }

        public void ShowNoInternetConnectionSnackbarMessage()
        {
            // Hides the loading dialog first; the title and message arguments are ignored when
            // hiding. The indefinite snackbar then stays until dismissed with OK.
            DisplayLoadingMessage(false, "Saving Data to the Server", "Please wait...");
            DisplaySnackBarMessage(GetString(Resource.String.NoInternetConnectionMessage), Snackbar.LengthIndefinite);
        }


        public void ShowUnableToGetDrawsErrorSnackbarMessage()
        {
            // Same sequence as the no-connection message, but with the data-retrieval error text.
            DisplayLoadingMessage(false, "Saving Data to the Server", "Please wait...");
            DisplaySnackBarMessage(GetString(Resource.String.AnErrorOccoredWhileGetingData), Snackbar.LengthIndefinite);
        }

        /// <summary>
        /// Only Snackbar.LengthLong gets no OK action. Every other value,
        /// including the indefinite default, gets an OK button the user can dismiss it with.
        /// </summary>
        public void DisplaySnackBarMessage(string message, int snackbarDuration = Snackbar.LengthIndefinite)
        {
            Snackbar snackbar;
            if (snackbarDuration == Snackbar.LengthLong)
            {
                snackbar = Snackbar.Make(FindViewById(Resource.Id.main_layout), message, snackbarDuration);
            }
            else
            {
                snackbar = Snackbar.Make(FindViewById(Resource.Id.main_layout), message, snackbarDuration)
                    .SetAction(Android.Resource.String.Ok, (obj) =>
                    {
                        return;
                    })
                    .SetActionTextColor(Android.Graphics.Color.LightBlue);
            }
            
            // Lets the message wrap to at most six lines.
            var snackbarTextView = snackbar.View.FindViewById<TextView>(Google.Android.Material.Resource.Id.snackbar_text);
            snackbarTextView.SetMaxLines(6);
            snackbar.Show();
        }
        /// <summary>
        /// Posted to the main thread, it sends the user to the store listing. It also sets
        /// ReviewClickedOrIgnored, which stops ShowReviewAppDialog from prompting again.
        /// </summary>
        private void RequestReview()
        {
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
            {
                OpenStoreReviewPage(Xamarin.Essentials.AppInfo.PackageName);
                Xamarin.Essentials.Preferences.Set("ReviewClickedOrIgnored", true);
            });
        }

        /// <summary>
        /// Sets the same flag as RequestReview, but asks the store-review plugin for its in-app
        /// review flow instead of opening the listing.
        /// </summary>
        public void RequestInAppReview()
        {
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
            {
                CrossStoreReview.Current.RequestReview(false);
                Xamarin.Essentials.Preferences.Set("ReviewClickedOrIgnored", true);
            });
        }

        /// <summary>
        /// Rate prompt that runs on launch until ReviewClickedOrIgnored is set. Below the stored
        /// threshold, the stored load count just rises by one. At or above it, the dialog appears;
        /// Maybe later bumps the count and doubles the threshold. With a threshold of 5, the prompt
        /// at count 5 is followed by one at count 10, then 20. Rate app, or No thanks from a count
        /// of 29 on, sets the flag for good.
        /// </summary>
        private async void ShowReviewAppDialog()
        {
            var reviewClicked = Xamarin.Essentials.Preferences.Get("ReviewClickedOrIgnored", Settings.ReviewClickedOrIgnoredDefault);
            if (!reviewClicked)
            {
                // The await resumes on the UI thread, so the dialog below is built there.
                await Task.Delay(1000);
                int ReviewHolderHasBeenLoadedTimes = Xamarin.Essentials.Preferences.Get("ReviewHolderHasBeenLoadedTimes", Settings.ReviewHolderHasBeenLoadedTimesDefault);
                var ReviewShowAfterTimes = Xamarin.Essentials.Preferences.Get("ReviewShowAfterTimes", Settings.ReviewShowAfterTimesDefault);
                var builder = new AlertDialog.Builder(this, Resource.Style.MyAlertDialogTheme);
                // No thanks is added from a count of 29 on. It appears only when the dialog itself
                // is shown below.
                if (ReviewHolderHasBeenLoadedTimes >= 29)
                {
                    builder.SetNeutralButton(GetString(Resource.String.NoThanks), (s, e) =>
                    {
                        Xamarin.Essentials.Preferences.Set("ReviewClickedOrIgnored", true); //permantenlty saves id thats the reviewClicked is true                    
                    });
                }
                if (ReviewHolderHasBeenLoadedTimes >= ReviewShowAfterTimes)
                {
                    builder.SetTitle(GetString(Resource.String.RateAppDialogTitle));
                    builder.SetMessage(GetString(Resource.String.RateAppDialogBody));
                    // Not cancelable, so the dialog closes only through one of its buttons.
                    builder.SetCancelable(false);
                    builder.SetPositiveButton(GetString(Resource.String.RateApp), (s, e) =>
                    {
                        RequestInAppReview();
                    });
                    builder.SetNegativeButton(GetString(Resource.String.MaybeLater), (s, e) =>
                    {
                        Xamarin.Essentials.Preferences.Set("ReviewHolderHasBeenLoadedTimes", ReviewHolderHasBeenLoadedTimes +1);
                        Xamarin.Essentials.Preferences.Set("ReviewShowAfterTimes", ReviewShowAfterTimes *2);
                    });

                    builder.Create().Show();
                }
                else
                {
                    Xamarin.Essentials.Preferences.Set("ReviewHolderHasBeenLoadedTimes",ReviewHolderHasBeenLoadedTimes +1);
                }
            }
        }

        /// <summary>
        /// Shows or hides the loading dialog on the UI thread. Showing creates a new dialog in
        /// progressDialog that only its Cancel button closes, and that button cancels the shared
        /// token source. Hiding dismisses, disposes and clears the field, and does nothing if no
        /// dialog is showing.
        /// </summary>
        public void DisplayLoadingMessage(bool show, string Title = "Saving Data to the Server", string Message = "Please wait...")
        {
            RunOnUiThread(() =>
            {
                if (show)
                {

                    progressDialog = new ProgressDialog(this, Resource.Style.MyAlertDialogTheme);
                    progressDialog.SetTitle(Title);
                    progressDialog.SetMessage(Message);
                    progressDialog.SetCancelable(false);
                    progressDialog.SetButton((int)DialogButtonType.Positive, GetString(Resource.String.Cancel), DisplayLoadingMessage_CancelClick);
                    progressDialog.Show();
                }
                else
                {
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
        /// Reports whether the loading dialog is currently showing.
        /// </summary>
        public bool ProgressDialogIsShowing()
        {
            var ret = false;
            // On the UI thread RunOnUiThread runs the check inline, so ret is set before it is
            // returned.
            RunOnUiThread(() =>
            {
                if (progressDialog != null && progressDialog.IsShowing)
                {
                    ret = true;
                }
            });

            return ret;
        }

        /// <summary>
        /// Acts only while the loading dialog is up. It hides the dialog, cancels the shared token
        /// source and shows a cancelled toast.
        /// </summary>
        public void CancelSearch()
        {
            if (ProgressDialogIsShowing())
            {
                DisplayLoadingMessage(false, "Saving Data to the Server", "Please wait...");
                ApplicationState.CancelCancellationTokenSource();
                DisplayToast(GetString(Resource.String.canceled), ToastLength.Long);
            }

        }

        /// <summary>
        /// Replaces the loading dialog's text, posted to the UI thread. It does nothing when no
        /// dialog is showing.
        /// </summary>
        public void ChangeLoadingMessage(string message)
        {
            RunOnUiThread(() =>
            {
                if (progressDialog != null && progressDialog.IsShowing)
                {
                    progressDialog.SetMessage(message);
                }
            });
        }

        /// <summary>
        /// Handler for the loading dialog's Cancel button. It cancels the token source held by the
        /// application object.
        /// </summary>
        void DisplayLoadingMessage_CancelClick(object sender, EventArgs e)
        {
            ApplicationState.CancelCancellationTokenSource();
        }

        /// <summary>
        /// Tries the market: scheme first. If starting that throws, it retries with the https store
        /// URL, starting it only when some activity resolves it and otherwise showing a try-again
        /// toast. An ActivityNotFoundException in the fallback also shows the toast; other fallback
        /// errors are only logged.
        /// </summary>
        public void OpenStoreReviewPage(string appId)
        {
            string url = "market://details?id=" + appId;
            try
            {
                var intent = GetRateIntent(url);
                // Starting from the application context rather than the activity is why
                // GetRateIntent adds NewTask. Android requires that flag for activity starts
                // outside an activity context.
                Application.Context.StartActivity(intent);
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Unable to launch app store: " + ex.Message);
                url = "https://play.google.com/store/apps/details?id=" + appId;
                try
                {
                    var intent = GetRateIntent(url);
                    if (intent.ResolveActivity(PackageManager) != null)
                    {
                        Application.Context.StartActivity(intent);
                    }
                    else
                    {
                        DisplayToast(this.BaseContext.GetString(Resource.String.TryAgainAfterOneMinute), ToastLength.Long);
                    }
                }
                catch (ActivityNotFoundException exnot)
                {
                    DisplayToast(this.BaseContext.GetString(Resource.String.TryAgainAfterOneMinute), ToastLength.Long);
                    System.Diagnostics.Debug.WriteLine("Unable to launch app store: " + exnot.Message);
                }
                catch (System.Exception ex1)
                {
                    System.Diagnostics.Debug.WriteLine("Unable to launch app store: " + ex1.Message);
                }
            }

        }
        /// <summary>
        /// Builds a view intent for the store URL that opens as a separate task. NoHistory keeps
        /// the store screen off the back stack once the user leaves it. ClearTop and NewTask allow
        /// the start from a non-activity context.
        /// </summary>
        Intent GetRateIntent(string url)
        {
            var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(url));
            intent.AddFlags(ActivityFlags.NoHistory | ActivityFlags.MultipleTask);
            // NewDocument exists only from Lollipop on; older versions get ClearWhenTaskReset
            // instead.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                intent.AddFlags(ActivityFlags.NewDocument);
            }
            else
            {
                intent.AddFlags(ActivityFlags.ClearWhenTaskReset);
            }
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.AddFlags(ActivityFlags.NewTask);
            return intent;
        }

        /// <summary>
        /// Does nothing unless PurchaseFunctions.PendingPurchasesRequested returns true. When
        /// pending purchases are then found, a long snackbar tells the user a payment awaits
        /// confirmation.
        /// </summary>
        public async void ShowPendingPurchasesAlert()
        {
            if (PurchaseFunctions.PendingPurchasesRequested())
            {
                // Awaited on the UI thread, so the snackbar below is built there.
                var pendingPurchases = await PurchaseFunctions.GetPendingPurchases();
                if (pendingPurchases)
                {
                    DisplaySnackBarMessage(this.BaseContext.GetString(Resource.String.AppHasPaymentPendingConfirmationMessage), Snackbar.LengthLong);
                }
            }
        }

        /// <summary>
        /// Static, so it runs without an activity. It completes pending acknowledgements only when
        /// at least one of the three purchases is recorded. Nothing runs after the await, so the
        /// thread it resumes on does not matter.
        /// </summary>
        public static async void AcknowledgePurchasesPendingAcknowledgement()
        {
            if (PurchaseFunctions.HasPurchasedAdRemoval() || PurchaseFunctions.HasPurchasedDateRangeSelection() || PurchaseFunctions.HasPurchasedOddEvenDelayNotification())
            {
                await PurchaseFunctions.CompletePendingAcknowledgeInPurchases().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Opens the system share sheet with the URI and title. The task completes when the share
        /// request returns.
        /// </summary>
        public async Task ShareUri(string uri, string title)
        {
            var request = new Xamarin.Essentials.ShareTextRequest
            {
                Uri = uri,
                Title = title
            };

            await Xamarin.Essentials.Share.RequestAsync(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Shows the results in a dialog built on the UI thread, so it can be called from
        /// background work. Null or empty results show nothing.
        /// </summary>
        public void ShowSearchResults(string results)
        {
            if (!string.IsNullOrEmpty(results))
            {
                RunOnUiThread(() =>
                {
                    var view = this.LayoutInflater.Inflate(Resource.Layout.textviewlink, null);
                    // The string is parsed as HTML in legacy mode and set as spannable so its
                    // formatting spans are kept.
                    view.FindViewById<TextView>(Resource.Id.message1).SetText(HtmlCompat.FromHtml(results, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);

                    AlertDialog.Builder builder = new AlertDialog.Builder(this, Resource.Style.MyAlertDialogTheme);
                    builder.SetTitle(this.BaseContext.GetString(Resource.String.ResultsFor));
                    builder.SetIcon(Resource.Mipmap.ic_launcher_round);
                    builder.SetView(view);
                    builder.SetPositiveButton(global::Android.Resource.String.Ok, (s, ex) =>
                    {
                        return;
                    });
                    builder.Show();
                });
            }

        }

    }

}
