/*
 * Context that a level 2 window gives to hotkey commands: an account, and a calculator that gives
 * a default quantity for each side.
 */
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public interface ILevel2WindowContext
    {
        // live query, variable
        IDefaultQuantityCalculator QtyCalculator { get; }
        string Account { get; }
    }

    public interface IDefaultQuantityCalculator
    {
        /// <summary>
        /// The quantity is a long, the same type as FixedQuantity in the order command parameters.
        /// </summary>
        long GetDefaultQuantity(Side side);
    }
}
