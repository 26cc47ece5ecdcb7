/*
 * Stored state behind the positions frontend settings. Each colour and the font have a value and a
 * separate HasValue flag. The field initialisers use the same defaults as the frontend getters,
 * but the frontend reads a stored value only when its flag is true. The attribute names the
 * frontend type that wraps this backend.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.PositionsControl
{
    /// <summary>
    /// Links this backend to PositionsControlSettings, the frontend that wraps it.
    /// </summary>
    [FrontendSettingsType(typeof(PositionsControlSettings))]
    public class PositionsControlSettingsBackend : AbstractSettingsBackend, IPositionsControlSettingsBackend
    {
        /// <summary>
        /// This initial value is not read while LongSideColorHasValue is false; the frontend then
        /// inherits or uses its own default.
        /// </summary>
        protected StorableColor longSideColor = System.Drawing.Color.SteelBlue;
        public StorableColor LongSideColor
        {
            get { return longSideColor; }
            set { longSideColor = value; }
        }

        /// <summary>
        /// Starts false; the frontend setter sets it, so it tells an explicit choice apart from the
        /// default value.
        /// </summary>
        public bool LongSideColorHasValue { get; set; }

        protected StorableColor shortSideColor = System.Drawing.Color.IndianRed;
        public StorableColor ShortSideColor
        {
            get { return shortSideColor; }
            set { shortSideColor = value; }
        }

        public bool ShortSideColorHasValue { get; set; }

        protected StorableColor flatSideColor = System.Drawing.Color.White;
        public StorableColor FlatSideColor
        {
            get { return flatSideColor; }
            set { flatSideColor = value; }
        }

        public bool FlatSideColorHasValue { get; set; }

        /// <summary>
        /// Opaque colour given as alpha, red, green, blue; the frontend uses the same value as its
        /// fallback.
        /// </summary>
        protected StorableColor positiveFigureColor = System.Drawing.Color.FromArgb(255, 48, 147, 214);
        public StorableColor PositiveFigureColor
        {
            get { return positiveFigureColor; }
            set { positiveFigureColor = value; }
        }

        public bool PositiveFigureColorHasValue { get; set; }

        protected StorableColor negativeFigureColor = System.Drawing.Color.FromArgb(255, 207, 16, 45);
        public StorableColor NegativeFigureColor
        {
            get { return negativeFigureColor; }
            set { negativeFigureColor = value; }
        }

        public bool NegativeFigureColorHasValue { get; set; }

        protected StorableColor zeroFigureColor = System.Drawing.Color.White;
        public StorableColor ZeroFigureColor
        {
            get { return zeroFigureColor; }
            set { zeroFigureColor = value; }
        }

        public bool ZeroFigureColorHasValue { get; set; }

        protected StorableColor defaultColor = System.Drawing.Color.White;
        public StorableColor DefaultColor
        {
            get { return defaultColor; }
            set { defaultColor = value; }
        }

        public bool DefaultColorHasValue { get; set; }

        protected StorableColor backgroundColor = System.Drawing.Color.Black;
        public StorableColor BackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }

        public bool BackgroundColorHasValue { get; set; }

        protected StorableColor selectionColor = System.Drawing.Color.FromArgb(64, 64, 64);
        public StorableColor SelectionColor
        {
            get { return selectionColor; }
            set { selectionColor = value; }
        }

        public bool SelectionColorHasValue { get; set; }
        
        /// <summary>
        /// A Font is assigned to a StorableFont field, which relies on a conversion defined by
        /// StorableFont.
        /// </summary>
        protected StorableFont font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
        public StorableFont Font
        {
            get { return font; }
            set { font = value; }
        }

        /// <summary>
        /// Like the colour flags, it decides whether Font overrides the inherited value.
        /// </summary>
        public bool FontHasValue { get; set; }

        /// <summary>
        /// Starts as the concrete DataGridSettingsBackend, the type the frontend constructor needs
        /// to build its grid settings proxy.
        /// </summary>
        protected IDataGridSettingsBackend gridSettings = new DataGridSettingsBackend();
        public IDataGridSettingsBackend GridSettings
        {
            get { return gridSettings; }
            set { gridSettings = value; }
        }
    }
}
