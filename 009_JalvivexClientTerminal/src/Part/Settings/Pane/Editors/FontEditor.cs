/*
 * Lets a StorableFont setting be edited in a text box as invariant-culture text of family name,
 * comma, size. The outward conversion remembers the font it formatted, and the way back copies
 * style and weight from it, since the text carries only family and size.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Wpf.Converters;
using Jalvivex.Config.Reader.Impl.Base;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    /// <summary>
    /// Edits a StorableFont as "family, size" text; style and weight stay those of the font shown,
    /// and text that is no font leaves the value as it is.
    /// </summary>
    public class FontEditor : EditorItemBase
    {
        /// <summary>
        /// Set by each source-to-text conversion, so it follows the font last displayed; null
        /// before the first one or when the value is not a StorableFont.
        /// </summary>
        private StorableFont shown;

        public FontEditor(string label)
            : base(label, new TextBox(), TextBox.TextProperty)
        {
        }

        protected override IValueConverter ValueConverter
        {
            get
            {
                return new FunctionMappedConverter(
                    value =>
                    {
                        shown = value as StorableFont;
                        return shown == null ? null : string.Format(CultureInfo.InvariantCulture, "{0}, {1}", shown.FamilyName, shown.SizeInPoints);
                    },
                    text =>
                    {
                        var parts = ((string)text).Split(',');
                        float size;
                        // Exactly one comma is required, so text like "X, 10,5" splits into three
                        // parts and is rejected, as is a family name containing a comma; zero or
                        // negative sizes also leave the value as it is.
                        if (parts.Length != 2 || parts[0].Trim().Length == 0 || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out size) || size <= 0)
                            return Binding.DoNothing;
                        // With no earlier font, style falls back to 0 and weight to 400.
                        return new StorableFont { FamilyName = parts[0].Trim(), SizeInPoints = size, Style = shown?.Style ?? 0, Weight = shown?.Weight ?? 400 };
                    });
            }
        }
    }

    public static class FontEditorPaneExtension
    {
        public static IEditorPane AddFontEditor<T>(this IEditorPane pane, string label, object obj, Expression<Func<T>> propertyExpression)
        {
            var editor = new FontEditor(label);
            editor.SetValueBinding(obj, ReaderBase.GetPropertyName(propertyExpression));
            pane.AddEditor(editor);
            return pane;
        }
    }
}
