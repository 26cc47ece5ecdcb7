/*
 * Disposable executions view that exposes its WPF view model as read-only.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.ExecutionsControl
{
    public interface IExecutionControlView : IDisposable
    {
        ExecutionsControlWpfViewModel ViewModel { get; }
    }
}
