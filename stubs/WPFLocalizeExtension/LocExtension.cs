// Stand-in for WPFLocalizeExtension's LocExtension: the static lookups of a localized value by key.
using System.Windows;
using System.Windows.Data;
using WPFLocalizeExtension.Engine;

namespace WPFLocalizeExtension.Extensions
{
    public class LocExtension
    {
        /// <summary>
        /// The value under <paramref name="key"/> for <see cref="LocalizeDictionary.SpecificCulture"/>,
        /// passed through <paramref name="converter"/> when given; default(T) when missing or not a T.
        /// </summary>
        public static T GetLocalizedValue<T>(string key, IValueConverter converter = null, object converterParameter = null)
        {
            var dictionary = LocalizeDictionary.Instance;
            var value = dictionary.GetLocalizedObject(key);
            if (converter != null)
            {
                value = converter.Convert(value, typeof(T), converterParameter, dictionary.SpecificCulture);
            }
            return value is T result ? result : default;
        }

        /// <summary>As above; <paramref name="target"/> is where the value is meant for, and does not change the lookup.</summary>
        public static T GetLocalizedValue<T>(string key, DependencyObject target, IValueConverter converter = null, object converterParameter = null) =>
            GetLocalizedValue<T>(key, converter, converterParameter);
    }
}
