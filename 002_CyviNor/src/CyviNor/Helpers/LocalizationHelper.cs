/*
 * Wraps WPFLocalizeExtension lookups so code can read a localized resource by key from the shared
 * LocalizeDictionary instance, either as a chosen type or as a string.
 */
using System.Runtime.CompilerServices;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;

namespace CyviNor.Helpers
{
    public static class LocalizationHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T GetValue<T>(string key)
        {
            return LocExtension.GetLocalizedValue<T>(key, LocalizeDictionary.Instance, null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Get(string key)
        {
            // Same lookup as GetValue with the type fixed to string.
            return LocExtension.GetLocalizedValue<string>(key, LocalizeDictionary.Instance, null, null);
        }
    }
}
