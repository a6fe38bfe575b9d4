/*
 * Maps a VpnSDK ConnectionStatus to one of three Style objects set from markup, so a control can
 * restyle itself as the connection changes. Binding works in one direction only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using VpnSDK.Enums;

namespace CyviNor.Converters
{
    /// <summary>
    /// Converts connected status to its style
    /// </summary>
    public class ConnectionStatusToStyleConverter : IValueConverter
    {
        /// <summary>
        /// Any of these left unset makes Convert return null for the statuses it covers.
        /// </summary>
        public Style ConnectedStyle { get; set; }
        public Style DisconnectedStyle { get; set; }
        public Style IntermediateStyle { get; set; }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ConnectionStatus status)
            {
                switch (status)
                {
                    case ConnectionStatus.NotConnected:
                        return this.DisconnectedStyle;
                    case ConnectionStatus.Connected:
                        return this.ConnectedStyle;
                    // Every status other than NotConnected and Connected falls here and gets
                    // IntermediateStyle.
                    default:
                        return this.IntermediateStyle;
                }
            }

            // A value that is not a ConnectionStatus, null included, yields UnsetValue, so the
            // binding uses its fallback or the property default.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
