/*
 * Json.NET deserialization targets for the draw feed, whose lowercase property names match the
 * JSON keys. DownloadResults reads the whole response into RootObject and then works only with
 * content: it appends the extra draws, skips any whose drawTime is already present, and counts the
 * items to decide whether the day is complete enough to cache.
 */
using System.Collections.Generic;

namespace KinoStats.Helpers.RestGR
{
    public class Draw
    {
        public long drawTime { get; set; }
        public int drawNo { get; set; }
        public List<int> results { get; set; }
    }

    public class Draws
    {
        public List<Draw> draw { get; set; }
    }

    public class RootObject
    {
        public Draws draws { get; set; }
        /// <summary>
        /// The merged list DownloadResults serializes back to JSON; its Count is compared with
        /// DailyDrawsEnum before the day is stored.
        /// </summary>
        public List<Content> content { get; set; }
    }
    public class AddOn
    {
        public double amount { get; set; }
        public string gameType { get; set; }
    }

    public class PricePoints
    {
        public List<AddOn> addOn { get; set; }
        public double amount { get; set; }
    }

    public class WinningNumbers
    {
        public List<int> list { get; set; }
        public List<int> bonus { get; set; }
        public Sidebets sidebets { get; set; }
    }

    public class WagerStatistics
    {
        public int columns { get; set; }
        public int wagers { get; set; }
        public List<object> addOn { get; set; }
    }
}
