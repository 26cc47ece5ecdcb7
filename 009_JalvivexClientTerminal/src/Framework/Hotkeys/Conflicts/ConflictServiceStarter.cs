/*
 * Keeps the hotkey conflict service running against the hotkey manager's current settings. The
 * constructor starts the service right away if settings already exist and then subscribes to the
 * manager's NewSettings event. Each time that event fires, a running service is stopped, then
 * started again if new settings are present.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Applier;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts
{
    public class ConflictServiceStarter
    {
        private readonly IHotkeyManager hotkeyManager;
        private readonly IHotkeyConflictService conflictService;
        /// <summary>
        /// Records whether Start has run without a matching Stop, so Stop is only called on a
        /// running service.
        /// </summary>
        private bool conflictServiceStarted = false;

        public ConflictServiceStarter(IHotkeyManager hotkeyManager, IHotkeyConflictService conflictService)
        {
            this.hotkeyManager = hotkeyManager;
            this.conflictService = conflictService;

            if (hotkeyManager.GetSettings<HotkeyManagerSettings>() != null)
            {
                conflictService.Start(hotkeyManager.GetSettings<HotkeyManagerSettings>());
                conflictServiceStarted = true;
            }
            hotkeyManager.NewSettings += OnHotkeyManagerNewSettings;
        }

        private void OnHotkeyManagerNewSettings(object sender, System.EventArgs e)
        {
            if (conflictServiceStarted)
            {
                conflictService.Stop();
                conflictServiceStarted = false;
            }
            if (hotkeyManager.GetSettings<HotkeyManagerSettings>() != null)
            {
                conflictService.Start(hotkeyManager.GetSettings<HotkeyManagerSettings>());
                conflictServiceStarted = true;
            }
        }
    }
}
