/*
 * Generic converter that holds the pair of values standing for true and false, set by the
 * constructor or the properties. ConvertBack maps a bound value back to a bool by comparing it
 * with True.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

namespace MITEVEX.WPF.Converter
{
    public partial class BooleanConverter<T> : IValueConverter
    {
        public BooleanConverter(T trueValue, T falseValue)
        {
            this.True = trueValue;
            this.False = falseValue;
        }

        private T _True;
        public T True
        {
            get { return this._True; }
            set { this._True = value; }
        }

        private T _False;
        public T False
        {
            get { return this._False; }
            set { _False = value; }
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null, a value that is not a T, False or any other value all map back to false; the
            // default equality comparer for T decides the match.
            return value is T && EqualityComparer<T>.Default.Equals((T)value, True);
        }
    }
}
