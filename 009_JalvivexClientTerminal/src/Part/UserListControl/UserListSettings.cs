/*
 * Frontend for a user list's settings that layers each value over a backend and an optional
 * parent. A getter returns the backend value when its HasValue flag is set, otherwise the parent's
 * value, and otherwise a built-in default. A setter always writes to the backend and sets the
 * flag. Grid settings get their own frontend proxy, which wraps the backend's grid settings, and
 * assigning Parent links that grid frontend to the parent's grid settings as well. The class is
 * abstract, so it can only be created through a subclass or proxy.
 */
using System.Drawing;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Config.Enums;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Part.UserListControl
{
    [Castle.Core.Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class UserListSettings : AbstractSettings, IUserListSettingsFrontend
    {
        private readonly UserListSettingsBackend backend;
        /// <summary>
        /// Typed copy of base.Parent; while it is null, every getter falls back to its built-in
        /// default.
        /// </summary>
        private IUserListSettingsFrontend parent;

        /// <summary>
        /// Stays null unless the backend's grid settings are a DataGridSettingsBackend when the
        /// constructor runs.
        /// </summary>
        private IDataGridSettingsFrontend gridSettings;

        public UserListSettings(UserListSettingsBackend backend)
            : base(backend)
        {
            this.backend = backend;

            var b = backend.GridSettings as DataGridSettingsBackend;
            if (b != null)
            {
                gridSettings = InpcRollbackProxyCreator.Instance.Create<DataGridSettings>(b);
                NotifyPropertyChanged(() => GridSettings);
            }
        }

        public override ISettings Parent
        {
            get { return base.Parent; }
            set
            {
                // A null value also fails this check, so Parent can't be cleared through this
                // setter; it throws instead.
                if (value as IUserListSettingsFrontend == null)
                {
                    throw new System.InvalidOperationException("Parent for " + GetType().Name +
                                                               " must implement IUserListSettingsFrontend interface.");
                }

                base.Parent = value;
                parent = value as IUserListSettingsFrontend;
                // GridSettings must be non-null here so that grid settings inherit from the
                // parent's grid settings in the same way.
                GridSettings.Parent = parent.GridSettings;;
            }
        }

        public virtual StorableFont Font
        {
            // For example, with no font stored and a parent whose font is Arial 12, this returns
            // Arial 12; with no parent it returns Tahoma 10.
            get { return 
                backend.FontHasValue ? 
                    backend.Font : 
                    (parent != null ? parent.Font : new Font("Tahoma", 10, FontStyle.Regular)); }
            // Marks the value as set even if it equals the parent's, so later changes to the
            // parent's font no longer reach this object.
            set { backend.Font = value; backend.FontHasValue = true;  }
        }

        public virtual StorableColor DefaultFontColor
        {
            get
            {
                return backend.DefaultFontColorHasValue
                           ? backend.DefaultFontColor
                           : (parent != null ? parent.DefaultFontColor : Color.White);
            }
            set
            {
                backend.DefaultFontColor = value; 
                backend.DefaultFontColorHasValue = true;
            }
        }

        public virtual StorableColor GridBackgroundColor
        {
            get
            {
                return backend.GridBackgroundColorHasValue
                           ? backend.GridBackgroundColor
                           : (parent != null ? parent.GridBackgroundColor : Color.Gray);
            }
            set { backend.GridBackgroundColor = value; backend.GridBackgroundColorHasValue = true; }
        }


        public virtual StorableColor SelectionBackgroundColor
        {
            get
            {
                return backend.SelectionBackgroundColorHasValue
                           ? backend.SelectionBackgroundColor
                           : (parent != null ? parent.SelectionBackgroundColor : Color.FromArgb(64, 64, 64));
            }
            set { backend.SelectionBackgroundColor = value; backend.SelectionBackgroundColorHasValue = true; }
        }

        public virtual IDataGridSettingsFrontend GridSettings
        {
            get { return gridSettings; }
            set { gridSettings = value; }
        }

        public virtual string Filter
        {
            // The fallback is an empty string, which UserListRow's text filter treats as matching
            // every row.
            get { return backend.FilterHasValue ? backend.Filter : (parent != null ? parent.Filter : string.Empty); }
            set { backend.Filter = value; backend.FilterHasValue = true; }
        }

        public virtual bool ShowAutoflatProblemsOnly
        {
            get
            {
                // Without a stored value or a parent, the filter flags are false, so no extra
                // narrowing applies.
                return backend.ShowAutoflatProblemsOnlyHasValue
                           ? backend.ShowAutoflatProblemsOnly
                           : parent != null && parent.ShowAutoflatProblemsOnly;
            }
            set { backend.ShowAutoflatProblemsOnly = value; backend.ShowAutoflatProblemsOnlyHasValue = true; }
        }

        public virtual bool ShowBadRiskRatioOnly
        {
            get
            {
                return backend.ShowBadRiskRatioOnlyHasValue
                           ? backend.ShowBadRiskRatioOnly
                           : parent != null && parent.ShowBadRiskRatioOnly;
            }
            set { backend.ShowBadRiskRatioOnly = value; backend.ShowBadRiskRatioOnlyHasValue = true; }
        }

        public virtual bool ShowCloseOnly
        {
            get
            {
                return backend.ShowCloseOnlyHasValue
                    ? backend.ShowCloseOnly
                    : (parent != null && parent.ShowCloseOnly);
            }
            set { backend.ShowCloseOnly = value; backend.ShowCloseOnlyHasValue = true; }
        }

        public virtual MajorMarkets Market
        {
            get { return
                backend.MarketHasValue ? 
                    backend.Market : 
                    (parent != null ? parent.Market : MajorMarkets.USMARKET); }
            set { backend.Market = value; backend.MarketHasValue = true; }
        }
    }
}
