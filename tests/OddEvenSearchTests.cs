/*
 * Drives the app through a Phone with text commands ("tap", "drawer", "date", "toggle") and checks
 * the screen dump against rows the test rebuilds from DrawsServer's draws of the same day. Go and
 * Search share the navigation state: started records whether the user guide's OK was tapped, and
 * current records which page is open. Restart boots a new phone on the same Data folder, so the
 * saved history and draw cache must survive it. The two Page records bundle each page's widget ids
 * and texts, which lets one theory run on both pages. Expected request paths come from Path and
 * are compared with P.Server.Requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Device;
using DrawsService;
using Xunit;

namespace KinoStats.Tests
{
    // The odd/even results and delays of a past day, checked against the draws service's draws, and
    // the download, cache, history, cancel and error rules these two searches rest on.
    public class OddEvenSearchTests : PhoneTest
    {
        /// <summary>
        /// Nav is the drawer item, Date, Show and Clear are buttons, List is the history list,
        /// OnlyNew is the keep-only-the-new-result switch, Progress is the progress dialog's title
        /// and Head is the heading that starts each history row.
        /// </summary>
        public record Page(string Nav, string Date, string Show, string Clear, string List, string OnlyNew, string Progress, string Head);
        static readonly Page Results = new("Nav_OddEvenResults", "dateFromButton", "showDrawsButton", "clearHistoryButton", "HistoryListView", "clearSwitch", "Αναζήτηση κληρώσεων", "Αποτελέσματα: ");
        static readonly Page Delays = new("Nav_OddEvenDelays", "fromdateButtonODD", "showDelaysButtonODD", "clearHistoryButtonODD", "listViewODD", "deleteHistorySwitchODD", "Λήψη κληρώσεων", "Καθυστερήσεις για: ");
        /// <summary>
        /// Attribute arguments must be constants, so the theory receives one of these keys and
        /// looks the record up here.
        /// </summary>
        static readonly Dictionary<string, Page> Pages = new() { ["results"] = Results, ["delays"] = Delays };
        static readonly DateTime Day = new DateTime(2024, 3, 5);
        /// <summary>
        /// Row is the line break plus nine-space indent that continues a list row in the screen
        /// dump. Asc and Desc are the two queries of a day's download: up to 180 draws in ascending
        /// order, then the 12 latest in descending order.
        /// </summary>
        const string Row = "\n         ", Asc = "?limit=180&page=0&sort=asc", Desc = "?limit=12&page=0&sort=desc";

        Phone rebooted;
        Page current;
        bool started;
        /// <summary>
        /// Every helper goes through P, so after a Restart it reaches the new phone instead of the
        /// disposed one.
        /// </summary>
        Phone P => rebooted ?? Phone;

        /// <summary>
        /// Disposes the phone made by Restart, if any, before the base class cleans up.
        /// </summary>
        public override void Dispose()
        {
            rebooted?.Dispose();
            base.Dispose();
        }

        // The app starts again on the same phone: the data folder is kept.
        void Restart()
        {
            P.Dispose();
            rebooted = Phone.Boot(Data);
            // After the reset, the next Go taps the guide's OK again and opens its page from the
            // drawer instead of reading the screen.
            started = false;
            current = null;
        }

        // Opens the page (past the user guide on a start) and picks the day, if one is given.
        string Go(Page page, DateTime? day = null)
        {
            if (!started) P.Do("tap OK");
            started = true;
            // If the page is already open, the screen is only read and the drawer is not used
            // again.
            string screen = page == current ? P.Screen() : P.Do("drawer " + page.Nav);
            current = page;
            if (day == null) return screen;
            P.Do("tap " + page.Date);
            // The date command answers the picker that the tap opened, and its screen is what the
            // caller receives.
            return P.Do("date " + day.Value.ToString("yyyy-MM-dd"));
        }

        // Runs the search and closes its result dialog; gives the screen with the dialog.
        string Search(Page page)
        {
            string screen = P.Do("tap " + page.Show);
            // Only a finished search shows this dialog, because offline, failed or cancelled
            // searches leave none. For that reason OK is tapped only when the dialog is there. The
            // screen returned was captured before OK, so it still holds the dialog.
            if (screen.Contains("-- dialog: Αποτελέσματα")) P.Do("tap OK");
            return screen;
        }

        /// <summary>
        /// For Day with Asc this gives BasePath +
        /// "2024-03-05/2024-03-05?limit=180&amp;page=0&amp;sort=asc".
        /// </summary>
        static string Path(DateTime day, string query) => DrawsServer.BasePath + $"{day:yyyy-MM-dd}/{day:yyyy-MM-dd}" + query;

        static List<Draw> DrawsOf(DateTime day) => DrawsServer.DrawsOf(day, day.AddDays(1));

        // More than 10 odd numbers: odd; exactly 10: tie; fewer: even.
        static string Class(Draw d)
        {
            // Worked case: 11 odd numbers give Μονά, 10 give Ισοπαλία and 9 give Ζυγά.
            int odd = d.Numbers.Count(n => n % 2 == 1);
            return odd > 10 ? "Μονά" : odd == 10 ? "Ισοπαλία" : "Ζυγά";
        }

        /// <summary>
        /// Builds history row 0 as it appears in the list dump: the heading with the day as
        /// dd-MM-yyyy, then one Row-indented line per draw, ending in "\n". The escaped colon in
        /// HH\:mm is printed as it stands instead of being replaced by the culture's time
        /// separator.
        /// </summary>
        static string ResultsRow(DateTime day, IEnumerable<Draw> draws) => "0. Αποτελέσματα: " + $"{day:dd-MM-yyyy}"
            + string.Concat(draws.Select(d => $"{Row}{d.Time:HH\\:mm}: Αποτέλεσμα: {Class(d)}, Μπόνους: {d.Bonus}, Νικήτρια στήλη: {d.WinningColumn}")) + "\n";

        // Per class: how many draws passed since it last came (from the day's start), with the times.
        static IEnumerable<string> DelayLines(List<Draw> draws, string cls, string heading)
        {
            // A sorted key makes the delay lines come out from the shortest wait to the longest.
            var times = new SortedDictionary<int, List<string>>();
            int wait = 0;
            foreach (var d in draws)
            {
                // Trace for the class O over the draws O,E,E,O,O: the first O is added with wait
                // 0, the two E draws raise wait to 2, the next O goes under key 2 and resets wait,
                // and the last O joins key 0. The result is {0: two times, 2: one time}. Draws
                // after the last hit are never listed.
                if (Class(d) != cls) { wait++; continue; }
                if (!times.ContainsKey(wait)) times[wait] = new List<string>();
                times[wait].Add($"({d.Time:HH\\:mm})");
                wait = 0;
            }
            // The count in the heading is the total number of hits, summed over every delay
            // bucket, which is 3 in the trace above.
            yield return $"{heading} ({times.Values.Sum(t => t.Count)}):";
            // Only a delay of exactly 1 takes the singular κλήρωσης, so 0 and 2 or more use
            // κληρώσεων. The times word follows the same rule.
            foreach (var (w, t) in times)
                yield return $"Καθυστέρηση {w} {(w == 1 ? "κλήρωσης" : "κληρώσεων")}, {t.Count} {(t.Count == 1 ? "φορά" : "φορές")}: {string.Join(",", t)}";
        }

        [Fact]
        public void OddEvenResultsOfAPastDayClassifyEachDrawWithItsBonusAndColumn()
        {
            Go(Results, Day);
            string screen = Search(Results);
            string row = ResultsRow(Day, DrawsOf(Day));
            // In the list dump the row starts on the next line after the ListView header and is
            // indented six spaces.
            Assert.Contains("HistoryListView (ListView) 1 rows\n      " + row, screen);
            Assert.Contains("-- dialog: Αποτελέσματα", screen);
            // The dialog shows the same text without the "0. " prefix (Substring(3)), and its
            // continuation lines are indented four spaces instead of Row.
            Assert.Contains("\n  message1 (TextView) " + row.Substring(3).Replace(Row, "\n    ") + "  [OK]", screen);
            // A complete day takes exactly two requests, the ascending one first.
            Assert.Equal(new[] { Path(Day, Asc), Path(Day, Desc) }, P.Server.Requests);
        }

        [Fact]
        public void OddEvenDelaysOfAPastDayCountTheDrawsBeforeEachCheckedClass()
        {
            Go(Delays, Day);
            P.Do("toggle evenCheckBox");
            P.Do("toggle drawCheckBox");
            // At least one class stays checked.
            string screen = P.Do("toggle oddCheckBox");
            Assert.Contains("oddCheckBox (CheckBox) Μονά [on]", screen);
            Assert.Contains("snackbar: Επιλέξτε τουλάχιστον ένα από μονά, ζυγά ή ισοπαλία.", screen);
            // Ties are checked again, so the search below covers odd and tie but not even.
            P.Do("toggle drawCheckBox");

            screen = Search(Delays);
            var draws = DrawsOf(Day);
            // The odd lines come first and the tie lines follow under the plural heading
            // Ισοπαλίες. These are joined by Row into a single history row.
            string text = "Καθυστερήσεις για: 05-03-2024" + Row + string.Join(Row, DelayLines(draws, "Μονά", "Μονά").Concat(DelayLines(draws, "Ισοπαλία", "Ισοπαλίες"))) + "\n";
            Assert.Contains("listViewODD (ListView) 1 rows\n      0. " + text, screen);
            Assert.Contains("-- dialog: Αποτελέσματα", screen);
            Assert.Contains("\n  message1 (TextView) " + text.Replace(Row, "\n    ") + "  [OK]", screen);
            Assert.DoesNotContain("Ζυγά (", screen);
            Assert.Equal(new[] { Path(Day, Asc), Path(Day, Desc) }, P.Server.Requests);
        }

        [Fact]
        public void DownloadMergesTheTwoRequestsByTimeAndCachesOnlyACompleteDay()
        {
            // Kept so the server's real clock can be restored halfway through.
            var realNow = P.Server.Now;
            // The day is still being drawn (187 draws): the 12 latest fill in after the first 180, none twice.
            P.Server.Now = () => Day.AddHours(23).AddMinutes(30);
            Go(Results, Day);
            // The expected row uses only the draws made up to the moved clock.
            Assert.Contains(ResultsRow(Day, DrawsServer.DrawsOf(Day, P.Server.Now())), Search(Results));
            Search(Results);
            // The incomplete day was not cached, so the second search downloaded it again: 2 + 2 =
            // 4 requests.
            Assert.Equal(4, P.Server.RequestCount);

            // Once complete, the day is fetched once more and then served from the cache, to either page.
            P.Server.Now = realNow;
            Assert.Contains(ResultsRow(Day, DrawsOf(Day)), Search(Results));
            Search(Results);
            Go(Delays, Day);
            Assert.Contains("listViewODD (ListView) 1 rows\n      0. Καθυστερήσεις για: 05-03-2024", Search(Delays));
            // 4 + 2 = 6. Only the first search after the day completed downloaded, and the second
            // results search and the delays page both used the cache.
            Assert.Equal(6, P.Server.RequestCount);

            // Before 2021-02-18 a day has 180 draws: one request, then the cache.
            var old = new DateTime(2020, 3, 5);
            Go(Results, old);
            Assert.Contains(ResultsRow(old, DrawsOf(old)), Search(Results));
            Search(Results);
            // Skip(6) drops the earlier requests. The older day needs only the ascending request,
            // and its second search adds none.
            Assert.Equal(new[] { Path(old, Asc) }, P.Server.Requests.Skip(6));
        }

        [Fact]
        public void TimeWindowKeepsTheDrawsBetweenTheTwoPickedTimesInEitherOrder()
        {
            var realNow = P.Server.Now;
            // At 10:00 no draw exists yet in the 12:00 to 12:30 window, so the row holds the
            // no-draws message.
            P.Server.Now = () => Day.AddHours(10);
            Go(Results, Day);
            P.Do("tap timeFromButton");
            P.Do("time 12:00");
            P.Do("tap timeToButton");
            string screen = P.Do("time 12:30");
            Assert.Contains("timeFromButton (Button) 12:00", screen);
            Assert.Contains("timeToButton (Button) 12:30", screen);
            Assert.Contains("0. Αποτελέσματα: 05-03-2024" + Row + "Δεν υπάρχουν κληρώσεις για την επιλογή σας.\n", Search(Results));

            P.Server.Now = realNow;
            P.Do("tap timeFromButton");
            P.Do("time 09:00");
            P.Do("tap timeToButton");
            P.Do("time 09:20");
            var draws = DrawsOf(Day);
            // Both ends are inclusive, so a draw at exactly 09:20 is expected.
            Assert.Contains(ResultsRow(Day, draws.Where(d => d.Time.Hour == 9 && d.Time.Minute <= 20)), Search(Results));
            P.Do("tap timeFromButton");
            P.Do("time 10:00");
            // The new from-time (10:00) is later than the to-time (09:20). The expected draws are
            // those between 09:20 and 10:00 inclusive, so the window is taken in either order.
            Assert.Contains(ResultsRow(Day, draws.Where(d => d.Time >= Day.AddHours(9).AddMinutes(20) && d.Time <= Day.AddHours(10))), Search(Results));
        }

        [Theory]
        [InlineData("results")]
        [InlineData("delays")]
        public void ResultGoesOnTopOfTheSavedHistoryWhichClearEmpties(string name)
        {
            var page = Pages[name];
            Go(page, Day);
            Search(page);
            // The second search is for the day before, so it must appear as row 0 above the first.
            Go(page, Day.AddDays(-1));
            Search(page);

            // Rebooting proves that the history is stored in Data and not only held in memory.
            Restart();
            string screen = Go(page);
            Assert.Contains(page.List + " (ListView) 2 rows\n      0. " + page.Head + "04-03-2024", screen);
            Assert.Contains("\n      1. " + page.Head + "05-03-2024", screen);

            screen = P.Do("tap " + page.Clear);
            Assert.Contains("-- dialog: Διαγραφή ιστορικού", screen);
            // Ακύρωση dismisses the prompt and leaves both rows.
            Assert.Contains(page.List + " (ListView) 2 rows", P.Do("tap Ακύρωση"));
            P.Do("tap " + page.Clear);
            Assert.Contains(page.List + " (ListView) 0 rows", P.Do("tap Εντάξει"));

            // With the switch on, only the new result is kept.
            Search(page);
            P.Do("toggle " + page.OnlyNew);
            Search(page);
            Restart();
            Assert.Contains(page.List + " (ListView) 1 rows", Go(page));
        }

        [Fact]
        public async Task ProgressShowsWhileASearchRunsAndItsCancelStopsIt()
        {
            // Each server reply waits a second, which keeps the progress dialog up long enough to
            // be seen and cancelled.
            P.Server.Delay = TimeSpan.FromSeconds(1);
            // The completed search at the end of the first pass caches Day, so the delays page
            // takes the day before in order to need a download again.
            foreach (var (page, day) in new[] { (Results, Day), (Delays, Day.AddDays(-1)) })
            {
                Go(page, day);
                // The search runs on another task so this thread can watch the screen and tap
                // Cancel while the search is under way.
                var search = Task.Run(() => Search(page));
                Assert.True(SpinWait.SpinUntil(() => P.Screen().Contains("-- dialog: " + page.Progress), 10000));
                string screen = P.Do("tap Ακύρωση");
                await search;
                // A cancelled search ends with no dialog and adds no history row.
                Assert.DoesNotContain("-- dialog:", screen);
                Assert.Contains(page.List + " (ListView) 0 rows", screen);
                // The next search runs.
                Assert.Contains(page.List + " (ListView) 1 rows", Search(page));
            }
        }

        [Fact]
        public void OfflineOrAServerDownEndsTheSearchWithASnackbarAndNoDialog()
        {
            // The server stays stopped for the whole test. Offline gives the no-connection
            // snackbar, and online against the stopped server gives the download-failed snackbar.
            P.Server.Stop();
            foreach (var page in new[] { Results, Delays })
            {
                Go(page, Day);
                P.Do("offline");
                string screen = Search(page);
                Assert.Contains("snackbar: Δεν υπάρχει σύνδεση στο Ίντερνετ. [OK]", screen);
                Assert.DoesNotContain("-- dialog:", screen);
                P.Do("online");
                screen = Search(page);
                Assert.Contains("snackbar: Δεν ήταν δυνατή η λήψη των κληρώσεων, δοκιμάστε ξανά. [OK]", screen);
                Assert.DoesNotContain("-- dialog:", screen);
                Assert.Contains(page.List + " (ListView) 0 rows", screen);
            }
        }
    }
}
