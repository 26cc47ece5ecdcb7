/*
 * Exposes read-only, by-name lookups of display text and sort values for one parameters object
 * that can be swapped at any time. Both IndexProperty getters read the current field on each call
 * and give null while it is null; a derived class supplies the per-property values. Swapping the
 * parameters, or any PropertyChanged raised by them, signals both indexers, and Dispose drops the
 * subscription.
 */
using System;
using System.ComponentModel;
using Jalvivex.Common.Utils.IndexProperty;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands
{
    /// <summary>
    /// Shows parameters of type T by property name; both indexers signal a change whenever the
    /// parameters object is replaced or raises PropertyChanged.
    /// </summary>
    public abstract class AbstractCommandParametersDisplay<T> : ICommandParametersDisplay where T : class, ICommandParameters
    {
        private readonly IndexProperty<string, string> display;
        private readonly IndexProperty<object, string> sortValue;
        private T parameters;

        protected AbstractCommandParametersDisplay()
        {
            // The setter throws NotSupportedException, so writes through Display fail.
            this.display = new IndexProperty<string, string>(
                name => this.parameters == null ? null : this.GetPropertyDisplay(this.parameters, name),
                (name, value) => throw new NotSupportedException());
            this.sortValue = new IndexProperty<object, string>(
                name => this.parameters == null ? null : this.GetPropertySortValue(this.parameters, name),
                (name, value) => throw new NotSupportedException());
        }

        public ICommandParameters Parameters
        {
            get { return this.parameters; }
            set
            {
                // Unsubscribing before the field changes detaches from the old object; done
                // afterwards, the handler would stay attached to the old object.
                this.Subscribe(false);
                // A value that is not a T throws InvalidCastException here, after the old object
                // was unsubscribed; null is accepted and leaves no subscription.
                this.parameters = (T)value;
                this.Subscribe(true);
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Parameters)));
                // Called directly with null args, which the handler ignores, to signal both
                // indexers for the new object.
                this.OnParametersPropertyChanged(this, null);
            }
        }

        public IIndexProperty<string, string> Display => this.display;

        public IIndexProperty<object, string> SortValue => this.sortValue;

        public event PropertyChangedEventHandler PropertyChanged;

        public abstract void SetUpPropertyCollection(IParametersPropertyCollection collection);

        protected abstract string GetPropertyDisplay(T parameters, string propertyName);

        protected abstract object GetPropertySortValue(T parameters, string propertyName);

        private void Subscribe(bool subscribe)
        {
            if (this.parameters is INotifyPropertyChanged notifier)
            {
                if (subscribe)
                    notifier.PropertyChanged += this.OnParametersPropertyChanged;
                else
                    notifier.PropertyChanged -= this.OnParametersPropertyChanged;
            }
        }

        private void OnParametersPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every change signals both indexers, whatever property changed.
            this.display.SignalIndexerChanged();
            this.sortValue.SignalIndexerChanged();
        }

        public void Dispose()
        {
            this.Subscribe(false);
        }
    }
}
