/*
 * Closes BooleanToTypeConverter over ImageSource and adds no members of its own.
 */
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace UILib.Converters
{
    public class BooleanToImageSourceConverter : BooleanToTypeConverter<ImageSource>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BooleanToImageSourceConverter()
        {
        }
    }
}
