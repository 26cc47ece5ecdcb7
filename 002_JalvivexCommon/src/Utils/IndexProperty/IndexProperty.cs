/*
 * Exposes an indexer whose reads and writes go to the supplied delegates. After each write it
 * raises PropertyChanged so that listeners see the indexer has changed.
 */
using System;
using System.ComponentModel;

namespace Jalvivex.Common.Utils.IndexProperty
{
    public class IndexProperty<TValue, TIndex> : IIndexProperty<TValue, TIndex>, INotifyPropertyChanged
    {
        private readonly Func<TIndex, TValue> getter;
        private readonly Action<TIndex, TValue> setter;

        public IndexProperty(Func<TIndex, TValue> getter, Action<TIndex, TValue> setter)
        {
            // Both delegates are required, because every read and every write calls them without a
            // null check.
            if (getter == null)
            {
                throw new ArgumentNullException("getter");
            }
            if (setter == null)
            {
                throw new ArgumentNullException("setter");
            }
            this.getter = getter;
            this.setter = setter;
        }

        public TValue this[TIndex index]
        {
            get { return getter(index); }
            set
            {
                setter(index, value);
                // The notification fires after every successful set, even if the value did not
                // change. If the setter throws, no notification is sent.
                SignalIndexerChanged();
            }
        }

        public virtual void SignalIndexerChanged()
        {
            // "Item[]" is the property name that data binding uses for indexer changes, and it
            // signals that every index may have changed.
            RaisePropertyChanged("Item[]");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // Copying the event to a local means a handler removed between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
