/*
 * Searches the WPF visual tree up from an element or down through its descendants for elements of
 * a type, optionally with a given Name. It also looks up string resources, falling back to the
 * key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ACME.UIBase
{
    /// <summary>
    /// Visual-tree searches; a null name matches any element of the type.
    /// </summary>
    public static class ControlUtil
    {
        public static T FindParent<T>(DependencyObject child, string name = null) where T : DependencyObject
        {
            // Starts at the parent, so the child itself is never returned even if it matches.
            for (var parent = VisualTreeHelper.GetParent(child); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is T found && Matches(parent, name))
                {
                    return found;
                }
            }
            return null;
        }

        public static T FindChild<T>(DependencyObject parent, string name = null) where T : DependencyObject
        {
            // FindChildren is lazy, so the search stops at the first match in depth-first order.
            return FindChildren<T>(parent, name).FirstOrDefault();
        }

        public static IEnumerable<T> FindChildren<T>(DependencyObject parent, string name) where T : DependencyObject
        {
            // Depth-first pre-order: each child is yielded before its own descendants, which come
            // before the next sibling; only visual children are searched.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found && Matches(child, name))
                {
                    yield return found;
                }
                foreach (var inner in FindChildren<T>(child, name))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>
        /// The text of a resource key, or the key itself when no resource has it.
        /// </summary>
        internal static string FindText(FrameworkElement owner, string key)
        {
            // A resource that exists but is not a string also falls back to the key: with no
            // "Upgrade_NoFile" resource, the result is "Upgrade_NoFile".
            return owner.TryFindResource(key) as string ?? key;
        }

        private static bool Matches(DependencyObject element, string name)
        {
            // An element that is not a FrameworkElement matches only when name is null.
            return name == null || (element as FrameworkElement)?.Name == name;
        }
    }
}
