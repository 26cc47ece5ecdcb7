/*
 * Bundles ten cancel-order hotkey commands, all supplied by the caller, into one provider by
 * handing them with the hotkey manager to CommandProviderBase. It also exposes the category
 * descriptor for a "Cancel Actions" group.
 */
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Cancel;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands
{
    public class CancelCommandsProvider : CommandProviderBase
    {
        /// <summary>
        /// Shared category descriptor, created once for the type; its title is the result of
        /// Strings.T applied to "Cancel Actions".
        /// </summary>
        public static readonly ICommandCategoryInfo CategoryInfo = new CommandCategoryInfo(Strings.T("Cancel Actions"));

        /// <summary>
        /// Does no work of its own: every command parameter is forwarded to the base constructor in
        /// the same order it is declared.
        /// </summary>
        public CancelCommandsProvider(
            IHotkeyManager hotkeyManager,
            CancelAllOrdersCommand cancelAllOrdersCommandCommand,
            CancelAllBestsCommand cancelAllBestsCommand,
            CancelAllBuysCommand cancelAllBuysCommand,
            CancelAllSellsAndShortsCommand cancelAllSellsAndShortsCommand,
            CancelAllSellsCommand cancelAllSellsCommand,
            CancelAllShortsCommand cancelAllShortsCommand,
            CancelBestBuysCommand cancelBestBuysCommand,
            CancelBestSellsCommand cancelBestSellsCommand,
            CancelFirstCommand cancelFirstCommand,
            CancelLastCommand cancelLastCommand)
            : base(hotkeyManager,
            cancelAllOrdersCommandCommand,
            cancelAllBestsCommand,
            cancelAllBuysCommand,
            cancelAllSellsAndShortsCommand,
            cancelAllSellsCommand,
            cancelAllShortsCommand,
            cancelBestBuysCommand,
            cancelBestSellsCommand,
            cancelFirstCommand,
            cancelLastCommand)
        {

        }
    }
}
