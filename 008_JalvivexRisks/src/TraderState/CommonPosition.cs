/*
 * Base for a per-symbol position that keeps its PnL current from Level 1 quotes. Subclasses report
 * each change through RaisePositionUpdated. That method forwards deltas to the consumer, calls the
 * unrealized-change callback, and subscribes or unsubscribes quotes as the quantity opens or
 * closes. Each quote update recomputes unrealized under RecalculationsLock and feeds the
 * difference back through the same method.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.Fees;
using System;
using Jalvivex.Common.Utils;
using NLog;

namespace Jalvivex.Risks.TraderState
{
    public abstract class CommonPosition : IDisposable
    {
        protected readonly IPositionResults PositionResults;
        private readonly IPositionDeltaConsumer _deltaConsumer;
        private readonly Action<CommonPosition, PositionUnrealizedUpdatedEventArgs> _handleUnrealizedChanged;
        /// <summary>
        /// Tracks whether OnQuoteUpdated is registered with Level1Provider, so subscribe and
        /// unsubscribe each happen once per open and close.
        /// </summary>
        private bool _isSubscribed;
        protected readonly ILevel1Provider Level1Provider;
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Guarded by RecalculationsLock in UpdateByQuote and Position; outside readers get a
        /// clone.
        /// </summary>
        protected Position InternalPosition;

        protected CommonPosition(IPositionResults positionResults, string symbol,
            IPositionDeltaConsumer deltaConsumer,
            Action<CommonPosition, PositionUnrealizedUpdatedEventArgs> handleUnrealizedChanged,
            ILevel1Provider level1Provider)
        {
            Symbol = symbol;
            PositionResults = positionResults;
            _deltaConsumer = deltaConsumer;
            _handleUnrealizedChanged = handleUnrealizedChanged;
            Level1Provider = level1Provider;
        }

        protected readonly object RecalculationsLock = new object();

        protected void RaisePositionUpdated(PositionDeltas deltas, PositionUnrealizedUpdatedEventArgs args)
        {
            _deltaConsumer?.Handle(deltas);

            if (Logger.IsTraceEnabled)
            {
                Logger.Trace("Position updated for {0}, new overalls {1}", Symbol, _deltaConsumer);
            }

            _handleUnrealizedChanged(this, args);
            // Deltas with zero PositionQty, including every quote-driven delta, leave the
            // subscription as it is.
            if (deltas.PositionQty == 0)
            {
                return;
            }

            if (!_isSubscribed && args.Qnty != 0)
            {
                Level1Provider.Subscribe(Symbol, OnQuoteUpdated);
                _isSubscribed = true;
            }

            // A change that brings the reported quantity to zero drops the subscription, so flat
            // positions get no quote updates.
            if (_isSubscribed && args.Qnty == 0)
            {
                Level1Provider.Unsubscribe(Symbol, OnQuoteUpdated);
                _isSubscribed = false;
            }
        }

        /// <summary>
        /// The lock is released before RaisePositionUpdated, so the consumer and callback run
        /// outside it.
        /// </summary>
        private void OnQuoteUpdated(object sender, QuoteUpdatedEventArgs quoteUpdatedEventArgs)
        {
            (PositionDeltas, PositionUnrealizedUpdatedEventArgs)? res = UpdateByQuote(quoteUpdatedEventArgs.Quote);
            if (res != null)
            {
                RaisePositionUpdated(res.Value.Item1, res.Value.Item2);
            }
        }

        /// <summary>
        /// Returns null, so nothing is raised, when the position is flat or the quote is for a
        /// halted symbol.
        /// </summary>
        private (PositionDeltas, PositionUnrealizedUpdatedEventArgs)? UpdateByQuote(Level1Quote quote)
        {
            lock (RecalculationsLock)
            {
                if (InternalPosition.PositionSide == 0)
                {
                    return null;
                }

                if (quote != null && quote.IsHalted)
                {
                    if (Logger.IsTraceEnabled)
                    {
                        Logger.Trace("Ignoring L1Q for halted symbol {Symbol}", quote.Symbol);
                    }
                    
                    return null;
                }

                var oldUnrealized = InternalPosition.Unrealized;

                var newUnrealized = PositionResults.GetUnrealized(InternalPosition, quote);
                // The change in unrealized goes out as the Unrealized part of the deltas, with
                // every other part zero: old 50 and new 80 give 30.
                var realizedGross = newUnrealized - InternalPosition.Unrealized;
                InternalPosition.Unrealized = newUnrealized;

                var posGrossPnl = newUnrealized + InternalPosition.RealizedGross;
                // Best keeps the highest gross PnL seen; PositionResults uses it for the drawdown
                // from top.
                InternalPosition.Best = Math.Max(InternalPosition.Best, posGrossPnl);

                var deltas = new PositionDeltas(realizedGross, 0, 0, 0, 0);

                if (Logger.IsTraceEnabled)
                {
                    Logger.Trace("Delta for quote update {0} for {1}", deltas, quote.Symbol);
                }

                var posUnrealizedChanged = new PositionUnrealizedUpdatedEventArgs(oldUnrealized, InternalPosition,
                    InternalPosition.Qnty);

                return (deltas, posUnrealizedChanged);
            }
        }

        public abstract void RecalculateCommission(CommissionValue commission);
        
        public IReadonlyPosition Position
        {
            get
            {
                lock (RecalculationsLock)
                {
                    return InternalPosition.Clone();
                }
            }
        }

        protected string Symbol { get; }

        /// <summary>
        /// True when the side opens or adds to the position: flat with any side, long with Buy,
        /// short with any non-Buy side; long 100 with Sell gives false.
        /// </summary>
        protected static bool DoesIncreasePosition(long positionQty, Side side)
        {
            return positionQty >= 0 && side == Side.Buy || positionQty <= 0 && side != Side.Buy;
        }

        public void Dispose()
        {
            if (_isSubscribed)
            {
                Level1Provider.Unsubscribe(Symbol, OnQuoteUpdated);
            }
        }
    }
}
