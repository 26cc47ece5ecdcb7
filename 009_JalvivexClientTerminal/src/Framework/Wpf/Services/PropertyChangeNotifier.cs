/*
 * Hooks a handler on the property's descriptor for the source's runtime type and keeps the last
 * value in a field, because the descriptor's callback carries no values. On each callback the
 * handler reads the new value, swaps it into the field and raises ValueChanged with both values.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Services
{
    /// <summary>
    /// Raises ValueChanged, with the watched object as sender, when a dependency property of that
    /// object changes; Dispose stops watching.
    /// </summary>
    public sealed class PropertyChangeNotifier : IDisposable
    {
        private readonly DependencyObject source;
        private readonly DependencyPropertyDescriptor descriptor;
        private object value;

        public PropertyChangeNotifier(DependencyObject source, DependencyProperty property)
        {
            this.source = source;
            this.descriptor = DependencyPropertyDescriptor.FromProperty(property, source.GetType());
            this.value = source.GetValue(property);
            // The handler stays registered on the descriptor until Dispose removes it.
            this.descriptor.AddValueChanged(source, this.OnValueChanged);
        }

        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        private void OnValueChanged(object sender, EventArgs e)
        {
            var oldValue = this.value;
            this.value = this.descriptor.GetValue(this.source);
            // Example: a change from 1 to 2 raises OldValue 1 and NewValue 2, and the next change
            // then starts from 2.
            this.ValueChanged?.Invoke(this.source, new ValueChangedEventArgs(oldValue, this.value));
        }

        public void Dispose() => this.descriptor.RemoveValueChanged(this.source, this.OnValueChanged);

        public class ValueChangedEventArgs : EventArgs
        {
            public ValueChangedEventArgs(object oldValue, object newValue)
            {
                this.OldValue = oldValue;
                this.NewValue = newValue;
            }

            public object OldValue { get; }

            public object NewValue { get; }
        }
    }
}
