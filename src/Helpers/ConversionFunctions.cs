/*
 * Converts between the app's draw numbering, time-picker values, strings and lists, and trims draw
 * results to a time window. Draws are counted from 0 at 08:00 in steps of five minutes, so the
 * draw-number methods here undo one another within a day. For example, hour 10 and minute "35"
 * give (10-8)*12 + 35/5 = 31, and draw 31 maps back to 08:00 plus 155 minutes, which is 10:35. The
 * parsing helpers fall back to 0, 1 or an empty list instead of throwing on bad text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace KinoStats.Helpers
{
    public static class ConversionFunctions
    {
        /// <summary>
        /// Orders the two positions in place so that the first is never the larger one; equal
        /// values are left as they are.
        /// </summary>
        public static void SwapTimePositionsIfFromLargerThanTo(ref int timeFromPosition, ref int timeToPosition)
        {
            if (timeFromPosition > timeToPosition)
            {
                int temp = timeFromPosition;
                timeFromPosition = timeToPosition;
                timeToPosition = temp;
            }
        }
        /// <summary>
        /// Splits on commas only and passes each piece to Int32.TryParse, which accepts surrounding
        /// spaces. Pieces that fail are dropped rather than ending the loop, so "4, 7,x,,12" gives
        /// [4, 7, 12]. Null or empty input gives an empty list.
        /// </summary>
        public static List<int> ConvertStringListToIntList(string commaSaperatedNums)
        {
            if (String.IsNullOrEmpty(commaSaperatedNums))
            {
                return new List<int>();
            }
            string[] nums = commaSaperatedNums.Split(',');
            List<int> listInt = new List<int>();
            foreach (string num in nums)
            {
                int temp;
                if (Int32.TryParse(num, out temp))
                {
                    listInt.Add(temp);
                }
            }
            return listInt;
        }
        /// <summary>
        /// Draw index is zero-based, so drawIndex = 0 at 08:00 becomes "1 (08:00)".
        /// </summary>
        public static string ConvertDrawToDrawNumberWithTime(DateTime drawTime, int drawIndex)
        {
            return (drawIndex + 1).ToString(CultureInfo.InvariantCulture) + " (" + drawTime.ToString("HH:mm", CultureInfo.InvariantCulture) + ")";
        }
        public static string ConvertDrawToTime(DateTime drawTime)
        {
            return drawTime.ToString("HH:mm", CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Returns 0 for null, for text that is not an integer and for values outside the int
        /// range, so a result of 0 cannot be told apart from a real zero.
        /// </summary>
        public static int ConvertStringNumberToInt(string stringNumber)
        {
            if (stringNumber == null)
            {
                return 0;
            }
            int number;
            if (int.TryParse(stringNumber, out number))
            {
                return number;
            }
            return 0;
        }
        /// <summary>
        /// A null list yields a one-element list holding 0, not an empty list; otherwise the result
        /// has exactly one entry per input string, in the same order.
        /// </summary>
        public static List<double> ConvertListStringNumberToListDouble(List<string> stringNumberList)
        {
            if (stringNumberList == null)
            {
                List<double> temp = new List<double>();
                temp.Add(0);
                return temp;
            }
            List<double> numbers = new List<double>();
            foreach (string stringNumber in stringNumberList)
            {
                double number;
                // Parses with the current culture and no group separators, so a decimal separator
                // that does not match the device locale makes the entry fall back to 1.
                if (double.TryParse(stringNumber, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
                {
                    numbers.Add(number);
                }
                else
                {
                    numbers.Add(1);
                }
            }
            return numbers;
        }
        /// <summary>
        /// Maps a picked time to a zero-based draw index. Minutes are divided by 5 with truncation,
        /// so "37" counts as draw 7 of that hour, and hours before 8 give negative numbers. A null
        /// minute returns 0 whatever the hour.
        /// </summary>
        public static int ConvertTimePickerSelectionToDrawNumber(int hour, string minute)
        {
            if (minute == null)
            {
                return 0;
            }
            int selectedHourAsDrawNumber = (hour - 8) * 12 + ConvertStringNumberToInt(minute) / 5;
            return selectedHourAsDrawNumber;
        }
        /// <summary>
        /// Draw 0 is 08:00 and each draw adds five minutes, so draw 12 is 09:00; no upper bound is
        /// applied.
        /// </summary>
        public static TimeSpan ConvertDrawNumberToTimeSpan(int drawNumber)
        {
            return TimeSpan.FromHours(8) + TimeSpan.FromMinutes(drawNumber * 5);
        }
        /// <summary>
        /// Unlike the draw conversions, this keeps the exact minute; a null or unparseable minute
        /// counts as 0.
        /// </summary>
        public static TimeSpan ConvertTimePickerSelectionToTimeSpan(int hour, string minute)
        {
            int minuteAsNumber = ConvertStringNumberToInt(minute);
            return TimeSpan.FromHours(hour) + TimeSpan.FromMinutes(minuteAsNumber);
        }
        /// <summary>
        /// Reads only the Hours and Minutes components, so seconds are dropped and minutes round
        /// down to a five-minute draw: 09:07 gives 12 + 1 = 13.
        /// </summary>
        public static int ConvertTimeSpanToDrawNumber(TimeSpan time)
        {
            int hours = time.Hours;
            int minutes = time.Minutes;
            int drawNumber = (hours - 8) * 12 + (minutes / 5);
            return drawNumber;
        }
        /// <summary>
        /// Filters the list in place and returns the same object, so the caller's instance changes
        /// too. Both bounds are inclusive, so draws at exactly from or to are kept.
        /// </summary>
        public static RestGR.RootObject RemoveUnselectedDraws(TimeSpan from, TimeSpan to, RestGR.RootObject drawResults)
        {
            // Remove draws that are NOT in the selection
            // Draw times are compared as local time of day, so from and to must also be local
            // times.
            drawResults.content.RemoveAll(x => DateFunctions.ConvertUnixTimeToTimeSpan(x.drawTime) < from);
            drawResults.content.RemoveAll(x => DateFunctions.ConvertUnixTimeToTimeSpan(x.drawTime) > to);
            return drawResults;
        }
        public static string ConvertTimePickerSelectionToStringTime(int hour, string minute)
        {
            int minuteAsNumber = ConvertStringNumberToInt(minute);
            TimeSpan time = TimeSpan.FromHours(hour) + TimeSpan.FromMinutes(minuteAsNumber);
            // Wraps the span's ticks in a DateTime only so it can be formatted as HH:mm; hour 9
            // and minute "5" give "09:05".
            return new DateTime(time.Ticks).ToString("HH:mm", CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Truncates the list to selectedSize, or pads it with "1" entries up to that size.
        /// Truncating returns a new list from GetRange, while padding adds to and returns the
        /// caller's own list. A negative size makes GetRange throw.
        /// </summary>
        public static List<string> CreateMoneyPerDrawList(List<string> currentList, int selectedSize)
        {
            if (currentList == null)
            {
                return new List<string>();
            }
            if (selectedSize <= currentList.Count)
            {
                currentList = currentList.GetRange(0, selectedSize);
            }
            else
            {
                for (int i = selectedSize - currentList.Count; i > 0; i--)
                {
                    currentList.Add(1.ToString(CultureInfo.InvariantCulture));
                }
            }
            return currentList;
        }
    }
}
