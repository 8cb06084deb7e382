/*
 * Each test keeps its own phone in p, and Start disposes whichever phone is running before booting
 * another on the given data folder, so a restart reads the preferences the last run saved. Do
 * sends its actions in order and concatenates the screen text each one returns, so an assert on
 * its result may match text from any of those screens. The review-prompt test copies
 * preferences.json into sibling folders at chosen starts, then boots from those copies to branch
 * the same history three ways.
 */
using System;
using System.IO;
using System.Linq;
using Plugin.InAppBilling;
using Xunit;

namespace KinoStats.Tests
{
    // The info page, the start-up dialogs (user guide, review prompt, consent form), rate and share,
    // and the ads, driven through the device; restarts boot the app again on the same data folder.
    public class InfoStartupTests : PhoneTest
    {
        /// <summary>
        /// Dialog titles that show whether the start-up guide or the review prompt is on a screen.
        /// </summary>
        const string Guide = "-- dialog: Λειτουργίες επί πληρωμή --";
        const string Prompt = "-- dialog: Αξιολογήστε το KinoStats --";
        /// <summary>
        /// The base Phone is never used here, so p is the only phone these tests boot.
        /// </summary>
        Device.Phone p;

        string Start(string data = null, bool email = true)
        {
            p?.Dispose();
            // Null data means the test's own folder; email false boots a device without an email
            // app.
            p = Device.Phone.Boot(data ?? Data, hasEmailApp: email);
            return p.Screen();
        }

        // Runs the actions; returns the screens after each, joined (events show once).
        string Do(params string[] actions) => string.Concat(actions.Select(a => p.Do(a)));

        // The app goes to the background and comes back: the showing page is resumed.
        string Resumes(int times) => Do(Enumerable.Repeat(new[] { "home", "open" }, times).SelectMany(a => a).ToArray());

        public override void Dispose()
        {
            // Disposed before the base cleanup runs.
            p?.Dispose();
            p = null;
            base.Dispose();
        }

        [Fact]
        public void InfoPageShowsTheVersionAndStartsReviewEmailPolicyDialogsAndProbability()
        {
            Start();
            // OK closes the first start's guide, and the consent form is answered before the
            // drawer is used.
            string s = Do("tap OK", "consent personalized", "drawer Nav_Info");
            Assert.Contains("== KinoStats - Πληροφορίες ==", s);
            Assert.Contains("textViewVersion (TextView) Έκδοση: 1.0\n", s); // the manifest's versionName
            Assert.Contains("review: in-app review requested\n", Do("tap textViewVersion"));
            Assert.Contains("email: to support@kinostats.app | Πρόταση ή αναφορά σφάλματος | \n", Do("tap AskForAFeatureButton"));
            Assert.Contains("browser: https://kinostats.app/privacy\n", Do("tap PrivacyPolicyButton"));

            s = Do("tap WhyNoResultsButton");
            Assert.Contains("-- dialog: Γιατί δεν βλέπω αποτελέσματα; --\n  Οι κληρώσεις γίνονται κάθε πέντε λεπτά από τις 08:00 έως τις 23:55, οπότε για ώρες που δεν ήρθαν ακόμη ή χωρίς σύνδεση δεν υπάρχουν αποτελέσματα.\n  [OK]\n  icon: infobutton\n", s);
            s = Do("tap OK", "tap ShowUserGuideButton");
            Assert.Contains("-- dialog: Οδηγός χρήσης --\n  TextViewUserGuideDialog (TextView) Σε κάθε οθόνη θα βρείτε οδηγίες πατώντας το εικονίδιο [infobutton]\n  [OK]\n  icon: ic_more_vert_black_24dp\n", s);

            // One played and one winning: 20 of the 80 numbers are drawn, so 20/80 gives 25%.
            s = Do("tap OK", "tap ShowProbability", "choose spinnerShowPropabilityNumberToPlay 1 αριθμός");
            Assert.Contains("-- dialog: Πιθανότητα επιτυχίας --", s);
            Assert.Contains("  [OK]\n  icon: ic_launcher\n", s);
            Assert.Contains("spinnerShowPropabilityNumberWinning (Spinner) 1 αριθμός\n  textViewShowPropabilityResult (TextView) 25%\n", s);

            // A phone without an email app: the no-email snackbar, nothing composed.
            Start(email: false);
            // Same data folder as the first start, so there is no guide to close before opening
            // the drawer.
            s = Do("drawer Nav_Info", "tap AskForAFeatureButton");
            Assert.Contains("snackbar: Δεν βρέθηκε εφαρμογή email στη συσκευή.\n", s);
            Assert.DoesNotContain("email:", s);
        }

        [Fact]
        public void ProbabilityIsThatOfMatchingTheWinningOfThePlayedNumbersIn20Of80()
        {
            Start();
            string s = Do("tap OK", "consent personalized", "drawer Nav_Info", "tap ShowProbability");
            // Takes the last result line, because Do's text holds every screen its actions
            // produced.
            string Result(string shown) => shown.Split('\n').Last(l => l.Contains("textViewShowPropabilityResult")).Trim();
            // Six played, six won is preselected.
            Assert.Equal("textViewShowPropabilityResult (TextView) 0.0128985%", Result(s));
            // Choosing the numbers played offers 1 up to them as winning and selects them all.
            Assert.Equal("textViewShowPropabilityResult (TextView) 6.0126582%", Result(Do("choose spinnerShowPropabilityNumberToPlay 2 αριθμοί")));
            // With two played, only 1 and 2 are offered, so the device refuses 3.
            Assert.StartsWith("! no item 3 αριθμοί", Do("choose spinnerShowPropabilityNumberWinning 3 αριθμοί"));
            // Exactly one of the two matches: 20 × 60 / 3160 = 1200/3160 gives 37.9746835%.
            Assert.Equal("textViewShowPropabilityResult (TextView) 37.9746835%", Result(Do("choose spinnerShowPropabilityNumberWinning 1 αριθμός")));
            Assert.Equal("textViewShowPropabilityResult (TextView) 5.1427688%", Result(Do("choose spinnerShowPropabilityNumberToPlay 10 αριθμοί", "choose spinnerShowPropabilityNumberWinning 5 αριθμοί")));
            // Twelve of twelve, C(20,12)/C(80,12), is about 2e-9, which shows as 0.0000002% at
            // seven decimals.
            Assert.Equal("textViewShowPropabilityResult (TextView) 0.0000002%", Result(Do("choose spinnerShowPropabilityNumberToPlay 12 αριθμοί")));
        }

        [Fact]
        public void FirstStartShowsTheGuideAndTheConsentFormWhoseChoiceIsReportedLaterStartsNoGuide()
        {
            // The app writes its log lines to standard error; the capturing writer is synchronized
            // in case they come from another thread, and the old writer is restored in finally.
            var log = new StringWriter();
            var stderr = Console.Error;
            Console.SetError(TextWriter.Synchronized(log));
            try
            {
                string s = Start();
                Assert.Contains(Guide + "\n  messageTextView (TextView) Ανοίξτε το μενού για όλες τις λειτουργίες και ξεκλειδώστε τις επί πληρωμή από τις Ρυθμίσεις με το [baseline_add_24]\n  [OK]\n  icon: img_launch_foreground\n", s);
                Assert.Contains("-- consent form --", s);
                Assert.Contains("consent: consent form shown\n", s);
                Assert.Contains("consent: consent form closed: non-personalized ads\n", Do("tap OK", "consent nonpersonalized"));
                Assert.Contains("I/MainActivity: Closed. Status: NonPersonalized, user prefers ad free False", log.ToString());

                // Same folder: the guide is not shown again, but the consent form is, and the
                // stored consent status is logged.
                s = Start();
                Assert.DoesNotContain("-- dialog:", s);
                Assert.Contains("consent: consent form shown\n", s);
                Assert.Contains("I/MainActivity: Status = NonPersonalized", log.ToString());
            }
            finally { Console.SetError(stderr); }
        }

        [Fact]
        public void ReviewPromptComesAfterTheCountedStartsLaterDoublesTheWaitNoThanksFromCount29AndAnswersStopIt()
        {
            // Sibling folders of Data that hold snapshots of its preferences.
            string byLabel = Data + "-label", byRate = Data + "-rate";
            // Overwrites any earlier copy; a later boot from the folder continues from the counts
            // saved at that moment.
            string CopyTo(string folder) { Directory.CreateDirectory(folder); File.Copy(Path.Combine(Data, "preferences.json"), Path.Combine(folder, "preferences.json"), true); return folder; }
            try
            {
                // The 13th start prompts; "later" makes it the 25th, then the 49th, which offers "no thanks".
                for (int start = 1; start <= 49; start++)
                {
                    string s = Start();
                    // Prompts come at starts 13, 25 and 49: after the first "later" the wait is 12
                    // starts, after the second it is 24.
                    bool prompt = start == 13 || start == 25 || start == 49;
                    Assert.True(prompt == s.Contains(Prompt), "start " + start);
                    if (prompt) Assert.Contains(start == 49 ? "  [Όχι, ευχαριστώ] [Αργότερα] [Αξιολόγηση]\n" : "  [Αργότερα] [Αξιολόγηση]\n", s);
                    // Snapshot taken after the 11th start, so booting from it is the 12th start.
                    if (start == 11) CopyTo(byLabel);
                    if (start == 13 || start == 25) Do("tap Αργότερα");
                }
                // Snapshot taken with the 49th prompt still unanswered, so booting from it prompts
                // again.
                CopyTo(byRate);
                Do("tap Όχι, ευχαριστώ");
                Assert.DoesNotContain(Prompt, Start());

                // "Rate" asks for the review and stops the prompt.
                Assert.Contains(Prompt, Start(byRate));
                Assert.Contains("review: in-app review requested\n", Do("tap Αξιολόγηση"));
                Assert.DoesNotContain(Prompt, Start(byRate));

                // Tapping the version label on the 12th start stops the 13th start's prompt.
                Start(byLabel);
                Assert.Contains("review: in-app review requested\n", Do("drawer Nav_Info", "tap textViewVersion"));
                Assert.DoesNotContain(Prompt, Start(byLabel));
            }
            finally
            {
                // The phone is disposed first because it may still be running on one of these
                // folders.
                p?.Dispose();
                p = null;
                foreach (var folder in new[] { byLabel, byRate }) if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void DrawerRateOpensTheStorePageAndShareSharesTheStoreLink()
        {
            Start();
            Do("tap OK", "consent personalized");
            Assert.Contains("intent: android.intent.action.VIEW market://details?id=gr.KinoStats\n", Do("drawer Nav_Rate"));
            Assert.Contains("share: Κοινοποίηση | https://play.google.com/store/apps/details?id=gr.KinoStats\n", Do("drawer Nav_Share"));
        }

        [Fact]
        public void InterstitialShowsOnlyWhenTheStoredCountTheRunCountAndTheDelayGatesPass()
        {
            string s = Start();
            // Both ads load at the first start, before consent is answered.
            Assert.Contains("ad: interstitial loaded\n", s);
            Assert.Contains("ad: banner loaded\n", s);
            Assert.Contains("  adView (AdView)\n", s);
            // Each resume of a page counts a feature use: 4 stored is below the 5 the code needs.
            s = Do("tap OK", "consent personalized", "drawer Nav_OddEvenResults") + Resumes(3);
            Assert.DoesNotContain("interstitial shown", s);

            // The stored count survives the restart (5), but this run has counted only one use.
            Start();
            Assert.DoesNotContain("interstitial shown", Do("drawer Nav_OddEvenResults"));
            // A second use in this run lets the interstitial through.
            Assert.Contains("ad: interstitial shown\n", Resumes(1));
            // The stored count starts over and reaches 5 again, but 30 minutes have not passed.
            Assert.DoesNotContain("interstitial shown", Resumes(5));

            // The application object is reached through the static context so the delay rule can
            // be checked directly.
            var app = (MainApplication)Android.App.Application.Context;
            var shown = new DateTime(2024, 3, 5, 10, 0, 0);
            app.LastDateTimeAdDisplayed = shown;
            Assert.False(app.MinimumDelayInMinutesBetweenAdsPassed(shown.AddMinutes(29)));
            // Exactly 30 minutes is still too soon: the delay has to be exceeded.
            Assert.False(app.MinimumDelayInMinutesBetweenAdsPassed(shown.AddMinutes(30)));
            Assert.True(app.MinimumDelayInMinutesBetweenAdsPassed(shown.AddMinutes(30).AddSeconds(1)));
        }

        [Fact]
        public void AdRemovalRecordedHidesTheBannerAndNoInterstitialIsShown()
        {
            Start();
            Do("tap OK", "consent personalized");
            StoreStandIn.AddPurchase("purchase_ad_removal", PurchaseState.Purchased);
            string s = Do("drawer Nav_Settings", "tap buttonRestorePurchases");
            Assert.Contains("snackbar: Οι αγορές σας επανήλθαν.", s);
            // Only the screens after the last title are checked, since earlier screens in s still
            // show the banner.
            Assert.DoesNotContain("adView", s.Substring(s.LastIndexOf("== KinoStats")));

            s = Start();
            // After the restart the banner is not even loaded, and five resumes bring no
            // interstitial.
            Assert.DoesNotContain("banner loaded", s);
            Assert.DoesNotContain("adView", s);
            Assert.DoesNotContain("interstitial shown", Do("drawer Nav_OddEvenResults") + Resumes(5));
        }
    }
}
