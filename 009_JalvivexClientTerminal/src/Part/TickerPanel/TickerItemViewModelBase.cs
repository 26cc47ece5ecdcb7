using System;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientTerminal.Part.TickerPanel
{
    /// <summary>
    /// Orders the ticker list by market, each market's header (the disabled item) before its
    /// symbols, and the symbols by full ticker, which the list's binary searches rely on.
    /// </summary>
    public abstract class TickerItemViewModelBase : AutoNotifyBaseClass, ITickerItemViewModel
    {
        public abstract string Text { get; }
        public abstract string Description { get; }
        public abstract string Ticker { get; }
        public abstract MajorMarkets Market { get; }
        public abstract bool IsEnabled { get; }

        public int CompareTo(ITickerItemViewModel other)
        {
            var result = Market.CompareTo(other.Market);
            if (result == 0)
                result = IsEnabled.CompareTo(other.IsEnabled);
            return result != 0 ? result : string.CompareOrdinal(Ticker, other.Ticker);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((ITickerItemViewModel)obj);
        }
    }
}
