/*
 * Picks the taskbar icon from two bound values, connection status first and the first-run flag
 * second, by looking up named images in the application resources. A true first-run flag overrides
 * the status with the gray icon. Otherwise connected, connecting and off map to green, yellow and
 * red, and any other status also shows red. Fewer than two values or the wrong types give
 * UnsetValue.
 */
using System;


using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using VpnSDK.Enums;

namespace CyviNor.Converters{
	public class TaskBarIconSourceConverter : IMultiValueConverter{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture){
			if (values is not{ Length: >= 2 }){
				return DependencyProperty.UnsetValue;
			}

			//
			// 0 ConnectionStatus
			// 1 HasCompletedFirstRun
			//

			ConnectionStatus connectionStatus;

			object value = values[0];

			if (value is ConnectionStatus){
				connectionStatus = (ConnectionStatus) value;

				value = values[1];
				if (value is bool){
					var isFirstRun = (bool) value;
					if (isFirstRun){
						// The resource indexer gives null for a missing key, and the as-cast gives
						// null for a non-image, so the result is then null rather than UnsetValue.
						return Application.Current.Resources["Images::IconFirstRunGray"] as ImageSource;
					}

					return connectionStatus switch{
						ConnectionStatus.Connected => Application.Current.Resources["Images::IconOnGreen"] as ImageSource,
						ConnectionStatus.Connecting => Application.Current.Resources["Images::IconConnectingYellow"] as ImageSource,
						ConnectionStatus.Off => Application.Current.Resources["Images::IconOffRed"] as ImageSource,
						_ => Application.Current.Resources["Images::IconOffRed"] as ImageSource
					};
				}
			}

			return DependencyProperty.UnsetValue;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture){
			throw new NotImplementedException();
		}
	}
}
