/*
 * Wraps the single pre/post-market show-hide chart command in a provider by passing it with the
 * hotkey manager to CommandProviderBase, and publishes a "Charts" category descriptor as a static
 * field.
 */
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Charts;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands
{
    public class ChartsCommandsProvider : CommandProviderBase
    {
        public static readonly ICommandCategoryInfo CategoryInfo = new CommandCategoryInfo(Strings.T("Charts"));

        public ChartsCommandsProvider(IHotkeyManager hotkeyManager, ShowHidePrePostMarketCommand showHidePrePostMarketCommand) :
            base(hotkeyManager, showHidePrePostMarketCommand)
        {

        }

    }
}
