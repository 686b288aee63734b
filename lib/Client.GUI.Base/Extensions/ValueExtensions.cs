using System;
using System.Collections.Generic;
using Client.GUI.Base.Properties;

namespace Client.GUI.Base.Extensions
{
    public static class ValueExtensions
    {
        /// <summary>
        /// The element nearest to the value; a tie goes to the lower one. Values outside the set
        /// give its first or its last element.
        /// </summary>
        public static decimal FindClosest(this SortedSet<decimal> set, decimal value)
        {
            decimal? lower = null;
            foreach (var item in set)
            {
                if (item >= value)
                {
                    return lower.HasValue && value - lower.Value <= item - value ? lower.Value : item;
                }

                lower = item;
            }

            return lower.Value;
        }

        /// <summary>
        /// Short text such as "30 s", "5 min", "1 min 30 s", "1 h" or "1 h 5 min"; zero parts
        /// are left out.
        /// </summary>
        public static string ToStringExt(this TimeSpan span)
        {
            span = span.Duration();
            var parts = new List<string>();
            var hours = (long)span.TotalHours;
            if (hours > 0)
            {
                parts.Add(hours + " " + Translations.HourUnit);
            }

            if (span.Minutes > 0)
            {
                parts.Add(span.Minutes + " " + Translations.MinuteUnit);
            }

            if (span.Seconds > 0 || parts.Count == 0)
            {
                parts.Add(span.Seconds + " " + Translations.SecondUnit);
            }

            return string.Join(" ", parts);
        }
    }
}
