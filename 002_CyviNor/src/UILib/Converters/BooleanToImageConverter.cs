/*
 * Closes BooleanToTypeConverter over DrawingImage and adds no members of its own.
 */
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace UILib.Converters
{
    public class BooleanToImageConverter : BooleanToTypeConverter<DrawingImage>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BooleanToImageConverter()
        {
        }
    }
}
