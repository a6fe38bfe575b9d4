/*
 * Declares a WPF attached property that lets any DependencyObject carry a VpnSDK ConnectionStatus
 * value. XAML and bindings read and write it through the static Get/Set pair, which follows the
 * naming that attached properties require.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using CyviNor.ViewModels;
using VpnSDK.Enums;

namespace CyviNor.Behaviors
{
	public class ConnectionStatusBehaviour
	{
		/// <summary>
		/// No metadata is registered, so the default is the enum's zero value and a change runs no
		/// callback.
		/// </summary>
		public static readonly DependencyProperty CurrentConnectionStatusProperty = DependencyProperty.RegisterAttached("CurrentConnectionStatus", typeof(ConnectionStatus), typeof(ConnectionStatusBehaviour));

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public static ConnectionStatus GetCurrentConnectionStatus(DependencyObject obj)
		{
			return (ConnectionStatus)obj.GetValue(CurrentConnectionStatusProperty);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetCurrentConnectionStatus(DependencyObject obj, ConnectionStatus value)
		{
			obj.SetValue(CurrentConnectionStatusProperty, value);
		}
	}
}
