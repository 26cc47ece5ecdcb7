namespace Jalvivex.Common.Utils.IndexProperty
{
    /// <summary>
    /// An indexer that can be handed around as a property, e.g. to bind WPF cells by key.
    /// </summary>
    public interface IIndexProperty<TValue, TIndex>
    {
        TValue this[TIndex index] { get; }
    }
}
