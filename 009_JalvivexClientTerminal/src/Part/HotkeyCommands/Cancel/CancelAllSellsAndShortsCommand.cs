/*
 * Hotkey command that cancels the target trader's active sell and short-sell orders on the linked
 * ticker, in the segment for the current trading mode. CancelCommand.Execute resolves the
 * execution service and passes the link. This subclass only picks the sides and the description.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Cancel
{
    public class CancelAllSellsAndShortsCommand
        : CancelCommand
    {
        public const string CancelAllSellsAndShortsCommandId = "CancelAllSellsAndShorts";
        
        public CancelAllSellsAndShortsCommand(IExecutionServiceRouter managerExecutionService, 
            ICurrentUserService currentUserService,
            ITradingModeIdentity tradingModeIdentity) 
            : base(CancelAllSellsAndShortsCommandId, managerExecutionService, currentUserService, tradingModeIdentity)
        {
        }

        public override void CancelOrders(IExecutionService executionService, LinkInfo linkInfo)
        {
            // Both sell kinds go in one call, whereas CancelAllSellsCommand and
            // CancelAllShortsCommand each pass just one of them.
            executionService.CancelActiveOrders(linkInfo.Ticker,
                    linkInfo.GetSegmentId(tradingModeIdentity.TradingMode),
                    Side.Sell, Side.SellShort);
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T("Cancel All Sells And Shorts");
        }
    }
}
