/*
 * Wraps a typed list of elements that raise property change notifications. It exposes the list as
 * a non-generic IList together with its element type, so editors can work on it without generics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.CollectionInfo
{
    /// <summary>
    /// Decorates a collection object with additional properties for easier editing
    /// </summary>
    public class CollectionInfo<T> : ICollectionInfo where T : INotifyPropertyChanged
    {
        private readonly IList<T> collection;

        public CollectionInfo(IList<T> collection)
        {
            // Checked once here, so the cast in CollectionObject always succeeds. A List<T>
            // passes. A null argument or a list that implements only IList<T> throws.
            if (!(collection is IList))
                throw new ArgumentException("Value should implement both IList<T> and IList interfaces", nameof(collection));
            this.collection = collection;
        }

        public IList CollectionObject => collection as IList;
        public Type CollectionMemberType => typeof(T);
    }
}
