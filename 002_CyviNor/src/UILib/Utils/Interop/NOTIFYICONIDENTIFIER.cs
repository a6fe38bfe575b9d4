/*
 * Holds a window handle, a numeric ID, a GUID and a size value, with value equality over all four
 * fields. The == and != operators route through the typed Equals, and GetHashCode hashes the same
 * fields, so equal instances hash alike in sets and dictionaries.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Interop;

namespace UILib.Utils.Interop
{
    public struct NOTIFYICONIDENTIFIER : IEquatable<NOTIFYICONIDENTIFIER>
    {
        /// <summary>
        /// This size value is part of equality, so two identifiers that differ only here compare
        /// unequal.
        /// </summary>
        public uint cbSize;
        public IntPtr hWnd;
        public uint uID;
        public Guid guidItem;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator ==(NOTIFYICONIDENTIFIER left, NOTIFYICONIDENTIFIER right)
        {
            return left.Equals(right);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !=(NOTIFYICONIDENTIFIER left, NOTIFYICONIDENTIFIER right)
        {
            return !(left == right);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            // A null or a boxed value of another type fails the pattern test, so the result is
            // false before the cast runs.
            return obj is NOTIFYICONIDENTIFIER && Equals((NOTIFYICONIDENTIFIER)obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            return (cbSize, hWnd, uID, guidItem).GetHashCode();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(NOTIFYICONIDENTIFIER other)
        {
            return
                cbSize == other.cbSize &&
                hWnd == other.hWnd &&
                uID == other.uID &&
                guidItem == other.guidItem;
        }
    }
}
