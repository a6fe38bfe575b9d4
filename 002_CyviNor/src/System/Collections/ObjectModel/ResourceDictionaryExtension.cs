using CyviNor.Resources.Controls;
using System;
using System.Linq;
using System.Windows;

namespace System.Collections.ObjectModel
{
    public static class ResourceDictionaryExtension
    {
        /// <summary>
        /// Find the index of a resource by Uri. Only works directly from the provided parent, not nested.
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="uri">The URI of the item to be found</param>
        /// <returns>The index within the provided parent after which the resource Uri was discovered, -1 if not.</returns>
        public static Int32 FindIndexByUri(this ResourceDictionary resource, Uri uri, Boolean nested = false)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }

            // Only sources that are set can match; the comparison is Uri equality, so a relative
            // and an absolute form of one path differ.
            Int32 index = resource.MergedDictionaries.ToList().FindIndex(r => r.Source != null && r.Source.Equals(uri));
            if (index == -1 && nested == true)
            {
                foreach (ResourceDictionary item in resource.MergedDictionaries)
                {
                    // Depth-first search; the returned index belongs to whichever nested
                    // dictionary matched, not to this one, so the caller cannot tell which list it
                    // indexes.
                    index = FindIndexByUri(item, uri, nested);
                    if (index > -1)
                    {
                        return index;
                    }
                }
            }

            return index;
        }

        public static ResourceDictionary FindResourceByUri(this ResourceDictionary resource, Uri uri, out ResourceDictionary parent, out Int32 index, Boolean nested = false)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }

            parent = null;
            index = resource.MergedDictionaries.ToList().FindIndex(r => r.Source != null && r.Source.Equals(uri));
            if (index == -1 && nested == true)
            {
                foreach (ResourceDictionary item in resource.MergedDictionaries)
                {
                    // Searches each level the same way, so parent is the dictionary whose own list
                    // holds the match and index points into that list, at any depth.
                    var found = FindResourceByUri(item, uri, out parent, out index, nested);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }

            if (index < 0)
            {
                return null;
            }
            // Reached only on a direct match, so parent is this dictionary and index points into
            // its own list.
            parent = resource;
            return resource.MergedDictionaries[index];
        }

        public static Uri FindCurrentBrandingResource(this ResourceDictionary resource)
        {
            try
            {
                if (resource != null)
                {
                    // Matches on the ending of the source path, case-insensitive, so any folder
                    // holding the branding file counts.
                    Int32 index = resource.MergedDictionaries.ToList().FindIndex(r => r.Source != null && r.Source.OriginalString.EndsWith(UIConstants.CURRENT_BRANDING_NAME, StringComparison.InvariantCultureIgnoreCase));
                    if (index > -1)
                    {
                        string source = resource.MergedDictionaries[index].Source.OriginalString;
                        return new Uri(source, UriKind.RelativeOrAbsolute);
                    }
                }
            }
            catch { }
            return null;
        }
    }
}
