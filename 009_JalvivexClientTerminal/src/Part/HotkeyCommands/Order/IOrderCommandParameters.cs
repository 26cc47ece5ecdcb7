/*
 * Parameters of an order hotkey command, which can be bound through property change notices. They
 * cover name, mode, side and order type, limit and stop price sources with their increments, and
 * quantity and display quantity sources with fixed values and a unit. A destination source with a
 * fixed destination completes the set.
 */
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;
using System.ComponentModel;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public interface IOrderCommandParameters :
        ISettingsBindingListMember, INotifyPropertyChanged, ICommandParameters
    {
        string Name { get; set; }

        OrderCommandMode Mode { get; set; }
        OrderCommandSide Side { get; set; }
        OrderCommandType OrderType { get; set; }

        PriceSource LimitPriceSource { get; set; }
        PriceSource StopPriceSource { get; set; }

        double LimitPriceIncrement { get; set; }
        double StopPriceIncrement { get; set; }

        QuantitySource QuantitySource { get; set; }
        QuantitySource DisplayQuantitySource { get; set; }
        long FixedQuantity { get; set; }
        long FixedDisplayQuantity { get; set; }
        QuantityUnit QuantityUnit { get; set; }

        /// <summary>
        /// FixedDestination sits beside DestinationSource, which chooses between Current and Fixed.
        /// </summary>
        DestinationSource DestinationSource { get; set; }
        string FixedDestination { get; set; }
    }
}
