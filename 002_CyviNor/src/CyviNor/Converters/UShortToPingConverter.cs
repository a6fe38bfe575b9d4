/*
 * Formats a ping in milliseconds with the unit suffix; ushort.MaxValue and values that are not
 * ushort show the no-ping text.
 */
using System;


using System.Globalization;
using System.Windows.Data;
using CyviNor.Properties;

namespace CyviNor.Converters{
	public class UShortToPingConverter : IValueConverter{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture){
			if (value is ushort?){
				ushort? ping = value as ushort?;

				// E.g. 65535 shows the no-ping text, while 42 shows 42 followed by the unit.
				if (ping == ushort.MaxValue){
					return Strings.NoPing;
				}

				return $"{ping}{Strings.UnitMs}";
			}

			return Strings.NoPing;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture){
			return null;
		}
	}
}
