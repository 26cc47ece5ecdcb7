/*
 * Base for components that react when trader states are added to or removed from a registry. The
 * constructor subscribes to Created and Removing, and Dispose unsubscribes. The private handlers
 * unwrap the event args and pass the trader state to the abstract OnStsCreated and to
 * OnStsRemoving, whose default does nothing.
 */
using System;

namespace Jalvivex.Risks.TraderState
{
    /// <summary>
    ///     Subscribes and listens to the creation of a new <see cref="IReadonlyTraderState" />.
    /// </summary>
    public abstract class SegmentTraderStateCreatedSubscriberBase<T> : IDisposable
        where T : IReadonlyTraderState
    {
        protected SegmentTraderStateCreatedSubscriberBase(IGenericTraderStateRegistry<T> registry)
        {
            Registry = registry;
            // Subscription happens in the base constructor, before a derived constructor body
            // runs. An event raised in that window reaches overrides whose own fields are not yet
            // set.
            Registry.Created += OnStsCreated;
            Registry.Removing += OnStsRemoving;
        }

        protected IGenericTraderStateRegistry<T> Registry { get; }

        public virtual void Dispose()
        {
            Registry.Created -= OnStsCreated;
            Registry.Removing -= OnStsRemoving;
        }

        private void OnStsCreated(object sender, TraderStateRegistryEventArgs<T> args)
        {
            OnStsCreated(args.TraderState);
        }

        private void OnStsRemoving(object sender, TraderStateRegistryEventArgs<T> args)
        {
            OnStsRemoving(args.TraderState);
        }

        /// <summary>
        ///     Called when a new <see cref="IReadonlyTraderState" /> is created
        /// </summary>
        protected abstract void OnStsCreated(T sts);

        /// <summary>
        /// Optional hook; the default ignores removals.
        /// </summary>
        protected virtual void OnStsRemoving(T sts)
        {
        }
    }
}
