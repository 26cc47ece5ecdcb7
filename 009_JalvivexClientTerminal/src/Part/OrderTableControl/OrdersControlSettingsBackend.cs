/*
 * Holds the orders table's stored settings: one colour for each side and each order state, plus
 * default, background and selection colours, the font and the grid column settings. Every value
 * starts with a default set in its field initializer. Each colour and the font has a paired
 * HasValue flag, which is a separate auto-property. Setting the value does not change the flag.
 * The attribute names OrdersControlSettings as the frontend type that belongs to this backend.
 */
using System.Drawing;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;


namespace Jalvivex.ClientTerminal.Part.OrderTableControl
{
    /// <summary>
    /// Links this backend to the OrdersControlSettings frontend, the type the orders view model
    /// casts its settings to.
    /// </summary>
    [FrontendSettingsType(typeof (OrdersControlSettings))]
    public class OrdersControlSettingsBackend : AbstractSettingsBackend, IOrdersControlSettingsBackend
    {
        #region Fields

        /// <summary>
        /// Each colour field is initialised from a System.Drawing colour, which is assigned
        /// straight into a StorableColor field.
        /// </summary>
        protected StorableColor buySideColor = Color.YellowGreen;

        protected StorableColor shortSideColor = Color.Red;

        protected StorableColor sellSideColor = Color.OrangeRed;

        protected StorableColor acceptedOrderColor = Color.SteelBlue;

        protected StorableColor rejectedOrderColor = Color.OrangeRed;

        protected StorableColor canneledOrderColor = Color.Gray;

        protected StorableColor canneledPartOrderColor = Color.Gold;

        protected StorableColor filledOrderColor = Color.YellowGreen;

        protected StorableColor partiallyFilledOrderColor = Color.YellowGreen;

        protected StorableColor triggeredOrderColor = Color.Blue;

        protected StorableColor defaultColor = Color.White;

        protected StorableColor backgroundColor = Color.Black;

        /// <summary>
        /// The three-argument FromArgb gives an opaque dark grey, with alpha 255 and red, green and
        /// blue all 64.
        /// </summary>
        protected StorableColor selectionColor = Color.FromArgb(64, 64, 64);

        /// <summary>
        /// The default font is Tahoma at 10 points, regular style.
        /// </summary>
        protected StorableFont font = new Font("Tahoma", 10.0f, FontStyle.Regular);

        /// <summary>
        /// Column settings start as a fresh DataGridSettingsBackend for each instance, so two
        /// settings objects never share one.
        /// </summary>
        protected IDataGridSettingsBackend gridSettings = new DataGridSettingsBackend();

        #endregion



        #region Properties
        //Colors
        public StorableColor BuySideColor
        {
            get { return buySideColor; }
            set { buySideColor = value; }
        }
        /// <summary>
        /// This flag is a plain auto-property. Assigning BuySideColor leaves it unchanged, so
        /// whoever stores a value must set the flag as well.
        /// </summary>
        public bool BuySideColorHasValue { get; set; }


        public StorableColor ShortSideColor
        {
            get { return shortSideColor; }
            set { shortSideColor = value; }
        }
        public bool ShortSideColorHasValue { get; set; }


        public StorableColor SellSideColor
        {
            get { return sellSideColor; }
            set { sellSideColor = value; }
        }
        public bool SellSideColorHasValue { get; set; }


        public StorableColor AcceptedOrderColor
        {
            get { return acceptedOrderColor; }
            set { acceptedOrderColor = value; }
        }
        public bool AcceptedOrderColorHasValue { get; set; }


        public StorableColor RejectedOrderColor
        {
            get { return rejectedOrderColor; }
            set { rejectedOrderColor = value; }
        }
        public bool RejectedOrderColorHasValue { get; set; }


        public StorableColor CanneledOrderColor
        {
            get { return canneledOrderColor; }
            set { canneledOrderColor = value; }
        }
        public bool CanneledOrderColorHasValue { get; set; }


        public StorableColor CanneledPartOrderColor
        {
            get { return canneledPartOrderColor; }
            set { canneledPartOrderColor = value; }
        }
        public bool CanneledPartOrderColorHasValue { get; set; }


        public StorableColor FilledOrderColor
        {
            get { return filledOrderColor; }
            set { filledOrderColor = value; }
        }
        public bool FilledOrderColorHasValue { get; set; }


        public StorableColor PartiallyFilledOrderColor
        {
            get { return partiallyFilledOrderColor; }
            set { partiallyFilledOrderColor = value; }
        }
        public bool PartiallyFilledOrderColorHasValue { get; set; }


        public StorableColor TriggeredOrderColor
        {
            get { return triggeredOrderColor; }
            set { triggeredOrderColor = value; }
        }
        public bool TriggeredOrderColorHasValue { get; set; }


        public StorableColor DefaultColor
        {
            get { return defaultColor; }
            set { defaultColor = value; }
        }
        public bool DefaultColorHasValue { get; set; }


        public StorableColor BackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }
        public bool BackgroundColorHasValue { get; set; }


        public StorableColor SelectionColor
        {
            get { return selectionColor; }
            set { selectionColor = value; }
        }
        public bool SelectionColorHasValue { get; set; }

        //Fonts
        public StorableFont Font
        {
            get { return font; }
            set { font = value; }
        }
        public bool FontHasValue { get; set; }


        //Columns
        public IDataGridSettingsBackend GridSettings
        {
            get { return gridSettings; }
            set { gridSettings = value; }
        }
        #endregion
    }
}
