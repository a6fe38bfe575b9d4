/*
 * Attached property that moves keyboard focus to an element when its IsFocused value turns true,
 * and places a text box's caret after its last character.
 */
using System.Windows;
using System.Windows.Controls;

namespace UILib.Utils;

public static class FocusedExtension
{
    public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusedExtension), new PropertyMetadata(false, IsFocusChanged));

    public static bool GetIsFocused(DependencyObject element)
    {
        return (bool)element?.GetValue(IsFocusedProperty);
    }

    public static void SetIsFocused(DependencyObject element, bool value)
    {
        element?.SetValue(IsFocusedProperty, value);
    }

    private static void IsFocusChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
    {
        // Only a change to true acts. The value must go back to false before another true will
        // refocus, and setting false takes no focus away.
        if ((bool)e.NewValue)
        {
            (element as UIElement).Focus();

            if (element is TextBox tb)
                tb.CaretIndex = tb.Text.Length;
        }
    }
}
