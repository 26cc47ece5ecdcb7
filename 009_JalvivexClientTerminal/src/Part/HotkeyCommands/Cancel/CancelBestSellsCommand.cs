/*
 * Hotkey command that cancels the target trader's best active sell-side orders, short sells
 * included, on the linked ticker and trading-mode segment. CancelCommand.Execute picks the
 * execution service and passes the context's LinkInfo.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Cancel
{
    public class CancelBestSellsCommand
        : CancelCommand
    {
        public const string CancelBestSellsCommandId = "CancelBestSells";

        public CancelBestSellsCommand(IExecutionServiceRouter managerExecutionService,
            ICurrentUserService currentUserService,
            ITradingModeIdentity tradingModeIdentity)
            : base(CancelBestSellsCommandId, managerExecutionService, currentUserService, tradingModeIdentity)
        {
        }

        public override void CancelOrders(IExecutionService executionService, LinkInfo linkInfo)
        {
            // Both sell kinds are passed, with SellShort first. CancelAllBestsCommand passes the
            // same two sides after Side.Buy, in the order Sell then SellShort.
            executionService.CancelBestActiveOrders(
                linkInfo.Ticker,
                linkInfo.GetSegmentId(tradingModeIdentity.TradingMode),
                Side.SellShort, Side.Sell);
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T("Cancel Best Sells");
        }
    }
}
