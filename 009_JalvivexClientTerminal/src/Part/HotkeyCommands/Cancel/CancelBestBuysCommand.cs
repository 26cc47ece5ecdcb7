/*
 * Hotkey command that cancels the target trader's best active buy orders on the linked ticker and
 * trading-mode segment. CancelCommand.Execute resolves the execution service before it calls
 * CancelOrders.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Cancel
{
    public class CancelBestBuysCommand
        : CancelCommand
    {
        public const string CancelBestBuysCommandId = "CancelBestBuys";

        public CancelBestBuysCommand(IExecutionServiceRouter managerExecutionService,
            ICurrentUserService currentUserService,
            ITradingModeIdentity tradingModeIdentity)
            : base(CancelBestBuysCommandId, managerExecutionService, currentUserService, tradingModeIdentity)
        {
        }

        public override void CancelOrders(IExecutionService executionService, LinkInfo linkInfo)
        {
            // Takes the same arguments as CancelAllBuysCommand, but the call goes to
            // CancelBestActiveOrders instead of CancelActiveOrders.
            executionService.CancelBestActiveOrders(
                linkInfo.Ticker,
                linkInfo.GetSegmentId(tradingModeIdentity.TradingMode),
                Side.Buy);
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T("Cancel Best Buys");
        }
    }
}
