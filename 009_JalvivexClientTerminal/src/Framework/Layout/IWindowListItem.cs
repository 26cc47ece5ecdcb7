/*
 * One window entry in layout settings. It holds a presenter type, named parameters, a persist id
 * and a category id for its settings, and a visibility flag. It sits in settings binding lists and
 * raises change notices.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Jalvivex.ClientTerminal.Framework.Layout
{
    public interface IWindowListItem : ISettingsBindingListMember, ISettingsBackend, ISavable, INotifyPropertyChanged
    {
        System.Type PresenterType { get; set; }
        Dictionary<string, object> Parameters { get; set; }
        string SettingsPersistId { get; set; }
        string SettingsCategoryId { get; set; }
        bool Visible { get; set; }
    }
}
