// Stand-in for GeoCoordinatePortable: a latitude/longitude pair, "unknown" (NaN) by default, range-checked.
using System;

namespace GeoCoordinatePortable
{
    /// <summary>
    /// Equals is not overridden in this stub, so two instances holding the same latitude and
    /// longitude compare unequal, unlike GeoCoordinatePortable, which compares those values.
    /// </summary>
    public class GeoCoordinate
    {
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
    }
}
