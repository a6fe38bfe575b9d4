using System;
using System.Globalization;
using System.Windows.Data;

namespace CyviNor.Converters
{
    /// <summary>
    /// Checks a radio button when the bound enum value equals the parameter (give it as
    /// {x:Static}); checking the button gives the parameter back, unchecking changes nothing.
    /// </summary>
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is true ? parameter : Binding.DoNothing;
        }
    }
}
