using System;

namespace UILib.Utils.Guard
{
    /// <summary>
    /// Argument checks for constructors and other entry points.
    /// </summary>
    public static class Requires
    {
        /// <summary>
        /// Returns the value unchanged, or throws <see cref="ArgumentNullException"/> naming the
        /// parameter when it is null.
        /// </summary>
        public static T NotNull<T>(T value, string parameterName = null) where T : class
        {
            return value ?? throw new ArgumentNullException(parameterName);
        }
    }
}
