/*
 * A disposable order table view that exposes its view model.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.OrderTableControl
{
    public interface IOrderTableControlView : IDisposable
    {
        OrderTableControlWpfViewModel ViewModel { get; }
    }
}
