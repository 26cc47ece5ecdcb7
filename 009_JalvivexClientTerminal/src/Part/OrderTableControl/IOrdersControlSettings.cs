/*
 * Defines the order table modes and the order grid's user settings. The settings are colors for
 * buy, short and sell sides, for accepted, rejected, cancelled, part-cancelled, filled, partially
 * filled and triggered orders, and for default, background and selection, plus a font.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.OrderTableControl
{
    public enum OrderTableMode
    {
        /// <summary>
        /// The numbers are assigned explicitly, so reordering these members does not change their
        /// values.
        /// </summary>
        AllOrders = 0,
        ActiveOrders = 1,
        ExecutedOrders = 2,
    }

    public interface IOrdersControlSettings
    {
        StorableColor BuySideColor { get; set; }
        StorableColor ShortSideColor { get; set; }
        StorableColor SellSideColor { get; set; }
        StorableColor AcceptedOrderColor { get; set; }
        StorableColor RejectedOrderColor { get; set; }
        StorableColor CanneledOrderColor { get; set; }
        StorableColor CanneledPartOrderColor { get; set; }
        StorableColor FilledOrderColor { get; set; }
        StorableColor PartiallyFilledOrderColor { get; set; }
        StorableColor TriggeredOrderColor { get; set; }

        StorableColor DefaultColor { get; set; }
        StorableColor BackgroundColor { get; set; }
        StorableColor SelectionColor { get; set; }
        StorableFont Font { get; set; }
    }
}
