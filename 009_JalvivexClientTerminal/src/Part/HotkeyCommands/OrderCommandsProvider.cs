/*
 * Hands the hotkey manager and the single send-order command to CommandProviderBase as a
 * one-command provider, adding only a static descriptor for an "Orders" command category.
 */
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Order;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands
{
    public class OrderCommandsProvider : CommandProviderBase
    {
        public static readonly ICommandCategoryInfo CategoryInfo = new CommandCategoryInfo(Strings.T("Orders"));

        public OrderCommandsProvider(IHotkeyManager hotkeyManager, SendOrderCommand sendOrderCommand) :
            base(hotkeyManager, sendOrderCommand)
        {
        }
    }
}
