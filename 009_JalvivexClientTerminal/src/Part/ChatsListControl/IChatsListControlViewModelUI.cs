/*
 * UI-side calls for the chat list, all flagged IsAsync: add a titled row with its unread count,
 * update a row, and reapply the filter.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.ChatsListControl
{
    public interface IChatsListControlViewModelUI
    {
        [IsAsync]
        void AddRow(string title, int unreadCount);

        [IsAsync]
        void UpdateRow(ChatListRow conversation);

        [IsAsync]
        void ApplyFilter();
    }
}
