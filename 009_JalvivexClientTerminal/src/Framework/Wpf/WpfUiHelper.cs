using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace Jalvivex.ClientTerminal.Framework.Wpf
{
    /// <summary>
    /// Helps find WPF parents, and descendants through logical and visual trees.
    /// </summary>
    public static class WpfUiHelper
    {
        /// <summary>
        /// Walks the visual tree to find a parent of a given type.
        /// </summary>
        /// <param name="child">Child to start from.</param>
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            // Uses the combined logical-then-visual parent lookup, so the walk also crosses
            // content elements such as Run.
            DependencyObject parentObject = GetParentObject(child);

            // Reaching the root, or starting from null, returns null instead of throwing.
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;

            // Returns the nearest ancestor of type T; the child itself is never tested.
            if (parent != null) return parent;
            
            // One recursion per tree level, so a very deep tree uses a matching amount of stack.
            return TryFindParent<T>(parentObject);
        }

        /// <summary>
        /// Finds a descendant (direct child first, then deeper) of the given type in logical tree.
        /// </summary>
        /// <param name="parent">Object to start from.</param>
        public static T FindLogicalDescendant<T>(this DependencyObject parent) where T : DependencyObject
        {
            // The first pass checks only direct children, so a shallow match wins over one that
            // appears earlier but deeper.
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                if (child is T)
                {
                    return (T) child;
                }
            }

            // Logical children can be plain objects such as strings; only DependencyObjects are
            // searched further down.
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                DependencyObject dependencyChild = child as DependencyObject;

                if (dependencyChild != null)
                {
                    // Depth-first, and at each level direct children are checked before deeper
                    // ones. The search is not a true breadth-first search across levels.
                    T tChild = FindLogicalDescendant<T>(dependencyChild);

                    if (tChild != null)
                    {
                        return tChild;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Finds a descendant (direct child first. then deeper if needed) of the given type in visual tree.
        /// </summary>
        /// <param name="parent">Object to start from.</param>
        public static T FindVisualDescendant<T>(this DependencyObject parent) where T : DependencyObject
        {
            // The same search order as FindLogicalDescendant. A control whose template is not yet
            // applied has no visual children here.
            for (int i = 0, count = VisualTreeHelper.GetChildrenCount(parent); i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                if (child is T)
                {
                    return child as T;
                }
            }

            // Visual children are always DependencyObjects, so no type filter is needed before
            // recursing.
            for (int i = 0, count = VisualTreeHelper.GetChildrenCount(parent); i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T tChild = FindVisualDescendant<T>(child);

                if (tChild != null)
                {
                    return tChild;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds all descendants of a given type in the Visual Tree.
        /// </summary>
        /// <param name="parent">Object to start from.</param>
        public static IList<T> FindAllVisualDescendants<T>(this DependencyObject parent) where T : DependencyObject
        {
            // Order: at each level, the matching direct children come first, and then each child's
            // subtree in turn. Nested matches are included as well.
            List<T> descendants = new List<T>();

            for (int i = 0, count = VisualTreeHelper.GetChildrenCount(parent); i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                if (child is T)
                {
                    descendants.Add(child as T);
                }
            }

            for (int i = 0, count = VisualTreeHelper.GetChildrenCount(parent); i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // The recursive call never returns null, so the check below always passes.
                IList<T> cdList = FindAllVisualDescendants<T>(child);

                if (cdList != null)
                {
                    descendants.AddRange(cdList);
                }
            }

            return descendants;
        }

        /// <summary>
        /// This method is an alternative to WPF's
        /// <see cref="VisualTreeHelper.GetParent"/> method, which also
        /// supports content elements. Do note, that for content elements,
        /// this method falls back to the logical tree of the element.
        /// </summary>
        /// <param name="child">Child to find parent from.</param>
        private static DependencyObject GetParentObject(this DependencyObject child)
        {
            // Null is tolerated so that TryFindParent can stop on a null start.
            if (child == null) return null;

            ContentElement ce = child as ContentElement;

            if (ce != null)
            {
                // The content host, such as a TextBlock owning a Run, takes priority over the
                // logical parent.
                DependencyObject parent = ContentOperations.GetParent(ce);
                if (parent != null) return parent;

                FrameworkContentElement fce = ce as FrameworkContentElement;
                // A ContentElement that is not a FrameworkContentElement has no logical parent, so
                // null ends the walk.
                return fce?.Parent;
            }
            
            FrameworkElement fe = child as FrameworkElement;

            if (fe != null)
            {
                // The logical parent is preferred; the visual parent is the fallback, for example
                // for templated parts.
                DependencyObject parent = fe.Parent;
                if (parent != null) return parent;
            }

            // Only Visual and Visual3D are accepted; other DependencyObjects make this call throw.
            return VisualTreeHelper.GetParent(child);
        }

        private static readonly Type windowType = typeof(Window);
        /// <summary>
        /// This is a private field of Window read through reflection; if it is absent,
        /// IsShownAsDialog throws.
        /// </summary>
        private static readonly FieldInfo showingAsDialogField = windowType.GetField("_showingAsDialog", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Determines whether the specified window is shown as a dialog using ShowDialog().
        /// Very hacky, so no guarantees.
        /// </summary>
        /// <param name="window">Window to check.</param>
        public static bool IsShownAsDialog(this Window window)
        {
            // The unboxing cast assumes the field is a bool.
            return (bool) showingAsDialogField.GetValue(window);
        }
    }
}
