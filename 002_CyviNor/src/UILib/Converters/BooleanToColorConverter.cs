/*
 * Closes BooleanToTypeConverter over Color and adds no members of its own.
 */
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace UILib.Converters
{
    public class BooleanToColorConverter : BooleanToTypeConverter<Color>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BooleanToColorConverter()
        {
        }
    }
}
