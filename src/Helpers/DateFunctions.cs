/*
 * Formats dates and draw times as strings and converts between epoch milliseconds, DateTime and
 * local time of day. The range formatters first put their two dates in order with SwapValues, then
 * use IsDateRange to choose between a one-day text and a two-day text. The caller supplies the
 * connecting words, so the same methods can build the text in any language. Draw times follow the
 * rule that draw 0 is 08:00 and each later draw is five minutes on. The epoch conversions supply
 * the local time of day used to filter draw results by time.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace KinoStats.Helpers
{
    public static class DateFunctions
    {
        /// <summary>
        /// Compares calendar days only, so two times on the same day are never treated as a range,
        /// whatever their hours.
        /// </summary>
        public static bool IsDateRange(DateTime dateFrom, DateTime DateTo)
        {
            if (dateFrom.Date != DateTo.Date)
            {
                return true;
            }
            return false;
        }
        public static List<string> GetDates()
        {
            List<string> dateList = new List<string>();
            // Lists 365 days as yyyy-MM-dd strings, newest first: entry 0 is today and entry 364
            // is 364 days back.
            for (int i = 0; i < 365; i++)
            {
                dateList.Add(DateTime.Now.AddDays(-i).ToString("yyyy-MM-dd"));
            }
            return dateList;
        }
        /// <summary>
        /// Both ends are included and the order of the arguments does not matter; the days are
        /// counted from the start of dateFrom's day, so its time of day cuts off no date.
        /// </summary>
        public static List<string> GetSelectedDates(DateTime dateFrom, DateTime dateTo)
        {
            List<string> selectedDates = new List<string>();
            if (dateFrom > dateTo)
            {
                SwapValues(ref dateFrom, ref dateTo);
            }
            // Starts at midnight of dateFrom but compares against the full dateTo, so a dateTo at
            // any time of its day still adds that day: 15:00 on day one to 00:00 on day three
            // yields three strings.
            for(DateTime date = dateFrom.Date; date <= dateTo; date = date.AddDays(1))
            {
                selectedDates.Add(date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            }
            return selectedDates;
        }
        public static string ConvertDateToString(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Draw 12 gives 08:00 plus 60 minutes, which is "09:00".
        /// </summary>
        public static string ConvertDrawNumberToTime(int drawNumber)
        {
            DateTime firstDrawTime = GetFirstDrawTime();
            firstDrawTime = firstDrawTime.AddMinutes(5 * drawNumber);
            return firstDrawTime.ToString("HH:mm", new CultureInfo("el-GR"));
        }
        /// <summary>
        /// ParseExact with only a time of day fills in today's date, so the result is 08:00 today.
        /// </summary>
        public static DateTime GetFirstDrawTime()
        {
            return DateTime.ParseExact("08:00", "HH:mm", new CultureInfo("el-GR"), DateTimeStyles.None);
        }
        /// <summary>
        /// dateFromTo is the separator text placed between the two dates; when both fall on the
        /// same day, only the first date is returned.
        /// </summary>
        public static string ConvertDateRangeToGreekString(DateTime dateFrom, DateTime dateTo, string dateFromTo)
        {
            if (dateFrom > dateTo)
            {
                SwapValues(ref dateFrom, ref dateTo);
            }
            if (IsDateRange(dateFrom, dateTo))
            {
                return dateFrom.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture) + dateFromTo + dateTo.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
            }
            return dateFrom.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Here each end keeps its own time: the start date is followed by the time of drawFrom and
        /// the end date by the time of drawTo. On a single day the text falls back to the date,
        /// withDrawFrom, the start time, andDrawTo and the end time.
        /// </summary>
        public static string ConvertDateRangeWithVariableTimeRangeToGreekString(DateTime dateFrom, DateTime dateTo, int drawFrom, int drawTo, string withDrawFrom, string andDrawTo, string dateFromTo)
        {
            if (dateFrom > dateTo)
            {
                SwapValues(ref dateFrom, ref dateTo);
            }
            if (IsDateRange(dateFrom, dateTo))
            {
                return dateFrom.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture) + ", " + DisplayFunctions.ConvertDrawNumberToTime(drawFrom) + dateFromTo + dateTo.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture) + ", " + DisplayFunctions.ConvertDrawNumberToTime(drawTo);
            }
            return dateFrom.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture) + withDrawFrom + DisplayFunctions.ConvertDrawNumberToTime(drawFrom) + andDrawTo + DisplayFunctions.ConvertDrawNumberToTime(drawTo);
        }
        /// <summary>
        /// Unlike the variable version, both days share one time window, written once after the
        /// date span. The times come from DisplayFunctions.ConvertDrawNumberToTime, not from this
        /// class's method of the same name.
        /// </summary>
        public static string ConvertDateRangeWithTimeRangeToGreekString(DateTime dateFrom, DateTime dateTo, int drawFrom, int drawTo, string withDrawFrom, string andDrawTo, string dateFromTo)
        {
            if (dateFrom > dateTo)
            {
                SwapValues(ref dateFrom, ref dateTo);
            }
            if (IsDateRange(dateFrom, dateTo))
            {
                return dateFrom.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture) + dateFromTo + dateTo.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture) + withDrawFrom + DisplayFunctions.ConvertDrawNumberToTime(drawFrom) + andDrawTo + DisplayFunctions.ConvertDrawNumberToTime(drawTo);
            }
            return dateFrom.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture) + withDrawFrom + DisplayFunctions.ConvertDrawNumberToTime(drawFrom) + andDrawTo + DisplayFunctions.ConvertDrawNumberToTime(drawTo);
        }
        public static string ConvertDateToGreekString(DateTime date)
        {
            return date.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// The input must be exactly yyyy-MM-dd, or ParseExact throws a FormatException.
        /// </summary>
        public static string ConvertStringDateToGreekString(string date)
        {
            return DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture).ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
        }
        public static void SwapValues(ref DateTime date1, ref DateTime date2)
        {
            DateTime temp = date1;
            date1 = date2;
            date2 = temp;
        }
        public static DateTime ConvertUnixTimeToDateTime(long epochMilliseconds)
        {
            // FromUnixTimeMilliseconds yields a value with a zero UTC offset, and .DateTime drops
            // that offset. What remains has an unspecified kind but still holds the UTC clock
            // time.
            return System.DateTimeOffset.FromUnixTimeMilliseconds(epochMilliseconds).DateTime;
        }
        public static TimeSpan ConvertDateTimeToTimeSpan(DateTime date)
        {
            // ToLocalTime treats an unspecified kind as UTC, which is why the epoch path comes out
            // in local time. Seconds and the date are dropped, so 15:42:59 local time gives 15:42.
            return TimeSpan.FromHours(date.ToLocalTime().Hour) + TimeSpan.FromMinutes(date.ToLocalTime().Minute);
        }
        /// <summary>
        /// Anchors the span on today's UTC date so that today's offset, including daylight saving,
        /// applies. TimeOfDay wraps past midnight, so 23:00 UTC at UTC+2 gives 01:00.
        /// </summary>
        public static TimeSpan UTCTimeSpanToLocal(TimeSpan tsUtc)
        {
            DateTime DayUtc = DateTime.UtcNow.Date;
            DateTime dtUtc = DayUtc.Add(tsUtc);
            DateTime dtLocal = dtUtc.ToLocalTime();
            return dtLocal.TimeOfDay;
        }
        public static TimeSpan ConvertUnixTimeToTimeSpan(long epochMilliseconds)
        {
            return ConvertDateTimeToTimeSpan(ConvertUnixTimeToDateTime(epochMilliseconds));
        }
        /// <summary>
        /// The result is negative when currentDateTime is earlier; the kinds of the two values are
        /// not reconciled before subtracting.
        /// </summary>
        public static double CalculateTimeDifferenceInMinutes(DateTime previousDateTime, DateTime currentDateTime)
        {
            return (currentDateTime - previousDateTime).TotalMinutes;
        }
    }
}
