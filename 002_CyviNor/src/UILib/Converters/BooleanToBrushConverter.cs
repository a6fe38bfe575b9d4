/*
 * Closes BooleanToTypeConverter over SolidColorBrush and adds no members of its own.
 */
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace UILib.Converters
{
    public class BooleanToBrushConverter : BooleanToTypeConverter<SolidColorBrush>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BooleanToBrushConverter()
        {
        }
    }
}
