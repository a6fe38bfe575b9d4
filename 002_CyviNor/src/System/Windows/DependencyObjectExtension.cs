/*
 * Provides two helpers over DependencyObject: a typed as-cast that reports success, and a
 * recursive climb of the visual tree to the nearest ancestor of a given type.
 */
using System.Windows;
using System.Windows.Media;
using CyviNor.Resources.Controls;
using System.Windows.Media.Animation;

namespace System.Windows
{
    public static class DependencyObjectExtension
    {
        public static bool TryCast<TElement>(this DependencyObject dObj, out TElement element)
            where TElement : UIElement
        {
            element = dObj as TElement;

            return element != null;
        }

        public static DependencyObject FindAncestorOfType(this DependencyObject o, Type ancestorType)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(o);
            if (parent != null)
            {
                // Matches the exact type or any subclass; the search starts at the parent, so o
                // itself is never returned, and null means the root was reached with no match.
                if (parent.GetType().IsSubclassOf(ancestorType) || parent.GetType() == ancestorType)
                {
                    return parent;
                }
                else
                {
                    return FindAncestorOfType(parent, ancestorType);
                }
            }
            return null;
        }
    }
}
