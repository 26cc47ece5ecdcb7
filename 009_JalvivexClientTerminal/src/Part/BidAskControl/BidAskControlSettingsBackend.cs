/*
 * Stores the raw ShowLotPrices flag together with a marker saying whether it was set at this
 * level. The frontend uses the marker to decide whether to fall back to its parent.
 */
namespace Jalvivex.ClientTerminal.Part.BidAskControl
{
    using Jalvivex.ClientTerminal.Framework.Settings;

    [FrontendSettingsType(typeof(BidAskControlSettings))]
    public class BidAskControlSettingsBackend : AbstractSettingsBackend, IBidAskControlSettingsBackend
    {
        protected bool showLotPrices;

        public bool ShowLotPrices
        {
            get { return this.showLotPrices; }
            set { this.showLotPrices = value; }
        }

        public bool ShowLotPricesHasValue { get; set; }
    }
}
