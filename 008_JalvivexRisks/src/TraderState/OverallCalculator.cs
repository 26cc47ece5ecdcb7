/*
 * Sums position deltas into trader-wide totals and exposes gross, net and realized day PnL from
 * them. Every read and the Handle update take the same lock, so a caller never sees a delta
 * half-applied.
 */
namespace Jalvivex.Risks.TraderState
{
    public class OverallCalculator : IPositionDeltaConsumer, IOverallProvider
    {
        /// <summary>
        /// One lock guards all five totals, so properties that combine them read a consistent set.
        /// </summary>
        private readonly object _overallSyncLock = new object();

        private double _overallFees;
        private long _overallPositionsQty;
        private double _overallUnrealized;
        private double _overallRealized;

        /// <summary>
        /// Total qty for day, including closed positions (symbols)
        /// </summary>
        private long _overallTotalPositionsQty;

        /// <summary>
        /// Zeroes every total; Handle only ever adds, so this is the only way back to zero.
        /// </summary>
        public void Reset()
        {
            lock (_overallSyncLock)
            {
                _overallPositionsQty = 0L;
                _overallTotalPositionsQty = 0L;
                _overallRealized = 0d;
                _overallUnrealized = 0d;
                _overallFees = 0L;
            }
        }

        /// <summary>
        /// Realized 200 with unrealized -50 gives gross 150; with fees 10, NetDayPnL is 140 and
        /// RealizedNetDayPnL is 190.
        /// </summary>
        public double GrossDayPnL
        {
            get
            {
                lock (_overallSyncLock)
                {
                    return _overallRealized + _overallUnrealized;
                }
            }
        }

        /// <summary>
        /// Fees are subtracted here and in RealizedNetDayPnL; GrossDayPnL ignores them.
        /// </summary>
        public double NetDayPnL
        {
            get
            {
                lock (_overallSyncLock)
                {
                    return _overallRealized + _overallUnrealized - _overallFees;
                }
            }
        }

        public double RealizedNetDayPnL
        {
            get
            {
                lock (_overallSyncLock)
                {
                    return _overallRealized - _overallFees;
                }
            }
        }

        public double Fees
        {
            get
            {
                lock (_overallSyncLock)
                {
                    return _overallFees;
                }
            }
        }

        public double Realized
        {
            get
            {
                lock (_overallSyncLock)
                {
                    return _overallRealized;
                }
            }
        }

        public double Unrealized
        {
            get
            {
                lock (_overallSyncLock)
                {
                    return _overallUnrealized;
                }
            }
        }

        public long PositionsQty
        {
            get
            {
                lock (_overallSyncLock)
                {
                    return _overallPositionsQty;
                }
            }
        }

        public long TotalQty
        {
            get
            {
                lock (_overallSyncLock)
                {
                    return _overallTotalPositionsQty;
                }
            }
        }

        /// <summary>
        /// Adds each field of the delta to its total; a quote-driven delta from CommonPosition
        /// changes only unrealized.
        /// </summary>
        public void Handle(PositionDeltas delta)
        {
            lock (_overallSyncLock)
            {
                _overallFees += delta.Fees;
                _overallUnrealized += delta.Unrealized;
                _overallRealized += delta.Realized;
                _overallPositionsQty += delta.PositionQty;
                _overallTotalPositionsQty += delta.TotalPositionsQty;
            }
        }

        /// <summary>
        /// Builds the text under the lock, so the five logged values come from one state.
        /// </summary>
        public override string ToString()
        {
            lock (_overallSyncLock)
            {
                return nameof(_overallFees) + ": " + _overallFees + ", "
                       + nameof(_overallPositionsQty) + ": " + _overallPositionsQty + ", "
                       + nameof(_overallUnrealized) + ": " + _overallUnrealized + ", "
                       + nameof(_overallRealized) + ": " + _overallRealized + ", "
                       + nameof(_overallTotalPositionsQty) + ": " + _overallTotalPositionsQty;
            }
        }
    }
}
