using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Jalvivex.ClientTerminal.Framework.Wpf
{
    /// <summary>
    /// Searches the visual tree below an element, depth first.
    /// </summary>
    public static class VisualChildrenHelper
    {
        /// <summary>
        /// The first descendant of type T, or null.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            foreach (var child in FindVisualChildren<T>(parent))
                return child;
            return null;
        }

        /// <summary>
        /// Every descendant that is a T, parents before their children.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent)
        {
            if (parent == null)
                yield break;
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T typed)
                    yield return typed;
                foreach (var descendant in FindVisualChildren<T>(child))
                    yield return descendant;
            }
        }
    }
}
