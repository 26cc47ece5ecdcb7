// Stand-in for the Xceed.Wpf.Toolkit library, which no registry serves: written from the calls and
// XAML in this repository. Plain numeric spinners: a text box to type in, Up/Down keys to step.
using System;
using System.Globalization;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>The text box inside an up-down control.</summary>
    public class WatermarkTextBox : TextBox
    {
    }

    /// <summary>Value is kept within Minimum..Maximum, Text follows Value and typed Text sets Value.</summary>
    public abstract class UpDownBase<T> : Control where T : struct, INumber<T>
    {
        private const string PartTextBox = "PART_TextBox";

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(T?), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((UpDownBase<T>)d).OnValueChanged(e), (d, v) => ((UpDownBase<T>)d).Clamp((T?)v)));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(T?), typeof(UpDownBase<T>),
            new PropertyMetadata(null, (d, e) => d.CoerceValue(ValueProperty)));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(T?), typeof(UpDownBase<T>),
            new PropertyMetadata(null, (d, e) => d.CoerceValue(ValueProperty)));
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(nameof(Increment), typeof(T?), typeof(UpDownBase<T>),
            new PropertyMetadata((T?)T.One));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((UpDownBase<T>)d).OnTextChanged()));
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(nameof(ValueChanged), RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(UpDownBase<T>));

        private WatermarkTextBox textBox;
        private bool syncing;

        protected UpDownBase()
        {
            // The template is this text box alone, with no up and down buttons, unlike Xceed,
            // whose default template puts the text box inside a ButtonSpinner; here a value can
            // only be typed or stepped with the Up and Down keys handled in OnPreviewKeyDown.
            var box = new FrameworkElementFactory(typeof(WatermarkTextBox), PartTextBox);
            box.SetBinding(TextBox.TextProperty, new Binding(nameof(Text))
            {
                RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            Template = new ControlTemplate(GetType()) { VisualTree = box };
        }

        public T? Value { get => (T?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public T? Minimum { get => (T?)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public T? Maximum { get => (T?)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public T? Increment { get => (T?)GetValue(IncrementProperty); set => SetValue(IncrementProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public CultureInfo CultureInfo { get; set; } = CultureInfo.CurrentCulture;
        public bool SelectAllOnGotFocus { get; set; } = true;

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        protected virtual T? ConvertTextToValue(string text)
        {
            return string.IsNullOrWhiteSpace(text) ? null : T.Parse(text, NumberStyles.Any, CultureInfo);
        }

        protected virtual string ConvertValueToText()
        {
            return Value is T value ? value.ToString(null, CultureInfo) : "";
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            textBox = GetTemplateChild(PartTextBox) as WatermarkTextBox;
        }

        private object Clamp(T? value)
        {
            if (value is T v && Maximum is T max && v > max)
                return max;
            if (value is T w && Minimum is T min && w < min)
                return min;
            return value;
        }

        private void OnValueChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!syncing)
                SyncText();
            RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        private void SyncText()
        {
            syncing = true;
            try { SetCurrentValue(TextProperty, ConvertValueToText()); }
            finally { syncing = false; }
        }

        // Text that does not parse leaves Value as it was; the text is put right on leaving the control.
        private void OnTextChanged()
        {
            if (syncing)
                return;
            syncing = true;
            try { SetCurrentValue(ValueProperty, ConvertTextToValue(Text)); }
            catch (Exception e) when (e is FormatException || e is OverflowException) { }
            finally { syncing = false; }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (textBox == null)
                return;
            if (e.NewFocus == this)
                textBox.Focus();
            else if (e.NewFocus == textBox && SelectAllOnGotFocus)
                textBox.SelectAll();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (!IsKeyboardFocusWithin)
                SyncText();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if ((e.Key == Key.Up || e.Key == Key.Down) && Increment is T step)
            {
                T current = Value ?? T.Zero;
                SetCurrentValue(ValueProperty, e.Key == Key.Up ? current + step : current - step);
                e.Handled = true;
            }
        }
    }

    public class IntegerUpDown : UpDownBase<int>
    {
    }

    public class DoubleUpDown : UpDownBase<double>
    {
    }

    public class DecimalUpDown : UpDownBase<decimal>
    {
    }
}
