/*
 * Multi-binding converter that reports whether a location matches a list of names. values[0] must
 * be a sequence of strings and values[1] an ILocationComponent. A match is the location's Id or
 * CountryCode, ignoring case, or for a composite the Id of a direct child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows.Data;
using VpnSDK.Interfaces;

namespace CyviNor.Converters
{
    public class LocationInListConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than two bound values, or a wrong type in either slot, gives false instead of
            // throwing.
            if (values == null || values.Length < 2)
            {
                return false;
            }

            var locationNames = values[0] as IEnumerable<string>;

            if (locationNames != null)
            {
                var location = values[1] as ILocationComponent;

                if (location == null)
                {
                    return false;
                }

                // Example: a list holding "us" matches a location whose CountryCode is "US".
                var name = locationNames.FirstOrDefault(loc =>
                    loc.Equals(location.Id, StringComparison.OrdinalIgnoreCase) ||
                    loc.Equals(location.CountryCode, StringComparison.OrdinalIgnoreCase));

                if (name == null && location is ILocationComposite compositeLocation)
                {
                    // Only direct children are checked, and this test uses the sequence's Contains
                    // rather than the case-insensitive comparison above.
                    name = compositeLocation.Children.FirstOrDefault(child => locationNames.Contains(child.Id))?.Id;
                }

                // A matched entry that is itself an empty string still counts as no match.
                return !string.IsNullOrEmpty(name);
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
