// Stand-in for XAML Map Control's map projections: Web Mercator, with map coordinates in degree units.
using System;
using System.Windows;

namespace MapControl
{
    /// <summary>
    /// Turns locations into flat map coordinates and back. Map x grows east and map y grows
    /// north; one unit is one degree of longitude at the equator.
    /// </summary>
    public abstract class MapProjection
    {
        /// <summary>The highest latitude the projection can show.</summary>
        public abstract double MaxLatitude { get; }

        /// <summary>How much the map is stretched at <paramref name="location"/>, compared with the equator, in x and y.</summary>
        public abstract Vector GetRelativeScale(Location location);

        public abstract Point LocationToMap(Location location);

        public abstract Location MapToLocation(Point point);
    }

    public class WebMercatorProjection : MapProjection
    {
        private const double Rad = Math.PI / 180d;

        /// <summary>atan(sinh(pi)), about 85.0511: the latitude where the square world map ends.</summary>
        public override double MaxLatitude { get; } = Math.Atan(Math.Sinh(Math.PI)) / Rad;

        public override Vector GetRelativeScale(Location location)
        {
            var k = 1d / Math.Cos(location.Latitude * Rad);
            return new Vector(k, k);
        }

        public override Point LocationToMap(Location location)
        {
            var latitude = Math.Min(Math.Max(location.Latitude, -MaxLatitude), MaxLatitude);
            return new Point(location.Longitude, Math.Log(Math.Tan(Math.PI / 4d + latitude * Rad / 2d)) / Rad);
        }

        public override Location MapToLocation(Point point) =>
            new Location(90d - 2d * Math.Atan(Math.Exp(-point.Y * Rad)) / Rad, point.X);
    }
}
