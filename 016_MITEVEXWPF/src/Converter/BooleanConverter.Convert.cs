using System;
using System.Globalization;

namespace MITEVEX.WPF.Converter
{
    public partial class BooleanConverter<T>
    {
        /// <summary>
        /// True gives the True value; false, null or any other type gives the False value.
        /// </summary>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? True : False;
        }
    }
}
