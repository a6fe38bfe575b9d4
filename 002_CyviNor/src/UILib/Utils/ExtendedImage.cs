/*
 * Extends the WPF Image control with three brush properties, each paired with a colour property
 * that mirrors that brush's Color, plus a free text property. The colours stay in step by two
 * routes. The CLR setters of Brush, Brush2 and Brush3 write both values, and the shared
 * OnBrushChanged callback does the same when a brush dependency property changes in any way.
 * Styles and templates can then bind to a plain Color as well as to the brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace UILib.Utils;

public class ExtendedImage : Image
{
    /// <summary>
    /// Each brush defaults to a white brush to match the white colour defaults. A default value
    /// raises no change callback, so brush and colour agree at the start only because both defaults
    /// are white.
    /// </summary>
    public static readonly DependencyProperty BrushProperty = DependencyProperty.RegisterAttached("Brush", typeof(SolidColorBrush), typeof(ExtendedImage), new(new SolidColorBrush(Colors.White), OnBrushChanged));
    public static readonly DependencyProperty Brush2Property = DependencyProperty.RegisterAttached("Brush2", typeof(SolidColorBrush), typeof(ExtendedImage), new(new SolidColorBrush(Colors.White), OnBrushChanged));
    public static readonly DependencyProperty Brush3Property = DependencyProperty.RegisterAttached("Brush3", typeof(SolidColorBrush), typeof(ExtendedImage), new(new SolidColorBrush(Colors.White), OnBrushChanged));
    public static readonly DependencyProperty ColorProperty = DependencyProperty.RegisterAttached("Color", typeof(Color), typeof(ExtendedImage), new(Colors.White));
    public static readonly DependencyProperty Color2Property = DependencyProperty.RegisterAttached("Color2", typeof(Color), typeof(ExtendedImage), new(Colors.White));
    public static readonly DependencyProperty Color3Property = DependencyProperty.RegisterAttached("Color3", typeof(Color), typeof(ExtendedImage), new(Colors.White));
    public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached("Text", typeof(string), typeof(ExtendedImage), new(string.Empty));

    public ExtendedImage()
    {
    }

    public SolidColorBrush Brush
    {
        get => (SolidColorBrush)GetValue(BrushProperty);
        // Color also follows a SetValue, style or binding on BrushProperty, through OnBrushChanged.
        set
        {
            SetValue(BrushProperty, value);
            SetValue(ColorProperty, value.Color);
        }
    }

    public SolidColorBrush Brush2
    {
        get => (SolidColorBrush)GetValue(Brush2Property);
        set
        {
            SetValue(Brush2Property, value);
            SetValue(Color2Property, value.Color);
        }
    }

    public SolidColorBrush Brush3
    {
        get => (SolidColorBrush)GetValue(Brush3Property);
        set
        {
            SetValue(Brush3Property, value);
            SetValue(Color3Property, value.Color);
        }
    }

    /// <summary>
    /// Read-only from outside; it holds the Color of the last brush assigned to Brush.
    /// </summary>
    public Color Color
    {
        get => (Color)GetValue(ColorProperty);
        private set => SetValue(ColorProperty, value);
    }

    public Color Color2
    {
        get => (Color)GetValue(Color2Property);
        private set => SetValue(Color2Property, value);
    }

    public Color Color3
    {
        get => (Color)GetValue(Color3Property);
        private set => SetValue(Color3Property, value);
    }

    public string Text
    {
        // Text reads through as, so a non-string value stored in TextProperty comes back as null
        // instead of throwing.
        get => GetValue(TextProperty) as string;
        set => SetValue(TextProperty, value);
    }

    /// <summary>
    /// Keeps each colour with its brush however the brush is set, as WPF sets styles and bindings
    /// without the CLR setters.
    /// </summary>
    private static void OnBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Any property other than Brush or Brush2 maps to Color3, so this callback must be
        // registered only on the three brush properties.
        var colorProperty = e.Property == BrushProperty ? ColorProperty : e.Property == Brush2Property ? Color2Property : Color3Property;
        // A null brush leaves the paired colour at its last value.
        if (e.NewValue is SolidColorBrush brush)
        {
            d.SetValue(colorProperty, brush.Color);
        }
    }
}
