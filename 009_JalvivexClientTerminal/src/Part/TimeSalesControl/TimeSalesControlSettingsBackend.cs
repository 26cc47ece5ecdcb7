/*
 * Holds the persisted display settings of the Time & Sales control: colors for prints and bid/ask
 * cells, a font, grid settings, size units and two lot display flags. Every value lives in a
 * protected field with a built-in default and is exposed through a plain get/set property. Each
 * value is paired with a separate boolean HasValue auto-property. The flags are independent
 * storage: assigning a color or unit does not set its flag, and every flag starts false, so the
 * value and its flag are set separately. Subclasses can change the defaults through the protected
 * fields.
 */
using System.Drawing;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.TimeSalesControl
{
    /// <summary>
    /// The attribute names TimeSalesControlSettings as the frontend settings type for this backend;
    /// the members of ITimeSalesControlSettingsBackend are grouped in the two regions below.
    /// </summary>
    [FrontendSettingsType(typeof(TimeSalesControlSettings))]
    public class TimeSalesControlSettingsBackend : AbstractSettingsBackend, ITimeSalesControlSettingsBackend
    {

        /// <summary>
        /// Color values are assigned straight to StorableColor fields, which relies on an implicit
        /// conversion from Color. The print background default is a near-black gray with all three
        /// channels at 14 out of 255, set apart from the pure black bid/ask background below.
        /// </summary>
        protected StorableColor defaultPrintBackground = Color.FromArgb(14, 14, 14);
        protected StorableColor defaultBidAskBackground = Color.Black;
        /// <summary>
        /// Bid and ask colors swap with direction. An increasing bid shows YellowGreen and an
        /// increasing ask OrangeRed, while a decreasing bid shows OrangeRed and a decreasing ask
        /// YellowGreen; unchanged values use White.
        /// </summary>
        protected StorableColor increasingBidForeground = Color.YellowGreen;
        protected StorableColor increasingAskForeground = Color.OrangeRed;
        protected StorableColor decreasingBidForeground = Color.OrangeRed;
        protected StorableColor decreasingAskForeground = Color.YellowGreen; 
        protected StorableColor flatBidAskForeground = Color.White; 
        /// <summary>
        /// New-low and new-high prints are marked by background, while the position of a print
        /// against the spread is marked by foreground: YellowGreen at best ask, OrangeRed at best
        /// bid, Yellow inside the spread, Green above the ask and Red below the bid.
        /// </summary>
        protected StorableColor printAtNewLowBackground = Color.Pink;
        protected StorableColor printAtNewHighBackground = Color.Blue;
        protected StorableColor printAtBestAskForeground = Color.YellowGreen;
        protected StorableColor printAtBestBidForeground = Color.OrangeRed;
        protected StorableColor printInSpreadForeground = Color.Yellow; 
        protected StorableColor printAboveBestAskForeground = Color.Green; 
        protected StorableColor printBelowBestBidForeground = Color.Red; 

        /// <summary>
        /// Each instance builds its own 10-point regular Tahoma Font, stored through an implicit
        /// conversion to StorableFont.
        /// </summary>
        protected StorableFont font = new Font("Tahoma", 10f, FontStyle.Regular);

        /// <summary>
        /// Each instance gets its own DataGridSettingsBackend; the GridSettings setter can replace
        /// it, and no HasValue flag is paired with it.
        /// </summary>
        protected IDataGridSettingsBackend gridSettings = new DataGridSettingsBackend();

        #region Implementation of ITimeSalesControlSettings

        public StorableColor DefaultPrintBackground
        {
            get { return defaultPrintBackground; }
            set { defaultPrintBackground = value; }
        }

        /// <summary>
        /// Like every HasValue property here, this starts false and is not touched by the
        /// DefaultPrintBackground setter.
        /// </summary>
        public bool DefaultPrintBackgroundHasValue { get; set; }

        public StorableColor DefaultBidAskBackground
        {
            get { return defaultBidAskBackground; }
            set { defaultBidAskBackground = value; }
        }

        public bool DefaultBidAskBackgroundHasValue { get; set; }

        public StorableColor IncreasingBidForeground
        {
            get { return increasingBidForeground; }
            set { increasingBidForeground = value; }
        }

        public bool IncreasingBidForegroundHasValue { get; set; }

        public StorableColor IncreasingAskForeground
        {
            get { return increasingAskForeground; }
            set { increasingAskForeground = value; }
        }

        public bool IncreasingAskForegroundHasValue { get; set; }

        public StorableColor DecreasingBidForeground
        {
            get { return decreasingBidForeground; }
            set { decreasingBidForeground = value; }
        }

        public bool DecreasingBidForegroundHasValue { get; set; }

        public StorableColor DecreasingAskForeground
        {
            get { return decreasingAskForeground; }
            set { decreasingAskForeground = value; }
        }

        public bool DecreasingAskForegroundHasValue { get; set; }

        public StorableColor FlatBidAskForeground
        {
            get { return flatBidAskForeground; }
            set { flatBidAskForeground = value; }
        }

        public bool FlatBidAskForegroundHasValue { get; set; }

        public StorableColor PrintAtNewLowBackground
        {
            get { return printAtNewLowBackground; }
            set { printAtNewLowBackground = value; }
        }

        public bool PrintAtNewLowBackgroundHasValue { get; set; }

        public StorableColor PrintAtNewHighBackground
        {
            get { return printAtNewHighBackground; }
            set { printAtNewHighBackground = value; }
        }

        public bool PrintAtNewHighBackgroundHasValue { get; set; }

        public StorableColor PrintAtBestAskForeground
        {
            get { return printAtBestAskForeground; }
            set { printAtBestAskForeground = value; }
        }

        public bool PrintAtBestAskForegroundHasValue { get; set; }

        public StorableColor PrintAtBestBidForeground
        {
            get { return printAtBestBidForeground; }
            set { printAtBestBidForeground = value; }
        }

        public bool PrintAtBestBidForegroundHasValue { get; set; }

        public StorableColor PrintInSpreadForeground
        {
            get { return printInSpreadForeground; }
            set { printInSpreadForeground = value; }
        }

        public bool PrintInSpreadForegroundHasValue { get; set; }

        public StorableColor PrintAboveBestAskForeground
        {
            get { return printAboveBestAskForeground; }
            set { printAboveBestAskForeground = value; }
        }

        public bool PrintAboveBestAskForegroundHasValue { get; set; }

        public StorableColor PrintBelowBestBidForeground
        {
            get { return printBelowBestBidForeground; }
            set { printBelowBestBidForeground = value; }
        }

        public bool PrintBelowBestBidForegroundHasValue { get; set; }

        public StorableFont Font
        {
            get { return font; }
            set { font = value; }
        }

        public bool FontHasValue { get; set; }

        public IDataGridSettingsBackend GridSettings
        {
            get { return gridSettings; }
            set { gridSettings = value; }
        }

        #endregion

        #region Implementation of ITimeSalesControlSettingsBackend

        /// <summary>
        /// There is no initializer, so print size units start at the enum's zero value, unlike
        /// baqSizeUnits below, which starts at Lots.
        /// </summary>
        protected SizeUnits printSizeUnits;

        public SizeUnits PrintSizeUnits
        {
            get { return printSizeUnits; }
            set { printSizeUnits = value; }
        }

        public bool PrintSizeUnitsHasValue { get; set; }

        protected SizeUnits baqSizeUnits = SizeUnits.Lots;

        public SizeUnits BaqSizeUnits
        {
            get { return baqSizeUnits; }
            set { baqSizeUnits = value; }
        }

        public bool BaqSizeUnitsHasValue { get; set; }

        /// <summary>
        /// Both lot display flags default to false.
        /// </summary>
        protected bool showFractionalLots;

        public bool ShowFractionalLots
        {
            get { return showFractionalLots; }
            set { showFractionalLots = value; }
        }

        public bool ShowFractionalLotsHasValue { get; set; }

        protected bool showLotPrice;

        public bool ShowLotPrice
        {
            get { return showLotPrice; }
            set { showLotPrice = value; }
        }

        public bool ShowLotPriceHasValue { get; set; }

        #endregion
    }
}
