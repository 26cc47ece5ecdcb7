/*
 * Edits a TimeSpan in a text box by wrapping one TimeSpanToStringConverter per editor in the
 * binding's converter.
 */
using System.Windows.Controls;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework.Wpf.Converters;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    /// <summary>
    /// Edits a TimeSpan as text like "1d 02:03:04"; blank text clears the value only when IsNullable.
    /// </summary>
    public class TimeSpanEditor : EditorItemBase
    {
        private readonly TimeSpanToStringConverter converter = new TimeSpanToStringConverter();

        public TimeSpanEditor(string label)
            : base(label, new TextBox(), TextBox.TextProperty)
        {
        }

        /// <summary>
        /// Read at each conversion back, so changing it after the binding is set still takes
        /// effect.
        /// </summary>
        public bool IsNullable { get; set; }

        protected override IValueConverter ValueConverter
        {
            get
            {
                // When ConvertBack yields null, the source becomes null only if IsNullable;
                // otherwise Binding.DoNothing leaves the bound value unchanged.
                return new FunctionMappedConverter(value => converter.Convert(value, typeof(string), null, null),
                    text => converter.ConvertBack(text, typeof(object), null, null) ?? (IsNullable ? null : Binding.DoNothing));
            }
        }
    }
}
