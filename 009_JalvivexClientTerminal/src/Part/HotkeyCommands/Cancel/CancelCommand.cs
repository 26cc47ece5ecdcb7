/*
 * Shared base for the cancel hotkeys. SupportsContext admits only link-aware contexts outside Time
 * & Sales windows. Execute then finds the execution service of the trader being acted on and hands
 * it, with the window's LinkInfo, to the subclass's CancelOrders. For a manager that trader comes
 * from the Level 2 window's account, and for any other user it is the current user. Execute
 * returns false and logs an error when no service is found.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Order;
using Jalvivex.ClientTerminal.Part.Level2Form;
using Jalvivex.ClientTerminal.Part.TimeSalesForm;
using NLog;
using System;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Cancel
{
    public abstract class CancelCommand : EventCommandBase
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Source of the execution service that CancelOrders receives; the service is looked up on
        /// each call to Execute.
        /// </summary>
        private readonly IExecutionServiceRouter executionServiceRouter;
        private readonly ICurrentUserService currentUserService;
        
        /// <summary>
        /// Protected so that subclasses can turn a LinkInfo into a segment id for the current
        /// trading mode.
        /// </summary>
        protected readonly ITradingModeIdentity tradingModeIdentity;

        protected CancelCommand(string cancelCommandId, IExecutionServiceRouter managerExecutionService,
            ICurrentUserService currentUserService,
            ITradingModeIdentity tradingModeIdentity)
            : base(cancelCommandId, CancelCommandsProvider.CategoryInfo)
        {
            this.executionServiceRouter = managerExecutionService;
            this.currentUserService = currentUserService;
            this.tradingModeIdentity = tradingModeIdentity;
        }

        public override bool Execute(ICommandParameters parameters, IEventContext context)
        {
            // Safe cast: a context that is not an ILevel2WindowContext yields null here, since
            // SupportsContext only checks for ILinkContext.
            ILevel2WindowContext level2Context = context as ILevel2WindowContext;

            // A manager cancels on behalf of the trader whose account the Level 2 window holds.
            // Outside an ILevel2WindowContext there is no account, so the result is null and
            // Execute returns false. Any other user gets their own trader service.
            IExecutionService targetExecutionService = currentUserService.IsManagerSync()
                ? (level2Context != null ? executionServiceRouter.FindOrAddSubordinatedTraderExecutionService(level2Context.Account) : null)
                : executionServiceRouter.FindOrAddCurrentTraderExecutionService();
            if (targetExecutionService == null)
            {
                logger.Error("Can't execute Action because execution service is null");
                return false;
            }

            // Direct cast that relies on SupportsContext having rejected contexts that are not
            // ILinkContext; a context of any other kind throws InvalidCastException here.
            ILinkContext linkContext = (ILinkContext)context;
            CancelOrders(targetExecutionService, linkContext.LinkInfo);

            return true;
        }

        public abstract void CancelOrders(IExecutionService executionService, LinkInfo linkInfo);

        public override bool SupportsContext(ICommandParameters parameters, IEventContext context)
        {
            if (!(context is ILinkContext))
            {
                return false;
            }

            // Time & Sales windows are excluded even when their context is link-aware.
            if (context.Window is TimeSalesFormPresenter)
            {
                return false;
            }

            return base.SupportsContext(parameters, context);
        }
    }
}
