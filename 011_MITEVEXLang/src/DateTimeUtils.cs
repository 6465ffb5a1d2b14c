using System;
using System.Globalization;

namespace MITEVEX.Lang
{
    /// <summary>
    /// Dates, times and durations shown in the culture of the user.
    /// </summary>
    public static class DateTimeUtils
    {
        private static CultureInfo Culture(string culture) =>
            string.IsNullOrEmpty(culture) ? CultureInfo.CurrentCulture : CultureInfo.GetCultureInfo(culture);

        public static string ToShortDateString(this DateTime date, string culture) => date.ToString("d", Culture(culture));

        public static string ToLongTimeString(this DateTime date, string culture) => date.ToString("T", Culture(culture));

        /// <summary>
        /// Short date and long time, or the given format.
        /// </summary>
        public static string ToDateTimeString(this DateTime date, string culture, string format = null) =>
            format == null ? date.ToString("d", Culture(culture)) + " " + date.ToString("T", Culture(culture)) : date.ToString(format, Culture(culture));

        /// <summary>
        /// The date in words ("Mon 3 Feb 2025"): <paramref name="numeric"/> gives the short numeric
        /// date instead, <paramref name="omitDow"/> drops the day of the week, <paramref name="longNames"/>
        /// writes the day and month names in full.
        /// </summary>
        public static string ToDateString(this DateTime date, string culture, bool numeric = false, bool omitDow = false, bool longNames = false)
        {
            var ci = Culture(culture);
            if (numeric)
                return date.ToString("d", ci);
            var format = (omitDow ? "" : (longNames ? "dddd " : "ddd ")) + "d " + (longNames ? "MMMM" : "MMM") + " yyyy";
            return date.ToString(format, ci);
        }

        /// <summary>
        /// A duration as "[d.]hh:mm:ss".
        /// </summary>
        public static string TimeSpanToString(TimeSpan span) =>
            (span.Days > 0 ? span.Days + "." : "") + span.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);

        public static string TimeSpanSecondsToString(double seconds, string culture = null) => TimeSpanToString(TimeSpan.FromSeconds(seconds));

        public static string TimeSpanMinutesToString(double minutes) => TimeSpanToString(TimeSpan.FromMinutes(minutes));

        public static string TimeSpanHoursToString(double hours) => TimeSpanToString(TimeSpan.FromHours(hours));
    }
}
