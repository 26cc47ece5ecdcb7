/*
 * Lets a view expose the WPF Dispatcher that owns its thread.
 */
using System.Windows.Threading;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views {
    public interface IDispatcherObject {
        Dispatcher Dispatcher { get; }
    }
}
