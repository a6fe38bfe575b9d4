/*
 * Draws a watermark over a control as an overlay that takes no clicks and holds one
 * ContentPresenter. The constructor places the content at the control's top and left padding and
 * centres it fully for item controls other than ComboBox. It also binds the overlay's Visibility
 * to the control's IsVisible. Layout measures the content at the control's current render size and
 * stretches it over the arranged area.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace UILibUtils
{
    /// <summary>
    /// Creates the watermark-effect.
    /// </summary>
    internal class WatermarkAdorner : Adorner
    {
        private readonly ContentPresenter contentPresenter;

        public WatermarkAdorner(UIElement adornedElement, object watermark)
            : base(adornedElement)
        {
            this.IsHitTestVisible = false;

            // The adorned element is read as a Control for its Padding, so it must be a Control;
            // the padding is copied once, and later changes to it are not picked up.
            this.contentPresenter = new ContentPresenter()
            {
                Content = watermark,
                VerticalAlignment = VerticalAlignment.Center,
                Opacity = 0.8,
                Margin = new Thickness(Control.Padding.Left, Control.Padding.Top, 0d, 0d)
            };

            if (Control is ItemsControl && !(Control is ComboBox))
            {
                this.contentPresenter.VerticalAlignment = VerticalAlignment.Center;
                this.contentPresenter.HorizontalAlignment = HorizontalAlignment.Center;
            }

            // Follows the adorned element's IsVisible through a boolean converter, so the overlay
            // disappears when the control is hidden.
            this.SetBinding(VisibilityProperty, new Binding("IsVisible") { Source = adornedElement, Converter = new BooleanToVisibilityConverter() });
        }

        public object Watermark
        {
            get
            {
                return this.contentPresenter.Content;
            }
            set
            {
                this.contentPresenter.Content = value;
            }
        }

        protected override int VisualChildrenCount { get { return 1; } }

        private Control Control
        {
            get
            {
                return (Control)this.AdornedElement;
            }
        }

        /// <summary>
        /// The index is ignored because VisualChildrenCount is always 1.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return this.contentPresenter;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The constraint goes unused; the size follows the control's RenderSize, which is zero
            // before the control's first layout.
            this.contentPresenter.Measure(this.Control.RenderSize);
            return this.Control.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            this.contentPresenter.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
