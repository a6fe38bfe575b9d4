using System.Runtime.CompilerServices;
using System.Text;
using VpnSDK.DTO;
using VpnSDK.Interfaces;
using CyviNor.Properties;
using CyviNor.ViewModels;

namespace CyviNor.Utils
{
    /// <summary>
    /// A static class used to format supported location values <see cref="ILocationComponent"/> and
    /// <see cref="NetworkGeolocation"/> to a string.
    /// </summary>
    public static class LocationToStringFormatter
    {
        /// <summary>
        /// Formats a supported location value to a string.
        /// </summary>
        /// <param name="value">The value to format to a string.</param>
        /// <returns>A string representation of the supported value provided.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Format(object value)
        {
            if (value is ILocationComponent component)
            {
                // The best-available check must come before the IServer check. A component of both
                // types must show the fastest-available text, not a hostname.
                if (component is IBestAvailableLocationComponent)
                    return Strings.FastestAvailable;

                // A server with no hostname falls back to the fastest-available text rather than
                // to its city or country.
                if (component is IServer server)
                {
                    if (!string.IsNullOrEmpty(server.Hostname))
                        return server.Hostname;

                    return Strings.FastestAvailable;
                }

                // The output is "City – Country", using an en dash with spaces. Without a city it
                // is just "Country", for example "Germany".
                var sb = new StringBuilder();

                if (!string.IsNullOrEmpty(component.CityName))
                    sb.Append(component.CityName);

                if (!string.IsNullOrEmpty(component.CountryName))
                {
                    if (sb.Length > 0)
                        sb.Append(" – ");

                    sb.Append(component.CountryName);
                }
                else
                {
                    // A missing country discards any city already appended. A city alone is never
                    // shown.
                    return Strings.FastestAvailable;
                }

                return sb.ToString();
            }

            if (value is NetworkGeolocation geolocation)
            {
                var sb = new StringBuilder();

                if (!string.IsNullOrEmpty(geolocation.City))
                    sb.Append(geolocation.City);

                // This mirrors the component branch. A geolocation with only a city also gives the
                // fastest-available text.
                if (!string.IsNullOrEmpty(geolocation.Country))
                {
                    if (sb.Length > 0)
                        sb.Append(" – ");

                    sb.Append(geolocation.Country);
                }
                else
                {
                    return Strings.FastestAvailable;
                }

                return sb.ToString();
            }

            // Null and any unsupported type give an empty string, not the fallback text.
            return string.Empty;
        }
    }
}
