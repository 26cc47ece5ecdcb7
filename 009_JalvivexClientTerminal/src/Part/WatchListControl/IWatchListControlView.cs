using System;

namespace Jalvivex.ClientTerminal.Part.WatchListControl
{
    /// <summary>
    /// The watch list grid: it owns its view model and tells the observer when it has loaded.
    /// </summary>
    public interface IWatchListControlView : IDisposable
    {
        IWatchListControlViewModel ViewModel { get; }
        void Attach(IWatchListControlObserver observer);
    }
}
