/*
 * Detects a double tap by comparing each stylus system gesture with the previous one, kept in
 * static fields shared by every caller and element.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace CyviNor.Extensions
{
    public static class StylusSystemGestureExtension
    {
        private static Point? _lastTapLocation;
        private static int _lastTimestamp;
        public static bool IsDoubleTap(this StylusSystemGestureEventArgs e, IInputElement relativeTo)
        {
            Point newTapLocation = e.GetPosition(relativeTo);
            Boolean areCloseTaps = false;
            if (_lastTapLocation.HasValue)
            {
                // Taps count as close when under 40 units apart, measured relative to relativeTo;
                // with no stored location they are not close.
                areCloseTaps = Math.Abs(Point.Subtract(newTapLocation, _lastTapLocation.Value).Length) < 40;
            }
            _lastTapLocation = newTapLocation;
            bool areCloseTimestamps = (e.Timestamp - _lastTimestamp) < 700;

            // Clearing the location after a match stops a third quick tap from pairing with the
            // second: taps at 0, 300 and 600 ms report only one double tap.
            if (areCloseTimestamps && areCloseTaps)
            {
                // Clear out the last tap;
                _lastTapLocation = null;
            }
            _lastTimestamp = e.Timestamp;

            // Signal a double tap when both, distance and time between taps are close together
            return areCloseTaps && areCloseTimestamps;
        }
    }
}
