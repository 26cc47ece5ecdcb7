/*
 * Defines the watch list window's settings: a caption plus nested watch list control settings. The
 * backend pairs the caption with CaptionHasValue and nests the control's backend settings; the
 * frontend nests the control's frontend settings and adds linkable window presenter settings,
 * notification and saving.
 */
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.WatchListControl;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Part.WatchListForm
{
    public interface IWatchListFormSettings
    {
        string Caption { get; set; }
    }

    public interface IWatchListFormSettingsBackend : IWatchListFormSettings, ISettingsBackend, ISavable
    {
        bool CaptionHasValue { get; set; }
        IWatchListSettingsBackend DisplaySettings { get; set; }
    }

    public interface IWatchListFormSettingsFrontend : IWatchListFormSettings, ISettings, INotifyPropertyChangingEx, INotifyPropertyChanged, ISavable, ILinkableWindowPresenterSettingsFrontend, ILinkableWindowPresenterSettings, IWindowPresenterSettings
    {
        IWatchListSettingsFrontend DisplaySettings { get; set; }
    }
}
