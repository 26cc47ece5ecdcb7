/*
 * Holds the colours, font and grid settings of the executions control in two layers. The backend
 * class stores raw values, with a HasValue flag next to each colour and the font. The abstract
 * frontend reads from the backend but falls back when a flag is unset: first to a parent frontend,
 * then to a hard-coded default that repeats the backend's field initializer. Setting a frontend
 * value writes the backend and raises the flag, so the value overrides the parent from then on.
 * Grid settings get their own parent link when the frontend's parent is set.
 */
using System;
using System.Drawing;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.ExecutionsControl
{
    [FrontendSettingsType(typeof(ExecutionsControlSettings))]
    public class ExecutionsControlSettingsBackend : AbstractSettingsBackend, IExecutionsControlSettingsBackend
    {
        /// <summary>
        /// These initial values are what a fresh backend holds, but the frontend ignores them while
        /// the matching HasValue flag is false and uses the same literals as its last fallback.
        /// </summary>
        protected StorableColor defaultColor = Color.White;
        protected StorableColor backgroundColor = Color.Black;
        protected StorableColor selectionColor = Color.FromArgb(0x40, 0x40, 0x40);
        protected StorableFont font = new Font("Tahoma", 10);
        protected StorableColor buySideColor = Color.YellowGreen;
        protected StorableColor shortSideColor = Color.Red;
        protected StorableColor sellSideColor = Color.OrangeRed;

        /// <summary>
        /// Starts as a concrete DataGridSettingsBackend, and the frontend constructor builds a grid
        /// frontend only when it still has that type.
        /// </summary>
        protected IDataGridSettingsBackend dGridSettings = new DataGridSettingsBackend();

        public StorableColor DefaultColor
        {
            get => defaultColor;
            set => defaultColor = value;
        }
        /// <summary>
        /// False by default, so a new backend counts DefaultColor as unset; each other HasValue
        /// flag pairs with its value in the same way.
        /// </summary>
        public bool DefaultColorHasValue { get; set; }

        public StorableColor BackgroundColor
        {
            get => backgroundColor;
            set => backgroundColor = value;
        }
        public bool BackgroundColorHasValue { get; set; }

        public StorableColor SelectionColor
        {
            get => selectionColor;
            set => selectionColor = value;
        }
        public bool SelectionColorHasValue { get; set; }

        public StorableFont Font
        {
            get => font;
            set => font = value;
        }
        public bool FontHasValue { get; set; }

        public StorableColor BuySideColor
        {
            get => buySideColor;
            set => buySideColor = value;
        }
        public bool BuySideColorHasValue { get; set; }

        public StorableColor ShortSideColor
        {
            get => shortSideColor;
            set => shortSideColor = value;
        }
        public bool ShortSideColorHasValue { get; set; }

        public StorableColor SellSideColor
        {
            get => sellSideColor;
            set => sellSideColor = value;
        }
        public bool SellSideColorHasValue { get; set; }

        public IDataGridSettingsBackend DGridSettings
        {
            get => dGridSettings;
            set => dGridSettings = value;
        }
    }

    /// <summary>
    /// Castle proxies can intercept only virtual members, which is why every property of this class
    /// is virtual or an override.
    /// </summary>
    [Castle.Core.Interceptor(typeof(Config.Reader.Impl.Inpc.InpcRollbackInterceptor))]
    public abstract class ExecutionsControlSettings : AbstractSettings, IExecutionsControlSettingsFrontend
    {
        private readonly ExecutionsControlSettingsBackend backend;
        private IExecutionsControlSettingsFrontend parent;
        private IDataGridSettingsFrontend dGridSettings;

        public ExecutionsControlSettings(ExecutionsControlSettingsBackend backend) : base(backend)
        {
            this.backend = backend;

            // If the backend holds some other grid settings type, dGridSettings stays null and
            // DGridSettings returns null.
            if (backend.DGridSettings is DataGridSettingsBackend dataGridSettings)
            {
                // Wraps the grid backend in a proxied DataGridSettings frontend, then announces
                // DGridSettings so that bindings read the new object.
                dGridSettings = Config.Reader.Impl.Inpc.InpcRollbackProxyCreator.Instance.Create<DataGridSettings>(dataGridSettings);
                NotifyPropertyChanged<IDataGridSettingsFrontend>(() => DGridSettings);
            }
        }

        public override ISettings Parent
        {
            get => base.Parent;
            set
            {
                // The getters read their fallbacks from parent, so only a parent of this
                // settings type is accepted.
                if (!(value is IExecutionsControlSettingsFrontend))
                {
                    throw new InvalidOperationException("Parent for " + GetType().Name + " must implement " + nameof(IExecutionsControlSettingsFrontend) +
                                                        " interface.");
                }
                base.Parent = value;
                parent = value as IExecutionsControlSettingsFrontend;
                // Repeats the link one level down: this control's grid settings take the parent's
                // grid settings as their parent.
                DGridSettings.Parent = parent.DGridSettings;
            }
        }

        public virtual StorableColor DefaultColor
        {
            // Example: with DefaultColorHasValue false and a parent whose DefaultColor is Red,
            // this returns Red; with no parent it returns White; after the setter runs, the
            // backend value wins whatever the parent holds. The other colours and the font resolve
            // the same way.
            get => backend.DefaultColorHasValue ? backend.DefaultColor : (parent != null ? parent.DefaultColor : Color.White);
            set
            {
                // Setting a value raises the flag even when the value equals the parent's, so this
                // property stops following later changes to the parent.
                backend.DefaultColor = value;
                backend.DefaultColorHasValue = true;
            }
        }
        public virtual StorableColor BackgroundColor
        {
            get => backend.BackgroundColorHasValue ? backend.BackgroundColor : (parent != null ? parent.BackgroundColor : Color.Black);
            set
            {
                backend.BackgroundColor = value;
                backend.BackgroundColorHasValue = true;
            }
        }
        public virtual StorableColor SelectionColor
        {
            get => backend.SelectionColorHasValue ? backend.SelectionColor : (parent != null ? parent.SelectionColor : Color.FromArgb(0x40, 0x40, 0x40));
            set
            {
                backend.SelectionColor = value;
                backend.SelectionColorHasValue = true;
            }
        }
        public virtual StorableFont Font
        {
            // While neither this backend nor a parent supplies a font, each read makes a new Font
            // object.
            get => backend.FontHasValue ? backend.Font : (parent != null ? parent.Font : new Font("Tahoma", 10));
            set
            {
                backend.Font = value;
                backend.FontHasValue = true;
            }
        }
        public virtual StorableColor BuySideColor
        {
            get => backend.BuySideColorHasValue ? backend.BuySideColor : (parent != null ? parent.BuySideColor : Color.YellowGreen);
            set
            {
                backend.BuySideColor = value;
                backend.BuySideColorHasValue = true;
            }
        }
        public virtual StorableColor ShortSideColor
        {
            get => backend.ShortSideColorHasValue ? backend.ShortSideColor : (parent != null ? parent.ShortSideColor : Color.Red);
            set
            {
                backend.ShortSideColor = value;
                backend.ShortSideColorHasValue = true;
            }
        }
        public virtual StorableColor SellSideColor
        {
            get => backend.SellSideColorHasValue ? backend.SellSideColor : (parent != null ? parent.SellSideColor : Color.OrangeRed);
            set
            {
                backend.SellSideColor = value;
                backend.SellSideColorHasValue = true;
            }
        }
        public virtual IDataGridSettingsFrontend DGridSettings
        {
            // Unlike the other properties, this one has no flag and no parent fallback; it returns
            // whatever the constructor or a setter stored.
            get => dGridSettings;
            set => dGridSettings = value;
        }
    }
}
