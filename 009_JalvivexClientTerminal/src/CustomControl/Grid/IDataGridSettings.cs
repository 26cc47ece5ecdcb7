/*
 * Holds the grid's sort state, shared by the backend and frontend settings: the id of the sorted
 * column and the sort direction.
 */
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.CustomControl.Grid
{
    public interface IDataGridSettings
    {
        int SortedColumnId { get; set; }
        ListSortDirection SortDirection { get; set; }
    }
}
