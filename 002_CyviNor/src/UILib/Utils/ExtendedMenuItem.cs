/*
 * Extends the WPF MenuItem with three extra dependency properties: a style for the item's image, a
 * brush for colouring it, and a second text. Templates can bind to these. The class only stores
 * these values and adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UILib.Utils;

public class ExtendedMenuItem : MenuItem
{
    /// <summary>
    /// Defaults to a white brush. Unlike ExtendedImage, no callback derives a colour from it.
    /// </summary>
    public static readonly DependencyProperty ImageStyleColorProperty = DependencyProperty.RegisterAttached("ImageStyleColor", typeof(SolidColorBrush), typeof(ExtendedMenuItem), new(new SolidColorBrush(Colors.White)));
    public static readonly DependencyProperty ImageStyleProperty = DependencyProperty.RegisterAttached("ImageStyle", typeof(Style), typeof(ExtendedMenuItem), new((PropertyChangedCallback)null));
    public static readonly DependencyProperty SecondTextProperty = DependencyProperty.RegisterAttached("SecondText", typeof(string), typeof(ExtendedMenuItem), new(string.Empty));

    public ExtendedMenuItem()
    {
    }

    public Style ImageStyle
    {
        get => (Style)GetValue(ImageStyleProperty);
        set => SetValue(ImageStyleProperty, value);
    }

    public SolidColorBrush ImageStyleColor
    {
        get => (SolidColorBrush)GetValue(ImageStyleColorProperty);
        set => SetValue(ImageStyleColorProperty, value);
    }

    public string SecondText
    {
        get => (string)GetValue(SecondTextProperty);
        set => SetValue(SecondTextProperty, value);
    }
}
