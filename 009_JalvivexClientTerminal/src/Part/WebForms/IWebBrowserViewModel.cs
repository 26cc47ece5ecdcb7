/*
 * Reports a web browser's loading state through three flags and change notification, and forwards
 * WPF navigation events for navigating, a completed load and a load error.
 */
using System;
using System.ComponentModel;
using System.Windows.Navigation;

namespace Jalvivex.ClientTerminal.Part.WebForms
{
    public interface IWebBrowserViewModel : INotifyPropertyChanged
    {
        bool IsLoading { get; }
        bool IsLoadedSuccessfully { get; }
        bool IsError { get; }
        event EventHandler<NavigatingCancelEventArgs> Navigating;
        event EventHandler<NavigationEventArgs> LoadCompleted;
        event EventHandler<NavigationEventArgs> LoadError;
    }
}
