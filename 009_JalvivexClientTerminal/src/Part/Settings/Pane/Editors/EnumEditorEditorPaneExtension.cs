/*
 * Adds a labelled EnumEditor to an editor pane after checking by reflection that the named
 * property exists and has an enum type. The choices can optionally be limited to availableItems.
 * The expression overload resolves the name and defers here.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Jalvivex.Config.Reader.Impl.Base;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    public static class EnumEditorEditorPaneExtension
    {
        public static IEditorPane AddEnumEditor(this IEditorPane pane, string label, object obj, string propertyName, System.Collections.IList availableItems = null)
        {
            // The lookup uses the runtime type of obj, so a null obj fails here before either
            // check.
            var type = obj.GetType();
            var prop = type.GetProperty(propertyName);
            if (prop == null)
            {
                throw new InvalidOperationException("There's no " + propertyName + " property in " + type.FullName);
            }
            var propertyType = prop.PropertyType;
            // A nullable enum property is not assignable to Enum, so it is rejected along with
            // plain non-enum types.
            if (!typeof (Enum).IsAssignableFrom(propertyType))
            {
                throw new InvalidOperationException("The type's " + propertyType.FullName + " property " + propertyName + " is not an enum.");
            }
            var editor = new EnumEditor(label, availableItems);
            editor.SetValueBinding(obj, propertyName);
            pane.AddEditor(editor, false);
            return pane;
        }

        public static IEditorPane AddEnumEditor<T>(this IEditorPane pane, string label, object obj, Expression<Func<T>> propertyExpression, System.Collections.IList availableItems = null)
        {
            var propertyName = ReaderBase.GetPropertyName(propertyExpression);
            return AddEnumEditor(pane, label, obj, propertyName, availableItems);
        }
    }
}
