/*
 * Hotkey command that cancels the target trader's active orders on the linked ticker and
 * trading-mode segment. CancelCommand.Execute supplies the execution service and the LinkInfo
 * before it calls CancelOrders.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Cancel
{
    public class CancelAllOrdersCommand
        : CancelCommand
    {
        public const string CancelAllOrdersCommandId = "CancelAllOrders";
        
        public CancelAllOrdersCommand(IExecutionServiceRouter managerExecutionService,
            ICurrentUserService currentUserService,
            ITradingModeIdentity tradingModeIdentity)
            : base(CancelAllOrdersCommandId, managerExecutionService, currentUserService, tradingModeIdentity)
        {
        }

        public override void CancelOrders(IExecutionService executionService, LinkInfo linkInfo)
        {
            // No Side arguments are given, whereas each sibling cancel command names the sides it
            // targets.
            executionService.CancelActiveOrders(linkInfo.Ticker, linkInfo.GetSegmentId(tradingModeIdentity.TradingMode));
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T("Cancel All Orders");
        }
    }
}
