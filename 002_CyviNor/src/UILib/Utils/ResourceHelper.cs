/*
 * Looks up styles, brushes and colors in the application's resources and swaps the merged
 * dictionary that holds the current theme. ChangeColor builds the old and new dictionary URIs from
 * the same pattern and hands them to ReplaceResource. ReplaceResource finds the old dictionary's
 * parent and its position there, puts the new dictionary in its place, and then assigns that
 * parent to Application.Current.Resources.
 */
using CyviNor.Enums;
using CyviNor.Services;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using WPFLocalizeExtension.Extensions;

namespace UILib.Utils
{
    public static class ResourceHelper
    {
        /// <summary>
        /// Each style getter searches the resources on every read, and FindResource throws if the
        /// key is missing.
        /// </summary>
        public static Style PrimaryButton
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => (Style)Application.Current.FindResource(Resources.primaryButton);
        }

        public static Style SecondaryButton
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => (Style)Application.Current.FindResource(Resources.secondaryButton);
        }

        public static Style CancelButton
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => (Style)Application.Current.FindResource(Resources.cancelButton);
        }

        public static Style OutlineButton
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => (Style)Application.Current.FindResource(Resources.outLineButton);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SolidColorBrush GetBrush(string resourceName)
        {
            try
            {
                // A missing key and a resource that is not a SolidColorBrush both fall into the
                // catch and give white.
                return (SolidColorBrush)Application.Current.FindResource(resourceName);
            }
            catch
            {
                return new SolidColorBrush(Colors.White);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Color GetColor(string resourceName)
        {
            try
            {
                // A missing key or a value that is not a Color yields Colors.White, the same
                // fallback GetBrush uses.
                return (Color)Application.Current.FindResource(resourceName);
            }
            catch
            {
                return Colors.White;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ChangeColor(ThemeColor themeColor)
        {
            // The old URI comes from the theme stored in the settings, and the new one comes from
            // themeColor. Both are formatted with the same pattern.
            var oldUri = new Uri(string.Format(
                UILibResources.StyleDictionary_Pattern,
                AppSettingsManager.GetInstance().Settings.Theme),
                UriKind.RelativeOrAbsolute);
            var newUri = new Uri(string.Format(
           UILibResources.StyleDictionary_Pattern,
           themeColor),
           UriKind.RelativeOrAbsolute);
            ReplaceResource(oldUri, newUri);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReplaceResource(Uri oldUri, Uri newUri)
        {
            // Resource dictionary to be replaced by another one
            var newBrand = new ResourceDictionary
            {
                Source = newUri
            };

            // Resource dictionary to search the dictionary that is go to be replaced
            ResourceDictionary? rd = null;
            int index = -1;

            var oldRd = Application.Current.Resources.FindResourceByUri(oldUri, out rd, out index);
            if (oldRd == null)
            {
                // If nothing matched the URI built from the settings, FindCurrentBrandingResource
                // supplies the URI to look for instead.
                oldUri = Application.Current.Resources.FindCurrentBrandingResource();
            }

            // The lookup runs again so that rd and index describe whichever URI was chosen.
            oldRd = Application.Current.Resources.FindResourceByUri(oldUri, out rd, out index);

            // Adding before removing keeps index valid, because Add appends at the end. With
            // merged dictionaries [A, B, C] and the old one at 1, Add gives [A, B, C, N] and
            // RemoveAt(1) gives [A, C, N]. Because the new dictionary ends up last, its keys win
            // over the earlier merged ones.
            rd.MergedDictionaries.Add(newBrand);
            rd.MergedDictionaries.RemoveAt(index);

            // Set the new resource to the Application
            Application.Current.Resources = rd;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T? GetLocalizedResource<T>(string? key)
        {
            return LocExtension.GetLocalizedValue<T>(key);
        }
    }
}
