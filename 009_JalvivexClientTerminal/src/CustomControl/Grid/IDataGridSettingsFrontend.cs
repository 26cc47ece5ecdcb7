/*
 * Binding-facing view of grid settings. It has the same sort state as the backend, but exposes the
 * columns as a get-only ISettingsBindingList instead of a settable List.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.CustomControl.Grid
{
    public interface IDataGridSettingsFrontend : IDataGridSettings, ISettings
    {
        ISettingsBindingList<DataGridColumnSettings> ColumnSettings { get; }
    }
}
