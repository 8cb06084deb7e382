/*
 * Checks, without booting the phone, the static helpers that turn picker times into five-minute
 * draw slots, filter draws by a time window in Greek time, list and format date ranges, and parse
 * number and money lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using KinoStats.Helpers;
using KinoStats.Helpers.RestGR;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KinoStats.Tests
{
    // The date and conversion rules that the searches rest on.
    public class HelperRulesTests
    {
        /// <summary>
        /// Draw times are Unix milliseconds, checked against Greek wall-clock time, whose offset
        /// changes with summer time.
        /// </summary>
        static readonly TimeZoneInfo Athens = TimeZoneInfo.FindSystemTimeZoneById("Europe/Athens");

        /// <summary>
        /// Pairs the Greek wall-clock time with Athens's offset at that moment: 2024-07-01 08:00 is
        /// UTC+3, so it becomes 05:00 UTC.
        /// </summary>
        static long Epoch(DateTime greekTime) => new DateTimeOffset(greekTime, Athens.GetUtcOffset(greekTime)).ToUnixTimeMilliseconds();

        [Fact]
        public void DrawSlotsAndPickerTimesConvertBothWays()
        {
            // 09:17 falls back to the 09:15 draw, slot 15; 23:55 is the last slot, 191.
            Assert.Equal(15, ConversionFunctions.ConvertTimePickerSelectionToDrawNumber(9, "17"));
            // Slot n is 08:00 plus 5n minutes: slot 15 is 75 minutes after 08:00, and slot 191
            // reaches 23:55.
            Assert.Equal(new TimeSpan(9, 15, 0), ConversionFunctions.ConvertDrawNumberToTimeSpan(15));
            Assert.Equal(191, ConversionFunctions.ConvertTimeSpanToDrawNumber(new TimeSpan(23, 55, 0)));
            Assert.Equal("23:55", DateFunctions.ConvertDrawNumberToTime(191));
            Assert.Equal("09:05", ConversionFunctions.ConvertTimePickerSelectionToStringTime(9, "05"));
            // Passed by reference, so the two locals end up in ascending order.
            int from = 40, to = 3;
            ConversionFunctions.SwapTimePositionsIfFromLargerThanTo(ref from, ref to);
            Assert.Equal((3, 40), (from, to));
        }

        [Fact]
        public void TimeWindowKeepsOnlyTheDrawsInsideItInGreekTime()
        {
            var day = new DateTime(2024, 7, 1, 8, 0, 0);
            // 192 draws five minutes apart, from 08:00 to 23:55, one for each slot from 0 to 191.
            var root = new RootObject { content = Enumerable.Range(0, 192).Select(i => new Content { drawTime = Epoch(day.AddMinutes(5 * i)) }).ToList() };
            ConversionFunctions.RemoveUnselectedDraws(new TimeSpan(10, 0, 0), new TimeSpan(10, 10, 0), root);
            // Both ends of the window are kept, so 10:00 to 10:10 keeps three draws.
            Assert.Equal(new[] { "10:00", "10:05", "10:10" }, root.content.Select(c => DisplayFunctions.ConvertUnixTimeToStringTime(c.drawTime)));
        }

        [Fact]
        public void DateRangesIncludeBothEndsInEitherOrder()
        {
            var a = new DateTime(2024, 2, 27);
            var b = new DateTime(2024, 3, 1);
            // The end is passed first here, yet the list still runs upward and includes the leap
            // day.
            Assert.Equal(new List<string> { "2024-02-27", "2024-02-28", "2024-02-29", "2024-03-01" }, DateFunctions.GetSelectedDates(b, a));
            // A start picked with a later time of day than the end still reaches the end's day.
            Assert.Equal(new List<string> { "2024-02-29", "2024-03-01" }, DateFunctions.GetSelectedDates(new DateTime(2024, 2, 29, 14, 0, 0), b));
            Assert.True(DateFunctions.IsDateRange(a, b));
            // Two times on the same day are not a range, even five hours apart.
            Assert.False(DateFunctions.IsDateRange(a, a.AddHours(5)));
            Assert.Equal("27-02-2024 έως 01-03-2024", DateFunctions.ConvertDateRangeToGreekString(b, a, " έως "));
            // Equal ends give a single date with no separator.
            Assert.Equal("27-02-2024", DateFunctions.ConvertDateRangeToGreekString(a, a, " έως "));
            Assert.Equal("05-03-2024", DateFunctions.ConvertStringDateToGreekString("2024-03-05"));
            // Only the yyyy-MM-dd shape is parsed.
            Assert.Throws<FormatException>(() => DateFunctions.ConvertStringDateToGreekString("5/3/2024"));
        }

        [Fact]
        public void NumberListsDropOrReplaceWhatIsNotANumber()
        {
            Assert.Equal(new List<int> { 3, 7 }, ConversionFunctions.ConvertStringListToIntList("3,x,7"));
            // Null gives an empty list rather than an exception.
            Assert.Empty(ConversionFunctions.ConvertStringListToIntList(null));
            // The int list drops what does not parse, but the double list puts 1 in its place.
            Assert.Equal(new List<double> { 2, 1 }, ConversionFunctions.ConvertListStringNumberToListDouble(new List<string> { "2", "abc" }));
            // On a Greek phone the comma is the decimal point; a period one falls back to 1.
            var culture = CultureInfo.CurrentCulture;
            // The culture is put back in finally, so a failed assert still leaves later code on
            // this thread with the culture it had.
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("el-GR");
                Assert.Equal(new List<double> { 2.5, 1 }, ConversionFunctions.ConvertListStringNumberToListDouble(new List<string> { "2,5", "1.5" }));
            }
            finally { CultureInfo.CurrentCulture = culture; }
            // A single amount for three draws is padded with "1" for the other two.
            Assert.Equal(new List<string> { "5", "1", "1" }, ConversionFunctions.CreateMoneyPerDrawList(new List<string> { "5" }, 3));
            // Amounts beyond the draw count are dropped.
            Assert.Equal(new List<string> { "5" }, ConversionFunctions.CreateMoneyPerDrawList(new List<string> { "5", "6" }, 1));
        }
    }
}
