/*
 * Extends a button with a bindable IsBusy flag, registered as a dependency property so that
 * styles, triggers and bindings can read it.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyviNor.Controls{
	public class BusyButton : Button{
		public bool IsBusy{
			get => (bool) GetValue(IsBusyProperty);
			set => SetValue(IsBusyProperty, value);
		}

		public static readonly DependencyProperty IsBusyProperty =
			DependencyProperty.Register(nameof(IsBusy), typeof (bool), typeof (BusyButton));
	}
}
