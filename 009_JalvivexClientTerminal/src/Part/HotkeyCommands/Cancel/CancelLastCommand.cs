/*
 * Hotkey command that passes the linked ticker and trading-mode segment to
 * IExecutionService.CancelLast, for the trader that CancelCommand.Execute resolves. The execution
 * service decides which order counts as last.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Cancel
{
    public class CancelLastCommand
        : CancelCommand
    {
        public const string CancelLastCommandId = "CancelLast";
        
        public CancelLastCommand(IExecutionServiceRouter managerExecutionService,
            ICurrentUserService currentUserService,
            ITradingModeIdentity tradingModeIdentity)
            : base(CancelLastCommandId, managerExecutionService, currentUserService, tradingModeIdentity)
        {
        }

        public override void CancelOrders(IExecutionService executionService, LinkInfo linkInfo)
        {
            // This call takes no Side, so only the ticker and the segment narrow it, as in
            // CancelFirstCommand.
            executionService.CancelLast(linkInfo.Ticker, linkInfo.GetSegmentId(tradingModeIdentity.TradingMode));
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T("Cancel Last");
        }
    }
}
