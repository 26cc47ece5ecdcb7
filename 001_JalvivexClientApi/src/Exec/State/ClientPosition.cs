/*
 * Client-side position that takes whole Position snapshots and turns each replacement into deltas
 * against the previous snapshot, feeding the base class's delta and unrealized notifications.
 * Commission recalculation is overridden so that it has no effect.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Risks;
using Jalvivex.Risks.Fees;
using Jalvivex.Risks.TraderState;
using CommonPosition = Jalvivex.Risks.TraderState.CommonPosition;

namespace Jalvivex.ClientApi.Exec.State
{
    public class ClientPosition : CommonPosition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientPosition"/> class.
        /// </summary>
        /// <param name="positionResults">
        /// The position results.
        /// </param>
        /// <param name="symbol">
        /// The symbol.
        /// </param>
        /// <param name="deltaConsumer">
        /// The delta Consumer.
        /// </param>
        /// <param name="handleUnrealizedChanged">
        /// Handles the unrealized changed.
        /// </param>
        /// <param name="level1Provider">
        /// The level 1 provider.
        /// </param>
        public ClientPosition(
            IPositionResults positionResults,
            string symbol,
            IPositionDeltaConsumer deltaConsumer,
            Action<CommonPosition, PositionUnrealizedUpdatedEventArgs> handleUnrealizedChanged,
            ILevel1Provider level1Provider)
            : base(positionResults, symbol, deltaConsumer, handleUnrealizedChanged, level1Provider)
        {
        }

        public void Update(Position newPosition)
        {
            PositionDeltas deltas;
            PositionUnrealizedUpdatedEventArgs unrealizedUpdatedArgs;

            // Reading the old values, swapping InternalPosition and building the deltas all happen
            // under RecalculationsLock, so no other recalculation can interleave; the event is
            // raised after the lock is released.
            lock (RecalculationsLock)
            {
                var prevQuantity = 0L;
                var prevTotalQty = 0L;
                var prevGrossRealized = 0d;
                var prevUnrealized = 0d;
                var prevFees = 0d;

                // With no previous snapshot, every previous value stays zero, so the first
                // update's deltas equal the new position's own figures.
                if (InternalPosition != null)
                {
                    prevQuantity = InternalPosition.Qnty;
                    prevTotalQty = InternalPosition.TotalQty;
                    prevGrossRealized = InternalPosition.RealizedGross;
                    prevUnrealized = InternalPosition.Unrealized;
                    prevFees = InternalPosition.Fees;
                }

                InternalPosition = newPosition;
                // Unrealized on the passed-in object is overwritten with the value PositionResults
                // computes, and the delta below uses that figure.
                InternalPosition.Unrealized = PositionResults.GetUnrealized(InternalPosition);

                // Each delta is the new value minus the previous one: Qnty 100 then 150 gives a
                // quantity delta of 50, and Qnty 150 then 0 gives -150.
                deltas = new PositionDeltas(
                    InternalPosition.Unrealized - prevUnrealized,
                    InternalPosition.RealizedGross - prevGrossRealized,
                    InternalPosition.Fees - prevFees,
                    InternalPosition.Qnty - prevQuantity,
                    InternalPosition.TotalQty - prevTotalQty);

                // Carries the previous unrealized value and previous quantity alongside the new
                // position.
                unrealizedUpdatedArgs = new PositionUnrealizedUpdatedEventArgs(prevUnrealized, InternalPosition, prevQuantity);
            }

            RaisePositionUpdated(deltas, unrealizedUpdatedArgs);
        }

        public override void RecalculateCommission(CommissionValue commission)
        {
            // do nothing lol
        }
    }
}
