/*
 * Snapshot date bounds extended with the financial instrument they were resolved for, so a later
 * request can be compared by instrument as well as range.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{

    public class SnapshotBoundsWithInstrumentInfo : SnapshotBounds<DateTime>
    {
        private readonly FinancialInstrument instrument;

        public SnapshotBoundsWithInstrumentInfo(DateTime from, DateTime to, FinancialInstrument instrument) : base(from, to)
        {
            this.instrument = instrument;
        }

        public FinancialInstrument Instrument => instrument;
    }
}
