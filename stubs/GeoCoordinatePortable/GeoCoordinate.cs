// Stand-in for GeoCoordinatePortable: a latitude/longitude pair, "unknown" (NaN) by default, range-checked.
using System;

namespace GeoCoordinatePortable
{
    public class GeoCoordinate : IEquatable<GeoCoordinate>
    {
        private const double EarthRadiusMetres = 6371008.8;
        private double _latitude = double.NaN;
        private double _longitude = double.NaN;

        public GeoCoordinate()
        {
        }

        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>Degrees in [-90, 90]; NaN means unknown.</summary>
        public double Latitude
        {
            get => _latitude;
            set
            {
                if (value > 90.0 || value < -90.0)
                {
                    throw new ArgumentOutOfRangeException(nameof(Latitude), "Latitude must be between -90 and 90.");
                }
                _latitude = value;
            }
        }

        /// <summary>Degrees in [-180, 180]; NaN means unknown.</summary>
        public double Longitude
        {
            get => _longitude;
            set
            {
                if (value > 180.0 || value < -180.0)
                {
                    throw new ArgumentOutOfRangeException(nameof(Longitude), "Longitude must be between -180 and 180.");
                }
                _longitude = value;
            }
        }

        public bool IsUnknown => double.IsNaN(_latitude) || double.IsNaN(_longitude);

        /// <summary>Great-circle (haversine) distance in metres.</summary>
        public double GetDistanceTo(GeoCoordinate other)
        {
            if (other == null || IsUnknown || other.IsUnknown)
            {
                throw new ArgumentException("Both coordinates must be known.", nameof(other));
            }
            double lat1 = _latitude * Math.PI / 180.0, lat2 = other._latitude * Math.PI / 180.0;
            double dLat = lat2 - lat1, dLon = (other._longitude - _longitude) * Math.PI / 180.0;
            double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2), 2);
            return EarthRadiusMetres * 2 * Math.Atan2(Math.Sqrt(h), Math.Sqrt(1 - h));
        }

        public bool Equals(GeoCoordinate other) =>
            other is not null && _latitude.Equals(other._latitude) && _longitude.Equals(other._longitude);

        public override bool Equals(object obj) => Equals(obj as GeoCoordinate);

        public override int GetHashCode() => HashCode.Combine(_latitude, _longitude);
    }
}
