/*
 * Presents a market as an entry in the ticker list. Its text is the market's display name, worked
 * out once in the constructor, and it has an empty description, a null ticker and IsEnabled false.
 */
namespace Jalvivex.ClientTerminal.Part.TickerPanel
{
    using Castle.Core;
    using Jalvivex.Config.Enums;
    using Framework;
    using Framework.AutoNotify;

    [Interceptor(typeof (AutoNotifyPropertyChangedInterceptor))]
    public class MarketItemViewModel : TickerItemViewModelBase
    {
        private readonly MajorMarkets market;
        private readonly string marketText;

        public MarketItemViewModel(MajorMarkets market)
        {
            this.market = market;
            // The display name is looked up once here, so Text only returns the stored string.
            this.marketText = DisplayNameHelper.GetEnumValueDisplayName(market);
        }

        public override string Text => marketText;

        public override string Description => string.Empty;

        public override string Ticker => null;

        public override MajorMarkets Market => market;

        public override bool IsEnabled => false;
    }
}
