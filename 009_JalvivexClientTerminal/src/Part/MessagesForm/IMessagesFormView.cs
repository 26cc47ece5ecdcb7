/*
 * Describes the messages window as a composition of the shared window, activation, hotkey and
 * settings-form interfaces. It exposes its messages, message input and chats list child views
 * directly by their view types.
 */
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.ChatsListControl;
using Jalvivex.ClientTerminal.Part.MessageInputControl;
using Jalvivex.ClientTerminal.Part.MessagesControl;
using Jalvivex.ClientTerminal.Part.Settings.Common;

namespace Jalvivex.ClientTerminal.Part.MessagesForm
{
    public interface IMessagesFormView : IWindowView,
        IWindowOperations,
        System.Windows.Forms.IWin32Window,
        IActivatableView,
        IHotkeySource,
        ISettingsAwareForm
    {
        MessagesControlView MessagesControl { get; }
        MessageInputControlView MessageInputControlView { get; }
        ChatsListControlView ChatListControlView { get; }
    }
}
