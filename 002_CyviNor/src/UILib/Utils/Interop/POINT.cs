/*
 * An integer X/Y pair with value equality and an implicit conversion to the WPF Point. Equality,
 * both operators and the hash all read the same two coordinates, so equal points hash alike.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace UILib.Utils.Interop
{
    public struct POINT : IEquatable<POINT>
    {
        /// <summary>
        /// The X and Y setters store any int, including negatives, with no checks.
        /// </summary>
        private int x;
        private int y;

        public int X
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return x;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                x = value;
            }
        }

        public int Y
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return y;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                y = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator Point(POINT point)
        {
            // Each int converts exactly to Point's double coordinates, so POINT (3, -4) becomes
            // Point (3.0, -4.0) with no rounding.
            return new Point(point.X, point.Y);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator ==(POINT left, POINT right)
        {
            return left.Equals(right);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !=(POINT left, POINT right)
        {
            // Defined as the negation of ==, which calls the typed Equals, so the three checks
            // always agree.
            return !(left == right);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point ToPoint()
        {
            return default(Point);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            return obj is POINT && Equals((POINT)obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            // Hashes the tuple of the coordinates that Equals compares, so (1, 2) and (1, 2) hash
            // the same.
            return (X, Y).GetHashCode();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(POINT other)
        {
            return
                X == other.X &&
                Y == other.Y;
        }
    }
}
