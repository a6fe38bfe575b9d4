/*
 * Derives from BooleanToTypeConverter over nullable bool and sets TrueValue to false and
 * FalseValue to true.
 */
using System.Runtime.CompilerServices;

namespace UILib.Converters
{
    public class BooleanInverseConverter : BooleanToTypeConverter<bool?>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BooleanInverseConverter()
        {
            TrueValue = false;
            FalseValue = true;
        }
    }
}
