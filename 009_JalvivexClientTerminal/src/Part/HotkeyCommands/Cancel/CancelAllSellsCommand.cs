/*
 * Hotkey command that cancels the target trader's active plain sell orders on the linked ticker,
 * in the segment chosen by the current trading mode. CancelCommand.Execute supplies the execution
 * service and the LinkInfo.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Cancel
{
    public class CancelAllSellsCommand
        : CancelCommand
    {
        public const string CancelAllSellsCommandId = "CancelAllSells";
        
        public CancelAllSellsCommand(IExecutionServiceRouter managerExecutionService, 
            ICurrentUserService currentUserService,
            ITradingModeIdentity tradingModeIdentity) 
            : base(CancelAllSellsCommandId, managerExecutionService, currentUserService, tradingModeIdentity)
        {
        }

        public override void CancelOrders(IExecutionService executionService, LinkInfo linkInfo)
        {
            // Only Side.Sell is passed, so short sells are not included here;
            // CancelAllSellsAndShortsCommand passes both.
            executionService.CancelActiveOrders(
                linkInfo.Ticker,
                linkInfo.GetSegmentId(tradingModeIdentity.TradingMode),
                Side.Sell);
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T("Cancel All Sells");
        }
    }
}
