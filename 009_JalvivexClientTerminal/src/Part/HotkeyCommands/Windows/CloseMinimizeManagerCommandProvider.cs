/*
 * Collects the window-related hotkey commands (exit, activate main window, open a Level 2, time
 * and sales, chart or Twitter view for a ticker, duplicate, show all and minimize all) and passes
 * them with the hotkey manager to CommandProviderBase. Its static CategoryInfo is the descriptor
 * that ActivateMainWindowCommand and ExitApplicationCommand hand to their base class.
 */
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Windows.Open;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands.System;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Windows
{
    public class CloseMinimizeManagerCommandProvider : CommandProviderBase
    {
        /// <summary>
        /// Typed as the concrete CommandCategoryInfo, unlike the ICommandCategoryInfo fields of the
        /// other providers; created once and shared by the commands that pass it to their base
        /// class.
        /// </summary>
        public static readonly CommandCategoryInfo CategoryInfo = new CommandCategoryInfo(Strings.T("Windows"));

        public const string TickerParameterKey = "Ticker";


        public CloseMinimizeManagerCommandProvider(
            IHotkeyManager hotkeyManager,
            ExitApplicationCommand exitApplicationCommand,
            ActivateMainWindowCommand activateMainWindowCommand,
            OpenLevel2WithTicker openLevel2WithTicker,
            OpenTimeSalesWithTicker openTimeSalesWithTicker,
            OpenChartWithTicker openChartWithTicker,
            OpenTwitterWithTicker openTwitterWithTicker,
            DuplicateWindowCommand duplicateWindowCommand,
            ShowAllWindowsCommand showAllWindowsCommand,
            MinimizeAllWindowsCommand minimizeAllWindowsCommand
            )
            : base(hotkeyManager,
            exitApplicationCommand,
            activateMainWindowCommand,
            openLevel2WithTicker,
            openTimeSalesWithTicker,
            openChartWithTicker,
            openTwitterWithTicker,
            duplicateWindowCommand,
            showAllWindowsCommand,
            minimizeAllWindowsCommand)
        {
        }
    }
}
