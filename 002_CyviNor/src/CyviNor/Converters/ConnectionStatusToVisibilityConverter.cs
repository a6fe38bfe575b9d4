/*
 * Turns a ConnectionStatus into Visible when it appears in the VisibleStates array configured in
 * markup, and into Collapsed otherwise. ConvertBack is not supported.
 */
using CyviNor.Extensions;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using VpnSDK.Enums;

namespace CyviNor.Converters
{
    /// <summary>
    /// Converter that shows/hides elements based on current connection status of the service
    /// </summary>
    public class ConnectionStatusToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Values that indicate connected state 
        /// </summary>
        public ConnectionStatus[] VisibleStates { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ConnectionStatus status)
            {
                // A null or empty VisibleStates hides the element for every status, as does a
                // value that is not a ConnectionStatus. Collapsed, unlike Hidden, also frees the
                // layout space.
                if (VisibleStates != null && VisibleStates.Length > 0)
                {
                    // Example: with VisibleStates holding only Connected, Connected gives Visible
                    // and NotConnected gives Collapsed.
                    return VisibleStates.Any((s) => s == status) ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
