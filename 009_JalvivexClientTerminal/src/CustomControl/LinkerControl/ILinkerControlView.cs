/*
 * Contract for a disposable linker control view that exposes its view model.
 */
using System;

namespace Jalvivex.ClientTerminal.CustomControl.LinkerControl
{
    public interface ILinkerControlView : IDisposable
    {
        LinkerControlViewModel ViewModel { get; }
    }
}
