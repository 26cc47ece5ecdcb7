using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework.Wpf.Converters;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    /// <summary>
    /// Edits a date and time as text in the current culture; blank text clears the value only when
    /// IsNullable, and text that is no date leaves it as it is.
    /// </summary>
    public class DateTimeEditor : EditorItemBase
    {
        public DateTimeEditor(string label)
            : base(label, new TextBox(), TextBox.TextProperty)
        {
        }

        public bool IsNullable { get; set; }

        protected override IValueConverter ValueConverter
        {
            get
            {
                return new FunctionMappedConverter(value => ((DateTime?)value)?.ToString("G", CultureInfo.CurrentCulture),
                    text => string.IsNullOrWhiteSpace((string)text)
                        ? (IsNullable ? null : Binding.DoNothing)
                        : DateTime.TryParse((string)text, CultureInfo.CurrentCulture, DateTimeStyles.None, out var value) ? value : Binding.DoNothing);
            }
        }
    }
}
