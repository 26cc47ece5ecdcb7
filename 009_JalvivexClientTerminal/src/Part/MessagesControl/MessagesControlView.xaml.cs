/*
 * Messages view that creates its view model on its own dispatcher before loading the XAML, and a
 * presenter that disposes that model when the view is destroyed.
 */
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;

namespace Jalvivex.ClientTerminal.Part.MessagesControl
{
    /// <summary>
    /// The messages of the current conversation.
    /// </summary>
    public partial class MessagesControlView : UserControl
    {
        public MessagesControlView()
        {
            // Created first because the XAML binds to ViewModel.
            ViewModel = MessagesControlViewModel.Create(new WpfDispatcherProvider(Dispatcher));
            InitializeComponent();
        }

        public MessagesControlViewModel ViewModel { get; private set; }
    }

    /// <summary>
    /// Disposes the messages' view model with its window.
    /// </summary>
    public class MessagesControlPresenter : IDisposablePresenter
    {
        private readonly MessagesControlView view;

        public MessagesControlPresenter(MessagesControlView view)
        {
            this.view = view;
        }

        public void HandleViewDestroyed()
        {
            // Disposing the model unhooks it from the messages provider and from the settings
            // events.
            view.ViewModel.Dispose();
        }
    }
}
