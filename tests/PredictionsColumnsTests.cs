/*
 * Checks the predictions page and the columns-per-numbers page against texts the test computes
 * from DrawsServer's draws of one fixed day, using Predictions and Columns. The two history facts
 * use their own phones booted on Data. HistoryStaysAfterRestartUntilCleared then boots two more
 * phones on the same Data to see that the saved history lasts until cleared. The theories use the
 * base Phone to drive the date-range purchase gate, which is opened through StoreStandIn, and to
 * cancel a search held open at the server's clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Device;
using DrawsService;
using Plugin.InAppBilling;
using Xunit;

namespace KinoStats.Tests
{
    // Predictions and columns per numbers: searches of a past day's draws, their history, the
    // date-range purchase gate and the progress dialog's Cancel.
    public class PredictionsColumnsTests : PhoneTest
    {
        /// <summary>
        /// This is the date part of the test day's request paths. Checks look for it inside each
        /// full request string.
        /// </summary>
        const string Day = "/2024-03-05/2024-03-05";
        static readonly List<Draw> Draws = DrawsServer.DrawsOf(new DateTime(2024, 3, 5), new DateTime(2024, 3, 6));

        /// <summary>
        /// Finds the widget's own line, whose trimmed text is its id followed by " (". First throws
        /// if the screen has no such line.
        /// </summary>
        static string Line(string screen, string id) => screen.Split('\n').First(l => l.TrimStart().StartsWith(id + " ("));

        /// <summary>
        /// Passes the guide, opens the drawer item and picks the test day with the given date
        /// button. Returns the screen after the pick.
        /// </summary>
        static string Open(Phone phone, string item, string dateFromButton)
        {
            phone.Do("tap OK");
            phone.Do("drawer " + item);
            phone.Do("tap " + dateFromButton);
            return phone.Do("date 2024-03-05");
        }

        // FragmentDrawsPredictions: numbers by count then number, picked alternately from the least
        // and the most drawn end while keeping those up to 40 and those above 40 balanced.
        static string Predictions(TimeSpan from, TimeSpan to, int howMany)
        {
            // Both ends of the window are inclusive.
            var inWindow = Draws.Where(d => d.Time.TimeOfDay >= from && d.Time.TimeOfDay <= to).SelectMany(d => d.Numbers).ToList();
            // Numbers never drawn in the window come first with count 0. Ties go to the smaller
            // number.
            var order = Enumerable.Range(1, 80).OrderBy(n => inWindow.Count(x => x == n)).ThenBy(n => n).ToList();
            // start and end walk inward over order, and fromStart and fromEnd count the picks
            // accepted from each end.
            int start = 0, end = 79, fromStart = 0, fromEnd = 0;
            var picks = new List<int>();
            do
            {
                // The least drawn end is used whenever both ends have given equally many picks.
                // The side therefore switches only after a pick is accepted, so a rejected
                // candidate is followed by the next one from the same end.
                bool atStart = fromStart == fromEnd;
                int candidate = atStart ? order[start++] : order[end--];
                int low = picks.Count(x => x <= 40), high = picks.Count - low;
                // Trace: order starts 3, 7 and ends 12, 55. First 3 is taken (0 low, 0 high),
                // making one low pick. Next comes 55 from the end: it is over 40 while low leads,
                // so it is taken. Back at the start, 7 is taken on a tie. A candidate that is
                // rejected is skipped for good, because its index has already moved.
                if (low == high || (low > high ? candidate > 40 : candidate <= 40))
                {
                    picks.Add(candidate);
                    if (atStart) fromStart++; else fromEnd++;
                }
            } while (picks.Count < howMany && start <= end);
            return string.Join(", ", picks);
        }

        // FragmentColumnsNumCount: draws where some last digit holds at least N numbers, listed with
        // the winning column and its numbers in drawing order.
        static string Columns(int atLeast)
        {
            // A draw qualifies if any last-digit group (n % 10) holds atLeast numbers or more. The
            // listed numbers share the winning column's last digit; for example, column 10 lists
            // 10, 20 and so on. Where keeps them in the draw's own order.
            var lines = Draws.Where(d => d.Numbers.GroupBy(n => n % 10).Any(g => g.Count() >= atLeast))
                .Select(d => $"Στήλη {d.WinningColumn}, {d.Time:HH:mm}: " + string.Join(", ", d.Numbers.Where(n => n % 10 == d.WinningColumn % 10)))
                .ToList();
            // When no draw qualifies, the text is this fixed message instead of an empty list.
            return lines.Count == 0 ? "Καμία κλήρωση δεν ταιριάζει στην επιλογή σας." : string.Join("\n", lines);
        }

        [Fact]
        public void PredictionsOfADayAndTimeWindowComeFromItsDrawsAndStayInTheHistory()
        {
            // This is the expected text for the page's defaults: the 08:00 to 23:55 window and 4
            // numbers.
            string window, allDay = "Επιλογή: 05-03-2024 από 08:00 έως 23:55\n    Πιθανοί αριθμοί: " + Predictions(new TimeSpan(8, 0, 0), new TimeSpan(23, 55, 0), 4);
            using (var phone = Phone.Boot(Data))
            {
                Open(phone, "Nav_DrawsPredictions", "dateFromButton");
                string screen = phone.Do("tap showPredictionsButton");
                Assert.Contains("-- dialog: Αποτελέσματα --", screen);
                Assert.Contains("message1 (TextView) " + allDay, screen);
                // Each request is cut from the date part on, so only the ranges and queries are
                // compared.
                Assert.Equal(new[] { Day + "?limit=180&page=0&sort=asc", Day + "?limit=12&page=0&sort=desc" }, phone.Server.Requests.Select(r => r.Substring(r.IndexOf("/2024"))));
                phone.Do("tap OK");

                // A window picked the wrong way round is swapped; the spinner sets how many numbers.
                phone.Do("tap timeFromButton");
                phone.Do("time 12:00");
                phone.Do("tap timeToButton");
                phone.Do("time 10:00");
                phone.Do("choose showPredictionsNumsSpinner 7");
                window = "Επιλογή: 05-03-2024 από 10:00 έως 12:00\n    Πιθανοί αριθμοί: " + Predictions(new TimeSpan(10, 0, 0), new TimeSpan(12, 0, 0), 7);
                screen = phone.Do("tap showPredictionsButton");
                Assert.Contains("message1 (TextView) " + window, screen);
                Assert.Equal(2, phone.Server.RequestCount); // the complete day came from the cache
                // Rows puts the later search first, matching the newest-first history.
                Assert.Contains("historyListView (ListView) 2 rows\n      0. " + Rows(window, allDay), screen);
            }
            // The phone above is disposed by now, so the helper's fresh boots read only what was
            // saved.
            HistoryStaysAfterRestartUntilCleared("Nav_DrawsPredictions", "historyListView", Rows(window, allDay), "clearHistoryButton", "Διαγραφή όλων");
        }

        [Fact]
        public void ColumnsPerNumbersListsTheDrawsWithCrowdedColumnsAndStayInTheHistory()
        {
            string six = "Αποτελέσματα για: 05-03-2024\nΚληρώσεις με τουλάχιστον 6 αριθμούς στην ίδια στήλη\n" + Columns(6);
            string eight = "Αποτελέσματα για: 05-03-2024\nΚληρώσεις με τουλάχιστον 8 αριθμούς στην ίδια στήλη\n" + Columns(8);
            // The two thresholds must give different texts, or the history check below could not
            // tell the two searches apart.
            Assert.NotEqual(Columns(6), Columns(8));
            using (var phone = Phone.Boot(Data))
            {
                // The spinner starts at 5 αριθμοί before the choice is changed.
                Assert.Contains("ShowColumnsPerNumbers (Spinner) 5 αριθμοί", Open(phone, "Nav_ColumnsResultsPerNumbers", "lotteryfrombutton"));
                phone.Do("choose ShowColumnsPerNumbers 6 αριθμοί");
                string screen = phone.Do("tap searchbutton");
                Assert.Contains("-- dialog: Αποτελέσματα --", screen);
                // In the dialog, each line after the first is indented four spaces.
                Assert.Contains("message1 (TextView) " + six.Replace("\n", "\n    "), screen);
                Assert.All(phone.Server.Requests, r => Assert.Contains(Day + "?", r));
                phone.Do("tap OK");
                phone.Do("choose ShowColumnsPerNumbers 8 αριθμοί");
                screen = phone.Do("tap searchbutton");
                Assert.Contains("message1 (TextView) " + eight.Replace("\n", "\n    "), screen);
                Assert.Contains("(ListView) 2 rows\n      0. " + Rows(eight, six), screen);
            }
            HistoryStaysAfterRestartUntilCleared("Nav_ColumnsResultsPerNumbers", "unlucky10minutes_result_listview", Rows(eight, six), "clearhistorybutton", "Διαγραφή ιστορικού");
        }

        /// <summary>
        /// Turns expected texts into the history dump. The first row gets no prefix because the
        /// caller writes "0. " itself, and later rows get "i. ". Dialog indents are removed, then
        /// each line break is given the nine-space row indent. Example: Rows("A\n    B", "C") gives
        /// "A\n         B\n      1. C".
        /// </summary>
        static string Rows(params string[] rows) =>
            string.Join("\n      ", rows.Select((r, i) => (i == 0 ? "" : i + ". ") + r.Replace("\n    ", "\n").Replace("\n", "\n         ")));

        // The history is saved: a new start shows it, newest first; clearing asks, and stays cleared.
        void HistoryStaysAfterRestartUntilCleared(string item, string list, string rows, string clearButton, string prompt)
        {
            using (var phone = Phone.Boot(Data))
            {
                phone.Do("tap OK");
                Assert.Contains(list + " (ListView) 2 rows\n      0. " + rows, phone.Do("drawer " + item));
                string screen = phone.Do("tap " + clearButton);
                Assert.Contains("-- dialog: " + prompt + " --", screen);
                // Όχι keeps both rows, and only Ναι empties the list.
                Assert.Contains(list + " (ListView) 2 rows", phone.Do("tap Όχι"));
                phone.Do("tap " + clearButton);
                Assert.Contains(list + " (ListView) 0 rows", phone.Do("tap Ναι"));
            }
            // A further boot checks that the cleared history was saved empty.
            using (var phone = Phone.Boot(Data))
            {
                phone.Do("tap OK");
                Assert.Contains(list + " (ListView) 0 rows", phone.Do("drawer " + item));
            }
        }

        [Theory]
        [InlineData("Nav_DrawsPredictions", "dateFromButton", "dateToButton", "showDateRangeUnlockImageButton", "dailySwitch", "showPredictionsButton")]
        [InlineData("Nav_ColumnsResultsPerNumbers", "lotteryfrombutton", "lotterytobutton", "ShowDateRangeUnlockImageButton", "dailySearchSwitch", "searchbutton")]
        public void TheDateRangeIsLockedUntilBoughtAndTheUnlockDialogLeadsToSettings(string item, string dateFrom, string dateTo, string unlock, string daily, string search)
        {
            // Unpaid: date-to is disabled and a search covers the date-from day only.
            string screen = Open(Phone, item, dateFrom);
            Assert.EndsWith("[disabled]", Line(screen, dateTo));
            Assert.EndsWith("[off]", Line(screen, daily));
            // A tap on a disabled widget returns a line starting with "! <id> is disabled" instead
            // of acting.
            Assert.StartsWith("! " + dateTo + " is disabled", Phone.Do("tap " + dateTo));
            Phone.Do("tap " + search);
            // Every request is for the date-from day only.
            Assert.All(Phone.Server.Requests, r => Assert.Contains(Day + "?", r));
            Phone.Do("tap OK");

            screen = Phone.Do("tap " + unlock);
            Assert.Contains("-- dialog: Ξεκλείδωμα εύρους ημερομηνιών --", screen);
            screen = Phone.Do("tap Ρυθμίσεις");
            Assert.Contains("== KinoStats - Ρυθμίσεις ==", screen);
            // Choosing Ρυθμίσεις closes the unlock dialog and opens the settings page.
            Assert.DoesNotContain("-- dialog:", screen);

            // Bought: date-to opens a range, unless the daily switch asks for one day.
            StoreStandIn.LetNextPaymentThrough();
            Phone.Do("tap buttonPurchaseDateRange");
            // The page is opened again from the drawer so it reads the new purchase state.
            screen = Phone.Do("drawer " + item);
            Assert.DoesNotContain("[disabled]", Line(screen, dateTo));
            Assert.DoesNotContain(unlock, screen);
            Phone.Do("tap " + dateTo);
            Phone.Do("date 2024-03-06");
            Phone.Do("tap " + search);
            // The to-day is included, and nothing after it is requested.
            Assert.Contains(Phone.Server.Requests, r => r.Contains("/2024-03-06/2024-03-06?"));
            Assert.DoesNotContain(Phone.Server.Requests, r => r.Contains("/2024-03-07/"));
            Phone.Do("tap OK");

            // With the daily switch on, date-to leaves the screen and the search covers only the
            // from-day.
            screen = Phone.Do("toggle " + daily);
            Assert.DoesNotContain(dateTo, screen);
            string result = Line(Phone.Do("tap " + search), "message1");
            Assert.Contains("05-03-2024", result);
            Assert.DoesNotContain("06-03-2024", result);
        }

        [Theory]
        [InlineData("Nav_DrawsPredictions", "dateFromButton", "showPredictionsButton", "Υπολογισμός προβλέψεων", "historyListView")]
        [InlineData("Nav_ColumnsResultsPerNumbers", "lotteryfrombutton", "searchbutton", "Φόρτωση δεδομένων", "unlucky10minutes_result_listview")]
        public async Task TheProgressDialogShowsWhileSearchingAndItsCancelStopsTheSearch(string item, string dateFrom, string search, string progress, string list)
        {
            Open(Phone, item, dateFrom);
            // This gate holds the server until the cancel has been seen.
            var release = new ManualResetEventSlim();
            var now = Phone.Server.Now;
            // Each time the server reads its clock, it waits on release for up to 30 seconds.
            Phone.Server.Now = () => { release.Wait(TimeSpan.FromSeconds(30)); return now(); };
            try
            {
                var searching = Task.Run(() => Phone.Do("tap " + search));
                // A request has arrived, so the search is under way and its dialog should be up.
                Assert.True(SpinWait.SpinUntil(() => Phone.Server.RequestCount > 0, 10000));
                string screen = Phone.Screen();
                Assert.Contains("-- dialog: " + progress + " --", screen);
                Assert.Contains("[Ακύρωση]", screen);

                // Cancel is tapped on another task as well, because the phone may not answer while
                // the search is held.
                var cancelling = Task.Run(() => Phone.Do("tap Ακύρωση"));
                // Release is set only after Cancel is gone, so the cancel has taken effect before
                // the server replies.
                Assert.True(SpinWait.SpinUntil(() => !Phone.Screen().Contains("[Ακύρωση]"), 10000));
                // Releasing the clock lets the held request finish, so both tasks can end.
                release.Set();
                await Task.WhenAll(searching, cancelling);
                screen = Phone.Do("wait");
                Assert.DoesNotContain("-- dialog:", screen);
                Assert.Contains(list + " (ListView) 0 rows", screen);
            }
            finally { release.Set(); }

            // The next search gets a fresh token and completes.
            Assert.Contains(list + " (ListView) 1 rows", Phone.Do("tap " + search));
        }
    }
}
