/*
 * Holds actions for a segment, market and login until the trading parameters for that key change,
 * then runs them. Each key's entry in a concurrent map has three states: no entry, a list of
 * waiting actions, or null. A null entry means parameters have arrived and later actions run at
 * once. Before running actions, the service makes sure a client trader state exists in the
 * registry. One lock orders the queueing and draining of actions. On Dispose, any keys that still
 * hold queued actions are logged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Risks.TraderState;
using NLog;

namespace Jalvivex.ClientApi.Exec
{
    public class ExecuteWhenReadyService : IExecuteWhenReadyService, IDisposable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IParametersProvider<ImmutableTradingParameters> _parametersProvider;
        private readonly IGenericTraderStateRegistry<State.IClientTraderState> _registry;

        /// <summary>
        /// A null value marks a key as ready, and a non-null list holds actions waiting for that
        /// key's parameters.
        /// </summary>
        private readonly ConcurrentDictionary<SegmentMarketAndLogin, List<Action>> _actionsQueue =
            new ConcurrentDictionary<SegmentMarketAndLogin, List<Action>>();

        /// <summary>
        /// The lock is held while queued actions run, so a concurrent ExecuteWhenReady waits and
        /// cannot run its action before actions queued earlier.
        /// </summary>
        private readonly object _postponedActionsArePriorityLock = new object();

        public ExecuteWhenReadyService(IGenericTraderStateRegistry<State.IClientTraderState> registry,
            IParametersProvider<ImmutableTradingParameters> parametersProvider)
        {
            _registry = registry;
            _parametersProvider = parametersProvider;
            _parametersProvider.ParametersChanged += OnTradingParametersChanged;
        }

        public void Dispose()
        {
            _parametersProvider.ParametersChanged -= OnTradingParametersChanged;

            // Keys left here never got a parameters change while the service was alive, so their
            // actions were never run.
            var orphanSml = GetAllOrphanSml();
            if (orphanSml.Any())
            {
                var msg = string.Join(Environment.NewLine, new[] {$"orphans SML: {orphanSml.Count} "}.Union(
                        orphanSml.Select(o => o.ToString())));
                Logger.Warn(msg);
            }
        }

        private void OnTradingParametersChanged(object sender, ParametersChangedEventArgs<ImmutableTradingParameters> e)
        {
            HandleTradingParametersChanged(e.Key);
        }

        /// <summary>
        /// Virtual so subclasses can add their own handling; the base only releases queued actions.
        /// </summary>
        protected virtual void HandleTradingParametersChanged(SegmentMarketAndLogin sml)
        {
            ExecutePostponedActions(sml);
        }

        private void ExecutePostponedActions(SegmentMarketAndLogin sml)
        {
            lock (_postponedActionsArePriorityLock)
            {
                List<Action> queued = Dequeue(sml);
                if (queued == null)
                {
                    // Null means nothing was waiting: either the key is new, and is now marked
                    // ready, or it was already ready.
                    return;
                }

                CreateStsIfNotExists(sml); //ensure we don't miss STS is possible

                foreach (Action act in queued)
                {
                    // Each action is guarded on its own, so one that fails is logged and the rest
                    // still run.
                    try
                    {
                        act.Invoke();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Queued message error: {0}", ex.Message);
                    }
                }
            }
        }

        private void CreateStsIfNotExists(SegmentMarketAndLogin key)
        {
            State.IClientTraderState state = _registry.FindOrCreate(key);
            if (state == null)
            {
                // A failed creation is only logged, and callers still run their actions.
                Logger.Error("Can't create STS for given parameters: {0}", key);
            }
        }

        public void ExecuteWhenReady(SegmentMarketAndLogin key, Action action)
        {
            lock (_postponedActionsArePriorityLock)
            {
                // For an absent key, the add factory stores a non-null list, so the first action
                // is queued. For a key marked ready, the update returns null and the action runs
                // below. For a waiting key, the action is appended.
                List<Action> old = _actionsQueue.AddOrUpdate(
                    key,
                    newKey => new List<Action> {action},
                    (oldKey, oldActions) =>
                    {
                        oldActions?.Add(action);
                        return oldActions;
                    }
                );

                if (old != null)
                {
                    return; //parameters not ready queued
                }
            }

            CreateStsIfNotExists(key); //ensure we don't miss STS is possible

            // The action runs outside the lock, after the trader state is ensured.
            action.Invoke();
        }

        private List<Action> Dequeue(SegmentMarketAndLogin key)
        {
            List<Action> dequeued = null;
            // An absent key gets a null entry, so parameters that arrive before any action mark
            // the key ready. A present key's list is taken and replaced with null.
            _actionsQueue.AddOrUpdate(key,
                newKey => null,
                (oldKey, oldActions) =>
                {
                    dequeued = oldActions;
                    return null;
                });

            return dequeued;
        }

        private List<SegmentMarketAndLogin> GetAllOrphanSml()
        {
            // Ready keys hold null and drained keys hold null, so only keys with actions still
            // waiting are reported.
            return _actionsQueue
                .Where(pair => pair.Value?.Any() == true)
                .Select(pair => pair.Key)
                .ToList();
        }
    }
}
