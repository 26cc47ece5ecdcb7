/*
 * Frontend for the positions table settings, layered over a backend that holds the stored values.
 * Each colour or font getter takes the backend value only when the matching HasValue flag is set.
 * Otherwise it asks the parent settings, and with no parent it uses a fixed default. Setters write
 * the value and set the flag, so an explicit value then overrides inheritance. Setting Parent also
 * links the nested grid settings to the parent's grid settings.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.PositionsControl
{
    /// <summary>
    /// Castle proxy interceptor; frontends are created as proxies, as done for the grid settings in
    /// the constructor.
    /// </summary>
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class PositionsControlSettings : AbstractSettings, IPositionsControlSettingsFrontend
    {
        private readonly PositionsControlSettingsBackend backend;
        /// <summary>
        /// Same object as base.Parent, kept as the typed interface so the getters can read
        /// inherited values; it is null until Parent is set.
        /// </summary>
        private IPositionsControlSettingsFrontend parent;

        private IDataGridSettingsFrontend gridSettings;
        public PositionsControlSettings(PositionsControlSettingsBackend backend): base(backend)
        {
            this.backend = backend;

            // The proxy is made only when the backend's grid settings are the concrete
            // DataGridSettingsBackend. Otherwise gridSettings keeps its null default.
            DataGridSettingsBackend gridBackend = backend.GridSettings as DataGridSettingsBackend;
            if (gridBackend!=null)
            {
                gridSettings = InpcRollbackProxyCreator.Instance.Create<DataGridSettings>(gridBackend);
                // Raised so bindings already listening to GridSettings pick up the newly created
                // proxy.
                NotifyPropertyChanged(() => GridSettings);
            }
        }

        public override ISettings Parent
        {
            get { return base.Parent; }
            set
            {
                // A parent of any other settings type is rejected before base.Parent changes, so
                // the two parent references never disagree.
                if (!(value is IPositionsControlSettingsFrontend))
                    throw new System.InvalidOperationException("Parent for " + GetType().Name + " must implement " + nameof(IPositionsControlSettingsFrontend) + " interface.");

                base.Parent = value;

                parent = value as IPositionsControlSettingsFrontend;
                // Passes the inheritance on to the nested grid settings, so grid values fall back
                // to the parent's grid.
                GridSettings.Parent = parent.GridSettings;
            }            
        }

        public virtual StorableColor LongSideColor
        {
            // Example: with no stored value and no parent, this returns SteelBlue. With a parent,
            // it returns the parent's LongSideColor, which resolves by the same rule further up
            // the chain.
            get { return backend.LongSideColorHasValue ? backend.LongSideColor : parent != null ? parent.LongSideColor : System.Drawing.Color.SteelBlue; }
            // The flag is set even if the value equals the default, so from then on the parent's
            // colour is ignored.
            set { backend.LongSideColor = value; backend.LongSideColorHasValue = true; }
        }

        public virtual StorableColor ShortSideColor
        {
            get { return backend.ShortSideColorHasValue ? backend.ShortSideColor : parent != null ? parent.ShortSideColor : System.Drawing.Color.IndianRed; }
            set { backend.ShortSideColor = value; backend.ShortSideColorHasValue = true; }
        }

        public virtual StorableColor FlatSideColor
        {
            get { return backend.FlatSideColorHasValue ? backend.FlatSideColor : parent != null ? parent.FlatSideColor : System.Drawing.Color.White; }
            set { backend.FlatSideColor = value; backend.FlatSideColorHasValue = true; }
        }

        public virtual StorableColor PositiveFigureColor
        {
            // Same three-step fallback as the side colours; the defaults here are given as
            // explicit ARGB values.
            get { return backend.PositiveFigureColorHasValue ? backend.PositiveFigureColor : parent != null ? parent.PositiveFigureColor : System.Drawing.Color.FromArgb(255, 48, 147, 214); }
            set { backend.PositiveFigureColor = value; backend.PositiveFigureColorHasValue = true; }
        }

        public virtual StorableColor NegativeFigureColor
        {
            get { return backend.NegativeFigureColorHasValue ? backend.NegativeFigureColor : parent != null ? parent.NegativeFigureColor : System.Drawing.Color.FromArgb(255, 207, 16, 45); }
            set { backend.NegativeFigureColor = value; backend.NegativeFigureColorHasValue = true; }
        }

        public virtual StorableColor ZeroFigureColor
        {
            get { return backend.ZeroFigureColorHasValue ? backend.ZeroFigureColor : parent != null ? parent.ZeroFigureColor : System.Drawing.Color.White; }
            set { backend.ZeroFigureColor = value; backend.ZeroFigureColorHasValue = true; }
        }

        public virtual StorableColor DefaultColor
        {
            get { return backend.DefaultColorHasValue ? backend.DefaultColor : parent != null ? parent.DefaultColor : System.Drawing.Color.White; }
            set { backend.DefaultColor = value; backend.DefaultColorHasValue = true; }
        }

        public virtual StorableColor BackgroundColor
        {
            get { return backend.BackgroundColorHasValue ? backend.BackgroundColor : parent != null ? parent.BackgroundColor : System.Drawing.Color.Black; }
            set { backend.BackgroundColor = value; backend.BackgroundColorHasValue = true; }
        }

        public virtual StorableColor SelectionColor
        {
            // FromArgb with three arguments gives an opaque dark grey.
            get { return backend.SelectionColorHasValue ? backend.SelectionColor : parent != null ? parent.SelectionColor : System.Drawing.Color.FromArgb(64, 64, 64); }
            set { backend.SelectionColor = value; backend.SelectionColorHasValue = true; }
        }

        public virtual StorableFont Font
        {
            // A new Font object is created for the default on every read that reaches this branch.
            get { return backend.FontHasValue ? backend.Font : parent != null ? parent.Font : new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular); }
            set { backend.Font = value; backend.FontHasValue = true; }
        }

        /// <summary>
        /// Not backed by a HasValue flag; grid inheritance goes through GridSettings.Parent
        /// instead.
        /// </summary>
        public virtual IDataGridSettingsFrontend GridSettings
        {
            get { return gridSettings; }
            set { gridSettings = value; }
        }
    }
}
