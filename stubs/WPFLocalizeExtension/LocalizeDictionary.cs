// Stand-in for WPFLocalizeExtension's LocalizeDictionary: the current culture, the cultures found, and resx lookups.
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Threading;

namespace WPFLocalizeExtension.Engine
{
    /// <summary>
    /// Looks bare keys up in the entry assembly's "Strings" resx dictionary
    /// (e.g. CyviNor.Properties.Strings).
    /// </summary>
    public sealed class LocalizeDictionary : DependencyObject, INotifyPropertyChanged
    {
        private const string DefaultDictionary = "Strings";
        private static readonly Lazy<LocalizeDictionary> _instance = new Lazy<LocalizeDictionary>(() => new LocalizeDictionary());
        private readonly ConcurrentDictionary<string, ResourceManager> _managers = new ConcurrentDictionary<string, ResourceManager>(StringComparer.OrdinalIgnoreCase);
        private readonly Dispatcher _dispatcher = Application.Current?.Dispatcher;
        private CultureInfo _culture = CultureInfo.CurrentUICulture;

        private LocalizeDictionary()
        {
            // The cultures of the default dictionary are added once the current work item is done,
            // as when the first localized view loads, so subscribers made right after this see them
            // arrive through CollectionChanged.
            if (_dispatcher != null)
            {
                _dispatcher.BeginInvoke(() => GetResourceManager(DefaultDictionary));
            }
            else
            {
                GetResourceManager(DefaultDictionary);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static LocalizeDictionary Instance => _instance.Value;

        /// <summary>The cultures of every dictionary loaded so far, the neutral one included.</summary>
        public ObservableCollection<CultureInfo> MergedAvailableCultures { get; } = new ObservableCollection<CultureInfo>();

        public CultureInfo Culture
        {
            get => _culture;
            set
            {
                value ??= CultureInfo.InvariantCulture;
                if (Equals(_culture, value))
                {
                    return;
                }
                _culture = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Culture)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SpecificCulture)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            }
        }

        /// <summary>The culture used for lookups; a neutral culture is turned into its specific default.</summary>
        public CultureInfo SpecificCulture
        {
            get
            {
                var culture = Culture;
                if (!culture.IsNeutralCulture)
                {
                    return culture;
                }
                try
                {
                    return CultureInfo.CreateSpecificCulture(culture.Name);
                }
                catch (CultureNotFoundException)
                {
                    return culture;
                }
            }
        }

        /// <summary>The value under <paramref name="key"/> for the current culture; what {lex:Loc} binds to.</summary>
        public object this[string key] => GetLocalizedObject(key);

        /// <summary>The value stored under <paramref name="key"/> for the current culture, or null when there is none.</summary>
        internal object GetLocalizedObject(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            try
            {
                return GetResourceManager(DefaultDictionary)?.GetObject(key, SpecificCulture);
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }

        private ResourceManager GetResourceManager(string dictionary)
        {
            var assembly = Assembly.GetEntryAssembly();
            if (assembly == null)
            {
                return null;
            }
            return _managers.GetOrAdd(assembly.GetName().Name + ":" + dictionary, _ =>
            {
                // The dictionary is the manifest resource "<anything>.<Dictionary>.resources".
                var resource = assembly.GetManifestResourceNames().FirstOrDefault(n =>
                    n.Equals(dictionary + ".resources", StringComparison.OrdinalIgnoreCase) ||
                    n.EndsWith("." + dictionary + ".resources", StringComparison.OrdinalIgnoreCase));
                if (resource == null)
                {
                    return null;
                }
                AddCultures(assembly);
                return new ResourceManager(resource.Substring(0, resource.Length - ".resources".Length), assembly);
            });
        }

        /// <summary>
        /// Adds the assembly's neutral resources language (invariant when it names none) and every
        /// culture with a satellite "&lt;culture&gt;/&lt;Assembly&gt;.resources.dll" beside it.
        /// </summary>
        private void AddCultures(Assembly assembly)
        {
            var neutral = assembly.GetCustomAttribute<NeutralResourcesLanguageAttribute>()?.CultureName;
            var found = new[] { string.IsNullOrEmpty(neutral) ? CultureInfo.InvariantCulture : CultureInfo.GetCultureInfo(neutral) }.ToList();
            var folder = Path.GetDirectoryName(assembly.Location);
            if (!string.IsNullOrEmpty(folder))
            {
                var satellite = assembly.GetName().Name + ".resources.dll";
                foreach (var dir in Directory.EnumerateDirectories(folder).Where(d => File.Exists(Path.Combine(d, satellite))))
                {
                    try
                    {
                        found.Add(CultureInfo.GetCultureInfo(Path.GetFileName(dir)));
                    }
                    catch (CultureNotFoundException)
                    {
                    }
                }
            }
            void Merge()
            {
                foreach (var culture in found.Where(c => !MergedAvailableCultures.Contains(c)))
                {
                    MergedAvailableCultures.Add(culture);
                }
            }
            // The collection is bound to UI, so it is only changed on the application's thread.
            if (_dispatcher == null || _dispatcher.CheckAccess())
            {
                Merge();
            }
            else
            {
                _dispatcher.BeginInvoke(Merge);
            }
        }
    }
}
