/*
 * Handles ResetExecution messages from the bus. The sending channel is mapped to an execution
 * server name, the users tied to that server and market are looked up, their trader states are
 * reset in the registry, and then ExecutionReset is raised. The service subscribes in its
 * constructor and unsubscribes in Dispose, so it receives messages from construction until
 * disposal.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.TraderState;
using NLog;

namespace Jalvivex.ClientApi.Exec
{
    public class ResetExecutionService : IResetExecutionService, IMessageHandler<ResetExecution>, IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Raised once for each handled message that found related users, and carries the market
        /// and that set of users.
        /// </summary>
        public event EventHandler<ExecutionResetEventArgs> ExecutionReset;

        private readonly IBus bus;
        private readonly IGenericTraderStateRegistry<IClientTraderState> segmentTraderStateProvider;
        private readonly IChannelToExecutionServerNameConverter channelToExecutionServerNameConverter;
        private readonly IServerRelatedUsersProvider executionRelatedUsersProvider;

        public ResetExecutionService(IBus bus, IGenericTraderStateRegistry<IClientTraderState> segmentTraderStateProvider,
            IChannelToExecutionServerNameConverter channelToExecutionServerNameConverter,
            IServerRelatedUsersProvider executionRelatedUsersProvider)
        {
            this.bus = bus;
            this.segmentTraderStateProvider = segmentTraderStateProvider;
            this.channelToExecutionServerNameConverter = channelToExecutionServerNameConverter;
            this.executionRelatedUsersProvider = executionRelatedUsersProvider;
            bus.Subscribe<ResetExecution>(this);
        }

        public void Handle(ResetExecution message, IDictionary<string, string[]> headers)
        {
            logger.Info("Handle ResetExecution {0} from {1}", message.Market, BusPredicates.From(headers));
            var relatedUsers = FindRelatedUsers(headers, message.Market);
            // Null means the server name or the user set could not be determined. In that case no
            // state is reset and no event is raised.
            if (relatedUsers == null)
            {
                return;
            }

            // States are reset before the event is raised, so ExecutionReset handlers already see
            // the reset registry.
            segmentTraderStateProvider.Reset(message.Market, relatedUsers);
            EventUtil.Raise(ExecutionReset, this, new ExecutionResetEventArgs(message.Market, relatedUsers));
        }

        private ISet<string> FindRelatedUsers(IDictionary<string, string[]> headers, MajorMarkets market)
        {
            // Only the sending channel, taken from the From header, decides which server's users
            // are affected.
            var serverName = channelToExecutionServerNameConverter.Convert(BusPredicates.From(headers));
            if (serverName == null)
            {
                logger.Warn("failed to determine execution server name for incoming channel. message is to be ignored");
                return null;
            }
            
            return executionRelatedUsersProvider.GetRelatedUsers(serverName, market);
        }

        public void Dispose()
        {
            bus.Unsubscribe<ResetExecution>(this);
        }
    }
}
