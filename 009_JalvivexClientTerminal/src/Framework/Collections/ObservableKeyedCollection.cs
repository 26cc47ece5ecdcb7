using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Framework.Collections
{
    /// <summary>
    /// Settings dictionary of observable lists, one list per key; settings cloning copies it through
    /// its Keys, indexer and Add, and watchers observe the lists it holds.
    /// </summary>
    public class ObservableKeyedCollection<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
