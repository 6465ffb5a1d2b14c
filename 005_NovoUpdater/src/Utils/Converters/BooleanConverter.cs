/*
 * WPF value converters that map a bool onto one of two values of type T and back again; the three
 * sealed subclasses fix that pair to a visibility, a negated bool or a green/red brush.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace NovoUpdater.Utils.Converters
{
    public class BooleanConverter<T> : IValueConverter
    {
        public BooleanConverter(T trueValue, T falseValue)
        {
            True = trueValue;
            False = falseValue;
        }
        #nullable disable
        #pragma warning disable CS8618
        public T True { get; set; }

        #pragma warning disable CS8618
        public T False { get; set; }
        #nullable restore

        /// <summary>
        /// Anything other than a bool true yields False, including null and the string "True"; for
        /// BooleanToVisibilityConverter, null gives Collapsed.
        /// </summary>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? True : False;
        }

        /// <summary>
        /// Returns true only when value is a T equal to True; for BoolNegateConverter, False maps
        /// back to true, because True holds false.
        /// </summary>
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is T variable && EqualityComparer<T>.Default.Equals(variable, True);
        }
    }
    public sealed class BooleanToVisibilityConverter : BooleanConverter<Visibility> 
    {
        public BooleanToVisibilityConverter() : base(Visibility.Visible, Visibility.Collapsed) { }
    }

    public sealed class BoolNegateConverter : BooleanConverter<bool> 
    {
        public BoolNegateConverter() : base(false, true) { }
    }
    public sealed class BoolToBrushConverter : BooleanConverter<Brush>
    {
        /// <summary>
        /// Brushes compare by reference, so ConvertBack yields true only for this instance's own
        /// green brush, not for another brush of the same colour.
        /// </summary>
        public BoolToBrushConverter() : base(new SolidColorBrush(Colors.Green), new SolidColorBrush(Colors.Red)) { }
    }
}
