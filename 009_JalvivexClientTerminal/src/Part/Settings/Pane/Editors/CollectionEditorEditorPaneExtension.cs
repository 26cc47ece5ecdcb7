/*
 * Offers four ways to put a CollectionEditor into an editor pane. It can bind the grid to a
 * property named by string or picked by expression, or take a settings list or a BindingList
 * directly, which the editor wraps in an async proxy. Each overload returns the pane for chaining.
 */
using System;
using System.Linq.Expressions;
using Jalvivex.Config.Reader.Impl.Base;
using Xceed.Wpf.Toolkit;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    public static class CollectionEditorEditorPaneExtension
    {
        public static IEditorPane AddCollectionEditor(this IEditorPane pane, object obj, string propertyName)
        {
            var editor = new CollectionEditor();
            editor.SetItemsBinding(obj, propertyName);
            pane.AddEditor(editor, false);
            return pane;
        }

        public static IEditorPane AddCollectionEditor<T>(this IEditorPane pane, object obj, Expression<Func<T>> propertyExpression)
        {
            var propertyName = ReaderBase.GetPropertyName(propertyExpression);
            return AddCollectionEditor(pane, obj, propertyName);
        }

        /// <summary>
        /// Between this overload and the BindingList one, the compiler picks by the argument's
        /// static type. A settings list also gets its HasValue check box bound.
        /// </summary>
        public static IEditorPane AddCollectionEditor<T>(this IEditorPane pane, ISettingsBindingList<T> collection) where T : class, ISettingsBindingListMember
        {
            var editor = new CollectionEditor();
            editor.SelectCollection(collection);
            pane.AddEditor(editor, false);
            return pane;
        }

        public static IEditorPane AddCollectionEditor<T>(this IEditorPane pane, System.ComponentModel.BindingList<T> collection)
        {
            var editor = new CollectionEditor();
            editor.SelectCollection(collection);
            pane.AddEditor(editor, false);
            return pane;
        }
    }
}
