/*
 * Presents the window dispatcher window and connects it to the settings system. Settings changes
 * reach the view through a SimpleSettingsApplier whose callback ignores the old settings and
 * passes only the new ones on. Teardown runs the view's own cleanup before the base presenter's.
 * The persist id is the same constant for every instance, and the category id is null.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;

namespace Jalvivex.ClientTerminal.Part.WindowDispatcher
{
    /// <summary>
    /// The window dispatcher (a debug tool): one window listing every managed window with its CPU time.
    /// </summary>
    [SettingsInstallerType(typeof(WindowDispatcherFormSettingsInstaller))]
    public class WindowDispatcherFormPresenter : ManagedPresenterBase, ISettingsAwareWindow<WindowDispatcherFormSettings>, ISingleWindow
    {
        public const string WindowDispatcherPersistId = "WindowDispatcher";

        private readonly IWindowDispatcherFormView view;
        private readonly SimpleSettingsApplier<WindowDispatcherFormSettings> settingsApplier;

        public WindowDispatcherFormPresenter(IWindowDispatcherFormView view, IHotkeyManager hotkeyManager, Dictionary<string, object> parameters = null)
            : base(view, parameters, hotkeyManager)
        {
            this.view = view;
            // The lambda captures the constructor's view argument, so the applier updates the same
            // view the base presenter was given.
            settingsApplier = new SimpleSettingsApplier<WindowDispatcherFormSettings>((oldSettings, newSettings) => view.ApplySettings(newSettings));
        }

        protected override void HandleViewDestroyed()
        {
            // The view unhooks its grid event and disposes its view model first, and only then
            // does the base presenter run its teardown.
            view.HandleViewDestroyed();
            base.HandleViewDestroyed();
        }

        /// <summary>
        /// Any parameter set, including null, counts as a match, so parameters can never tell two
        /// dispatcher windows apart.
        /// </summary>
        public override bool IsSame(Dictionary<string, object> parameters) => true;

        public override object[] Additional => new object[] { view };

        public override string Caption => Strings.T("Window dispatcher");

        public override string WindowType => null;

        public override event EventHandler CaptionChanged;

        /// <summary>
        /// A constant id means every instance reads and writes settings under the same persist id.
        /// </summary>
        public string PersistId => WindowDispatcherPersistId;

        public string CategoryId => null;

        public event EventHandler<SettingsIdChangedEventArgs> PersistIdChanged;

        public event EventHandler<SettingsIdChangedEventArgs> CategoryChanged;

        /// <summary>
        /// The untyped interface property and the typed public property return the same applier
        /// instance.
        /// </summary>
        ISettingsApplier ISettingsAware.SettingsApplier => settingsApplier;

        public ISettingsApplier<WindowDispatcherFormSettings> SettingsApplier => settingsApplier;
    }
}
