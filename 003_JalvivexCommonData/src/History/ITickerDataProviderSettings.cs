using Jalvivex.Common.Data.Generic.Provider;

namespace Jalvivex.Common.Data.History
{
    /// <summary>
    /// Settings to configure a ticker data provider.
    /// </summary>
    public interface ITickerDataProviderSettings : IDataProviderSettings
    {
        /// <summary>
        /// Ticker to query
        /// </summary>
        string Ticker { get; }
    }
}
