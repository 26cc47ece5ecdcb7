/*
 * One background color entry of the level 2 price-level list. It is a settings list member and a
 * settings backend, and it implements INotifyPropertyChanged.
 */
using System.ComponentModel;

using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.Level2Control
{
    public interface ILevel2BackColorItem : ISettingsBindingListMember, ISettingsBackend, INotifyPropertyChanged
    {
        StorableColor BackColor { get; set; }
    }
}
