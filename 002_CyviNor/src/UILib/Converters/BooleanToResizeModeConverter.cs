/*
 * Closes BooleanToTypeConverter over ResizeMode and adds no members of its own.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace UILib.Converters
{
    public class BooleanToResizeModeConverter : BooleanToTypeConverter<ResizeMode>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BooleanToResizeModeConverter()
        {
        }
    }
}
