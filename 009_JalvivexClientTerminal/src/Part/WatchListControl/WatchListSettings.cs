/*
 * Presents watch list settings over a WatchListSettingsBackend and lets them inherit from a
 * parent. Each style property returns the backend value when its HasValue flag is set, otherwise
 * the parent's value, otherwise a fixed default. Each setter writes the backend value and sets its
 * flag. The constructor wraps the backend's grid settings in a rollback proxy and its item list in
 * a collection wrapper. Assigning Parent links the item list and grid settings to the parent's as
 * well, so a property without its own value resolves through a chain of settings objects.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;
using System;
using System.Drawing;
using System.Linq.Expressions;

namespace Jalvivex.ClientTerminal.Part.WatchListControl
{
	[Interceptor(typeof(InpcRollbackInterceptor))]
	public abstract class WatchListSettings : AbstractSettings, IWatchListSettingsFrontend
	{
		/// <summary>
		/// This backend is also passed to the base constructor; every value read and write in this
		/// class goes to it.
		/// </summary>
		private readonly WatchListSettingsBackend backend;
		/// <summary>
		/// Typed copy of base.Parent that only the Parent setter assigns; while it is null, getters
		/// fall back to their fixed defaults.
		/// </summary>
		private IWatchListSettingsFrontend parent;

		public WatchListSettings(WatchListSettingsBackend backend)
			: base(backend)
		{
			this.backend = backend;

			// Grid settings are created only for a DataGridSettingsBackend; for any other backend
			// type, gridSettings stays null.
			if (backend.GridSettings is DataGridSettingsBackend props)
			{
				gridSettings = InpcRollbackProxyCreator.Instance.Create<DataGridSettings>(props);
				// The field is written directly rather than through the GridSettings setter, so
				// the change is announced by hand.
				NotifyPropertyChanged(() => GridSettings);
			}

			// When backend.Items is null, items stays null and is not chained to a parent.
			if (backend.Items != null)
			{
				// The two lambdas give the wrapper read and write access to backend.ItemsHasValue.
				items = new SettingsBindingListCollectionWrapper<WatchListItem>(
					backend.Items,
					() => backend.ItemsHasValue,
					b => backend.ItemsHasValue = b,
					this);
			}
		}

		public override ISettings Parent
		{
			get { return base.Parent; }
			set
			{
				// A null value also fails this test, so clearing the parent throws
				// InvalidOperationException.
				if (!(value is IWatchListSettingsFrontend))
				{
					throw new InvalidOperationException("Parent for " + GetType().Name + " must implement " + typeof(IWatchListSettingsFrontend).Name + " interface.");
				}

				base.Parent = value;
				parent = value as IWatchListSettingsFrontend;

				// The item list (when present) and grid settings are chained to the parent's as
				// well; the grid settings must already be non-null here.
				if (items != null)
				{
					items.Parent = parent.Items;
				}
				GridSettings.Parent = parent.GridSettings;
			}
		}

		private SettingsBindingListCollectionWrapper<WatchListItem> items;

		public virtual ISettingsBindingList<WatchListItem> Items
		{
			get { return items; }
		}

		/// <summary>
		/// Example: FontHasValue is false and the parent's Font is 12pt Arial, so the getter
		/// returns the parent's font. After a font is assigned here, FontHasValue is true and the
		/// parent is no longer consulted.
		/// </summary>
		public virtual StorableFont Font
		{
			get
			{
				if (backend.FontHasValue)
				{
					return backend.Font;
				}
				else if (parent != null)
				{
					return parent.Font;
				}
				// This line is reached only when there is no own value and no parent; each such
				// read builds a new Font.
				return new Font("Tahoma", 10, FontStyle.Regular);
			}
			set
			{
				// Setting the flag is what makes later reads prefer this value over the parent's;
				// nothing in this class clears the flag.
				backend.Font = value;
				backend.FontHasValue = true;
			}
		}

		public virtual StorableColor GridBackgroundColor
		{
			get
			{
				if (backend.GridBackgroundColorHasValue)
				{
					return backend.GridBackgroundColor;
				}
				else if (parent != null)
				{
					return parent.GridBackgroundColor;
				}
				// Each fixed fallback default equals the initial value of the matching backend
				// field.
				return System.Drawing.Color.Gray;
			}
			set
			{
				backend.GridBackgroundColor = value;
				backend.GridBackgroundColorHasValue = true;
			}
		}
		public virtual StorableColor DefaultFontColor
		{
			get
			{
				if (backend.DefaultFontColorHasValue)
				{
					return backend.DefaultFontColor;
				}
				else if (parent != null)
				{
					return parent.DefaultFontColor;
				}
				return System.Drawing.Color.White;
			}
			set
			{
				backend.DefaultFontColor = value;
				backend.DefaultFontColorHasValue = true;
			}
		}
		public virtual StorableColor SelectionBackgroundColor
		{
			get
			{
				if (backend.SelectionBackgroundColorHasValue)
				{
					return backend.SelectionBackgroundColor;
				}
				else if (parent != null)
				{
					return parent.SelectionBackgroundColor;
				}
				return System.Drawing.Color.FromArgb(64, 64, 64);
			}
			set
			{
				backend.SelectionBackgroundColor = value;
				backend.SelectionBackgroundColorHasValue = true;
			}
		}
		public virtual StorableColor BidAskUpColor
		{
			get
			{
				if (backend.BidAskUpColorHasValue)
				{
					return backend.BidAskUpColor;
				}
				else if (parent != null)
				{
					return parent.BidAskUpColor;
				}
				return System.Drawing.Color.Red;
			}
			set
			{
				backend.BidAskUpColor = value;
				backend.BidAskUpColorHasValue = true;
			}
		}
		public virtual StorableColor BidAskDownColor
		{
			get
			{
				if (backend.BidAskDownColorHasValue)
				{
					return backend.BidAskDownColor;
				}
				else if (parent != null)
				{
					return parent.BidAskDownColor;
				}
				return System.Drawing.Color.YellowGreen;
			}
			set
			{
				backend.BidAskDownColor = value;
				backend.BidAskDownColorHasValue = true;
			}
		}
		public virtual StorableColor HighChangedRowBackgroundColor
		{
			get
			{
				if (backend.HighChangedRowBackgroundColorHasValue)
				{
					return backend.HighChangedRowBackgroundColor;
				}
				else if (parent != null)
				{
					return parent.HighChangedRowBackgroundColor;
				}
				return System.Drawing.Color.LightSteelBlue;
			}
			set
			{
				backend.HighChangedRowBackgroundColor = value;
				backend.HighChangedRowBackgroundColorHasValue = true;
			}
		}
		public virtual StorableColor LowChangedRowBackgroundColor
		{
			get
			{
				if (backend.LowChangedRowBackgroundColorHasValue)
				{
					return backend.LowChangedRowBackgroundColor;
				}
				else if (parent != null)
				{
					return parent.LowChangedRowBackgroundColor;
				}
				return System.Drawing.Color.RosyBrown;
			}
			set
			{
				backend.LowChangedRowBackgroundColor = value;
				backend.LowChangedRowBackgroundColorHasValue = true;
			}
		}
		public virtual StorableColor PositiveValueColor
		{
			get
			{
				if (backend.PositiveValueColorHasValue)
				{
					return backend.PositiveValueColor;
				}
				else if (parent != null)
				{
					return parent.PositiveValueColor;
				}
				return System.Drawing.Color.OrangeRed;
			}
			set
			{
				backend.PositiveValueColor = value;
				backend.PositiveValueColorHasValue = true;
			}
		}
		public virtual StorableColor NegativeValueColor
		{
			get
			{
				if (backend.NegativeValueColorHasValue)
				{
					return backend.NegativeValueColor;
				}
				else if (parent != null)
				{
					return parent.NegativeValueColor;
				}
				return System.Drawing.Color.YellowGreen;
			}
			set
			{
				backend.NegativeValueColor = value;
				backend.NegativeValueColorHasValue = true;
			}
		}
		public virtual StorableColor ZeroValueColor
		{
			get
			{
				if (backend.ZeroValueColorHasValue)
				{
					return backend.ZeroValueColor;
				}
				else if (parent != null)
				{
					return parent.ZeroValueColor;
				}
				return System.Drawing.Color.Gray;
			}
			set
			{
				backend.ZeroValueColor = value;
				backend.ZeroValueColorHasValue = true;
			}
		}
		private IDataGridSettingsFrontend gridSettings;

		/// <summary>
		/// Unlike the style properties, GridSettings has no parent or default fallback. It returns
		/// whatever the constructor created or whatever was last assigned here.
		/// </summary>
		public virtual IDataGridSettingsFrontend GridSettings
		{
			get { return gridSettings; }
			set { gridSettings = value; }
		}
	}
}
