using System;
using System.Globalization;
using System.Windows.Data;

namespace UILib.Converters
{
    /// <summary>
    /// Maps true to <see cref="TrueValue"/> and anything else to <see cref="FalseValue"/>; back
    /// again, only <see cref="TrueValue"/> gives true.
    /// </summary>
    public class BooleanToTypeConverter<T> : IValueConverter
    {
        public T TrueValue { get; set; }

        public T FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is true ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, TrueValue);
        }
    }
}
