/*
 * Stored state for a user list's settings. Each value sits in a field with a starting default and
 * has a HasValue flag. UserListSettings sets the flag whenever it writes the value, and reads it
 * to choose between this value and the parent's. Every flag starts false, so the frontend ignores
 * these field defaults until a value is written or a flag is set. It falls back to its parent, or
 * to its own built-in defaults, which equal these.
 */
using System.Drawing;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientTerminal.Part.UserListControl
{
    [FrontendSettingsType(typeof(UserListSettings))]
    public class UserListSettingsBackend : AbstractSettingsBackend, IUserListSettingsBackend
    {
        protected StorableFont font = new Font("Tahoma", 10, FontStyle.Regular);
        protected StorableColor defaultFontColor = Color.White;
        protected StorableColor gridBackgroundColor = Color.Gray;
        protected StorableColor selectionBackgroundColor = Color.FromArgb(64, 64, 64);
        /// <summary>
        /// Starts as a DataGridSettingsBackend, which is the type UserListSettings needs in order
        /// to build its grid frontend.
        /// </summary>
        protected IDataGridSettingsBackend gridSettings = new DataGridSettingsBackend();
        protected string filter = string.Empty;
        protected bool showAutoflatProblemsOnly;
        protected bool showBadRiskRatioOnly;
        protected bool showCloseOnly;
        protected MajorMarkets market = MajorMarkets.USMARKET;

        public StorableFont Font
        {
            get { return font; }
            set { font = value; }
        }

        /// <summary>
        /// False means this level does not override the font; UserListSettings's setter sets it to
        /// true.
        /// </summary>
        public bool FontHasValue { get; set; }

        public StorableColor DefaultFontColor
        {
            get { return defaultFontColor; }
            set { defaultFontColor = value; }
        }

        public bool DefaultFontColorHasValue { get; set; }

        public StorableColor GridBackgroundColor
        {
            get { return gridBackgroundColor; }
            set { gridBackgroundColor = value; }
        }

        public bool GridBackgroundColorHasValue { get; set; }

        public StorableColor SelectionBackgroundColor
        {
            get { return selectionBackgroundColor; }
            set { selectionBackgroundColor = value; }
        }

        public bool SelectionBackgroundColorHasValue { get; set; }


        public IDataGridSettingsBackend GridSettings
        {
            get { return gridSettings; }
            // Replacing this after a UserListSettings has been built has no effect on that
            // frontend, which wraps the grid settings only once, in its constructor.
            set { gridSettings = value; }
        }

        public string Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        /// <summary>
        /// While false, Filter is taken from the parent or falls back to an empty string, even if
        /// the field holds text.
        /// </summary>
        public bool FilterHasValue { get; set; }


        public bool ShowAutoflatProblemsOnly
        {
            get { return showAutoflatProblemsOnly; }
            set { showAutoflatProblemsOnly = value; }
        }

        /// <summary>
        /// While false, the flag below is taken from the parent or falls back to false.
        /// </summary>
        public bool ShowAutoflatProblemsOnlyHasValue { get; set; }


        public bool ShowBadRiskRatioOnly
        {
            get { return showBadRiskRatioOnly; }
            set { showBadRiskRatioOnly = value; }
        }

        public bool ShowBadRiskRatioOnlyHasValue { get; set; }

        public bool ShowCloseOnly
        {
            get { return showCloseOnly; }
            set { showCloseOnly = value; }
        }

        public bool ShowCloseOnlyHasValue { get; set; }

        public MajorMarkets Market
        {
            get { return market; }
            set { market = value; }
        }

        /// <summary>
        /// While false, Market is taken from the parent or falls back to USMARKET, even if the
        /// field was changed.
        /// </summary>
        public bool MarketHasValue { get; set; }
    }
}
