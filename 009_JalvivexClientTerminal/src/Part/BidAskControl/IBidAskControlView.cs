/*
 * Bid/ask view lifecycle: Attach takes a model and a link data service, Detach takes no arguments,
 * and ApplySettings takes saved frontend settings.
 */
using Jalvivex.ClientTerminal.Framework.Linkage.Data;

namespace Jalvivex.ClientTerminal.Part.BidAskControl
{
    public interface IBidAskControlView
    {
        void Attach(BidAskControlModel model, ILinkDataService dataService);
        void Detach();
        void ApplySettings(IBidAskControlSettingsFrontend savedSettings);
        BidAskControlViewModel ViewModel { get; }
    }
}
