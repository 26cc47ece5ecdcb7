/*
 * A disposable control view that takes an observer through Attach and exposes its typed view
 * model.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views {
    public interface IControlView<TObserverInterface, TControlViewModelInterface> : IDisposable
    {
        void Attach(TObserverInterface observer);
        TControlViewModelInterface ViewModel { get; }
    }
}
