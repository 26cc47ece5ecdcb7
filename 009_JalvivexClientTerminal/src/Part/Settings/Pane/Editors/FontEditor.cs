using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Config.Reader.Impl.Base;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    /// <summary>
    /// A button naming the font; clicking it opens the font dialog, whose choice becomes the value.
    /// </summary>
    public class FontEditor : EditorItemBase
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(StorableFont), typeof(FontEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private readonly Button button;

        public FontEditor(string label)
            : this(label, new Button())
        {
        }

        private FontEditor(string label, Button button)
            : base(label, button, ValueProperty, true)
        {
            this.button = button;
            button.Click += OnButtonClick;
        }

        public StorableFont Value
        {
            get { return (StorableFont)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static FontEditor Create<T>(string label, object obj, Expression<Func<T>> propertyExpression)
        {
            var editor = new FontEditor(label);
            editor.SetValueBinding(obj, ReaderBase.GetPropertyName(propertyExpression));
            return editor;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var font = (StorableFont)e.NewValue;
            ((FontEditor)d).button.Content = font == null ? null : font.FamilyName + ", " + font.SizeInPoints;
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FontDialog())
            {
                if (Value != null)
                {
                    dialog.Font = new System.Drawing.Font(Value.FamilyName, Value.SizeInPoints,
                        Value.Weight >= 700 ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular);
                }
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Value = dialog.Font;
                }
            }
        }
    }

    public static class FontEditorPaneExtension
    {
        public static IEditorPane AddFontEditor<T>(this IEditorPane pane, string label, object obj, Expression<Func<T>> propertyExpression)
        {
            return pane.AddCustomEditor(FontEditor.Create(label, obj, propertyExpression), false);
        }
    }
}
