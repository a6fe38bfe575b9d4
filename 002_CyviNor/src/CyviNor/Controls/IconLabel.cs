/*
 * Extends Label with six icon settings stored as dependency properties: a brush, a style, two
 * alignments, a width and a height. Nothing in the class reads them. Styles, templates or bindings
 * set and use the values, and the control otherwise behaves as a plain Label.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyviNor.Controls
{
    /// <summary>
    /// Label with Icon
    /// </summary>
    public class IconLabel : Label
    {
        #region Properties

        /// <summary>
        /// Registered without metadata, so the default is null, and a change causes no re-layout or
        /// re-render on its own. The same holds for the icon style below.
        /// </summary>
        public static readonly DependencyProperty IconBrushProperty = DependencyProperty.Register(nameof(IconBrush), typeof(Brush), typeof(IconLabel));
        public Brush IconBrush
        {
            get => (Brush)GetValue(IconBrushProperty);
            set => SetValue(IconBrushProperty, value);
        }

        public static readonly DependencyProperty IconStyleProperty = DependencyProperty.Register(nameof(IconStyle), typeof(Style), typeof(IconLabel));
        public Style IconStyle
        {
            get => (Style)GetValue(IconStyleProperty);
            set => SetValue(IconStyleProperty, value);
        }

        /// <summary>
        /// With no metadata, the alignments default to the enum's zero value: Left here, and Top
        /// for the vertical one.
        /// </summary>
        public static readonly DependencyProperty IconHorizontalAlignmentProperty = DependencyProperty.Register(nameof(IconHorizontalAlignment), typeof(HorizontalAlignment), typeof(IconLabel));
        public HorizontalAlignment IconHorizontalAlignment
        {
            get => (HorizontalAlignment)GetValue(IconHorizontalAlignmentProperty);
            set => SetValue(IconHorizontalAlignmentProperty, value);
        }

        public static readonly DependencyProperty IconVerticalAlignmentProperty = DependencyProperty.Register(nameof(IconVerticalAlignment), typeof(VerticalAlignment), typeof(IconLabel));
        public VerticalAlignment IconVerticalAlignment
        {
            get => (VerticalAlignment)GetValue(IconVerticalAlignmentProperty);
            set => SetValue(IconVerticalAlignmentProperty, value);
        }

        /// <summary>
        /// Defaults to 0.0 rather than NaN, so an icon whose width is bound to this stays
        /// zero-width unless a value is set. IconHeight behaves the same way.
        /// </summary>
        public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register(nameof(IconWidth), typeof(double), typeof(IconLabel));
        public double IconWidth
        {
            get => (double)GetValue(IconWidthProperty);
            set => SetValue(IconWidthProperty, value);
        }

        public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register(nameof(IconHeight), typeof(double), typeof(IconLabel));
        public double IconHeight
        {
            get => (double)GetValue(IconHeightProperty);
            set => SetValue(IconHeightProperty, value);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public IconLabel()
        { }
        #endregion
    }
}
