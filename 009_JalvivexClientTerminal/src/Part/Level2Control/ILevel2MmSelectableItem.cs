/*
 * One selectable MM entry of the level 2 settings, with a header and a visibility flag. It is kept
 * in a settings list and raises property change notifications.
 */
using System.ComponentModel;

using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.Level2Control
{
    public interface ILevel2MmSelectableItem : ISettingsBindingListMember, ISettingsBackend, INotifyPropertyChanged
    {

        string Header { get; set; }
        /// <summary>
        /// false if not visible
        /// </summary>
        bool Visible { get; set; }
    }
}
