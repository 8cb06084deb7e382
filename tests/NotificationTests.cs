using System;
using System.Globalization;
using System.Linq;
using DrawsService;
using Plugin.InAppBilling;
using Xunit;

namespace KinoStats.Tests
{
    // The live odd/even notifications: the page behind its purchase, and LocalService on the host.
    public class NotificationTests : PhoneTest
    {
        const string Page = "drawer Nav_OddEvenNotifications", Enable = "tap buttonEnableNotifications",
            OddEven = "odd_even_notifications_delays_spinner", Ties = "odd_even_notifications_draws_delays_spinner",
            Ringtone = "ringtone: content://settings/system/notification_sound", Vibrate = "vibrate: 500 ms";

        void Start() => Phone.Do("tap OK"); // closes the user guide

        // The store holds the purchase (the test's own call); the app records it by restoring purchases.
        void Purchase()
        {
            StoreStandIn.AddPurchase("purchase_odd_even_notification", PurchaseState.Purchased, true);
            Phone.Do("drawer Nav_Settings");
            Assert.Contains("buttonPurchaseOddEvenNotification (Button) Αγοράστηκε", Phone.Do("tap buttonRestorePurchases"));
        }

        // Starts LocalService through the host, as Enable does, whatever the hour.
        string Poll(string until)
        {
            Phone.Do("home");
            var context = Android.App.Application.Context;
            var started = Hold();
            context.StartService(new Android.Content.Intent(context, typeof(LocalService)));
            started.SetResult();
            return Until(Phone.Screen(), until);
        }

        // The service's start and its first poll both post the notification through one field of
        // the service; as over a real network, the draws service answers once the start has posted.
        System.Threading.Tasks.TaskCompletionSource Hold()
        {
            var started = new System.Threading.Tasks.TaskCompletionSource();
            Phone.Server.Hold = started.Task;
            return started;
        }

        // The service polls on a thread of its own: read the screen until its notification shows,
        // then let that poll finish (the device's wait), so none of its posts lands after the next action.
        string Until(string screen, string expected)
        {
            for (var end = DateTime.UtcNow.AddSeconds(20); !screen.Contains(expected) && DateTime.UtcNow < end; System.Threading.Thread.Sleep(20))
                screen += Phone.Screen();
            Phone.Wait();
            return screen;
        }

        [Fact]
        public void UnpaidThePageIsLockedAndItsBuyButtonLeadsToSettings()
        {
            Start();
            string screen = Phone.Do(Page);
            Assert.Contains(OddEven + " (Spinner) 5 [disabled]", screen);
            Assert.Contains(Ties + " (Spinner) 10 [disabled]", screen);
            Assert.Contains("buttonEnableNotifications (Button) Ενεργοποίηση [disabled]", screen);
            Assert.Matches($"^! {OddEven} is disabled\n(.|\n)*{OddEven} \\(Spinner\\) 5 \\[disabled\\]", Phone.Do($"choose {OddEven} 3"));
            Assert.StartsWith("! buttonEnableNotifications is disabled", Phone.Do(Enable));
            Assert.Contains("notifications_buy_button (Button) Αγορά από τις Ρυθμίσεις",
                Phone.Do("tap fragment_odd_even_notifications_show_instructions_image_button"));
            screen = Phone.Do("tap notifications_buy_button");
            Assert.Contains("== KinoStats - Ρυθμίσεις ==", screen);
            Assert.DoesNotContain("-- dialog", screen);

            // Bought, the controls unlock and the instructions no longer offer the purchase.
            Purchase();
            screen = Phone.Do(Page);
            Assert.Contains(OddEven + " (Spinner) 5\n", screen);
            Assert.Contains(Ties + " (Spinner) 10\n", screen);
            Assert.Contains("buttonEnableNotifications (Button) Ενεργοποίηση\n", screen);
            screen = Phone.Do("tap fragment_odd_even_notifications_show_instructions_image_button");
            Assert.Contains("notifications_history_instructions_text", screen);
            Assert.DoesNotContain("notifications_buy_button", screen);
        }

        [Fact]
        public void EnableStartsTheServiceAndSendsTheUserHomeOpeningTheAppStopsIt()
        {
            Start();
            Purchase();
            Phone.Do(Page);
            Phone.Do("offline");
            string screen = Phone.Do(Enable);
            Assert.Contains("snackbar: Δεν υπάρχει σύνδεση στο Ίντερνετ.", screen);
            Assert.DoesNotContain("service running", screen);
            Phone.Do("online");

            int served = Phone.Server.RequestCount;
            var now = DateTime.Now.TimeOfDay; // the phone's clock (Athens), as the page reads it
            var started = Hold();
            screen = Phone.Do(Enable);
            started.SetResult();
            if (now <= new TimeSpan(9, 0, 0) || now >= new TimeSpan(23, 55, 0))
            {
                Assert.Contains("snackbar: Οι ειδοποιήσεις ενεργοποιούνται μόνο από τις 09:00 έως τις 23:55.", screen);
                Assert.DoesNotContain("service running", screen);
                Assert.Equal(served, Phone.Server.RequestCount);
                return;
            }
            screen = Until(screen, "Μονά/Ζυγά σήμερα");
            Assert.Contains("== home screen ==", screen);
            Assert.Contains("intent: android.intent.action.MAIN android.intent.category.HOME", screen);
            Assert.Contains("service running: LocalService", screen);
            Assert.Matches(@"notification 200: Έως \d\d:\d\d: [ΜΖΙ,]+ \| Μονά \d+ \(καθ\. \d+\), Ζυγά \d+ \(καθ\. \d+\), Ισοπαλίες \d+ \(καθ\. \d+\) \| Μονά/Ζυγά σήμερα", screen);
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            Assert.Contains($"/{today}/{today}?limit=180&page=0&sort=asc", Phone.Server.Requests.Skip(served).First());

            screen = Phone.Do("open");
            Assert.DoesNotContain("service running", screen);
            Assert.DoesNotContain("notification 200", screen);
        }

        [Fact]
        public void APollPostsTheDaysCountsAndGapsAndAlertsWhenAGapReachesItsThreshold()
        {
            Start();
            Purchase();
            Phone.Do(Page);

            // The server answers as at a fixed hour of today, the day the service asks for; the
            // hour is the first from 14:00 whose draw is no tie, so every gap can be reached.
            var day = DateTime.Now.Date;
            char Kind(Draw d) { int odd = d.Numbers.Count(n => n % 2 == 1); return odd > 10 ? 'Μ' : odd == 10 ? 'Ι' : 'Ζ'; }
            var at = day.AddHours(14);
            while (Kind(DrawsServer.DrawsOf(day, at).Last()) == 'Ι') at = at.AddMinutes(5);
            Phone.Server.Now = () => at;
            string kinds = string.Concat(DrawsServer.DrawsOf(day, at).Select(Kind));
            int Count(char c) => kinds.Count(k => k == c);
            int Gap(char c) => kinds.Length - 1 - kinds.LastIndexOf(c);
            int gap = Math.Max(Gap('Μ'), Gap('Ζ'));
            string notification = $"notification 200: Έως {at.ToString("HH:mm", CultureInfo.InvariantCulture)}: {string.Join(",", kinds.Reverse())} | "
                + $"Μονά {Count('Μ')} (καθ. {Gap('Μ')}), Ζυγά {Count('Ζ')} (καθ. {Gap('Ζ')}), Ισοπαλίες {Count('Ι')} (καθ. {Gap('Ι')}) | Μονά/Ζυγά σήμερα\n";

            // Below both thresholds: the day's notification, no alert.
            Phone.Do($"choose {OddEven} {gap + 1}");
            Phone.Do($"choose {Ties} {Gap('Ι') + 1}");
            int served = Phone.Server.RequestCount;
            string screen = Poll(notification);
            Assert.Contains("service running: LocalService", screen);
            Assert.Contains(notification, screen);
            Assert.Contains($"/{day:yyyy-MM-dd}/{day:yyyy-MM-dd}?limit=180&page=0&sort=asc", Phone.Server.Requests[served]);
            Assert.DoesNotContain(Ringtone, screen);
            Assert.DoesNotContain(Vibrate, screen);
            screen = Phone.Do("open");
            Assert.DoesNotContain("service running", screen);
            Assert.DoesNotContain("notification 200", screen);

            // The odd/even gap reaches its threshold; the sound is switched off: vibration only.
            Phone.Do($"choose {OddEven} {gap}");
            Phone.Do("toggle notification_type_sound_switch");
            screen = Poll(notification);
            Assert.Contains(notification, screen);
            Assert.Contains(Vibrate, screen);
            Assert.DoesNotContain(Ringtone, screen);
            Phone.Do("open");

            // The tie gap reaches its threshold; sound on, vibration off: the ringtone only.
            Phone.Do($"choose {OddEven} 80");
            Phone.Do($"choose {Ties} {Gap('Ι')}");
            Phone.Do("toggle notification_type_sound_switch");
            Phone.Do("toggle notification_type_vibration_switch");
            screen = Poll(notification);
            Assert.Contains(notification, screen);
            Assert.Contains(Ringtone, screen);
            Assert.DoesNotContain(Vibrate, screen);
            Phone.Do("open");

            // Offline the poll leaves the service's first notification as it is and asks nothing.
            Phone.Do("offline");
            served = Phone.Server.RequestCount;
            screen = Poll("ενεργές.");
            Assert.Contains("notification 200: KinoStats | Οι ειδοποιήσεις μονά/ζυγά είναι ενεργές.", screen);
            Assert.Equal(served, Phone.Server.RequestCount);
        }
    }
}
