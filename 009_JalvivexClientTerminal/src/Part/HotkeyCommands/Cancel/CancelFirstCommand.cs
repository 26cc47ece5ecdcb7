/*
 * Hotkey command that passes the linked ticker and trading-mode segment to
 * IExecutionService.CancelFirst, for the trader that CancelCommand.Execute resolves. The execution
 * service decides which order counts as first.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Cancel
{
    public class CancelFirstCommand
        : CancelCommand
    {
        public const string CancelFirstCommandId = "CancelFirst";
        
        public CancelFirstCommand(IExecutionServiceRouter managerExecutionService,
            ICurrentUserService currentUserService,
            ITradingModeIdentity tradingModeIdentity)
            : base(CancelFirstCommandId, managerExecutionService, currentUserService, tradingModeIdentity)
        {
        }

        public override void CancelOrders(IExecutionService executionService, LinkInfo linkInfo)
        {
            // Unlike the side-based commands, this call takes no Side, so only the ticker and the
            // segment narrow it.
            executionService.CancelFirst(linkInfo.Ticker, linkInfo.GetSegmentId(tradingModeIdentity.TradingMode));
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T("Cancel First");
        }
    }
}
