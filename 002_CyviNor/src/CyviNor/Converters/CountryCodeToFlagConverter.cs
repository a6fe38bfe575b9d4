/*
 * Resolves a country code string to a flag ImageSource stored in the application resources under
 * the key CountryFlag{code}, falling back to the DEFAULT flag.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace CyviNor.Converters
{
    public class CountryCodeToFlagConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string code = value as string;

            //just in case VPN server does not have country
            if (string.IsNullOrEmpty(code))
                code = "DEFAULT";

            //GB => UK
            if (code == "GB")
                code = "UK";

            // Example: "DE" looks up CountryFlagDE. A missing key, or a resource that is not an
            // ImageSource, gives CountryFlagDEFAULT, and null if that is absent too. The GB check
            // above is case-sensitive.
            return Application.Current.Resources[$"CountryFlag{code}"] as ImageSource
                         ?? Application.Current.Resources["CountryFlagDEFAULT"] as ImageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
