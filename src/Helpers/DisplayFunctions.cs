/*
 * Builds small HTML fragments from bold, italic and line-break tags, and joins them into
 * description and result texts. It also shows, hides and detaches Android views. The GetHtmlText
 * overloads and the description getters build their output from BoldText and NextLine, and
 * RemoveLastBreakLine or RemoveLastDoubleBreakLine can trim the trailing breaks afterwards. The
 * daily-search and column-statistics toggles live in Xamarin.Essentials Preferences, and
 * LoadDailySearch restores a switch and then runs SetDailySearch to apply it and save it again.
 * Other helpers turn draw numbers and times into strings, build numeric pick lists and compute
 * percentages and a bet income total.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Essentials;
using Application = Android.App.Application;

namespace KinoStats.Helpers
{
    public static class DisplayFunctions
    {
        /// <summary>
        /// Evaluated once, when the class is first used, by casting the global context to the app's
        /// own application type. Every localized string lookup and every TextView created below
        /// goes through this instance.
        /// </summary>
        private static MainApplication ApplicationState { get; } = (MainApplication)Application.Context;
        /// <summary>
        /// The headline and result title are added only when non-empty, while the date line is
        /// always added in bold. Plain messages follow, then "Title: content" lines. Two extra
        /// breaks close the block, so a call with no messages gives
        /// "&lt;b&gt;date&lt;/b&gt;&lt;br&gt;&lt;br&gt;&lt;br&gt;".
        /// </summary>
        public static string GetHtmlText(string date, List<string> messages, List<Message> titledMessages, string headline = "", string resultTitle = "")
        {
            string text = string.Empty;
            if (!string.IsNullOrEmpty(headline))
            {
                text += DisplayFunctions.BoldText(headline) + DisplayFunctions.NextLine();
            }
            text += DisplayFunctions.BoldText(date) + DisplayFunctions.NextLine();
            if (!string.IsNullOrEmpty(resultTitle))
            {
                text += DisplayFunctions.BoldText(resultTitle) + DisplayFunctions.NextLine();
            }
            if (messages != null)
            {
                foreach (string message in messages)
                {
                    text += message;
                    text += DisplayFunctions.NextLine();
                }
            }
            if (titledMessages != null)
            {
                foreach (KinoStats.Helpers.Message message in titledMessages)
                {
                    text += DisplayFunctions.BoldText(message.Title + ": ");
                    text += message.Content;
                    text += DisplayFunctions.NextLine();
                }
            }
            text += DisplayFunctions.NextLine();
            text += DisplayFunctions.NextLine();
            return text;
        }

        /// <summary>
        /// A view that has a parent is detached from it. A view with no parent is set to Gone
        /// instead, so it still disappears. A null view is ignored.
        /// </summary>
        public static void RemoveView(View view)
        {
            if (view == null)
            {
                return;
            }
            ViewGroup viewGroup = (ViewGroup)view.Parent;
            if (viewGroup != null)
            {
                viewGroup.RemoveView(view);
                return;
            }
            view.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Applies the same detach-or-hide rule to each entry, skipping null entries, so one
        /// missing view does not stop the rest.
        /// </summary>
        public static void RemoveView(List<View> viewList)
        {
            if (viewList == null)
            {
                return;
            }
            foreach (View view in viewList)
            {
                if (view != null)
                {
                    ViewGroup viewGroup = (ViewGroup)view.Parent;
                    if (viewGroup != null)
                    {
                        viewGroup.RemoveView(view);
                    }
                    else
                    {
                        view.Visibility = ViewStates.Gone;
                    }
                }
            }
        }
        /// <summary>
        /// The title and description are written only when both are non-null, and are followed by a
        /// blank line. The options text and each titled message then get a single break each, and
        /// one break closes the block.
        /// </summary>
        public static string GetHtmlText(string functionTitle, string functionDescription, string functionOptionsDescription, List<KinoStats.Helpers.Message> titledMessages)
        {
            string text = string.Empty;
            if (functionTitle != null && functionDescription != null)
            {
                text += DisplayFunctions.BoldText(functionTitle);
                text += ": ";
                text += functionDescription;
                text += DisplayFunctions.NextLine() + DisplayFunctions.NextLine();
            }
            if (functionOptionsDescription != null)
            {
                text += DisplayFunctions.BoldText(functionOptionsDescription);
                text += DisplayFunctions.NextLine();
            }
            if (titledMessages != null)
            {
                foreach (KinoStats.Helpers.Message message in titledMessages)
                {
                    text += DisplayFunctions.BoldText(message.Title + ": ");
                    text += message.Content;
                    text += DisplayFunctions.NextLine();
                }
            }
            text += DisplayFunctions.NextLine();
            return text;
        }
        /// <summary>
        /// Unlike the other overloads, each message is followed by two breaks, which leaves a blank
        /// line between entries and after the last one.
        /// </summary>
        public static string GetHtmlText(List<KinoStats.Helpers.Message> titledMessages)
        {
            string text = string.Empty;
            if (titledMessages != null)
            {
                foreach (KinoStats.Helpers.Message message in titledMessages)
                {
                    text += DisplayFunctions.BoldText(message.Title + ": ");
                    text += message.Content;
                    text += DisplayFunctions.NextLine() + DisplayFunctions.NextLine();
                }
            }
            return text;
        }
        public static string BoldText(string text)
        {
            return "<b>" + text + "</b>";
        }
        public static string ItalicText(string text)
        {
            return "<i>" + text + "</i>";
        }
        public static string NextLine()
        {
            return "<br>";
        }
        /// <summary>
        /// Strips every trailing "&lt;br&gt;", not just one, so "a&lt;br&gt;&lt;br&gt;" becomes
        /// "a". Null input gives an empty string.
        /// </summary>
        public static string RemoveLastBreakLine(string content)
        {
            if (content == null)
            {
                return string.Empty;
            }
            string text = "<br>";
            if (content.Length >= text.Length)
            {
                while (content.EndsWith(text, StringComparison.Ordinal))
                {
                    content = content.Substring(0, content.Length - text.Length);
                }
            }
            return content;
        }
        /// <summary>
        /// Removes trailing breaks in pairs, so an odd count leaves one behind:
        /// "a&lt;br&gt;&lt;br&gt;&lt;br&gt;" becomes "a&lt;br&gt;".
        /// </summary>
        public static string RemoveLastDoubleBreakLine(string content)
        {
            if (content == null)
            {
                return string.Empty;
            }
            string text = "<br><br>";
            if (content.Length >= text.Length)
            {
                while (content.EndsWith(text, StringComparison.Ordinal))
                {
                    content = content.Substring(0, content.Length - text.Length);
                }
            }
            return content;
        }
        public static string EndLine()
        {
            return "---";
        }
        /// <summary>
        /// Computes (firstPos - currentPos) / (dateFromPos - dateToPos) as a percentage with two
        /// decimals. For example, 100, 60, 100 and 20 give 40 / 80 = "50.00%". Both sides are
        /// doubles, so a zero divisor yields infinity or NaN instead of throwing.
        /// </summary>
        public static string GetPercentageOfCompletion(int firstPos, int currentPos, int dateFromPos, int dateToPos)
        {
            return (((double)firstPos - currentPos) / ((double)dateFromPos - dateToPos) * 100.0).ToString("F", CultureInfo.InvariantCulture) + "%";
        }
        /// <summary>
        /// For example, 3 of 8 gives "37.50%". The "F" format with the invariant culture always
        /// uses a dot and two decimals.
        /// </summary>
        public static string GetPercentageOfCompletion(int currentPos, int maximumPos)
        {
            return ((double)currentPos / maximumPos * 100.0).ToString("F", CultureInfo.InvariantCulture) + "%";
        }
        public static string Comma()
        {
            return ", ";
        }
        /// <summary>
        /// Null or empty text or search returns an empty string, not the input. The match ignores
        /// case, so ReplaceFirst("Kino KINO", "kino", "X") gives "X KINO". If there is no match,
        /// the text is returned unchanged.
        /// </summary>
        public static string ReplaceFirst(string text, string search, string replace)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(search))
            {
                return string.Empty;
            }
            int index = text.IndexOf(search, StringComparison.InvariantCultureIgnoreCase);
            if (index < 0)
            {
                return text;
            }
            return text.Substring(0, index) + replace + text.Substring(index + search.Length);
        }
        /// <summary>
        /// A checked switch hides the "date to" button, its label and the unlock button, and an
        /// unchecked one shows them again. If any control is null, the method returns before saving
        /// anything, so the stored state changes only when the UI was updated too.
        /// </summary>
        public static void SetDailySearch(Switch dailySearchSwitch, Button dateToButton, TextView dateToTextView, ImageButton showDateRangeUnlockImageButton, string dailySearchesKey)
        {
            if (dailySearchSwitch == null)
            {
                return;
            }
            if (dateToButton == null || dateToTextView == null || showDateRangeUnlockImageButton == null)
            {
                return;
            }
            if (dailySearchSwitch.Checked)
            {
                dateToButton.Visibility = ViewStates.Gone;
                dateToTextView.Visibility = ViewStates.Gone;
                showDateRangeUnlockImageButton.Visibility = ViewStates.Gone;
            }
            else if (!dailySearchSwitch.Checked)
            {
                dateToButton.Visibility = ViewStates.Visible;
                dateToTextView.Visibility = ViewStates.Visible;
                showDateRangeUnlockImageButton.Visibility = ViewStates.Visible;
            }
            Preferences.Set(dailySearchesKey, dailySearchSwitch.Checked);
        }
        /// <summary>
        /// Reads the saved flag, which is false when absent, and sets the switch from it. It then
        /// calls SetDailySearch, which applies the matching visibility and writes the same value
        /// back under the key.
        /// </summary>
        public static void LoadDailySearch(Switch dailySearchSwitch, Button dateToButton, TextView dateToTextView, ImageButton showDateRangeUnlockImageButton, string dailySearchesKey)
        {
            if (dailySearchSwitch == null)
            {
                return;
            }
            if (dateToButton == null || dateToTextView == null || showDateRangeUnlockImageButton == null)
            {
                return;
            }
            if (DisplayFunctions.IsDailySearchChecked(dailySearchesKey))
            {
                dailySearchSwitch.Checked = true;
            }
            else
            {
                dailySearchSwitch.Checked = false;
            }
            DisplayFunctions.SetDailySearch(dailySearchSwitch, dateToButton, dateToTextView, showDateRangeUnlockImageButton, dailySearchesKey);
        }
        private static bool IsDailySearchChecked(string dailySearchesKey)
        {
            return Preferences.Get(dailySearchesKey, defaultValue: false);
        }
        /// <summary>
        /// Builds a bold localized label, then a localized format string filled with a second
        /// localized string as its argument.
        /// </summary>
        public static string GetDateRangeHtmlDescription()
        {
            return BoldText(ApplicationState.GetString(Resource.String.info) + ": ")
                + ApplicationState.GetString(Resource.String.date_range_description, ApplicationState.GetString(Resource.String.date_range_information));
        }
        public static string GetHistoryHtmlDescription()
        {
            return
                BoldText(ApplicationState.GetString(Resource.String.info) + ": ")
                + ApplicationState.GetString(Resource.String.history_description, ApplicationState.GetString(Resource.String.character_function_suggestions_comma_information));
        }
        /// <summary>
        /// With addNextLine left at its default of true, a break is added so that several features
        /// can be concatenated one per line.
        /// </summary>
        public static string GetFeatureHtmlDescription(string title, string description, bool addNextLine = true)
        {
            string feature = BoldText(title + ": ") + description;
            if (addNextLine)
            {
                feature += NextLine();
            }
            return feature;
        }
        /// <summary>
        /// Reuses the given TextView or creates one on the application context. The title is
        /// assigned as plain Text, so tags in it are not interpreted here. The padding is applied
        /// equally on all four sides, in pixels.
        /// </summary>
        public static TextView GetHTMLTitle(TextView textView, string title, int padding, GravityFlags gravity, Color color)
        {
            if (textView == null)
            {
                textView = new TextView(ApplicationState);
            }
            textView.Text = title;
            textView.Gravity = gravity;
            textView.SetTextColor(color);
            textView.SetPadding(padding, padding, padding, padding);
            return textView;
        }
        /// <summary>
        /// Comparing with zero instead of 1 keeps negatives correct, since -3 % 2 is -1 in C#.
        /// </summary>
        public static bool IsOdd(int value)
        {
            return value % 2 != 0;
        }
        public static string Reverse(string s)
        {
            // Null or empty input returns an empty string. Otherwise the characters are reversed
            // one at a time.
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            char[] array = s.ToCharArray();
            Array.Reverse(array);
            return new string(array);
        }
        /// <summary>
        /// Both toggles default to expanded (true) until a value has been stored under their keys.
        /// </summary>
        public static bool IsColumnStatisticsOptionsExpanded()
        {
            return Preferences.Get("ColummnStatisticsOptionsToggle", defaultValue: true);
        }
        public static bool IsColumnStatisticsConditionsLayoutExpanded()
        {
            return Preferences.Get("ColummnStatisticsConditionsToggle", defaultValue: true);
        }
        /// <summary>
        /// Assumes the view sits in a RelativeLayout, because the cast needs
        /// RelativeLayout.LayoutParams. Assigning the params back is what makes the new Below rule
        /// take effect.
        /// </summary>
        public static void PositionTextViewBelowAnotherTextview(TextView bottomTextView, int topTextViewID)
        {
            if (bottomTextView == null)
            {
                return;
            }
            RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)bottomTextView.LayoutParameters;
            layoutParams.AddRule(LayoutRules.Below, topTextViewID);
            bottomTextView.LayoutParameters = layoutParams;
        }
        public static void SetTimeSelectionVisibility(ViewStates visibility, TextView textviewFromTime, TextView textviewToTime, Button buttonFromTime, Button buttonToTime)
        {
            // The four controls are changed together or not at all, so they never end up with
            // different visibility.
            if (textviewFromTime == null || textviewToTime == null || buttonToTime == null || buttonFromTime == null)
            {
                return;
            }
            textviewFromTime.Visibility = visibility;
            textviewToTime.Visibility = visibility;
            buttonFromTime.Visibility = visibility;
            buttonToTime.Visibility = visibility;
        }
        /// <summary>
        /// Produces the strings "1" through "90" inclusive, in invariant format.
        /// </summary>
        public static List<string> GetTimesSelectionList()
        {
            List<string> list = new List<string>();
            for (int i = 1; i <= 90; i++)
            {
                list.Add(i.ToString(CultureInfo.InvariantCulture));
            }
            return list;
        }
        /// <summary>
        /// Each draw step adds five minutes to the first draw time, so draw 3 lands 15 minutes
        /// after it and draw 0 is the first draw time itself.
        /// </summary>
        public static string ConvertDrawNumberToTime(int draw)
        {
            DateTime firstDrawTime = DateFunctions.GetFirstDrawTime();
            return firstDrawTime.AddMinutes(draw * 5).ToString("HH:mm", new CultureInfo("el-GR"));
        }
        /// <summary>
        /// The span's ticks are read as a time after midnight of day one, so only the hours and
        /// minutes of the day show: 25 hours 30 minutes prints "01:30". Negative spans make the
        /// DateTime constructor throw.
        /// </summary>
        public static string ConvertTimeSpanToStringTime(TimeSpan timeSpan)
        {
            return new DateTime(timeSpan.Ticks).ToString("HH:mm", CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Converts through DateFunctions to a TimeSpan, then formats it the same way as
        /// ConvertTimeSpanToStringTime.
        /// </summary>
        public static string ConvertUnixTimeToStringTime(long epochMilliseconds)
        {
            return new DateTime(DateFunctions.ConvertUnixTimeToTimeSpan(epochMilliseconds).Ticks).ToString("HH:mm", CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Both bounds are inclusive. If firstDraw is greater than times, the list is empty.
        /// </summary>
        public static List<string> GetTimesSelectionList(int firstDraw, int times)
        {
            List<string> list = new List<string>();
            for (int i = firstDraw; i <= times; i++)
            {
                list.Add(i.ToString(CultureInfo.InvariantCulture));
            }
            return list;
        }
        /// <summary>
        /// The upper bound is the integer value of DailyDrawsEnum.AllDraws, inclusive.
        /// </summary>
        public static List<string> GetDrawsSelectionList()
        {
            List<string> list = new List<string>();
            for (int i = 1; i <= (int)DailyDrawsEnum.AllDraws; i++)
            {
                list.Add(i.ToString(CultureInfo.InvariantCulture));
            }
            return list;
        }
        public static List<string> GetDrawsSelectionList(int firstDraw, int draws)
        {
            List<string> list = new List<string>();
            for (int i = firstDraw; i <= draws; i++)
            {
                list.Add(i.ToString(CultureInfo.InvariantCulture));
            }
            return list;
        }
        /// <summary>
        /// Counts at most as many entries as the list holds. Each counted stake is subtracted,
        /// except that when hasWon is set the entry at index totalBets - 1 is multiplied by 7,
        /// added, and ends the loop. For example, [1, 2, 4] with 3 bets and a win gives -1 - 2 + 28
        /// = 25, and without a win it gives -7. If the list is shorter than totalBets, that index
        /// is never reached, so the result is only the negated sum.
        /// </summary>
        public static double CalculateIncome(List<double> moneyPerDrawList, int totalBets, bool hasWon)
        {
            if (moneyPerDrawList == null)
            {
                return 0.0;
            }
            int betsToCount = totalBets;
            if (moneyPerDrawList.Count < betsToCount)
            {
                betsToCount = moneyPerDrawList.Count;
            }
            double income = 0.0;
            for (int i = 0; i < betsToCount; i++)
            {
                if (i == totalBets - 1 && hasWon)
                {
                    income += moneyPerDrawList[i] * 7.0;
                    break;
                }
                income -= moneyPerDrawList[i];
            }
            return income;
        }
    }
}
