using System;
using System.Globalization;

namespace MITEVEX.Lang
{
    /// <summary>
    /// Numbers shown and typed in the culture of the user.
    /// </summary>
    public static class NumUtils
    {
        private static CultureInfo Culture(string culture) =>
            string.IsNullOrEmpty(culture) ? CultureInfo.CurrentCulture : CultureInfo.GetCultureInfo(culture);

        /// <summary>
        /// The value with <paramref name="decimals"/> digits after the separator of the culture.
        /// </summary>
        public static string Stored(this decimal value, int decimals, string culture = null)
        {
            decimals = Math.Max(0, decimals);
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero).ToString("F" + decimals, Culture(culture));
        }

        public static string Stored(this float value, int decimals, string culture = null) => Stored((decimal)value, decimals, culture);

        public static string Stored(this double value, int decimals, string culture = null) => Stored((decimal)value, decimals, culture);

        /// <summary>
        /// Parses a number typed in the culture; <paramref name="decimals"/> is the count of digits typed
        /// after the separator.
        /// </summary>
        public static bool ToDecimal(string text, string culture, out decimal value, out int decimals)
        {
            var ci = Culture(culture);
            var sep = ci.NumberFormat.NumberDecimalSeparator;
            var typed = text?.Trim() ?? string.Empty;
            decimals = 0;
            if (!decimal.TryParse(typed, NumberStyles.Number, ci, out value))
                return false;
            if (typed.Contains(sep))
                decimals = typed.Length - typed.IndexOf(sep, StringComparison.Ordinal) - sep.Length;
            return true;
        }
    }
}
