/*
 * Callback for a selection change, identified by ticker and segment id.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.PositionsControl
{
    public interface IPositionsControlObserver
    {
        void HandleSelectedPositionChanged(string ticker, Guid segmentId);
    }
}
