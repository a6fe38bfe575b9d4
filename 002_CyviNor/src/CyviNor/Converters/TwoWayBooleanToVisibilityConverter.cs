/*
 * Maps a Visibility source to a bool target that is true only for Visible, so Hidden reads as
 * false; the reverse direction turns false into Collapsed.
 */
using System;


using System.Windows.Data;
using System.Windows;
using System.Globalization;
using System.Windows.Markup;

namespace CyviNor.Converters{
	[MarkupExtensionReturnType(typeof (IValueConverter))]
	public class TwoWayBooleanToVisibilityConverter : IValueConverter{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture){
			// The direct casts here and in ConvertBack throw on null or on other types instead of
			// returning UnsetValue.
			var visibility = (Visibility) value;
			return visibility == Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture){
			var visible = (bool) value;
			return visible ? Visibility.Visible : Visibility.Collapsed;
		}

		#endregion
	}
}
