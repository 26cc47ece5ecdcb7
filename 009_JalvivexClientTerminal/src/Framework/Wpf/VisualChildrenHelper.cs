using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Jalvivex.ClientTerminal.Framework.Wpf
{
    /// <summary>
    /// Searches the visual tree below an element through WpfUiHelper.
    /// </summary>
    public static class VisualChildrenHelper
    {
        /// <summary>
        /// The first descendant of type T, or null.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            return parent.FindVisualDescendant<T>();
        }

        /// <summary>
        /// Every descendant that is a T.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent)
        {
            return parent.FindAllVisualDescendants<DependencyObject>().OfType<T>();
        }
    }
}
