/*
 * Turns a location value into display text in country, city or server form, taken from the binding
 * parameter or, with no parameter, from the value's own interface. Best-available values and
 * values whose text is empty show the fastest-available label in country form and empty text in
 * city or server form. Other location components show their name, and IsDetailed adds the country
 * to cities and servers. Anything unmatched returns UnsetValue, so the binding falls back.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using VpnSDK.Interfaces;

using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CyviNor.ViewModels;
using CyviNor.Properties;

namespace CyviNor.Converters{
	public class LocationToStringConverter : IValueConverter{
		public bool IsDetailed{ get; set; }

		[SuppressMessage("ReSharper", "PatternIsRedundant")]
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture){
			LocationToStringType type = LocationToStringType.Country;

			if (parameter is string parameterString){
				// Parsing ignores case, so "city" or "CITY" both select the city form.
				Enum.TryParse(parameterString, true, out type);
			}
			else if (parameter == null){
				// A value that matches none of the three interfaces keeps the Country form set
				// above.
				type = value switch{
					ICountry => LocationToStringType.Country,
					ICity => LocationToStringType.City,
					IServer => LocationToStringType.Server,
					_ => type
				};
			}

			//Best Available Location Component?
			if (value is IBestAvailableLocationComponent || string.IsNullOrEmpty(value?.ToString())){
				// A form other than these three skips this block and goes on to the location
				// checks below.
				switch (type){
					case LocationToStringType.Country:
						return Strings.FastestAvailable;
					case LocationToStringType.City:
						return string.Empty;
					case LocationToStringType.Server:
						return string.Empty;
				}
			}

			//Country/City/Server Interface
			if (value is ILocationComponent){
				ILocationComponent locationComponent = value as ILocationComponent;

				switch (type){
					case LocationToStringType.Country:
						if (!string.IsNullOrEmpty(locationComponent!.CountryName)){
							return locationComponent.CountryName;
						}
						else{
							return Strings.FastestAvailable;
						}

					case LocationToStringType.City:
						if (!string.IsNullOrEmpty(locationComponent!.CityName)){
							// E.g. city Oslo in Norway gives "Oslo, Norway" when detailed,
							// otherwise "Oslo".
							return IsDetailed ? $"{locationComponent.CityName}, {locationComponent.CountryName}" : locationComponent.CityName;
						}
						else{
							return Strings.FastestAvailable;
						}

					// A location that is not a server falls out of this case and reaches
					// UnsetValue.
					case LocationToStringType.Server:
						if (locationComponent is IServer){
							IServer server = locationComponent as IServer;
							if (!string.IsNullOrEmpty(server!.Hostname)){
								// E.g. a server "host1" in Norway gives "Norway (Server: host1)"
								// when detailed, otherwise "host1".
								return IsDetailed ? $"{locationComponent.CountryName} (Server: {server.Hostname})" : server.Hostname;
							}
							else{
								return Strings.FastestAvailable;
							}
						}
						break;
				}
			}

			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture){
			return DependencyProperty.UnsetValue;
		}
	}
}
