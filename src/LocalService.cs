/*
 * Runs an Android foreground service that downloads the day's draw results and keeps one ongoing
 * notification up to date. OnCreate copies saved preferences into fields and, depending on notID,
 * starts at most one of two cancellable loops. One loop runs every five minutes: it classifies
 * each draw as odd, even or draw and reports how long each outcome has been absent. The other
 * polls every thirty seconds but works only in certain minutes: it reduces each draw to one digit
 * and simulates bets over recent time slots through AddProgram. Both loops end in
 * ShowNotification, which rebuilds the notification under the same id StartForeground uses, so
 * every update replaces it in place; OnDestroy cancels the shared token to stop the loop.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using AndroidX.Core.App;
using KinoStats.Helpers;
using Microsoft.AppCenter.Crashes;
using MiscResults = KinoStats.Helpers.RestGR;
using Newtonsoft.Json;
using Polly;
using Plugin.CurrentActivity;
using Xamarin.Essentials;
using Intent = Android.Content.Intent;

namespace KinoStats
{
    /// <summary>
    /// Registered as an Android service that also answers intents carrying the custom action in the
    /// filter; once started it stays in the foreground with a sticky restart policy.
    /// </summary>
    [Service]
    [IntentFilter(new[] { "gr.KinoStats.LiveUpdate" })]
    public class LocalService : Service
    {
        // Set before OnCreate's first await, so it is ready when the framework calls
        // OnStartCommand; every notification post and channel creation goes through it.
        private NotificationManager nm;
        // Holds the last notification built by ShowNotification; StartForeground posts this same
        // object, so ShowNotification must run first.
        Notification StickyNotification;
        IBinder binder;
        // Lets the first statistics poll run whatever the minute; it is cleared only after a
        // successful download.
        private bool FirstRun = true;
        string title = string.Empty;
        string message = string.Empty;
        // Channel id used for every notification this service posts; on Android O and later that
        // channel is created without sound or vibration.
        readonly string notIDSilent = "OddEvenSilent";
        private string OddFirstLetter = string.Empty;
        private string EvenFirstLetter = string.Empty;
        private string DrawFirstLetter = string.Empty;
        string DayResults = string.Empty;
        // Shared by StartForeground and every later Notify call, so each update replaces the
        // foreground notification instead of adding another.
        readonly int NOTIFICATION = 200;
        // Created in OnCreate for whichever loop starts and cancelled in OnDestroy; cancelling
        // makes the loop's pending Task.Delay throw TaskCanceledException, which ends the loop.
        CancellationTokenSource ctsUpdateData;
        CancellationToken _tokenUpdateData;
        string CurrentDate = DateTime.Now.ToString("dd-MM-yyyy");
        bool IsSoundEnabled, IsVibrationEnabled;

        string KinoUrl, KinoParams;
        // Set to the silent channel id in OnCreate, then compared with resource strings to pick
        // the polling loop and the tap intent.
        string notID;
        // One digit per draw, in the same order as the downloaded content; rebuilt on each
        // statistics run and read by row index in AddProgram.
        List<int> AllColumnResults;
        // Replaced on each statistics run and released in that run's finally block.
        PowerManager.WakeLock wakeLock;
        // Minute of the last successful statistics run; -1 matches no real minute, so the first
        // qualifying minute always passes.
        int lastTimeCheck = -1;

        // These static properties read or write Xamarin.Essentials Preferences on every access.
        // OnCreate copies them into instance fields once, so a value saved later reaches a running
        // service only after the service is created again.
        public static bool FirstAppearRows
        {
            get
            {
                return Preferences.Get("FirstAppearRows", false);
            }
            set
            {
                Preferences.Set("FirstAppearRows", value);
            }
        }

        public static bool OnlyZeroRepeats
        {
            get
            {
                return Preferences.Get("OnlyZeroRepeats", false);
            }
            set
            {
                Preferences.Set("OnlyZeroRepeats", value);
            }
        }

        // Without a saved selection this is 10, the field's initial value, which OnCreate
        // replaces with this one.
        public static int RepeatsSpinnerSelection
        {
            get
            {
                return Preferences.Get("RepeatsSpinnerSelection", 10);
            }
            set
            {
                Preferences.Set("RepeatsSpinnerSelection", value);
            }
        }

        public static int FirstAppearRowsPosition
        {
            get
            {
                return Preferences.Get("FirstAppearRowsPosition", 10);
            }
            set
            {
                Preferences.Set("FirstAppearRowsPosition", value);
            }
        }

        public static string NotificationHistory
        {
            get
            {
                return Preferences.Get("NotificationHistory", string.Empty);
            }
            set
            {
                Preferences.Set("NotificationHistory", value);
            }
        }

        public static int NotificationTimes
        {
            get
            {
                return Preferences.Get("NotificationTimes", -1);
            }
            set
            {
                Preferences.Set("NotificationTimes", value);
            }
        }

        public static int NotificationDays
        {
            get
            {
                // When unset this returns -1, which replaces the field's initial 5 in OnCreate;
                // the statistics message then shows -1 + 1 = 0 previous days.
                return Preferences.Get("NotificationDays", -1);
            }
            set
            {
                Preferences.Set("NotificationDays", value);
            }
        }

        public static string NotificationID
        {
            get
            {
                return Preferences.Get("NotificationID", "Notification");
            }
            set
            {
                Preferences.Set("NotificationID", value);
            }
        }

        // Creates the binder once, so OnBind hands the same instance to every client.
        public LocalService()
        {
            binder = new LocalBinder(this);
        }

        // Because this is async void, the framework's call returns at the first await that does
        // not complete at once, while the chosen loop keeps running on the thread pool. The code
        // before that await, including nm and the preference copies, is therefore in place before
        // OnStartCommand runs. The loops end only through cancellation, so these awaits do not
        // finish while the service lives.
        public override async void OnCreate()
        {
            nm = (NotificationManager)GetSystemService(NotificationService);
            notID = notIDSilent;
            FirstAppearRowsEnabled = FirstAppearRows;
            RepeatsSpinnerSelectionValue = RepeatsSpinnerSelection;
            FirstAppearRowsPositionValue = FirstAppearRowsPosition;
            NotificationHistoryValue = NotificationHistory;
            OnlyZeroRepeatsValue = OnlyZeroRepeats;
            NotificationDaysValue = NotificationDays;
            NotificationTimesValue = NotificationTimes;

            // The URL template and its parameters are read once; GetKinoUrl combines them with the
            // date for each download.
            var ctx = this.ApplicationContext;
            KinoUrl = ctx.GetString(Resource.String.KinoUrl);
            KinoParams = ctx.GetString(Resource.String.KinoParams);

            // Both toggles default to on and are read only here, so ShowNotification uses these
            // copies.
            IsSoundEnabled = Preferences.Get("OddEvenNotificationsSoundEnabled", true);
            IsVibrationEnabled = Preferences.Get("OddEvenNotificationsVibrationEnabled", true);
            // Letters appended once per draw in GetResults to build the day's outcome string.
            OddFirstLetter = base.GetString(Resource.String.Stone);
            EvenFirstLetter = base.GetString(Resource.String.Seven);
            DrawFirstLetter = base.GetString(Resource.String.Round);

            // notID was just set to notIDSilent. The five-minute odd/even loop starts when that
            // equals the StatisticsNotificationIdSel resource string, the thirty-second statistics
            // loop starts when it is the literal "Notification", and neither loop starts
            // otherwise.
            if (notID == base.GetString(Resource.String.StatisticsNotificationIdSel))
            {
                ctsUpdateData = new CancellationTokenSource();
                _tokenUpdateData = ctsUpdateData.Token;
                await UpdateData(_tokenUpdateData).ConfigureAwait(false);
            }
            else if (notID == "Notification")
            {
                ctsUpdateData = new CancellationTokenSource();
                _tokenUpdateData = ctsUpdateData.Token;
                await UpdateNotification(_tokenUpdateData).ConfigureAwait(false);
            }
        }

        // Posts the placeholder notification first, because StartForeground needs the
        // StickyNotification that ShowNotification builds; both use id NOTIFICATION.
        private void RegisterForegroundService()
        {
            ShowNotification(base.GetString(Resource.String.notification_title),
                base.GetString(Resource.String.notification_text), "", false);
            base.StartForeground(NOTIFICATION, StickyNotification);
        }

        // Runs on every start request, so the placeholder text is posted again each time until the
        // next loop update. Returning Sticky asks Android to recreate the service after it is
        // killed.
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Log.Info("LocalService", "Received start id " + startId + ": " + intent);
            RegisterForegroundService();

            return StartCommandResult.Sticky;
        }

        // Removes the notification and cancels the token, so the running loop exits at its next
        // delay; only TaskCanceledException is caught here.
        public override void OnDestroy()
        {
            try
            {
                nm.Cancel(NOTIFICATION);
                ctsUpdateData.Cancel();
                StopForeground(true); //true will remove notification
            }
            catch (System.Threading.Tasks.TaskCanceledException e)
            {

                Console.WriteLine("ex thrown with message: " + e.Message);
            }

        }

        public override IBinder OnBind(Intent intent)
        {
            return binder;
        }

        // Clients that bind receive this object and reach the running service instance through
        // Service.
        class LocalBinder : Binder
        {
            public LocalBinder(LocalService self)
            {
                Service = self;
            }

            public LocalService Service { get; }
        }


        // Builds and posts the notification under id NOTIFICATION, replacing whatever was shown,
        // and keeps the built object in StickyNotification. The channel is silent, so when notify
        // is true this method plays the default ringtone and vibrates itself, according to the
        // saved toggles. It is called from OnStartCommand and from both polling loops.
        void ShowNotification(string title = "", string message = "", string header = "", bool notify = false)
        {
            // On O and later a channel must exist before posting, so it is created on every call
            // with the same id.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                CreateSilentNotificationChannel();
            }

            var text = GetText(Resource.String.AppName);
            // Milliseconds since the Unix epoch in UTC, the unit SetWhen expects; with
            // SetUsesChronometer the notification counts up from this moment.
            long milliseconds = (long)(DateTime.Now.ToUniversalTime() - new System.DateTime(1970, 1, 1)).TotalMilliseconds;

            var channelId = notIDSilent;

            // Both this intent and the conditional one below open MainActivity when the
            // notification is tapped.
            var pendingIntent = PendingIntent.GetActivity(this, 0, new Intent(this, typeof(MainActivity)), 0);

            if (notID == base.GetString(Resource.String.NotificationIdSel))
            {
                pendingIntent = PendingIntent.GetActivity(this, 0, new Intent(this, typeof(MainActivity)), 0);
            }

            var pendingSilentIntent = PendingIntent.GetActivity(this, 0, new Intent(this, typeof(LocalService)), 0);

            // Instantiate the builder and set notification elements:
            var defaultSoundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
            // SetContentTitle is called twice and the builder keeps the later value, so title is
            // shown rather than app_name_best. SetOngoing keeps the notification from being swiped
            // away.
            var builder = new NotificationCompat.Builder(this, channelId)
                .SetContentTitle(base.GetString(Resource.String.app_name_best))
                .SetContentIntent(pendingIntent)
                .SetSmallIcon(Resource.Drawable.ic_notification_square)
                .SetTicker(text)
                .SetWhen(milliseconds)
                .SetAutoCancel(false)
                .SetOngoing(true)
                .SetUsesChronometer(true)
                .SetShowWhen(true)
                .SetContentTitle(title)
                .SetVisibility((int)NotificationVisibility.Public)
                .SetSubText(header)
                .SetLargeIcon(BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.ic_notification_square))
                .SetContentText(message);

            // Playing sound and vibration here, rather than through the channel, makes them fire
            // only on notify calls and follow the saved toggles.
            if (notify)
            {
                if (IsSoundEnabled)
                {
                    var notification = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
                    var r = RingtoneManager.GetRingtone(ApplicationContext, notification);
                    r.Play();
                }

                if (IsVibrationEnabled)
                {
                    Vibration.Vibrate();
                }
            }

            StickyNotification = builder.Build();

            // Below O there are no channels, so the pattern is set on the notification itself:
            // wait 0 ms, vibrate 400, pause 200, vibrate 200.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O&& notify)
            {
                StickyNotification.Vibrate = new long[] { 0, 400, 200, 200 };

            }
            nm.Notify(NOTIFICATION,StickyNotification);
        }


        // These are initial values only; OnCreate overwrites each one with the saved preference or
        // with that preference's own default.
        int RepeatsSpinnerSelectionValue = 10;
        int FirstAppearRowsPositionValue = 10;
        int NotificationDaysValue = 5;
        int NotificationTimesValue = 20;

        string NotificationHistoryValue;
        bool FirstAppearRowsEnabled;
        bool OnlyZeroRepeatsValue;

        private HttpClient client;
        // Rebuilt before every download from the resource URL and parameters, with today's date as
        // both ends of the range.
        Uri url;

        // Downloads today's draws and counts the odd winning numbers in each one to classify it.
        // While doing so it tracks how many draws have passed since each outcome last occurred,
        // then posts those gaps with the day's totals. It notifies with sound when any gap reaches
        // its saved delay. A failed download ends the run quietly until the next five-minute tick,
        // and the token is not checked inside.
        public async Task GetResults(CancellationToken token)
        {
            try
            {
                // Returns without touching the notification when there is no internet, so the last
                // text stays visible.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    return;
                }
                var DateTimeSelected = DateFunctions.ConvertDateToString(DateTime.Now);
                url = GetDrawsFunctions.GetKinoUrl(KinoUrl, DateTimeSelected, DateTimeSelected, KinoParams);

                var result = "";
                try
                {

                     result = await GetDrawsFunctions.GetDraws(url, DateTimeSelected).ConfigureAwait(false);
                    // GetDraws reports a missing connection with this sentinel string rather than
                    // with an exception.
                    if (result == "Error_NoInternetConnection")
                    {
                        return;
                    }
                }
                catch (IOException networkDownEx)
                {
                    Crashes.TrackError(networkDownEx);
                    Console.WriteLine("networkDownEx thrown with message: " + networkDownEx.Message);
                    return;
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Console.WriteLine("ex thrown with message: " + ex.Message);
                    return;
                }

                MiscResults.RootObject rootObject = Newtonsoft.Json.JsonConvert.DeserializeObject<MiscResults.RootObject>(result);

                int oddCounter = 0;
                int evenCounter = 0;
                int drawCounter = 0;
                int drawType;
                int oddColumn = 0;
                int evenColumn = 0;
                int drawColumn = 0;
                int ctr = 0;
                // Each history list is indexed by gap length and counts how often an outcome
                // returned after exactly that many draws; 71 slots cover gaps up to 70.
                List<int> evenHistory = new List<int>();
                List<int> oddHistory = new List<int>();
                List<int> drawHistory = new List<int>();

                DayResults = string.Empty;
                for (int i = 0; i < 71; i++)
                {
                    evenHistory.Add(0);
                    oddHistory.Add(0);
                    drawHistory.Add(0);
                }

                ctr = 0;
                for (; ctr < rootObject.content.Count; ctr++)
                {
                    var oddCount = 0;
                    for (var y = 0; y < rootObject.content[ctr].winningNumbers.list.Count; y++)
                    {
                        if (DisplayFunctions.IsOdd(rootObject.content[ctr].winningNumbers.list[y]))
                        {
                            oddCount++;
                        }
                    }
                    // For example, a draw with 12 odd numbers appends OddFirstLetter and sets
                    // drawType -1, one with exactly 10 appends DrawFirstLetter, and one with 9
                    // counts as even.
                    if (oddCount > 10)
                    {
                        DayResults = DayResults + OddFirstLetter;
                        drawType = -1;
                        oddCounter++;
                    }
                    else if (oddCount == 10)
                    {
                        DayResults = DayResults + DrawFirstLetter;
                        drawType = 0;
                        drawCounter++;
                    }
                    else
                    {
                        DayResults = DayResults + EvenFirstLetter;
                        drawType = 1;
                        evenCounter++;
                    }

                    // Each column counter holds the number of draws since that outcome last
                    // appeared. Starting from zero with E, E, O: after the two evens oddColumn is
                    // 2, and the odd draw adds one to oddHistory[2], resets oddColumn to 0 and
                    // raises evenColumn and drawColumn. A first occurrence, where the counter is
                    // still 0, records nothing.
                    if (drawType == -1)
                    {
                        if (oddColumn > 0)
                        {
                            oddHistory[oddColumn] = oddHistory[oddColumn] + 1;
                            oddColumn = 0;
                        }
                        evenColumn++;
                        drawColumn++;
                    }
                    if (drawType == 0)
                    {
                        if (drawColumn > 0)
                        {
                            drawHistory[drawColumn] = drawHistory[drawColumn] + 1;
                            drawColumn = 0;
                        }
                        evenColumn++;
                        oddColumn++;
                    }
                    if (drawType == 1)
                    {
                        if (evenColumn > 0)
                        {
                            evenHistory[evenColumn] = evenHistory[evenColumn] + 1;
                            evenColumn = 0;
                        }
                        oddColumn++;
                        drawColumn++;
                    }
                }

                if (DayResults.Length > 0)
                {
                    // Drops the last character, which is the letter of the final element of
                    // content; with no draws the string stays empty.
                    DayResults = DayResults.Remove(DayResults.Length - 1);
                }

                string firstTime = DateFunctions.GetFirstDrawTime().ToString(CultureInfo.InvariantCulture);
                // ctr equals content.Count here, so this takes the draw time of the last element;
                // with no draws the day's first draw time is used instead.
                if (ctr > 0)
                {
                    firstTime = DisplayFunctions.ConvertUnixTimeToStringTime(rootObject.content[ctr - 1].drawTime);
                }
                title = string.Empty;
                title = Resources.GetString(Resource.String.NotificationTitle, firstTime, DisplayFunctions.Reverse(DayResults));


                // After the loop each column counter is the current gap, so the message pairs
                // every outcome's daily total with how long that outcome has been absent.
                var drawsMessage = Resources.GetString(Resource.String.NotificationMessageOdd, oddCounter, oddColumn)
                    + Resources.GetString(Resource.String.NotificationMessageEven, evenCounter, evenColumn)
                    + Resources.GetString(Resource.String.NotificationMessageDraw, drawCounter, drawColumn);

                var header = Resources.GetString(Resource.String.NotificationSubText);

                // Unset thresholds are 4 draws for odd and even and 12 for draw. For example,
                // oddColumn 5 notifies with sound, while gaps of 3, 0 and 11 post silently.
                if (oddColumn >= Preferences.Get("OddEvenDelay", 4) || evenColumn >= Preferences.Get("OddEvenDelay", 4) || drawColumn >= Preferences.Get("DrawDelay", 12))
                {
                    ShowNotification(title, drawsMessage, header, true);
                    return;
                }

                ShowNotification(title, drawsMessage, header, false);
            }
            catch (Exception exRes)
            {
                // Any other failure, such as a JSON or indexing error, is logged and reported and
                // leaves the previous notification in place.
                Log.Info("GetResults", "Exception " + exRes.Message);
                Crashes.TrackError(exRes);
            }
        }

        // Called every 30 seconds, but it works only in minutes ending in 1 or 6, once per minute,
        // or on the first successful pass. It reduces each of today's draws to one digit and finds
        // the current 5-minute slot. It then runs AddProgram from each start slot in the last 24
        // up to the current slot, and lists the starts whose simulation never won, most plays
        // first. A wake lock is held during the work.
        public async Task GetStatisticResults(CancellationToken token)
        {
            try
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    return;
                }

                int currentminute = DateTime.Now.Minute;
                int currentTimeCheck = currentminute % 10;

                

                // This reads as (minute ends in 1 or 6 and differs from lastTimeCheck) or
                // FirstRun. A poll at 14:21:05 runs and sets lastTimeCheck to 21, one at 14:21:35
                // is skipped, and 14:26 runs again. Both markers change only after a successful
                // download, so a failed attempt is retried on the next poll within the same
                // minute.
                if (((currentTimeCheck == 1)||(currentTimeCheck == 6))&& (lastTimeCheck!= currentminute) || FirstRun)
                {
                   

                    // A new lock is created on each qualifying run; ScreenDim with
                    // AcquireCausesWakeup turns the screen on, dimmed, while the lock is held.
                    PowerManager pm = (PowerManager)GetSystemService(PowerService);
                    wakeLock = pm.NewWakeLock(WakeLockFlags.ScreenDim | WakeLockFlags.AcquireCausesWakeup,
                        "KinoOwned");
                    wakeLock.Acquire();


                    var result = string.Empty;
                    var DateTimeSelected = DateFunctions.ConvertDateToString(DateTime.Now);
                    url = GetDrawsFunctions.GetKinoUrl(KinoUrl, DateTimeSelected, DateTimeSelected, KinoParams);
                    try
                    {
                        result = await GetDrawsFunctions.GetDraws(url, DateTimeSelected).ConfigureAwait(false);
                        // Same sentinel as in GetResults; the finally block still releases the
                        // wake lock on these early returns.
                        if (result == "Error_NoInternetConnection")
                        {
                            return;
                        }
                    }
                    catch (IOException networkDownEx)
                    {
                        Crashes.TrackError(networkDownEx);
                        Console.WriteLine("networkDownEx thrown with message: " + networkDownEx.Message);
                        return;
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                        Console.WriteLine("ex thrown with message: " + ex.Message);
                        return;
                    }

                    var rootObject = JsonConvert.DeserializeObject<MiscResults.RootObject>(result);

                    FirstRun = false;
                    lastTimeCheck = currentminute;
                    var digitCounts = new List<int>();
                    List<string> resultsTime = new List<string>();
                    List<int> lastPositions = new List<int>();
                    // Rebuilt from scratch on each run so that its rows line up with today's
                    // content list.
                    AllColumnResults = new List<int>();
                    List<int> totalDigitCounts = new List<int>();

                    // Ten slots, one for each last digit from 0 to 9.
                    for (var w = 0; w < 10; w++)
                    {
                        digitCounts.Add(0);
                        lastPositions.Add(0);
                        totalDigitCounts.Add(0);
                        resultsTime.Add(string.Empty);
                    }

                    DateTime firstDrawTime = DateFunctions.GetFirstDrawTime();
                    for (var i = 0; i < rootObject.content.Count; i++)
                    {
                        var NumberOddCount = 0;

                        // digitCounts and resultsTime are cleared for every draw. lastPositions is
                        // not cleared, so a digit that is missing from this draw keeps the
                        // position it had in an earlier draw.
                        for (int k = 0; k < 10; k++)
                        {
                            digitCounts[k] = 0;
                            resultsTime[k] = string.Empty;
                        }

                        for (int j = 0; j < rootObject.content[i].winningNumbers.list.Count; j++)
                        {
                            // Buckets each winning number by its last digit. For example, 47 goes
                            // to bucket 7 and 30 goes to bucket 0. lastPositions records the
                            // index of the last number in the list that had that digit.
                            var lastDigit = rootObject.content[i].winningNumbers.list[j] % 10;
                            switch (lastDigit)
                            {
                                case 0:
                                    digitCounts[0] += 1;
                                    lastPositions[0] = j;
                                    resultsTime[0] = firstDrawTime.AddMinutes(i * 5).ToString("HH:mm", CultureInfo.InvariantCulture);
                                    break;
                                case 1:
                                    digitCounts[1] += 1;
                                    lastPositions[1] = j;
                                    resultsTime[1] = firstDrawTime.AddMinutes(i * 5).ToString("HH:mm", CultureInfo.InvariantCulture);
                                    break;
                                case 2:
                                    digitCounts[2] += 1;
                                    lastPositions[2] = j;
                                    resultsTime[2] = firstDrawTime.AddMinutes(i * 5).ToString("HH:mm", CultureInfo.InvariantCulture);
                                    break;
                                case 3:
                                    digitCounts[3] += 1;
                                    lastPositions[3] = j;
                                    resultsTime[3] = firstDrawTime.AddMinutes(i * 5).ToString("HH:mm", CultureInfo.InvariantCulture);
                                    break;
                                case 4:
                                    digitCounts[4] += 1;
                                    lastPositions[4] = j;
                                    resultsTime[4] = firstDrawTime.AddMinutes(i * 5).ToString("HH:mm", CultureInfo.InvariantCulture);
                                    break;
                                case 5:
                                    digitCounts[5] += 1;
                                    lastPositions[5] = j;
                                    resultsTime[5] = firstDrawTime.AddMinutes(i * 5).ToString("HH:mm", CultureInfo.InvariantCulture);
                                    break;
                                case 6:
                                    digitCounts[6] += 1;
                                    lastPositions[6] = j;
                                    resultsTime[6] = firstDrawTime.AddMinutes(i * 5).ToString("HH:mm", CultureInfo.InvariantCulture);
                                    break;
                                case 7:
                                    digitCounts[7] += 1;
                                    lastPositions[7] = j;
                                    resultsTime[7] = firstDrawTime.AddMinutes(i * 5).ToString("HH:mm", CultureInfo.InvariantCulture);
                                    break;
                                case 8:
                                    digitCounts[8] += 1;
                                    lastPositions[8] = j;
                                    resultsTime[8] = firstDrawTime.AddMinutes(i * 5).ToString("HH:mm", CultureInfo.InvariantCulture);
                                    break;
                                case 9:
                                    digitCounts[9] += 1;
                                    lastPositions[9] = j;
                                    resultsTime[9] = firstDrawTime.AddMinutes(i * 5).ToString("HH:mm", CultureInfo.InvariantCulture);
                                    break;
                            }
                            if (DisplayFunctions.IsOdd(rootObject.content[i].winningNumbers.list[j]))
                            {
                                NumberOddCount++;
                            }
                        }

                        for (int k = 0; k < 10; k++)
                        {
                            totalDigitCounts[k] += digitCounts[k];
                        }

                        // Picks the digit with the most winning numbers in this draw. Among tied
                        // digits, the one whose last number sat earliest in the list wins; on
                        // equal positions, the lower digit found by IndexOf stays. For example, if
                        // digits 3 and 7 each occur three times with last positions 12 and 5,
                        // digit 7 is chosen. Tied digits have a count of at least 1 unless the
                        // list is empty, so their lastPositions come from this draw.
                        int maxCount = digitCounts.Max();
                        int MaxPosition = digitCounts.IndexOf(maxCount);
                        int minPosition = lastPositions[MaxPosition];

                        for (int j = 0; j < 10; j++)
                        {
                            if (digitCounts[j] == maxCount)
                            {
                                if (lastPositions[j] < minPosition)
                                {
                                    MaxPosition = j;
                                    minPosition = lastPositions[j];
                                }
                            }
                        }
                        // Row i stands for content[i] and for slot time firstDrawTime plus 5·i
                        // minutes, the same mapping AddProgram uses for its times.
                        AllColumnResults.Add(MaxPosition);

                    }

                    // total counts the 5-minute slots from the first draw time up to now, and is
                    // at least 1 because of the do-while. With a first draw at 09:00 and now
                    // 09:12, the loop stops at 09:15 with total 3, so timeEnd is 2.
                    var total = 0;

                    var now = DateTime.Now;

                    var slotTime = DateFunctions.GetFirstDrawTime();
                    do
                    {
                        slotTime = slotTime.AddMinutes(5);
                        total++;

                    } while (slotTime < now);


                    var timeStart = 0;
                    var timeEnd = total - 1;

                    // Keeps the window to the last 24 slots: with total 30, timeEnd is 29 and
                    // timeStart is 6; with fewer than 24 slots the window starts at 0.
                    if ((total - 24) < 0)
                    {
                        timeStart = 0;
                    }
                    else
                    {
                        timeStart = timeEnd - 23;
                    }

                    DateTime keysFirstDrawTime = DateFunctions.GetFirstDrawTime();

                    // The title begins with a fixed Greek prefix and gets one entry for each
                    // losing start time.
                    title = "Δεν κερδίζουν: ";
                    var max = 0;
                    Dictionary<string, int> dictionary = new Dictionary<string, int>();
                    // Runs AddProgram once per start slot, always up to the same timeEnd, and
                    // stops once fewer than four slots would follow the start or at slot 155; the
                    // do-while runs at least once. AddProgram reads AllColumnResults up to index
                    // timeEnd, so this needs the download to hold at least total draws. Otherwise
                    // an index exception ends the run in the catch below without updating the
                    // notification.
                    do
                    {
                        var programResult = AddProgram(AllColumnResults, timeStart, timeEnd, OnlyZeroRepeatsValue, RepeatsSpinnerSelectionValue);
                        if (programResult.won == false)
                        {
                            if (programResult.timesPlayed > max)
                            {
                                max = programResult.timesPlayed;
                            }
                            // Keys are HH:mm labels of the start slot; they stay distinct because
                            // starts differ by 5 minutes and stay below 155 slots, well under a
                            // day.
                            dictionary.Add(keysFirstDrawTime.AddMinutes(5 * timeStart).ToString("HH:mm"), programResult.timesPlayed);
                        }
                        timeStart++;
                    } while ((timeStart < (timeEnd - 3)) && timeStart < 155);

                    // Entries are sorted by play count, highest first; each one appends a
                    // parenthesised time and count followed by a comma, so the title ends in a
                    // comma.
                    foreach (KeyValuePair<string, int> keyValuePair in dictionary.OrderByDescending(pair => pair.Value))
                    {
                        Console.WriteLine("{0}: {1}", keyValuePair.Key, keyValuePair.Value);
                        title = title + "(" + keyValuePair.Key + " " + keyValuePair.Value + " φορ.),";
                    }
                    // NotificationDaysValue + 1 is printed before the saved history text; with the
                    // unset preference of -1 the number shown is 0.
                    message = (NotificationDaysValue + 1) + " προηγ. ημέρες: " + NotificationHistoryValue;

                    // The sub-text names the mode, 0+1 or 0 depending on OnlyZeroRepeatsValue,
                    // followed by the repeat cap in use.
                    var header = "(";

                    if (!OnlyZeroRepeatsValue)
                    {
                        header = header + "0+1 καθ. ";
                    }
                    else
                    {
                        header = header + "0 καθ. ";
                    }

                    header = header + "| " + RepeatsSpinnerSelectionValue.ToString() + " επ.)";
                    ShowNotification(title, message, header, false);
                }
            }
            catch (Exception exRes)
            {
                // Failures here are only logged, not reported through Crashes.
                Log.Info("GetStatisticResults", "Exception " + exRes.Message);
            }
            finally
            {
                // Runs on every exit path, including the early returns. IsHeld skips a lock left
                // from an earlier run that was already released.
                if (wakeLock != null && wakeLock.IsHeld)
                {
                    wakeLock.Release();
                }
            }
        }


        // Calls GetResults and then waits 5 minutes. The token is observed only by the loop check
        // and the delay, so cancellation ends the loop during a wait, through
        // TaskCanceledException. Any other exception is reported and also ends the loop.
        async Task UpdateData(CancellationToken token)
        {
           
            try
            {
                while (!token.IsCancellationRequested)
                {
                    await GetResults(token).ConfigureAwait(false);
                    await Task.Delay(300000, token).ConfigureAwait(false); //300000 = 5 mins | 20000 = 20 seconds
                }
            }
            catch (TaskCanceledException ex)
            {
                Console.WriteLine("ex thrown with message: " + ex.Message);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        // Polls GetStatisticResults and then waits 30 seconds, so each minute normally gets at
        // least one poll, which the minute check there depends on. Only TaskCanceledException is
        // caught.
        async Task UpdateNotification(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    await GetStatisticResults(token).ConfigureAwait(false);
                    await Task.Delay(30000, token).ConfigureAwait(false);
                }
            }
            catch (TaskCanceledException ex)
            {
                Console.WriteLine("ex thrown with message: " + ex.Message);
            }
        }

        // Simulates betting on digits over rows TimeStart to TimeEnd of AllRows. A digit is
        // skipped at its first appearance. Each later appearance bets on the next draw (onlyZero)
        // or on the next two draws (0+1 mode), and the bet wins when the digit appears in those
        // draws. The result carries per-digit appearance counts, whether any bet won, the win
        // count, total plays, plays up to the first win, and a text list of play counts with win
        // times.
        public MiscResults.StatisticsResult AddProgram(List<int> AllRows, int TimeStart, int TimeEnd, bool onlyZero = true, int repeats = 0)
        {
            var firstDrawTime = DateFunctions.GetFirstDrawTime();

            int timesPlayed = 0;
            string timeFound = "";
            int firstColumnsCount = 0;


            List<int> firstColumns = new List<int>();
            // With FirstAppearRowsEnabled, only the first FirstAppearRowsPositionValue + 1
            // distinct digits to appear from TimeStart are played. For example, with the value 2
            // and rows 4, 4, 9, 1, 7, the played digits are 4, 9 and 1. The scan stops before
            // TimeEnd, but the do-while still reads AllRows[TimeStart] when TimeStart is not below
            // TimeEnd.
            if (FirstAppearRowsEnabled)
            {
                firstColumnsCount = FirstAppearRowsPositionValue + 1;
                int row = TimeStart;
                do
                {
                    if (firstColumns.Contains(AllRows[row]) == false)
                    {
                        firstColumns.Add(AllRows[row]);
                    }
                    row++;
                } while (row < TimeEnd && firstColumns.Count < firstColumnsCount);
            }

            var results = new List<int>();
            for (int kk = 0; kk < 10; kk++)
            {
                results.Add(0);
            }

            bool won = false;
            int timesWon = 0;

            int timesPlayedToWin = 0;

            // add is the number of following draws each bet covers: 2 in 0+1 mode, 1 when
            // onlyZero.
            var add = 2;
            if (onlyZero)
            {
                add = 1;
            }

            for (int i = TimeStart; i <= TimeEnd; i++)
            {
                for (int column = 0; column < 10; column++)
                {
                    if (FirstAppearRowsEnabled)
                    {
                        if (firstColumns.Contains(column) == false)
                        {
                            continue;
                        }
                    }
                    // results[column] counts how often the digit has appeared since TimeStart; the
                    // first appearance only starts the count, and betting begins with the second.
                    if (AllRows[i] == column && results[column] == 0)
                    {
                        results[column] = results[column] + 1;
                    }
                    else if (AllRows[i] == column && results[column] >= 1)
                    {
                        results[column] = results[column] + 1;

                        // The cap comes from the RepeatsSpinnerSelectionValue field: with 10, the
                        // 12th appearance still bets and the 13th onward does not.
                        if (results[column] > RepeatsSpinnerSelectionValue + 2)
                        {
                            continue;
                        }

                        // A bet costs add plays when every covered draw lies inside the window.
                        // Near the end only one play is charged, and at i == TimeEnd there is no
                        // following draw, so nothing is played.
                        if (i + add <= TimeEnd)
                        {
                            timesPlayed = timesPlayed + add;
                        }
                        else
                        {
                            if (i != TimeEnd)
                            {
                                timesPlayed++;
                            }
                            else
                            {
                                continue;
                            }
                        }


                        // For example, in 0+1 mode with rows 3, 3, 5, 3 and TimeEnd 3: at i 1,
                        // digit 3 appears for the second time and timesPlayed becomes 2. Row 2 is
                        // 5 and row 3 is 3, so the else-if records a win at slot i + 2 with
                        // timesPlayedToWin 2. At i 3 nothing is played.
                        if (i + add <= TimeEnd)
                        {
                            if (AllRows[i + 1] == column)
                            {
                                won = true;
                                timesWon++;
                                if (timesWon == 1)
                                {
                                    // timesPlayedToWin keeps the play count at the moment of the
                                    // first win.
                                    timesPlayedToWin = timesPlayed;
                                }
                                // In 0+1 mode, a hit on the next draw refunds the second play when
                                // the draw after that is not the same column, so timesPlayed goes
                                // down by one.
                                if (!onlyZero)
                                {
                                    if (AllRows[i + 2] != column)
                                    {
                                        timesPlayed--;
                                    }
                                }
                                // Each entry is the running play count followed by the win's slot
                                // time, where row n maps to firstDrawTime plus 5n minutes.
                                timeFound = timeFound + timesPlayed + "η " + firstDrawTime.AddMinutes((i + 1) * 5).ToString("HH:mm", CultureInfo.InvariantCulture) + ", ";
                            }
                            else if (AllRows[i + add] == column)
                            {
                                won = true;
                                timesWon++;
                                if (timesWon == 1)
                                {
                                    timesPlayedToWin = timesPlayed;
                                }
                                timeFound = timeFound + timesPlayed + "η " + firstDrawTime.AddMinutes((i + 2) * 5).ToString("HH:mm", CultureInfo.InvariantCulture) + ", ";
                            }
                        }
                        else
                        {
                            // Reached when the bet would run past TimeEnd; here only a hit on the
                            // final row, one draw ahead, counts as a win.
                            if (i + 1 == TimeEnd)
                            {
                                if (AllRows[i + 1] == column)
                                {
                                    won = true;
                                    timesWon++;
                                    if (AllRows[i + 1] == column)
                                    {
                                        timeFound = timeFound + timesPlayed + "η " +
                                                     firstDrawTime.AddMinutes((i + 1) * 5)
                                                         .ToString("HH:mm", CultureInfo.InvariantCulture) + ", ";
                                    }
                                }
                            }
                        }

                    }
                }
            }


            // won is true when any digit produced a win; the statistics run reads it together with
            // timesPlayed, which sums plays across all digits.
            var statisticsResult = new MiscResults.StatisticsResult
            {
                results = results
            };
            if (won)
            {
                statisticsResult.won = true;
            }
            else
            {
                statisticsResult.won = false;
            }

            statisticsResult.timesWon = timesWon;
            statisticsResult.timesPlayed = timesPlayed;
            statisticsResult.timeFound = timeFound;
            statisticsResult.timesWePlayToWon = timesPlayedToWin;

            return statisticsResult;
        }

        // Builds an alerting channel under the current notID, with the default notification sound,
        // lights, a vibration pattern and Do Not Disturb bypass. The pattern alternates wait and
        // vibrate durations in milliseconds, starting with a 100 ms wait.
        private void CreateNotificationChannel()
        {
            NotificationChannel notificationChannel;
            var desc = "KinoStatsChannelForOddEvenNotification";

            long[] vibrate = { 100, 200, 300, 400, 500, 400, 300, 200, 400 };
            var builder = new AudioAttributes.Builder()
                .SetContentType(AudioContentType.Sonification)
                .SetUsage(AudioUsageKind.Notification);
            var audioAttributes = builder.Build();

           
                notificationChannel = new NotificationChannel(notID, GetString(Resource.String.channel_name), NotificationImportance.High)
                {
                    Description = desc,
                    Name = GetString(Resource.String.channel_name)
                };

                notificationChannel.EnableLights(true);
                notificationChannel.LightColor = (int)Color.Red;
                    notificationChannel.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification), audioAttributes);
                notificationChannel.EnableVibration(true);
                notificationChannel.SetVibrationPattern(vibrate);
                    notificationChannel.SetBypassDnd(true);
                notificationChannel.LockscreenVisibility = NotificationVisibility.Public;
            
          
            nm.CreateNotificationChannel(notificationChannel);
        }

        // Builds the channel every post uses. Sound and vibration are switched off here, which is
        // why ShowNotification plays them itself. Name is set again to channel_name2, replacing
        // the channel_name passed to the constructor.
        private void CreateSilentNotificationChannel()
        {
            var desc = base.GetString(Resource.String.service_id2);

            var notificationChannel = new NotificationChannel(notIDSilent, GetString(Resource.String.channel_name), NotificationImportance.High)
            {
                Description = desc,
                Name = GetString(Resource.String.channel_name2)
            };
            notificationChannel.EnableLights(true);
            notificationChannel.LightColor = (int)Color.Red;
            notificationChannel.SetSound(null, null);
            notificationChannel.EnableVibration(false);
            notificationChannel.SetBypassDnd(true);
            notificationChannel.LockscreenVisibility = NotificationVisibility.Public;

            nm.CreateNotificationChannel(notificationChannel);
        }
    }
}
