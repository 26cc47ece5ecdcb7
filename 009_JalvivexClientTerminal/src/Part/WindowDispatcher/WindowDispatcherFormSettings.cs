/*
 * Stores the window dispatcher's CPU refresh delay and grid sort at three levels. A backend holds
 * raw values, each with a HasValue flag. A frontend resolves each value: it reads the backend if
 * that value was set here or if there is no parent, and otherwise asks the parent. Setting a value
 * through the frontend writes it to the backend and sets its flag, so later reads stop falling
 * through to the parent. The installer builds a fresh backend with default window position for a
 * given persist id.
 */
using System;
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.WindowDispatcher.Control;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.WindowDispatcher
{
    [FrontendSettingsType(typeof(WindowDispatcherFormSettings))]
    public class WindowDispatcherFormSettingsBackend : WindowPresenterSettingsBackend, IWindowDispatcherFormSettingsBackend
    {
        /// <summary>
        /// With nothing stored, the delay is 1500, while sortColumn and sortDirection start at
        /// their enums' zero values.
        /// </summary>
        protected int cpuRefreshDelay = 1500;
        protected WindowDispatcherColumn sortColumn;
        protected ListSortDirection sortDirection;

        public int CpuRefreshDelay { get { return cpuRefreshDelay; } set { cpuRefreshDelay = value; } }
        /// <summary>
        /// Each flag records whether its value was set at this level, and the frontend getters use
        /// it to choose between the backend and the parent.
        /// </summary>
        public bool CpuRefreshDelayHasValue { get; set; }
        public WindowDispatcherColumn SortColumn { get { return sortColumn; } set { sortColumn = value; } }
        public bool SortColumnHasValue { get; set; }
        public ListSortDirection SortDirection { get { return sortDirection; } set { sortDirection = value; } }
        public bool SortDirectionHasValue { get; set; }
    }

    /// <summary>
    /// Values not set here come from the parent settings, then from the defaults of the backend.
    /// </summary>
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class WindowDispatcherFormSettings : WindowPresenterSettings, IWindowDispatcherFormSettings
    {
        private readonly WindowDispatcherFormSettingsBackend backend;
        private IWindowDispatcherFormSettings parent;

        public WindowDispatcherFormSettings(WindowDispatcherFormSettingsBackend backend) : base(backend)
        {
            this.backend = backend;
        }

        public override ISettings Parent
        {
            get { return base.Parent; }
            set
            {
                // A null parent also fails this test and throws, and the check runs before
                // base.Parent changes, so a rejected value leaves both parent fields as they were.
                if (!(value is IWindowDispatcherFormSettings))
                    throw new InvalidOperationException("Parent for " + GetType().Name + " must implement IWindowDispatcherFormSettings interface.");
                base.Parent = value;
                // The typed copy lets the getters below read the parent's values without casting.
                parent = (IWindowDispatcherFormSettings)value;
            }
        }

        public virtual int CpuRefreshDelay
        {
            // Example: nothing is set here and the parent reports 3000, so the getter returns
            // 3000. After the setter stores 500, the flag is true and 500 is returned whatever the
            // parent says. With no parent, the backend value is returned, which is 1500 by
            // default.
            get { return backend.CpuRefreshDelayHasValue || parent == null ? backend.CpuRefreshDelay : parent.CpuRefreshDelay; }
            set { backend.CpuRefreshDelay = value; backend.CpuRefreshDelayHasValue = true; }
        }

        public virtual WindowDispatcherColumn SortColumn
        {
            get { return backend.SortColumnHasValue || parent == null ? backend.SortColumn : parent.SortColumn; }
            set { backend.SortColumn = value; backend.SortColumnHasValue = true; }
        }

        public virtual ListSortDirection SortDirection
        {
            get { return backend.SortDirectionHasValue || parent == null ? backend.SortDirection : parent.SortDirection; }
            set { backend.SortDirection = value; backend.SortDirectionHasValue = true; }
        }
    }

    public class WindowDispatcherFormSettingsInstaller : ISettingsInstaller
    {
        /// <summary>
        /// Each call builds a new backend carrying the given persist id and a default window
        /// position, and returns it wrapped by WrapBackend.
        /// </summary>
        public ISettings GetHardcodedDefaults(string persistId, Type windowType)
        {
            return new WindowDispatcherFormSettingsBackend
            {
                PersistId = persistId,
                WindowSettings = WindowPositionSettingsExtensions.CreateDefault(),
            }.WrapBackend();
        }
    }
}
