/*
 * Holds the settings of one order hotkey command: mode, side, order type, limit and stop price
 * sources with their increments, quantity and display quantity sources with fixed values and a
 * unit, and a destination source with a fixed destination. Each setter stores its field and then
 * calls NotifyPropertyChanged with a lambda naming the property, so listeners are told of the
 * change after the new value is readable. The attributes pair the class with
 * OrderCommandParametersEditor for editing and OrderCommandParametersDisplay for list columns. The
 * display class decides which of these values are shown for a given order type.
 */
using System.Linq.Expressions;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    [ParametersEditorInterface(typeof(OrderCommandParametersEditor), "Parameters")]
    [ParametersDisplayType(typeof(OrderCommandParametersDisplay))]
    public class OrderCommandParameters : SettingsBindingListMemberBase, IOrderCommandParameters
    {
        /// <summary>
        /// The fields are protected, so derived classes can assign values directly without raising
        /// change notifications.
        /// </summary>
        protected string name;
        protected OrderCommandMode mode;
        protected OrderCommandSide side;
        protected OrderCommandType orderType;
        protected PriceSource limitPriceSource;
        protected PriceSource stopPriceSource;
        /// <summary>
        /// Offset applied to the limit price source. The display shows it as a signed suffix and
        /// treats magnitudes up to 1e-8 as zero.
        /// </summary>
        protected double limitPriceIncrement;
        protected double stopPriceIncrement;
        protected QuantitySource quantitySource;
        protected QuantitySource displayQuantitySource;
        /// <summary>
        /// The display formats this only when QuantitySource is neither Default nor Current, and it
        /// shows FixedDisplayQuantity beside it only when the two differ.
        /// </summary>
        protected long fixedQuantity;
        protected long fixedDisplayQuantity;
        /// <summary>
        /// Chooses the wording in the display: Lots gives "lot", and any other value gives "share".
        /// </summary>
        protected QuantityUnit quantityUnit;
        protected DestinationSource destinationSource;
        /// <summary>
        /// Read by the display only when DestinationSource is not Current; otherwise the Current
        /// name is shown.
        /// </summary>
        protected string fixedDestination;

        public virtual string Name
        {
            get => name;
            set
            {
                name = value;
                // Notification is raised on every set, even when the value is unchanged.
                this.NotifyPropertyChanged(() => Name);
            }
        }

        public virtual OrderCommandMode Mode
        {
            get => mode;
            set
            {
                mode = value;
                this.NotifyPropertyChanged(() => Mode);
            }
        }

        public virtual OrderCommandSide Side
        {
            get => side;
            set
            {
                side = value;
                this.NotifyPropertyChanged(() => Side);
            }
        }

        public virtual OrderCommandType OrderType
        {
            get => orderType;
            set
            {
                orderType = value;
                this.NotifyPropertyChanged(() => OrderType);
            }
        }

        public virtual PriceSource LimitPriceSource
        {
            get => limitPriceSource;
            set
            {
                limitPriceSource = value;
                this.NotifyPropertyChanged(() => LimitPriceSource);
            }
        }

        public virtual PriceSource StopPriceSource
        {
            get => stopPriceSource;
            set
            {
                stopPriceSource = value;
                this.NotifyPropertyChanged(() => StopPriceSource);
            }
        }

        public virtual double LimitPriceIncrement
        {
            get => limitPriceIncrement;
            set
            {
                limitPriceIncrement = value;
                this.NotifyPropertyChanged(() => LimitPriceIncrement);
            }
        }

        public virtual double StopPriceIncrement
        {
            get => stopPriceIncrement;
            set
            {
                stopPriceIncrement = value;
                this.NotifyPropertyChanged(() => StopPriceIncrement);
            }
        }

        public virtual QuantitySource QuantitySource
        {
            get => quantitySource;
            set
            {
                quantitySource = value;
                this.NotifyPropertyChanged(() => QuantitySource);
            }
        }

        public virtual QuantitySource DisplayQuantitySource
        {
            get => displayQuantitySource;
            set
            {
                displayQuantitySource = value;
                this.NotifyPropertyChanged(() => DisplayQuantitySource);
            }
        }

        public virtual long FixedQuantity
        {
            get => fixedQuantity;
            set
            {
                fixedQuantity = value;
                this.NotifyPropertyChanged(() => FixedQuantity);
            }
        }

        public virtual long FixedDisplayQuantity
        {
            get => fixedDisplayQuantity;
            set
            {
                fixedDisplayQuantity = value;
                this.NotifyPropertyChanged(() => FixedDisplayQuantity);
            }
        }

        public virtual QuantityUnit QuantityUnit
        {
            get => quantityUnit;
            set
            {
                quantityUnit = value;
                this.NotifyPropertyChanged(() => QuantityUnit);
            }
        }

        public virtual DestinationSource DestinationSource
        {
            get { return destinationSource; }
            set
            {
                destinationSource = value;
                this.NotifyPropertyChanged(() => DestinationSource);
            }
        }

        public virtual string FixedDestination
        {
            get { return fixedDestination; }
            set
            {
                fixedDestination = value;
                this.NotifyPropertyChanged(() => FixedDestination);
            }
        }
    }
}
