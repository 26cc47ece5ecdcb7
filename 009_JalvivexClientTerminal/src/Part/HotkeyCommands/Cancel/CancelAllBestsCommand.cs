using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Cancel
{
    /// <summary>
    /// Cancels the best active orders on both the buy and the sell side for the linked ticker; the
    /// sell side counts short sells, as in CancelBestSellsCommand.
    /// </summary>
    public class CancelAllBestsCommand
        : CancelCommand
    {
        public const string CancelAllBestsCommandId = "CancelAllBests";
        
        public CancelAllBestsCommand(
            IExecutionServiceRouter managerExecutionService,
            ICurrentUserService currentUserService,
            ITradingModeIdentity tradingModeIdentity) 
            : base(CancelAllBestsCommandId, managerExecutionService, currentUserService, tradingModeIdentity)
        {
        }

        public override void CancelOrders(IExecutionService executionService, LinkInfo linkInfo)
        {
            // Segment comes from the link for the current trading mode, so the same hotkey targets
            // a different segment when the mode changes.
            executionService.CancelBestActiveOrders(
                linkInfo.Ticker,
                linkInfo.GetSegmentId(tradingModeIdentity.TradingMode),
                Side.Buy, Side.Sell, Side.SellShort);
        }

        /// <summary>
        /// Text shown for this hotkey in the command list.
        /// </summary>
        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T("Cancel All Bests");
        }
    }
}
