/*
 * Holds the live, inheritable display settings for an orders table: colours for order sides and
 * order states, default, background and selection colours, a font, and nested grid settings. Each
 * value comes from the backend when its flag says it was set, otherwise from the parent settings,
 * otherwise from a fixed default, so a child stores only what it overrides. Writing a value stores
 * it in the backend and sets its flag. Assigning a parent also hooks the nested grid settings to
 * the parent's grid settings.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using Castle.Core;
using Jalvivex.Config.Reader.Impl.Inpc;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.OrderTableControl
{
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class OrdersControlSettings : AbstractSettings, IOrdersControlSettingsFrontend
    {
        /// <summary>
        /// Stores each value next to a HasValue flag; the getters below read these flags, not the
        /// values, to decide whether a value is set.
        /// </summary>
        private readonly OrdersControlSettingsBackend backend;

        /// <summary>
        /// Null until a parent is assigned; while it is null, unset values fall through to the
        /// hardcoded defaults.
        /// </summary>
        private IOrdersControlSettingsFrontend parent;
        private IDataGridSettingsFrontend gridSettings;

        public OrdersControlSettings(OrdersControlSettingsBackend backend) : base(backend)
        {
            this.backend = backend;

            // Only a DataGridSettingsBackend is wrapped in a rollback proxy; otherwise
            // GridSettings stays null until assigned.
            var gridBackend = backend.GridSettings as DataGridSettingsBackend;
            if (gridBackend != null)
            {
                gridSettings = InpcRollbackProxyCreator.Instance.Create<DataGridSettings>(gridBackend);
                // Raises a change notification for GridSettings once the proxy exists.
                this.NotifyPropertyChanged(() => GridSettings);
            }
        }

        public override ISettings Parent
        {
            get { return base.Parent; }
            set
            {
                // A parent of the wrong type, or null, throws before anything has been changed.
                if (!(value is IOrdersControlSettingsFrontend))
                {
                    throw new InvalidOperationException("Parent for " + GetType().Name + " must implement IOrdersControlSettingsFrontend interface.");
                }

                base.Parent = value;
                parent = value as IOrdersControlSettingsFrontend;

                // Needs GridSettings to be non-null; base.Parent and parent are already assigned
                // when this runs.
                GridSettings.Parent = parent.GridSettings;
            }
        }

        /// <summary>
        /// Resolution order, shared by every colour and the font below: own backend value if its
        /// flag is set, then the parent's property, then a fixed value. For example, with no own
        /// value and a parent whose BuySideColor was set to red, this returns red; with no parent
        /// it returns YellowGreen. The parent resolves its own value the same way, so the lookup
        /// walks the whole chain.
        /// </summary>
        public virtual StorableColor BuySideColor
        {
            get
            {
                if (backend.BuySideColorHasValue)
                {
                    return backend.BuySideColor;
                }
                if (parent != null)
                {
                    return parent.BuySideColor;
                }
                return Color.YellowGreen;
            }
            set
            {
                // Setting a value, even one equal to the inherited one, sets the flag and so stops
                // further inheritance; nothing in this class clears the flags.
                backend.BuySideColor = value;
                backend.BuySideColorHasValue = true;
            }
        }

        /// <summary>
        /// The short side has its own colour, separate from the sell side and defaulting to Red.
        /// </summary>
        public virtual StorableColor ShortSideColor
        {
            get
            {
                if (backend.ShortSideColorHasValue)
                {
                    return backend.ShortSideColor;
                }
                if (parent != null)
                {
                    return parent.ShortSideColor;
                }
                return Color.Red;
            }
            set
            {
                backend.ShortSideColor = value;
                backend.ShortSideColorHasValue = true;
            }
        }

        public virtual StorableColor SellSideColor
        {
            get
            {
                if (backend.SellSideColorHasValue)
                {
                    return backend.SellSideColor;
                }
                if (parent != null)
                {
                    return parent.SellSideColor;
                }
                return Color.OrangeRed;
            }
            set
            {
                backend.SellSideColor = value;
                backend.SellSideColorHasValue = true;
            }
        }

        public virtual StorableColor AcceptedOrderColor
        {
            get
            {
                if (backend.AcceptedOrderColorHasValue)
                {
                    return backend.AcceptedOrderColor;
                }
                if (parent != null)
                {
                    return parent.AcceptedOrderColor;
                }
                return Color.SteelBlue;
            }
            set
            {
                backend.AcceptedOrderColor = value;
                backend.AcceptedOrderColorHasValue = true;
            }
        }

        public virtual StorableColor RejectedOrderColor
        {
            get
            {
                if (backend.RejectedOrderColorHasValue)
                {
                    return backend.RejectedOrderColor;
                }
                if (parent != null)
                {
                    return parent.RejectedOrderColor;
                }
                // Rejected orders default to the same OrangeRed as the sell side.
                return Color.OrangeRed;
            }
            set
            {
                backend.RejectedOrderColor = value;
                backend.RejectedOrderColorHasValue = true;
            }
        }

        /// <summary>
        /// CanneledOrderColor and CanneledPartOrderColor are separate settings, defaulting to Gray
        /// and Gold.
        /// </summary>
        public virtual StorableColor CanneledOrderColor
        {
            get
            {
                if (backend.CanneledOrderColorHasValue)
                {
                    return backend.CanneledOrderColor;
                }
                if (parent != null)
                {
                    return parent.CanneledOrderColor;
                }
                return Color.Gray;
            }
            set
            {
                backend.CanneledOrderColor = value;
                backend.CanneledOrderColorHasValue = true;
            }
        }

        public virtual StorableColor CanneledPartOrderColor
        {
            get
            {
                if (backend.CanneledPartOrderColorHasValue)
                {
                    return backend.CanneledPartOrderColor;
                }
                if (parent != null)
                {
                    return parent.CanneledPartOrderColor;
                }
                return Color.Gold;
            }
            set
            {
                backend.CanneledPartOrderColor = value;
                backend.CanneledPartOrderColorHasValue = true;
            }
        }

        /// <summary>
        /// Filled and partially filled orders both default to YellowGreen, the buy side's colour,
        /// so they look alike until one is set.
        /// </summary>
        public virtual StorableColor FilledOrderColor
        {
            get
            {
                if (backend.FilledOrderColorHasValue)
                {
                    return backend.FilledOrderColor;
                }
                if (parent != null)
                {
                    return parent.FilledOrderColor;
                }
                return Color.YellowGreen;
            }
            set
            {
                backend.FilledOrderColor = value;
                backend.FilledOrderColorHasValue = true;
            }
        }

        public virtual StorableColor PartiallyFilledOrderColor
        {
            get
            {
                if (backend.PartiallyFilledOrderColorHasValue)
                {
                    return backend.PartiallyFilledOrderColor;
                }
                if (parent != null)
                {
                    return parent.PartiallyFilledOrderColor;
                }
                return Color.YellowGreen;
            }
            set
            {
                backend.PartiallyFilledOrderColor = value;
                backend.PartiallyFilledOrderColorHasValue = true;
            }
        }

        /// <summary>
        /// Triggered orders fall back to Blue.
        /// </summary>
        public virtual StorableColor TriggeredOrderColor
        {
            get
            {
                if (backend.TriggeredOrderColorHasValue)
                {
                    return backend.TriggeredOrderColor;
                }
                if (parent != null)
                {
                    return parent.TriggeredOrderColor;
                } 
                return Color.Blue;
            }
            set
            {
                backend.TriggeredOrderColor = value;
                backend.TriggeredOrderColorHasValue = true;
            }
        }

        /// <summary>
        /// DefaultColor falls back to White, against the Black background default below.
        /// </summary>
        public virtual StorableColor DefaultColor
        {
            get
            {
                if (backend.DefaultColorHasValue)
                {
                    return backend.DefaultColor;
                }
                if (parent != null)
                {
                    return parent.DefaultColor;
                }
                return Color.White;
            }
            set
            {
                backend.DefaultColor = value;
                backend.DefaultColorHasValue = true;
            }
        }

        public virtual StorableColor BackgroundColor
        {
            get
            {
                if (backend.BackgroundColorHasValue)
                {
                    return backend.BackgroundColor;
                }
                if (parent != null)
                {
                    return parent.BackgroundColor;
                }
                return Color.Black;
            }
            set
            {
                backend.BackgroundColor = value;
                backend.BackgroundColorHasValue = true;
            }
        }

        public virtual StorableColor SelectionColor
        {
            get
            {
                if (backend.SelectionColorHasValue)
                {
                    return backend.SelectionColor;
                }
                if (parent != null)
                {
                    return parent.SelectionColor;
                }

                // With nothing set anywhere, the selection is shown in dark gray, RGB 64, 64, 64.
                return Color.FromArgb(64, 64, 64);
            }
            set
            {
                backend.SelectionColor = value;
                backend.SelectionColorHasValue = true;
            }
        }

        public virtual StorableFont Font
        {
            get
            {
                if (backend.FontHasValue)
                {
                    return backend.Font;
                }
                if (parent != null)
                {
                    return parent.Font;
                }
                // A new Tahoma 10 font object is created on each read that reaches this fallback.
                return new Font("Tahoma", 10);
            }
            set
            {
                // Assignment stores the font and marks it set, the same way the colour setters do.
                backend.Font = value;
                backend.FontHasValue = true;
            }
        }

        /// <summary>
        /// Unlike the other settings, GridSettings has no backend flag or parent fallback; it
        /// returns whatever the constructor or a later assignment stored.
        /// </summary>
        public virtual IDataGridSettingsFrontend GridSettings
        {
            get { return gridSettings; }
            set { gridSettings = value; }
        }
    }
}
