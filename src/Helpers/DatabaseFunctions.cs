/*
 * Persists lists of strings as JSON text in Xamarin.Essentials Preferences under a key the caller
 * gives, and reads them back. It also stores a click counter under a fixed key.
 * RetrieveHistoryList and SaveHistoryList must be given the same key to round-trip a list.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using KinoStats.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace KinoStats.Helpers
{
    public static class DatabaseFunctions
    {
        public static List<string> RetrieveHistoryList(string historyListViewKey)
        {
            string StoredSerializedHistoryList = Preferences.Get(historyListViewKey, "");
            List<string> historyList = new List<string>();
            // A missing key reads as the empty default, so nothing is parsed and an empty list is
            // returned.
            if (!String.IsNullOrEmpty(StoredSerializedHistoryList))
            {
                // Malformed stored text is only logged to the console, and the empty list created
                // above is returned in that case.
                try
                {
                    historyList = JsonConvert.DeserializeObject<List<string>>(StoredSerializedHistoryList);
                }
                catch (JsonReaderException e)
                {
                    Console.WriteLine("JsonReaderException thrown with message: " + e.Message);
                }
                catch (JsonSerializationException e)
                {
                    Console.WriteLine("JsonSerializationException thrown with message: " + e.Message);
                }
            }
            return historyList;
        }
        public static void SaveHistoryList(List<string> list, string historyListViewKey)
        {
            try
            {
                Preferences.Set(historyListViewKey, JsonConvert.SerializeObject(list));
            }
            catch (InvalidOperationException e)
            {
                Console.WriteLine("InvalidOperationException thrown with message: " + e.Message);
            }
        }
        /// <summary>
        /// Overwrites the value stored under "FeaturesClicked" with the given count; it does not
        /// add to it.
        /// </summary>
        public static void SaveFeaturesClickedCount(int currentCount)
        {
            Preferences.Set("FeaturesClicked", currentCount);
        }
    }
}
