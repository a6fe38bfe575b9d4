/*
 * Formats a network geolocation as "City, Country", dropping whichever part is empty; values that
 * are not geolocations give UnsetValue.
 */
using System;


using System.Globalization;
using System.Windows;
using System.Windows.Data;
using VpnSDK.DTO;

namespace CyviNor.Converters{
	public class NetworkGeolocationToStringConverter : IValueConverter{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture){
			if (value is NetworkGeolocation){
				NetworkGeolocation geolocation = value as NetworkGeolocation;

				if (geolocation != null){
					var builder = new System.Text.StringBuilder();

					if (!string.IsNullOrEmpty(geolocation.City)){
						builder.Append(geolocation.City);
					}

					if (!string.IsNullOrEmpty(geolocation.Country)){
						// The separator is added only after a city, so a country alone gives
						// "Country" and two empty parts give an empty string.
						if (builder.Length > 0){
							builder.Append(", ");
						}
						builder.Append(geolocation.Country);
					}

					return builder.ToString();
				}
			}

			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture){
			return DependencyProperty.UnsetValue;
		}
	}
}
