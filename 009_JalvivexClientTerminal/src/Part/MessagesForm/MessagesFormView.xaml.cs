using Jalvivex.ClientTerminal.Part.ChatsListControl;
using Jalvivex.ClientTerminal.Part.MessageInputControl;
using Jalvivex.ClientTerminal.Part.MessagesControl;
using Jalvivex.ClientTerminal.Part.Settings.Common;

namespace Jalvivex.ClientTerminal.Part.MessagesForm
{
    /// <summary>
    /// The messages window: the conversations, the messages of the current one and the box to answer in.
    /// </summary>
    public partial class MessagesFormView : SettingsAwareWpfWindow, IMessagesFormView
    {
        public MessagesFormView()
        {
            InitializeComponent();
        }

        public MessagesControlView MessagesControl => MessagesControlView;

        public MessageInputControlView MessageInputControlView => MessageInputControl;

        public ChatsListControlView ChatListControlView => ChatListControl;
    }
}
