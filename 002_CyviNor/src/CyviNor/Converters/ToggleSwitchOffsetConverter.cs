/*
 * Turns a double into an offset of half the value minus 10, negated when IsReversed, or 0 for
 * values of 20 or less.
 */
using System;


using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CyviNor.Converters{
	public class ToggleSwitchOffsetConverter : IValueConverter{
		public bool IsReversed{ get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture){
			var offset = (double) value;

			// E.g. 60 gives 60/2-10 = 20, or -20 when reversed; 20 gives 0.
			return offset > 20 ? (IsReversed ? -(offset / 2f - 10f) : offset / 2f - 10f) : 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture){
			return DependencyProperty.UnsetValue;
		}
	}
}
