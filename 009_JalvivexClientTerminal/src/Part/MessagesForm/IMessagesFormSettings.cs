/*
 * Defines the messages form settings in three layers. The shared layer holds the conversation and
 * filter strings. The backend adds a bool HasValue flag for each of them. The frontend joins
 * window presenter settings and, unlike many sibling frontends, does not add ISettings.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.MessageInputControl;
using Jalvivex.ClientTerminal.Part.MessagesControl;

namespace Jalvivex.ClientTerminal.Part.MessagesForm
{
    public interface IMessagesFormSettings
    {
        string CurrentConversation { get; set; }
        string Filter { get; set; }
    }

    public interface IMessagesFormSettingsBackend : IMessagesFormSettings, ISettingsBackend
    {
        bool CurrentConversationHasValue { get; set; }
        bool FilterHasValue { get; set; }
    }

    public interface IMessagesFormSettingsFrontend : IMessagesFormSettings, IWindowPresenterSettingsFrontend
    {
    }
}
