/*
 * Stored state of a watch list window: the title, a flag recording whether the title was set, and
 * the grid's display settings, which start as a fresh backend.
 */
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.WatchListControl;

namespace Jalvivex.ClientTerminal.Part.WatchListForm {
    // IWatchListFormSettingsFrontend and IWatchListFormSettingsBackend are built from IWatchListFormSettings.cs, the fuller copies.
    [FrontendSettingsType(typeof(WatchListFormSettings))]
    public class WatchListFormSettingsBackend : LinkableWindowPresenterSettingsBackend, IWatchListFormSettingsBackend {
        public string Caption { get => caption; set => caption = value; }

        /// <summary>
        /// Read by WatchListFormSettings.Caption to choose between this caption and the parent's.
        /// </summary>
        public bool CaptionHasValue { get; set; }

        public IWatchListSettingsBackend DisplaySettings { get => displaySettings; set => displaySettings = value; }

        protected string caption = "";

        protected IWatchListSettingsBackend displaySettings = new WatchListSettingsBackend();
    }
}
