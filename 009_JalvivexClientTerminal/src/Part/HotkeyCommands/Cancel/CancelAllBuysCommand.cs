/*
 * Hotkey command that cancels the target trader's active buy orders on the linked ticker, in the
 * segment that LinkInfo.GetSegmentId returns for the current trading mode. CancelCommand.Execute
 * chooses the execution service and then calls CancelOrders with the context's LinkInfo. This
 * subclass only fixes the side list and the display text.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Cancel
{
    public class CancelAllBuysCommand
        : CancelCommand
    {
        public const string CancelAllBuysCommandId = "CancelAllBuys";
        
        public CancelAllBuysCommand(IExecutionServiceRouter managerExecutionService, 
            ICurrentUserService currentUserService,
            ITradingModeIdentity tradingModeIdentity)
            : base(CancelAllBuysCommandId, managerExecutionService, currentUserService, tradingModeIdentity)
        {
        }

        public override void CancelOrders(IExecutionService executionService, LinkInfo linkInfo)
        {
            // Only Side.Buy is passed, so sells and short sells are left to the other cancel
            // commands.
            executionService.CancelActiveOrders(
                    linkInfo.Ticker,
                    linkInfo.GetSegmentId(tradingModeIdentity.TradingMode),
                    Side.Buy);
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T("Cancel All Buys");
        }
    }
}
