/*
 * Describes the saved settings for one grid column: its id, visibility, width, WPF length unit and
 * header text. It can also sit in settings binding lists, be saved, and raise change notices.
 */
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.Common.Utils;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.CustomControl.Grid
{
    public interface IDataGridColumnSettings : ISettingsBindingListMember, ISettingsBackend, ISavable, INotifyPropertyChanged
    {
        int Id { get; set; }
        bool Visible { get; set; }
        double Width { get; set; }
        /// <summary>
        /// Width is read with WidthUnitType: a width of 2 means 2 pixels under Pixel, but two
        /// shares of the spare space under Star.
        /// </summary>
        DataGridLengthUnitType WidthUnitType { get; set; }
        string Header { get; set; }
    }
}
