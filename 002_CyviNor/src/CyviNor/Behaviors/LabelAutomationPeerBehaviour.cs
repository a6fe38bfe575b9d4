/*
 * Lets XAML push announcements to screen readers. Setting the attached NotifyText on a Label to
 * non-empty text raises a LiveRegionChanged automation event on that label's peer.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CyviNor.Behaviors
{
	public class LabelAutomationPeerBehaviour
	{
		public static readonly DependencyProperty NotifyTextProperty = DependencyProperty.RegisterAttached("NotifyText", typeof(string), typeof(LabelAutomationPeerBehaviour), new UIPropertyMetadata(string.Empty, OnNotifyTextChanged));

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public static string GetNotifyText(DependencyObject obj)
		{
			return (string)obj.GetValue(NotifyTextProperty);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetNotifyText(DependencyObject obj, string value)
		{
			obj.SetValue(NotifyTextProperty, value);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnNotifyTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Non-Label targets are ignored, and so are null or empty values. Clearing the text
			// therefore announces nothing.
			if (!(d is Label element) || string.IsNullOrEmpty(e.NewValue?.ToString()))
			{
				return;
			}
			// FromElement returns only a peer that has already been created, so the event is
			// skipped when none exists.
			AutomationPeer automationPeer = UIElementAutomationPeer.FromElement(element);
			automationPeer?.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
		}
	}
}
