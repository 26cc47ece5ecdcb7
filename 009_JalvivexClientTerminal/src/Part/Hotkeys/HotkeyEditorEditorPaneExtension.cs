/*
 * Builds a HotkeyEditor from the given hotkey manager, settings and conflict service, adds it to
 * the pane with the flag true, and returns the same pane so calls can be chained.
 */
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts;
using Jalvivex.ClientTerminal.Part.Hotkeys;
using Jalvivex.ClientTerminal.Part.Settings.Pane;

namespace Jalvivex.ClientTerminal.Part.Hotkeys
{
    public static class HotkeyEditorEditorPaneExtension
    {
        public static IEditorPane AddHotkeyEditor(this IEditorPane pane, IHotkeyManager hotkeyManager, HotkeyManagerSettings settings, IHotkeyConflictService conflictService)
        {
            var editor = new HotkeyEditor(hotkeyManager, settings, conflictService);
            pane.AddEditor(editor, true);
            return pane;
        }
    }
}
