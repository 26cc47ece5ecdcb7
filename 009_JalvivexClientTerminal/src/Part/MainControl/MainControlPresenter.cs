/*
 * Gives the account summary view a new MainControlViewModel as its DataContext, tells the model
 * when the view is loaded, and disposes the model when the view is destroyed.
 */
using System.Windows;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;

namespace Jalvivex.ClientTerminal.Part.MainControl
{
    /// <summary>
    /// Gives the main window's account summary its view model, and disposes it with the window.
    /// </summary>
    public class MainControlPresenter : IDisposablePresenter
    {
        private readonly MainControlView view;
        private readonly MainControlViewModel viewModel;

        public MainControlPresenter(MainControlView view)
        {
            this.view = view;
            viewModel = MainControlViewModel.Create(new WpfDispatcherProvider(view.Dispatcher));
            // Invoke runs synchronously on the view's thread, which owns DataContext and IsLoaded.
            view.Dispatcher.Invoke(() =>
            {
                view.DataContext = viewModel;
                // A loaded view's Loaded event has already fired, so the model is told at once.
                if (view.IsLoaded)
                    viewModel.OnControlLoaded();
                else
                    view.Loaded += OnViewLoaded;
            });
        }

        private void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            // Unhooked so that a later Loaded cannot call OnControlLoaded again.
            view.Loaded -= OnViewLoaded;
            viewModel.OnControlLoaded();
        }

        public void HandleViewDestroyed()
        {
            viewModel.Dispose();
        }
    }
}
