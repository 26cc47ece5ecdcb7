/*
 * Gives the int and double spinner editors one base. The editor carries Value, Minimum, Maximum
 * and Increment as its own dependency properties, and the settings binding targets the editor's
 * Value (valueOnEditor). The toolkit spinner's four matching properties are bound two-way to the
 * editor by name, so whatever sets the editor's properties drives the spinner.
 */
using System.Numerics;
using System.Windows;
using System.Windows.Data;
using Xceed.Wpf.Toolkit;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    /// <summary>
    /// A spinner editor that holds its value and bounds itself, so a template set on the editor (the trader
    /// parameters' "max" label) edits them as its own spinner does.
    /// </summary>
    public abstract class UpDownEditorBase<T> : EditorItemBase where T : struct, INumber<T>
    {
        /// <summary>
        /// Value defaults to null and binds two-way by default, so bindings made without a mode
        /// still write back.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(T?), typeof(UpDownEditorBase<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(T?), typeof(UpDownEditorBase<T>));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(T?), typeof(UpDownEditorBase<T>));
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(nameof(Increment), typeof(T?), typeof(UpDownEditorBase<T>));

        protected UpDownEditorBase(string label, UpDownBase<T> upDown, T minimum, T maximum, T increment)
            : base(label, upDown, ValueProperty, valueOnEditor: true)
        {
            // Bounds are set on the editor before the spinner is bound, so the spinner takes them
            // from the editor as soon as the bindings exist.
            Minimum = minimum;
            Maximum = maximum;
            Increment = increment;
            // Binding by property.Name relies on the spinner's Minimum, Maximum, Increment and
            // Value names matching the editor's own.
            foreach (var property in new[] { UpDownBase<T>.MinimumProperty, UpDownBase<T>.MaximumProperty, UpDownBase<T>.IncrementProperty, UpDownBase<T>.ValueProperty })
                upDown.SetBinding(property, new Binding(property.Name) { Source = this, Mode = BindingMode.TwoWay });
        }

        public T? Value
        {
            get { return (T?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public T? Minimum
        {
            get { return (T?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public T? Maximum
        {
            get { return (T?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public T? Increment
        {
            get { return (T?)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }
    }
}
