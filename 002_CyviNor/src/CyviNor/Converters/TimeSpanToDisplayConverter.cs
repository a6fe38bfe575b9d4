/*
 * Shows a duration as hours:minutes:seconds without wrapping the hours at a day; negative, minimum
 * or non-TimeSpan values give UnsetValue.
 */
using System;


using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CyviNor.Converters{
	public class TimeSpanToDisplayConverter : IValueConverter{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture){
			try{
				TimeSpan time = (TimeSpan) value;

				if (time == TimeSpan.MinValue || time.TotalMilliseconds < 0){
					return DependencyProperty.UnsetValue;
				}

				// E.g. 1 day 2:03:04 gives "26:03:04", since the int cast truncates TotalHours.
				return $@"{(int) time.TotalHours:00}:{time:mm}:{time:ss}";
			}
			catch{
				// The unboxing cast throws on null or on other types, and this catch turns that
				// into UnsetValue.
				return DependencyProperty.UnsetValue;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture){
			return DependencyProperty.UnsetValue;
		}
	}
}
