/*
 * Background-side handlers of the market trader state model, for position changes, Sts resets,
 * buying power and buying power settings changes, and unrealized position updates. All five are
 * marked IsAsync and take the sender-and-args pair of an event handler, three of them with plain
 * EventArgs.
 */
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Risks.TraderState;
using System;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.MainControl
{
    public interface IMarketTraderStateModelBg
    {
        [IsAsync]
        void OnExecutionServicePositionChanged(object sender, PositionChangedEventArgs e);
        
        [IsAsync]
        void OnStsResetOccurred(object sender, EventArgs e);
        
        [IsAsync]
        void OnBuyingPowerProviderBpChanged(object sender, EventArgs e);
        
        [IsAsync]
        void OnBuyingPowerProviderBpSettingsChanged(object sender, EventArgs e);

        [IsAsync]
        void OnPositionUnrealizedChanged(object sender, PositionUnrealizedUpdatedEventArgs e);
    }
}
