/*
 * Adds a settable Ticker to the command parameters of hotkey commands that open a window for a
 * given ticker.
 */
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Windows
{
    public interface IOpenWindowWithSpecifiedTickerCommandParameters : ICommandParameters
    {
        string Ticker { get; set; }
    }
}
