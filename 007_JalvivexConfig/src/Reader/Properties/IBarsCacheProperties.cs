namespace Jalvivex.Config.Reader.Properties
{
    /// <summary>
    /// Lets bar history files on disk stand in for repeated rebalancing on request completion.
    /// </summary>
    public interface IBarsCacheProperties
    {
        /// <summary>
        /// Использовать факт наличия файла с историей баров на диске для пропуска нетерпеливых ребализаций OnRequestDoneBars
        /// </summary>
        bool UseBarsCache { get; set; }
    }
}
