/*
 * Exposes grid settings (the column list, the sorted column and the sort direction) over a backend
 * object. Any value the backend has not flagged as set is read from a parent settings object
 * instead. The constructor wraps the backend's column list, and assigning Parent then links that
 * wrapper to the parent's column list. Setting a sort value writes it to the backend and flags it,
 * after which the parent is no longer consulted for that value.
 */
using System;
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.CustomControl.Grid
{
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class DataGridSettings : AbstractSettings, IDataGridSettingsFrontend
    {
        private readonly DataGridSettingsBackend backend;
        private SettingsBindingListCollectionWrapper<DataGridColumnSettings> columnSettings;
        /// <summary>
        /// This is set only through the Parent setter, and the sort getters fall back to it while
        /// it is non-null.
        /// </summary>
        private IDataGridSettingsFrontend parent;

        /// <summary>
        /// A null column list leaves columnSettings null, and a later Parent assignment then leaves
        /// the column list unlinked.
        /// </summary>
        public DataGridSettings(DataGridSettingsBackend backend) : base(backend)
        {
            this.backend = backend;
            if (backend.ColumnSettings != null)
            {
                // The wrapper reads and writes ColumnSettingsHasValue through these two lambdas,
                // so the backend flag tracks edits made through the wrapper.
                columnSettings = new SettingsBindingListCollectionWrapper<DataGridColumnSettings>(backend.ColumnSettings,
                    () => backend.ColumnSettingsHasValue, (b) => backend.ColumnSettingsHasValue = b, this);
            }
        }

        public override ISettings Parent
        {
            get { return base.Parent; }
            set
            {
                // A null value also fails this check and throws before base.Parent changes.
                if (!(value is IDataGridSettingsFrontend))
                    throw new InvalidOperationException("Parent for " + GetType().Name + " must implement IDataGridSettingsFrontend interface.");

                base.Parent = value;
                parent = value as IDataGridSettingsFrontend;
                // Only the column wrapper needs relinking here, because the sort getters read the
                // parent through the field.
                if (columnSettings != null)
                    columnSettings.Parent = parent.ColumnSettings;
            }
        }

        public virtual ISettingsBindingList<DataGridColumnSettings> ColumnSettings
        {
            get { return columnSettings; }
        }

        public virtual int SortedColumnId
        {
            // With no backend value and a parent reporting 3, this returns 3; with no parent it
            // returns 0.
            get { return backend.SortedColumnIdHasValue ? backend.SortedColumnId : (parent != null ? parent.SortedColumnId : 0); }
            set
            {
                // Setting the flag makes even an assigned 0 override the parent's value.
                backend.SortedColumnId = value;
                backend.SortedColumnIdHasValue = true;
            }
        }

        public virtual ListSortDirection SortDirection
        {
            // With no backend value and no parent, the direction defaults to Ascending.
            get { return backend.SortDirectionHasValue ? backend.SortDirection : (parent != null ? parent.SortDirection : ListSortDirection.Ascending); }
            set
            {
                backend.SortDirection = value;
                backend.SortDirectionHasValue = true;
            }
        }
    }
}
