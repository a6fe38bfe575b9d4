// Stand-in for WPFLocalizeExtension's LocExtension: the {lex:Loc Key} markup and the static lookups of a localized value by key.
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using WPFLocalizeExtension.Engine;

[assembly: XmlnsDefinition("http://wpflocalizeextension.codeplex.com", "WPFLocalizeExtension.Extensions")]
[assembly: XmlnsPrefix("http://wpflocalizeextension.codeplex.com", "lex")]

namespace WPFLocalizeExtension.Extensions
{
    public class LocExtension : MarkupExtension
    {
        public LocExtension()
        {
        }

        public LocExtension(string key)
        {
            Key = key;
        }

        public string Key { get; set; }

        /// <summary>
        /// Binds the target to the value under <see cref="Key"/>, so it follows culture changes.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) =>
            new Binding("[" + Key + "]") { Source = LocalizeDictionary.Instance, Mode = BindingMode.OneWay }.ProvideValue(serviceProvider);

        /// <summary>
        /// The value under <paramref name="key"/> for <see cref="LocalizeDictionary.SpecificCulture"/>;
        /// default(T) when missing or not a T.
        /// </summary>
        public static T GetLocalizedValue<T>(string key) =>
            LocalizeDictionary.Instance.GetLocalizedObject(key) is T result ? result : default;

        /// <summary>
        /// As above; <paramref name="target"/> is where the value is meant for, and does not change the lookup.
        /// <paramref name="converter"/> and <paramref name="converterParameter"/> are not applied; CyviNor passes null for both.
        /// </summary>
        public static T GetLocalizedValue<T>(string key, DependencyObject target, IValueConverter converter = null, object converterParameter = null) =>
            GetLocalizedValue<T>(key);
    }
}
