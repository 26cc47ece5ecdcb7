/*
 * Hotkey command that cancels the target trader's active short-sell orders on the linked ticker,
 * in the segment for the current trading mode. CancelCommand.Execute resolves which trader's
 * execution service to use and hands this class the context's LinkInfo.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Cancel
{
    public class CancelAllShortsCommand
        : CancelCommand
    {
        /// <summary>
        /// Command id that is passed through CancelCommand to EventCommandBase together with the
        /// cancel category.
        /// </summary>
        public const string CancelAllShortsCommandId = "CancelAllShorts";
        
        public CancelAllShortsCommand(IExecutionServiceRouter managerExecutionService, 
            ICurrentUserService currentUserService,
            ITradingModeIdentity tradingModeIdentity) 
            : base(CancelAllShortsCommandId, managerExecutionService, currentUserService, tradingModeIdentity)
        {
        }

        public override void CancelOrders(IExecutionService executionService, LinkInfo linkInfo)
        {
            // Only Side.SellShort is passed; plain sells stay active, unlike the sells-and-shorts
            // command.
            executionService.CancelActiveOrders(linkInfo.Ticker,
                linkInfo.GetSegmentId(tradingModeIdentity.TradingMode),
                Side.SellShort);
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T("Cancel All Shorts");
        }
    }
}
