/*
 * Storage-side view of grid settings. It holds the column settings as a plain, replaceable List.
 * Each member is paired with its own HasValue flag, including the two sort values it inherits.
 */
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.CustomControl.Grid
{
    public interface IDataGridSettingsBackend : IDataGridSettings, ISettingsBackend, ISavable
    {
        List<DataGridColumnSettings> ColumnSettings { get; set; }
        bool ColumnSettingsHasValue { get; set; }

        bool SortedColumnIdHasValue { get; set; }
        bool SortDirectionHasValue { get; set; }
    }
}
