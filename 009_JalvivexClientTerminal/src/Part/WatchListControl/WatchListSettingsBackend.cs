/*
 * Stores the raw watch list settings values that WatchListSettings, the declared frontend type,
 * reads and writes. Every style value has a field with an initial value and a separate HasValue
 * flag. The frontend uses the field only when the flag is true; otherwise it falls back to its
 * parent or to its own default. Setting a property here leaves its flag unchanged; only the
 * frontend setters raise it.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using System.Collections.Generic;
using System.Drawing;

namespace Jalvivex.ClientTerminal.Part.WatchListControl
{
	[FrontendSettingsType(typeof(WatchListSettings))]
	public class WatchListSettingsBackend : AbstractSettingsBackend, IWatchListSettingsBackend
	{
		/// <summary>
		/// Null by default; while it is null, the frontend creates no item wrapper and does not
		/// link the items to a parent.
		/// </summary>
		protected List<WatchListItem> items;
		public List<WatchListItem> Items { get { return items; } set { items = value; } }
		/// <summary>
		/// The frontend's item collection wrapper reads and writes this flag through lambdas.
		/// </summary>
		public bool ItemsHasValue { get; set; }

		/// <summary>
		/// While FontHasValue is false, the frontend ignores this initial value and consults its
		/// parent first.
		/// </summary>
		protected StorableFont font = new Font("Tahoma", 10, FontStyle.Regular);

		public StorableFont Font
		{
			get { return font; }
			set { font = value; }
		}

		/// <summary>
		/// Starts false even though font has an initial value, so a fresh backend defers to the
		/// parent.
		/// </summary>
		public bool FontHasValue { get; set; }

		protected StorableColor gridBackgroundColor = Color.Gray;

		public StorableColor GridBackgroundColor
		{
			get { return gridBackgroundColor; }
			set { gridBackgroundColor = value; }

		}

		public bool GridBackgroundColorHasValue { get; set; }

		protected StorableColor defaultFontColor = Color.White;

		public StorableColor DefaultFontColor
		{
			get { return defaultFontColor; }
			set { defaultFontColor = value; }

		}

		public bool DefaultFontColorHasValue { get; set; }

		protected StorableColor selectionBackgroundColor = Color.FromArgb(64, 64, 64);

		public StorableColor SelectionBackgroundColor
		{
			get { return selectionBackgroundColor; }
			set { selectionBackgroundColor = value; }

		}

		public bool SelectionBackgroundColorHasValue { get; set; }

		protected StorableColor bidAskUpColor = Color.Red;

		public StorableColor BidAskUpColor
		{
			get { return bidAskUpColor; }
			set { bidAskUpColor = value; }

		}

		public bool BidAskUpColorHasValue { get; set; }

		protected StorableColor bidAskDownColor = Color.YellowGreen;

		public StorableColor BidAskDownColor
		{
			get { return bidAskDownColor; }
			set { bidAskDownColor = value; }

		}

		public bool BidAskDownColorHasValue { get; set; }

		protected StorableColor highChangedRowBackgroundColor = Color.LightSteelBlue;

		public StorableColor HighChangedRowBackgroundColor
		{
			get { return highChangedRowBackgroundColor; }
			set { highChangedRowBackgroundColor = value; }

		}

		public bool HighChangedRowBackgroundColorHasValue { get; set; }

		protected StorableColor lowChangedRowBackgroundColor = Color.RosyBrown;

		public StorableColor LowChangedRowBackgroundColor
		{
			get { return lowChangedRowBackgroundColor; }
			set { lowChangedRowBackgroundColor = value; }

		}

		public bool LowChangedRowBackgroundColorHasValue { get; set; }

		protected StorableColor positiveValueColor = Color.OrangeRed;

		public StorableColor PositiveValueColor
		{
			get { return positiveValueColor; }
			set { positiveValueColor = value; }

		}

		public bool PositiveValueColorHasValue { get; set; }

		protected StorableColor negativeValueColor = Color.YellowGreen;

		public StorableColor NegativeValueColor
		{
			get { return negativeValueColor; }
			set { negativeValueColor = value; }

		}

		public bool NegativeValueColorHasValue { get; set; }

		protected StorableColor zeroValueColor = Color.Gray;

		public StorableColor ZeroValueColor
		{
			get { return zeroValueColor; }
			set { zeroValueColor = value; }

		}

		public bool ZeroValueColorHasValue { get; set; }

		/// <summary>
		/// Defaults to a DataGridSettingsBackend, the only type for which the frontend builds grid
		/// settings. Any other implementation leaves the frontend's GridSettings null, and the
		/// frontend's Parent setter dereferences it.
		/// </summary>
		protected IDataGridSettingsBackend gridSettings = new DataGridSettingsBackend();

		public IDataGridSettingsBackend GridSettings
		{
			get { return gridSettings; }
			set { gridSettings = value; }
		}
	}
}
