using KinoStats.Helpers.RestGR;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace KinoStats.Helpers
{
    // Helper functions for getting remote data
    public static class GetDrawsFunctions
    {
        #region Http request client
        private static HttpClient GlobalHTTPClient()
        {
            // A new client and handler are made on every call; the caller disposes the client,
            // which disposes its handler.
            return new HttpClient(new HttpClientHandler());
        }
        #endregion

        #region Shared Preferences

        // Stored Dates from DB
        public static string StoredDatesList
        {
            get => Preferences.Get(key: "StoredDatesList", string.Empty);
            set => Preferences.Set("StoredDatesList", value);
        }

        #endregion

        // Check stored list, if empty then download file else get from device
        public static async Task<string> GetDraws(Uri url, string date)
        {
            // StoredDatesList defaults to an empty string, and deserializing that gives null, so
            // the null check below is needed before any lookup.
            Dictionary<string, string> StoredDates = JsonConvert.DeserializeObject<Dictionary<string, string>>(StoredDatesList);
            string results = string.Empty;

            if (StoredDates == null)
            {
                StoredDates = new Dictionary<string, string>();
            }

            // A cached day is returned without any network access, so only days that were complete
            // when stored are served from here.
            if (StoredDates.ContainsKey(date))
            {
                results = StoredDates[date];
            }
            else
            {
                if (IsInternetEnabled())
                {
                    // The results argument is passed in empty and is overwritten inside the call,
                    // so its value never matters.
                    results = await DownloadResults(url, date, StoredDates, results).ConfigureAwait(false);
                }
                else
                {
                    // The error key is returned in place of JSON, so callers must compare against
                    // it before deserializing.
                    return Settings.CommonErrorNoInternetConnection;
                }
            }

            return results;
        }

        private static bool IsInternetEnabled() => Connectivity.NetworkAccess == NetworkAccess.Internet;

        private static async Task<string> DownloadResults(Uri url, string date, Dictionary<string, string> StoredDates, string contents)
        {
            // Setup HttpClient object
            using HttpClient client = GlobalHTTPClient();

            // Transform JSON Url data to RootObject class.
            contents = await client.GetStringAsync(url).ConfigureAwait(false);

            // The first request is expected to hold the day's 180 regular draws in ascending
            // order.
            RootObject results = JsonConvert.DeserializeObject<RootObject>(contents);

            // Full result data apeared on 18/02/2021
            var culture = CultureInfo.InvariantCulture;
            // Only days from this date on get the second request for 12 extra draws; earlier days
            // are checked against 180 draws.
            DateTime minimumDate = new DateTime(2021, 2, 18);
            // The date must be exactly yyyy-MM-dd or ParseExact throws before anything is cached.
            DateTime dateFrom = DateTime.ParseExact(date, "yyyy-MM-dd", culture);

            // By default we are going to get the 180 normal daily draws
            string _url = url.ToString();


            // Get the extra 12 draws (if needed)
            if (dateFrom.Date >= minimumDate.Date)
            {
                // These plain text replacements only change the URL if it contains "=180" and
                // "=asc"; otherwise the same query is sent again.
                _url = _url.Replace("=180", "=12");
                _url = _url.Replace("=asc", "=desc");

                // Transform JSON Url data to RootObject class.
                RootObject extraResults = JsonConvert.DeserializeObject<RootObject>(await client.GetStringAsync(_url).ConfigureAwait(false));

                // The extra draws arrive newest first, so they are reversed to match the ascending
                // daily list before being appended.
                extraResults.content.Reverse();

                // Add the extra draws that are not already in the daily results
                List<Content> newExtraDraws = extraResults.content.Where(p => !results.content.Any(x => x.drawTime == p.drawTime)).ToList();

                // Draws already in the daily list are skipped by drawTime, so a full day comes to
                // 180 + 12 = 192 entries.
                results.content.AddRange(newExtraDraws);

                contents = JsonConvert.SerializeObject(results);

                // Only a complete day is cached, so a day still in progress is fetched again on
                // the next call.
                if ((int)DailyDrawsEnum.AllDraws == results.content.Count)
                {
                    // Add throws on a duplicate key; GetDraws only reaches here when the date is
                    // not yet stored.
                    StoredDates.Add(date, contents);
                    StoredDatesList = JsonConvert.SerializeObject(StoredDates, Newtonsoft.Json.Formatting.Indented);
                }
            }
            else
            {
                // A day before the cut-off is cached only when it holds exactly 180 draws.
                if ((int)DailyDrawsEnum.OldAllDraws == results.content.Count)
                {
                    StoredDates.Add(date, contents);
                    StoredDatesList = JsonConvert.SerializeObject(StoredDates, Newtonsoft.Json.Formatting.Indented);
                }
            }

            return contents;
        }

        // Build the draws url
        public static Uri GetKinoUrl(string kinoUrl, string dateFrom, string dateTo, string kinoParams) =>
                new Uri(kinoUrl + dateFrom + "/" + dateTo + kinoParams);
    }
}
