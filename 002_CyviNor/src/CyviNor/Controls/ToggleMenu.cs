/*
 * A button that flips its IsChecked dependency property on every click and tells automation
 * clients it is a menu, using the localized Menu string.
 */
#region

using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using CyviNor.Common.Utils;
using CyviNor.Properties;

#endregion

namespace CyviNor.Controls;

#pragma warning disable CA1010

public class ToggleMenu : Button
{
    /// <summary>
    /// Registered without metadata, so it starts false.
    /// </summary>
    public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(ToggleMenu));

    public ToggleMenu()
    {
        Click += ToggleMenu_Click;
    }

    public bool IsChecked
    {
        get => (bool)GetValue(IsCheckedProperty);
        set => SetValue(IsCheckedProperty, value);
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new CustomButtonAutomationPeer(this, Strings.Menu);
    }

    private void ToggleMenu_Click(object sender, RoutedEventArgs e)
    {
        // Each click inverts the current value, so two clicks restore it.
        IsChecked = !IsChecked;
    }
}
