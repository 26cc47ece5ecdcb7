/*
 * Quote pile with decimal best ask and best bid prices, a lookup of the line at each price, and a
 * change event.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control.Engine
{
    public interface IVirtualQuotePile
    {
        QuoteLine GetStatus(decimal price);
        decimal BestAskPrice { get; }
        decimal BestBidPrice { get; }

        event EventHandler<PileEventArgs> PileChanged;
    }
}
