/*
 * Builds the chat list's view model on the view's own dispatcher and disposes it through the
 * presenter once the view is destroyed, so the view model lives exactly as long as its window.
 */
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;

namespace Jalvivex.ClientTerminal.Part.ChatsListControl
{
    /// <summary>
    /// The conversations of the messages window.
    /// </summary>
    public partial class ChatsListControlView : UserControl
    {
        public ChatsListControlView()
        {
            // Created before InitializeComponent, so ViewModel is already set when the markup
            // loads.
            ViewModel = ChatsListControlViewModel.Create(new WpfDispatcherProvider(Dispatcher));
            InitializeComponent();
        }

        public ChatsListControlViewModel ViewModel { get; private set; }
    }

    /// <summary>
    /// Disposes the chat list's view model with its window.
    /// </summary>
    public class ChatsListControlPresenter : IDisposablePresenter
    {
        private readonly ChatsListControlView view;

        public ChatsListControlPresenter(ChatsListControlView view)
        {
            this.view = view;
        }

        public void HandleViewDestroyed()
        {
            // ViewModel is never null here, because the constructor always assigns it.
            view.ViewModel.Dispose();
        }
    }
}
