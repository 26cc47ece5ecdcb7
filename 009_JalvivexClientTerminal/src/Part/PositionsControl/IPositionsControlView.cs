/*
 * A disposable positions view with observer attachment and access to its view model.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.PositionsControl
{
    public interface IPositionsControlView : IDisposable
    {
        void Attach(IPositionsControlObserver positionsControlObserver);

        PositionsControlWpfViewModel ViewModel { get; }
    }
}
