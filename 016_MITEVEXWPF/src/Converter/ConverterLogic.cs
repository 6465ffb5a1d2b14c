/*
 * Converts an integer alarm level, treated as a bit field, into WPF display values: a red or
 * transparent brush, one overall red, orange or green brush, and two sets of localized strings.
 * Three converters take a binding parameter naming a condition type (0, 4, 8 or 16) and test only
 * the bits that belong to that type, while ConverterAlarmLevelToDashColor checks all its bits
 * without a parameter. The string and tip converters repeat the color converter's cases and bit
 * order, so one parameter gives matching color and text. Every ConvertBack throws, so all four
 * only work from source to target.
 */
using System;
using System.Windows.Media;
using MITEVEX.Lang.Core;
using System.Windows;
using System.Windows.Data;

namespace MITEVEX.WPF.Converter
{
    /// <summary>
    /// Colors one condition: the brush is red when any bit of the chosen type is set, transparent
    /// otherwise.
    /// </summary>
    public sealed class ConverterAlarmLevelToColor : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            Int32 conditionType;
            // The parameter is parsed from its string form, so a XAML string "4" and a boxed int 4
            // behave alike; a null or non-numeric parameter skips the switch and yields
            // transparent.
            if (parameter != null &&
                Int32.TryParse(parameter.ToString(), out conditionType))
            {
                // The value must be a boxed Int32; null or any other boxed type makes this
                // unboxing cast throw.
                Int32 level = (Int32)value;
                switch (conditionType)
                {
                    // Any of bits 128, 16, 8 or 32 gives red: level 40 (8 + 32) is red through bit
                    // 8, while level 64 alone falls through to transparent.
                    case 0: 
                        {
                            if ((level & 128) != 0)
                            {
                                return new SolidColorBrush(Colors.Red);
                            }
                            if ((level & 16) != 0)
                            {
                                return new SolidColorBrush(Colors.Red);
                            }
                            if ((level & 8) != 0)
                            {
                                return new SolidColorBrush(Colors.Red);
                            }
                            if ((level & 32) != 0)
                            {
                                return new SolidColorBrush(Colors.Red);
                            }
                            break;
                        }
                    // Types 4, 8 and 16 each test one bit, 1, 2 and 4 in turn, so the parameter is
                    // not itself the mask: level 4 with parameter 4 stays transparent.
                    case 4:
                        {
                            if ((level & 1) != 0)
                            {
                                return new SolidColorBrush(Colors.Red);
                            }
                            break;
                        }
                    case 8:
                        {
                            if ((level & 2) != 0)
                            {
                                return new SolidColorBrush(Colors.Red);
                            }
                            break;
                        }
                    case 16:
                        {
                            if ((level & 4) != 0)
                            {
                                return new SolidColorBrush(Colors.Red);
                            }
                            break;
                        }
                }
            }
            // Reached for unknown types such as 2, for a type whose bits are clear, and for a
            // missing parameter; a new brush is created on every call.
            return new SolidColorBrush(Colors.Transparent);
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Sums up the whole level in one brush: bits 4 and 2 give red, bits 1, 128, 16, 8 and 32 give
    /// orange, and none of them gives green.
    /// </summary>
    public sealed class ConverterAlarmLevelToDashColor : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Same unboxing rule as the color converter: the value must be a boxed Int32.
            Int32 level = (Int32)value;
            // Test order sets precedence: level 5 (4 + 1) is red because bit 4 is checked before
            // bit 1, and level 64 matches no tested bit and is green.
            if ((level & 4) != 0)
            {
                return new SolidColorBrush(Colors.Red);
            }
            if ((level & 2) != 0)
            {
                return new SolidColorBrush(Colors.Red);
            }
            if ((level & 1) != 0)
            {
                return new SolidColorBrush(Colors.Orange);
            }
            if ((level & 128) != 0)
            {
                return new SolidColorBrush(Colors.Orange);
            }
            if ((level & 16) != 0)
            {
                return new SolidColorBrush(Colors.Orange);
            }
            if ((level & 8) != 0)
            {
                return new SolidColorBrush(Colors.Orange);
            }
            if ((level & 32) != 0)
            {
                return new SolidColorBrush(Colors.Orange);
            }
            return new SolidColorBrush(Colors.Green);
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Returns the language entry for the condition type in the parameter, using the same parsing,
    /// cast and bit layout as ConverterAlarmLevelToColor.
    /// </summary>
    public sealed class ConverterAlarmLevelToString : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            Int32 conditionType;
            if (parameter != null &&
                Int32.TryParse(parameter.ToString(), out conditionType))
            {
                Int32 level = (Int32)value;
                switch (conditionType)
                {
                    // The first set bit in the order 128, 16, 8, 32 wins, so level 24 (16 + 8)
                    // shows the IDSTR_5005_SECURITY entry, not FAULT. Type 0 alone falls back to
                    // IDSTR_180_NORMAL when none of its bits is set.
                    case 0:
                        {
                            if ((level & 128) != 0)
                            {
                                return LanguageManager.Instance[LanguageEntry.IDSTR_5003_EMERGENCY];
                            }
                            if ((level & 16) != 0)
                            {
                                return LanguageManager.Instance[LanguageEntry.IDSTR_5005_SECURITY];
                            }
                            if ((level & 8) != 0)
                            {
                                return LanguageManager.Instance[LanguageEntry.IDSTR_5013_FAULT];
                            }
                            if ((level & 32) != 0)
                            {
                                return LanguageManager.Instance[LanguageEntry.IDSTR_5015_ANTIMASK];
                            }
                            return LanguageManager.Instance[LanguageEntry.IDSTR_180_NORMAL];
                        }
                    // Types 4, 8 and 16 return text only when their single bit is set; otherwise
                    // they break out to the empty string.
                    case 4:
                        {
                            if ((level & 1) != 0)
                            {
                                return LanguageManager.Instance[LanguageEntry.IDSTR_5007_ENTRY];
                            }
                            break;
                        }
                    case 8:
                        {
                            if ((level & 2) != 0)
                            {
                                return LanguageManager.Instance[LanguageEntry.IDSTR_5009_PERIMETER];
                            }
                            break;
                        }
                    case 16:
                        {
                            if ((level & 4) != 0)
                            {
                                return LanguageManager.Instance[LanguageEntry.IDSTR_5011_INSIDE];
                            }
                            break;
                        }
                }
            }
            // Empty result for clear bits of types 4, 8 and 16, for unknown types and for a
            // missing or non-numeric parameter, unlike type 0, which never gets here.
            return "";
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Mirrors ConverterAlarmLevelToString case for case but returns the entry numbered one higher
    /// for each condition, for example IDSTR_5004 instead of IDSTR_5003; type 0 still falls back to
    /// the same IDSTR_180_NORMAL entry.
    /// </summary>
    public sealed class ConverterAlarmLevelToTip : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            Int32 conditionType;
            if (parameter != null &&
                Int32.TryParse(parameter.ToString(), out conditionType))
            {
                Int32 level = (Int32)value;
                switch (conditionType)
                {
                    // Same precedence as the string converter: level 136 (128 + 8) gives the
                    // IDSTR_5004_EMERGENCY entry, not the FAULT one.
                    case 0:
                        {
                            if ((level & 128) != 0)
                            {
                                return LanguageManager.Instance[LanguageEntry.IDSTR_5004_EMERGENCY];
                            }
                            if ((level & 16) != 0)
                            {
                                return LanguageManager.Instance[LanguageEntry.IDSTR_5006_SECURITY];
                            }
                            if ((level & 8) != 0)
                            {
                                return LanguageManager.Instance[LanguageEntry.IDSTR_5014_FAULT];
                            }
                            if ((level & 32) != 0)
                            {
                                return LanguageManager.Instance[LanguageEntry.IDSTR_5016_ANTIMASK];
                            }
                            return LanguageManager.Instance[LanguageEntry.IDSTR_180_NORMAL];
                        }
                    // Each of these single-bit types yields its entry only when its bit is set,
                    // otherwise breaks to the empty string below.
                    case 4:
                        {
                            if ((level & 1) != 0)
                            {
                                return LanguageManager.Instance[LanguageEntry.IDSTR_5008_ENTRY];
                            }
                            break;
                        }
                    case 8:
                        {
                            if ((level & 2) != 0)
                            {
                                return LanguageManager.Instance[LanguageEntry.IDSTR_5010_PERIMETER];
                            }
                            break;
                        }
                    case 16:
                        {
                            if ((level & 4) != 0)
                            {
                                return LanguageManager.Instance[LanguageEntry.IDSTR_5012_INSIDE];
                            }
                            break;
                        }
                }
            }
            // Returned for clear bits of types 4, 8 and 16, unknown types, and a missing or
            // non-numeric parameter.
            return "";
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
