/*
 * Shows or hides an element by comparing the size of a bound ICollection<ILocationComponent> with
 * a Count threshold, returning EmptyValue at or below it and NotEmptyValue above.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using VpnSDK.Interfaces;

namespace CyviNor.Converters
{
    public class EmptyListToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// EmptyValue defaults to Hidden, which keeps the layout space. NotEmptyValue stays at
        /// Visible, the enum's zero value.
        /// </summary>
        public EmptyListToVisibilityConverter()
        {
            EmptyValue = Visibility.Hidden;
        }

        public Visibility EmptyValue { get; set; }
        public Visibility NotEmptyValue { get; set; }
        public int Count { get; set; }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With the default Count of 0, an empty list gives EmptyValue and one item gives
            // NotEmptyValue. A null value, or one of another type, makes the lifted comparison
            // false and so gets NotEmptyValue.
            if ((value as ICollection<ILocationComponent>)?.Count <= Count)
            {
                return EmptyValue;
            }

            return NotEmptyValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
