/*
 * Plain storage for grid settings: a column list, a sorted column id and a sort direction. Each
 * value is paired with a HasValue flag, which the frontend checks before it falls back to its
 * parent.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.CustomControl.Grid
{
    [FrontendSettingsType(typeof(DataGridSettings))]
    public class DataGridSettingsBackend : AbstractSettingsBackend, IDataGridSettingsBackend
    {
        /// <summary>
        /// The list starts empty rather than null, so the frontend creates its column wrapper
        /// unless null is assigned before the frontend is built.
        /// </summary>
        protected List<DataGridColumnSettings> columnSettings = new List<DataGridColumnSettings>();
        public List<DataGridColumnSettings> ColumnSettings
        {
            get { return columnSettings; }
            set { columnSettings = value; }
        }
        /// <summary>
        /// Replacing the list leaves this flag unchanged; the frontend's column wrapper is what
        /// updates it.
        /// </summary>
        public bool ColumnSettingsHasValue { get; set; }

        protected int sortedColumnId;
        public int SortedColumnId
        {
            get { return sortedColumnId; }
            set { sortedColumnId = value; }
        }
        /// <summary>
        /// This flag and the value are written separately, so setting only SortedColumnId leaves
        /// the frontend reading the parent.
        /// </summary>
        public bool SortedColumnIdHasValue { get; set; }

        protected ListSortDirection sortDirection;
        public ListSortDirection SortDirection
        {
            get { return sortDirection; }
            set { sortDirection = value; }
        }
        public bool SortDirectionHasValue { get; set; }
    }
}
