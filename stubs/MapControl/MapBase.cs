// Stand-in for XAML Map Control's MapBase: the map's view state (centre, zoom, heading) and its Web Mercator view math; it draws no tiles.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MapControl
{
    /// <summary>
    /// The view shows <see cref="Center"/> in its middle at 256 * 2^ZoomLevel pixels per 360
    /// degrees of longitude, turned by <see cref="Heading"/> degrees. There is no animation: each
    /// Target* property is applied at once and follows its plain counterpart.
    /// </summary>
    public class MapBase : MapPanel
    {
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register(
            nameof(Center), typeof(Location), typeof(MapBase),
            new FrameworkPropertyMetadata(new Location(0d, 0d), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((MapBase)d).Sync(TargetCenterProperty, e.NewValue, true), (d, v) => ((MapBase)d).CoerceLocation(v)));

        public static readonly DependencyProperty TargetCenterProperty = DependencyProperty.Register(
            nameof(TargetCenter), typeof(Location), typeof(MapBase),
            new FrameworkPropertyMetadata(new Location(0d, 0d), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((MapBase)d).Sync(CenterProperty, e.NewValue, false), (d, v) => ((MapBase)d).CoerceLocation(v)));

        public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register(
            nameof(ZoomLevel), typeof(double), typeof(MapBase),
            new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((MapBase)d).Sync(TargetZoomLevelProperty, e.NewValue, true), (d, v) => ((MapBase)d).CoerceZoomLevel(v)));

        public static readonly DependencyProperty TargetZoomLevelProperty = DependencyProperty.Register(
            nameof(TargetZoomLevel), typeof(double), typeof(MapBase),
            new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((MapBase)d).Sync(ZoomLevelProperty, e.NewValue, false), (d, v) => ((MapBase)d).CoerceZoomLevel(v)));

        public static readonly DependencyProperty MinZoomLevelProperty = DependencyProperty.Register(
            nameof(MinZoomLevel), typeof(double), typeof(MapBase), new PropertyMetadata(1d, OnZoomLimitChanged));

        public static readonly DependencyProperty MaxZoomLevelProperty = DependencyProperty.Register(
            nameof(MaxZoomLevel), typeof(double), typeof(MapBase), new PropertyMetadata(20d, OnZoomLimitChanged));

        /// <summary>Degrees clockwise from north of the view's up direction, kept in [0, 360).</summary>
        public static readonly DependencyProperty HeadingProperty = DependencyProperty.Register(
            nameof(Heading), typeof(double), typeof(MapBase),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((MapBase)d).OnViewportChanged(), (d, v) => ((double)v % 360d + 360d) % 360d));

        /// <summary>The base layer (for example a MapTileLayer), kept as the bottom child.</summary>
        public static readonly DependencyProperty MapLayerProperty = DependencyProperty.Register(
            nameof(MapLayer), typeof(UIElement), typeof(MapBase),
            new PropertyMetadata(null, (d, e) => ((MapBase)d).OnMapLayerChanged((UIElement)e.OldValue, (UIElement)e.NewValue)));

        private Size _viewSize;

        static MapBase()
        {
            // Transparent rather than null, so the empty map still receives mouse and touch input.
            BackgroundProperty.OverrideMetadata(typeof(MapBase), new FrameworkPropertyMetadata(Brushes.Transparent));
            ClipToBoundsProperty.OverrideMetadata(typeof(MapBase), new FrameworkPropertyMetadata(true));
        }

        public MapBase()
        {
            SetValue(ParentMapProperty, this);
        }

        /// <summary>
        /// In this stub the event is internal and is raised with EventArgs.Empty, unlike XAML Map
        /// Control, where ViewportChanged is public and passes ViewportChangedEventArgs.
        /// </summary>
        internal event EventHandler ViewportChanged;

        /// <summary>
        /// This stub fixes the projection to Web Mercator and makes it read-only, unlike XAML Map
        /// Control, where MapProjection is a dependency property that can be set.
        /// </summary>
        public MapProjection MapProjection { get; } = new WebMercatorProjection();

        public Location Center { get => (Location)GetValue(CenterProperty); set => SetValue(CenterProperty, value); }

        public Location TargetCenter { get => (Location)GetValue(TargetCenterProperty); set => SetValue(TargetCenterProperty, value); }

        public double ZoomLevel { get => (double)GetValue(ZoomLevelProperty); set => SetValue(ZoomLevelProperty, value); }

        public double TargetZoomLevel { get => (double)GetValue(TargetZoomLevelProperty); set => SetValue(TargetZoomLevelProperty, value); }

        public double MinZoomLevel { get => (double)GetValue(MinZoomLevelProperty); set => SetValue(MinZoomLevelProperty, value); }

        public double MaxZoomLevel { get => (double)GetValue(MaxZoomLevelProperty); set => SetValue(MaxZoomLevelProperty, value); }

        public double Heading { get => (double)GetValue(HeadingProperty); set => SetValue(HeadingProperty, value); }

        public UIElement MapLayer { get => (UIElement)GetValue(MapLayerProperty); set => SetValue(MapLayerProperty, value); }

        /// <summary>Pixels per map unit (one degree of longitude at the equator).</summary>
        private double ViewScale => 256d * Math.Pow(2d, ZoomLevel) / 360d;

        private Point ViewCenter => new Point(_viewSize.Width / 2d, _viewSize.Height / 2d);

        public Point LocationToView(Location location)
        {
            var center = MapProjection.LocationToMap(Center);
            var point = MapProjection.LocationToMap(location);
            return ViewCenter + Rotate(new Vector(point.X - center.X, center.Y - point.Y) * ViewScale, -Heading);
        }

        public Location ViewToLocation(Point point)
        {
            var center = MapProjection.LocationToMap(Center);
            var offset = Rotate(point - ViewCenter, Heading) / ViewScale;
            return MapProjection.MapToLocation(new Point(center.X + offset.X, center.Y - offset.Y));
        }

        /// <summary>The smallest latitude/longitude box holding the four corners of <paramref name="rect"/>.</summary>
        public BoundingBox ViewRectToBoundingBox(Rect rect)
        {
            var corners = new[] { rect.TopLeft, rect.TopRight, rect.BottomLeft, rect.BottomRight }.Select(ViewToLocation).ToArray();
            return new BoundingBox(corners.Min(l => l.Latitude), corners.Min(l => l.Longitude),
                corners.Max(l => l.Latitude), corners.Max(l => l.Longitude));
        }

        /// <summary>Centres the box and, when it and the view have an area, picks the zoom level that just fits it; north up.</summary>
        public void ZoomToBounds(BoundingBox boundingBox)
        {
            var southWest = MapProjection.LocationToMap(new Location(boundingBox.South, boundingBox.West));
            var northEast = MapProjection.LocationToMap(new Location(boundingBox.North, boundingBox.East));
            var width = northEast.X - southWest.X;
            var height = northEast.Y - southWest.Y;
            SetCurrentValue(TargetCenterProperty, MapProjection.MapToLocation(new Point(southWest.X + width / 2d, southWest.Y + height / 2d)));
            if (width > 0d && height > 0d && _viewSize.Width > 0d && _viewSize.Height > 0d)
            {
                var scale = Math.Min(_viewSize.Width / width, _viewSize.Height / height);
                SetCurrentValue(TargetZoomLevelProperty, Math.Log(scale * 360d / 256d, 2d));
            }
            SetCurrentValue(HeadingProperty, 0d);
        }

        /// <summary>Sets the zoom level, keeping the location under <paramref name="center"/> in place.</summary>
        public void ZoomMap(Point center, double zoomLevel)
        {
            var location = ViewToLocation(center);
            SetCurrentValue(TargetZoomLevelProperty, zoomLevel);
            TranslateMap(center - LocationToView(location));
        }

        /// <summary>Moves the map content by <paramref name="translation"/> view pixels.</summary>
        public void TranslateMap(Vector translation)
        {
            if (translation.X != 0d || translation.Y != 0d)
            {
                SetCurrentValue(CenterProperty, ViewToLocation(ViewCenter - translation));
            }
        }

        /// <summary>
        /// Turns the content by <paramref name="rotation"/> degrees clockwise and scales it by
        /// <paramref name="scale"/> about <paramref name="center"/>, which then moves by <paramref name="translation"/>.
        /// </summary>
        public void TransformMap(Point center, Vector translation, double rotation, double scale)
        {
            var location = ViewToLocation(center);
            if (rotation != 0d)
            {
                SetCurrentValue(HeadingProperty, Heading - rotation);
            }
            if (scale > 0d && scale != 1d)
            {
                SetCurrentValue(ZoomLevelProperty, ZoomLevel + Math.Log(scale, 2d));
            }
            TranslateMap(center + translation - LocationToView(location));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (_viewSize != finalSize)
            {
                _viewSize = finalSize;
                ViewportChanged?.Invoke(this, EventArgs.Empty);
            }
            return base.ArrangeOverride(finalSize);
        }

        private static Vector Rotate(Vector vector, double degrees)
        {
            var matrix = Matrix.Identity;
            matrix.Rotate(degrees);
            return matrix.Transform(vector);
        }

        private static void OnZoomLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ZoomLevelProperty);
            d.CoerceValue(TargetZoomLevelProperty);
        }

        /// <summary>Copies a new value to its partner property; the plain (non-target) side also moves the view.</summary>
        private void Sync(DependencyProperty partner, object value, bool viewChanged)
        {
            if (!Equals(GetValue(partner), value))
            {
                SetCurrentValue(partner, value);
            }
            if (viewChanged)
            {
                OnViewportChanged();
            }
        }

        private object CoerceLocation(object value)
        {
            if (value is not Location location)
            {
                return DependencyProperty.UnsetValue;
            }
            var max = MapProjection.MaxLatitude;
            var latitude = Math.Min(Math.Max(location.Latitude, -max), max);
            var longitude = ((location.Longitude + 180d) % 360d + 360d) % 360d - 180d;
            return latitude == location.Latitude && longitude == location.Longitude ? location : new Location(latitude, longitude);
        }

        private object CoerceZoomLevel(object value) => Math.Min(Math.Max((double)value, MinZoomLevel), MaxZoomLevel);

        private void OnMapLayerChanged(UIElement oldLayer, UIElement newLayer)
        {
            if (oldLayer != null)
            {
                Children.Remove(oldLayer);
            }
            if (newLayer != null)
            {
                Children.Insert(0, newLayer);
            }
        }

        private void OnViewportChanged()
        {
            InvalidateArrange();
            ViewportChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
