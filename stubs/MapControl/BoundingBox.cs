// Stand-in for XAML Map Control's BoundingBox: a latitude/longitude rectangle in degrees.
namespace MapControl
{
    public class BoundingBox
    {
        public BoundingBox(double south, double west, double north, double east)
        {
            South = south;
            West = west;
            North = north;
            East = east;
        }

        public double South { get; set; }

        public double West { get; set; }

        public double North { get; set; }

        public double East { get; set; }

        public double Height => North - South;
    }
}
