/*
 * Chooses a border thickness for a flag image: one value when the bound flag string is null or
 * empty, another when it holds anything.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CyviNor.Converters
{
    public class CountryFlagToBorderThickness : IValueConverter
    {
        public System.Windows.Thickness WhenFastestAvailable { get; set; }
        public System.Windows.Thickness WhenCountryFlag { get; set; }

        /// <summary>
        /// Defaults are 0 for the empty case and 0.5 on every side for a flag. Markup may override
        /// either.
        /// </summary>
        public CountryFlagToBorderThickness()
        {
            WhenFastestAvailable = new System.Windows.Thickness(0d);
            WhenCountryFlag = new System.Windows.Thickness(0.5d);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var flagUri = value as string;

            // Only null or empty counts as no flag. Any other string, even one naming no real
            // image, gets WhenCountryFlag.
            return string.IsNullOrEmpty(flagUri) ? WhenFastestAvailable : WhenCountryFlag;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
           return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
