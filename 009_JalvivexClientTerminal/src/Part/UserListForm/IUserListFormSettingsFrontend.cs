/*
 * Combines the user list form's own settings with window presenter settings, change notification
 * and saving, and nests the user list control's frontend settings inside through DisplaySettings,
 * so one object carries both window and list state.
 */
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.UserListControl;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Part.UserListForm
{
    public interface IUserListFormSettingsFrontend : IUserListFormSettings, ISettings, INotifyPropertyChangingEx, INotifyPropertyChanged, ISavable, IWindowPresenterSettingsFrontend, IWindowPresenterSettings
    {
        IUserListSettingsFrontend DisplaySettings { get; set; }
    }
}
