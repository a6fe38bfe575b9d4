// Stand-in for XAML Map Control's MapPanel: places children that carry a Location at that location's view point.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MapControl
{
    /// <summary>
    /// Children with an attached <see cref="LocationProperty"/> are put on the map's view point of
    /// that location, aligned by their Horizontal/VerticalAlignment (Left/Top: the point is the
    /// element's left/top edge; Center/Stretch: its middle). Other children fill the panel.
    /// </summary>
    public class MapPanel : Panel
    {
        public static readonly DependencyProperty LocationProperty = DependencyProperty.RegisterAttached(
            "Location", typeof(Location), typeof(MapPanel),
            new PropertyMetadata(null, (d, e) => (d is Visual v ? VisualTreeHelper.GetParent(v) as MapPanel : null)?.InvalidateArrange()));

        /// <summary>The map a panel belongs to, inherited down the element tree from the MapBase.</summary>
        internal static readonly DependencyProperty ParentMapProperty = DependencyProperty.RegisterAttached(
            "ParentMap", typeof(MapBase), typeof(MapPanel),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnParentMapChanged));

        public static Location GetLocation(UIElement element) => (Location)element.GetValue(LocationProperty);

        public static void SetLocation(UIElement element, Location value) => element.SetValue(LocationProperty, value);

        protected override Size MeasureOverride(Size availableSize)
        {
            var unbounded = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(GetLocation(child) != null ? unbounded : availableSize);
            }
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var map = (MapBase)GetValue(ParentMapProperty);
            foreach (UIElement child in InternalChildren)
            {
                var location = GetLocation(child);
                if (location == null || map == null)
                {
                    child.Arrange(new Rect(finalSize));
                    continue;
                }
                var point = map.LocationToView(location);
                var size = child.DesiredSize;
                var element = child as FrameworkElement;
                var h = element?.HorizontalAlignment ?? HorizontalAlignment.Left;
                var v = element?.VerticalAlignment ?? VerticalAlignment.Top;
                var x = point.X - (h == HorizontalAlignment.Left ? 0d : h == HorizontalAlignment.Right ? size.Width : size.Width / 2d);
                var y = point.Y - (v == VerticalAlignment.Top ? 0d : v == VerticalAlignment.Bottom ? size.Height : size.Height / 2d);
                // An unknown (NaN) location hides the child instead of failing the layout.
                child.Arrange(double.IsFinite(x) && double.IsFinite(y) ? new Rect(new Point(x, y), size) : new Rect());
            }
            return finalSize;
        }

        private static void OnParentMapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MapPanel panel && d is not MapBase)
            {
                if (e.OldValue is MapBase oldMap)
                {
                    oldMap.ViewportChanged -= panel.OnViewportChanged;
                }
                if (e.NewValue is MapBase newMap)
                {
                    newMap.ViewportChanged += panel.OnViewportChanged;
                }
                panel.InvalidateArrange();
            }
        }

        private void OnViewportChanged(object sender, EventArgs e) => InvalidateArrange();
    }
}
