using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Framework.Settings.Collection {
    /// <summary>
    /// A bindable list of settings members that can inherit from a Parent list; HasValue marks
    /// whether this level holds its own list.
    /// </summary>
    public interface ISettingsBindingList<T> : IList<T>, IBindingList, INotifyCollectionChanged, INotifyPropertyChanged, ISavable where T : class, ISettingsBindingListMember {
        bool HasValue { get; set; }
        ISettingsBindingList<T> Parent { get; set; }
        event ClassInstanceChangedHandler<T> InstanceChanged;
        /// <summary>
        /// Reads the stored item at index directly.
        /// </summary>
        T GetRawValue(int index);
        void Move(int oldIndex, int newIndex);
        /// <summary>
        /// The typed indexer and Clear, over the untyped ones IBindingList also brings.
        /// </summary>
        new T this[int index] { get; set; }
        new void Clear();
    }
}
