/*
 * Two hotkey contexts: a link context that also exposes an order input form, and a context that
 * exposes a price level.
 */
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Part.Level2Control;
using Jalvivex.ClientTerminal.Part.SendOrderControl;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public interface IOrderFormContext : ILinkContext
    {
        IOrderInputControl OrderForm { get; }
    }

    public interface IPriceLevelContext
    {
        IPriceLevelInfo PriceLevel { get; }
    }
}
