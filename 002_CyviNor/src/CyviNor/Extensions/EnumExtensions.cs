/*
 * Reports through reflection whether an enum value's declared field carries ObsoleteAttribute.
 */
using System;
using System.Reflection;

namespace CyviNor.Extensions
{
    public static class EnumExtensions
    {
        public static bool IsObsolete(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            // Inherited attributes are not searched; any count above zero means obsolete.
            var attributes = (ObsoleteAttribute[])field.GetCustomAttributes(typeof(ObsoleteAttribute), false);

            return attributes != null && attributes.Length > 0;
        }
    }
}
