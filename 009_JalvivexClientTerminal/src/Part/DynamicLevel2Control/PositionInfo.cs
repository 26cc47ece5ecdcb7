/*
 * Exposes a wrapped position's symbol, average price and side through IPositionInfo, reading the
 * position on each access so the values always match its current state.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    internal class PositionInfo : IPositionInfo
    {
        private readonly IReadonlyPosition position;

        public string Ticker { get { return position.Symbol; } }
        public double AvgPrice { get { return position.AvgPrice; } }
        public PositionSide Side { get { return position.PositionSide; } }

        public PositionInfo(IReadonlyPosition position)
        {
            this.position = position;
        }
    }
}
