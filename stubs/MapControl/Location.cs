// Stand-in for XAML Map Control's Location: a geographic position in degrees.
using System;

namespace MapControl
{
    public class Location : IEquatable<Location>
    {
        private double _latitude;

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>Degrees, clamped to [-90, 90].</summary>
        public double Latitude
        {
            get => _latitude;
            set => _latitude = Math.Min(Math.Max(value, -90d), 90d);
        }

        public double Longitude { get; set; }

        public bool Equals(Location other) =>
            other is not null && other.Latitude.Equals(Latitude) && other.Longitude.Equals(Longitude);

        public override bool Equals(object obj) => Equals(obj as Location);

        public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);
    }
}
