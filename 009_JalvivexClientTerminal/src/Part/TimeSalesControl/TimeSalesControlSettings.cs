/*
 * Holds layered settings for the time-and-sales control. Each value getter returns the backend's
 * own value when its HasValue flag is set, otherwise the parent's value, otherwise a built-in
 * default. Each setter stores the value and sets that flag. Assigning a parent requires the same
 * kind of settings and links this object's grid settings to the parent's grid settings, so the
 * grid chain follows the outer chain.
 */
#region using

using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Castle.Core;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Config.Reader.Impl.Inpc;

#endregion

namespace Jalvivex.ClientTerminal.Part.TimeSalesControl
{
	[Interceptor(typeof(InpcRollbackInterceptor))]
	public abstract class TimeSalesControlSettings : AbstractSettings, ITimeSalesControlSettingsFrontend
	{
		/// <summary>
		/// Holds the stored values and their HasValue flags, and is also passed to the base class.
		/// </summary>
		private readonly TimeSalesControlSettingsBackend backend;

		/// <summary>
		/// Typed copy of the base Parent, kept so the getters can read the parent's values without
		/// casting; null until a parent is assigned.
		/// </summary>
		private ITimeSalesControlSettingsFrontend parent;
		private IDataGridSettingsFrontend gridSettings;

		public TimeSalesControlSettings(TimeSalesControlSettingsBackend backend) : base(backend)
		{
			this.backend = backend;

			// Grid settings are wrapped only when the backend holds a DataGridSettingsBackend;
			// otherwise the field stays null until the GridSettings setter assigns one.
			if (backend.GridSettings is DataGridSettingsBackend gridSettingsBackend)
			{
				gridSettings = InpcRollbackProxyCreator.Instance.Create<DataGridSettings>(gridSettingsBackend);
				NotifyPropertyChanged(() => GridSettings);
			}
		}

		public override ISettings Parent
		{
			get => base.Parent;
			set
			{
				// A null value also fails this test, so the parent cannot be cleared, and because
				// the check runs before any assignment a rejected value leaves the previous parent
				// in place.
				if (!(value is ITimeSalesControlSettingsFrontend))
					throw new InvalidOperationException(
						"Parent for " + GetType().Name + " must implement ITimeSalesControlSettingsFrontend interface.");

				base.Parent = value;

				parent = value as ITimeSalesControlSettingsFrontend;

				// Uses the typed parent stored just above, so it has to come after that
				// assignment.
				GridSettings.Parent = parent.GridSettings;
			}
		}

		public virtual StorableColor DefaultPrintBackground
		{
			get
			{
				// With no stored value and no parent this yields the built-in colour; once a
				// parent is assigned its value is used instead, until a value is set here.
				if (backend.DefaultPrintBackgroundHasValue) return backend.DefaultPrintBackground;
				if (parent != null) return parent.DefaultPrintBackground;
				// Color is returned where StorableColor is declared, which compiles only through a
				// conversion from Color; the same holds for every colour default below.
				return Color.FromArgb(14, 14, 14);
			}
			set
			{
				// Setting a value equal to the parent's still sets the flag, so later changes to
				// the parent no longer show through here.
				backend.DefaultPrintBackground = value;
				backend.DefaultPrintBackgroundHasValue = true;
			}
		}

		public virtual StorableColor DefaultBidAskBackground
		{
			get
			{
				if (backend.DefaultBidAskBackgroundHasValue) return backend.DefaultBidAskBackground;
				if (parent != null) return parent.DefaultBidAskBackground;
				return Color.Black;
			}
			set
			{
				backend.DefaultBidAskBackground = value;
				backend.DefaultBidAskBackgroundHasValue = true;
			}
		}

		public virtual StorableColor IncreasingBidForeground
		{
			get
			{
				if (backend.IncreasingBidForegroundHasValue) return backend.IncreasingBidForeground;
				if (parent != null) return parent.IncreasingBidForeground;
				// Increasing and decreasing defaults are mirrored: an increasing bid and a
				// decreasing ask both default to YellowGreen, and the opposite pair defaults to
				// OrangeRed.
				return Color.YellowGreen;
			}
			set
			{
				backend.IncreasingBidForeground = value;
				backend.IncreasingBidForegroundHasValue = true;
			}
		}

		public virtual StorableColor IncreasingAskForeground
		{
			get
			{
				if (backend.IncreasingAskForegroundHasValue) return backend.IncreasingAskForeground;
				if (parent != null) return parent.IncreasingAskForeground;
				return Color.OrangeRed;
			}
			set
			{
				backend.IncreasingAskForeground = value;
				backend.IncreasingAskForegroundHasValue = true;
			}
		}

		public virtual StorableColor DecreasingBidForeground
		{
			get
			{
				if (backend.DecreasingBidForegroundHasValue) return backend.DecreasingBidForeground;
				if (parent != null) return parent.DecreasingBidForeground;
				return Color.OrangeRed;
			}
			set
			{
				backend.DecreasingBidForeground = value;
				backend.DecreasingBidForegroundHasValue = true;
			}
		}

		public virtual StorableColor DecreasingAskForeground
		{
			get
			{
				if (backend.DecreasingAskForegroundHasValue) return backend.DecreasingAskForeground;
				if (parent != null) return parent.DecreasingAskForeground;
				return Color.YellowGreen;
			}
			set
			{
				backend.DecreasingAskForeground = value;
				backend.DecreasingAskForegroundHasValue = true;
			}
		}

		public virtual StorableColor FlatBidAskForeground
		{
			get
			{
				if (backend.FlatBidAskForegroundHasValue) return backend.FlatBidAskForeground;
				if (parent != null) return parent.FlatBidAskForeground;
				return Color.White;
			}
			set
			{
				backend.FlatBidAskForeground = value;
				backend.FlatBidAskForegroundHasValue = true;
			}
		}

		public virtual StorableColor PrintAtNewLowBackground
		{
			get
			{
				if (backend.PrintAtNewLowBackgroundHasValue) return backend.PrintAtNewLowBackground;
				if (parent != null) return parent.PrintAtNewLowBackground;
				return Color.Pink;
			}
			set
			{
				backend.PrintAtNewLowBackground = value;
				backend.PrintAtNewLowBackgroundHasValue = true;
			}
		}

		public virtual StorableColor PrintAtNewHighBackground
		{
			get
			{
				if (backend.PrintAtNewHighBackgroundHasValue) return backend.PrintAtNewHighBackground;
				if (parent != null) return parent.PrintAtNewHighBackground;
				return Color.Blue;
			}
			set
			{
				backend.PrintAtNewHighBackground = value;
				backend.PrintAtNewHighBackgroundHasValue = true;
			}
		}

		public virtual StorableColor PrintAtBestAskForeground
		{
			get
			{
				if (backend.PrintAtBestAskForegroundHasValue) return backend.PrintAtBestAskForeground;
				if (parent != null) return parent.PrintAtBestAskForeground;
				return Color.YellowGreen;
			}
			set
			{
				backend.PrintAtBestAskForeground = value;
				backend.PrintAtBestAskForegroundHasValue = true;
			}
		}

		public virtual StorableColor PrintAtBestBidForeground
		{
			get
			{
				if (backend.PrintAtBestBidForegroundHasValue) return backend.PrintAtBestBidForeground;
				if (parent != null) return parent.PrintAtBestBidForeground;
				return Color.OrangeRed;
			}
			set
			{
				backend.PrintAtBestBidForeground = value;
				backend.PrintAtBestBidForegroundHasValue = true;
			}
		}

		public virtual StorableColor PrintInSpreadForeground
		{
			get
			{
				if (backend.PrintInSpreadForegroundHasValue) return backend.PrintInSpreadForeground;
				if (parent != null) return parent.PrintInSpreadForeground;
				return Color.Yellow;
			}
			set
			{
				backend.PrintInSpreadForeground = value;
				backend.PrintInSpreadForegroundHasValue = true;
			}
		}

		public virtual StorableColor PrintAboveBestAskForeground
		{
			get
			{
				if (backend.PrintAboveBestAskForegroundHasValue) return backend.PrintAboveBestAskForeground;
				if (parent != null) return parent.PrintAboveBestAskForeground;
				return Color.Green;
			}
			set
			{
				backend.PrintAboveBestAskForeground = value;
				backend.PrintAboveBestAskForegroundHasValue = true;
			}
		}

		public virtual StorableColor PrintBelowBestBidForeground
		{
			get
			{
				if (backend.PrintBelowBestBidForegroundHasValue) return backend.PrintBelowBestBidForeground;
				if (parent != null) return parent.PrintBelowBestBidForeground;
				return Color.Red;
			}
			set
			{
				backend.PrintBelowBestBidForeground = value;
				backend.PrintBelowBestBidForegroundHasValue = true;
			}
		}

		public virtual StorableFont Font
		{
			get
			{
				if (backend.FontHasValue) return backend.Font;
				if (parent != null) return parent.Font;
				// Without a stored value or a parent, every read creates a new Font object.
				return new System.Drawing.Font("Tahoma", 10f, System.Drawing.FontStyle.Regular);
			}
			set
			{
				backend.Font = value;
				backend.FontHasValue = true;
			}
		}

		/// <summary>
		/// Unlike the other values, this has no backend flag or parent fallback; it returns
		/// whatever object the constructor or a caller last put in the field.
		/// </summary>
		public virtual IDataGridSettingsFrontend GridSettings
		{
			get => gridSettings;
			set => gridSettings = value;
		}

		public virtual SizeUnits PrintSizeUnits
		{
			get
			{
				if (backend.PrintSizeUnitsHasValue) return backend.PrintSizeUnits;
				if (parent != null) return parent.PrintSizeUnits;
				// Print sizes default to Shares, while bid/ask sizes below default to Lots.
				return SizeUnits.Shares;
			}
			set
			{
				backend.PrintSizeUnits = value;
				backend.PrintSizeUnitsHasValue = true;
			}
		}

		public virtual SizeUnits BaqSizeUnits
		{
			get
			{
				if (backend.BaqSizeUnitsHasValue) return backend.BaqSizeUnits;
				if (parent != null) return parent.BaqSizeUnits;
				return SizeUnits.Lots;
			}
			set
			{
				backend.BaqSizeUnits = value;
				backend.BaqSizeUnitsHasValue = true;
			}
		}

		public virtual bool ShowFractionalLots
		{
			get
			{
				if (backend.ShowFractionalLotsHasValue) return backend.ShowFractionalLots;
				// With no stored value the result is the parent's value, or false when there is no
				// parent.
				return parent != null && parent.ShowFractionalLots;
			}
			set
			{
				backend.ShowFractionalLots = value;
				backend.ShowFractionalLotsHasValue = true;
			}
		}

		public virtual bool ShowLotPrice
		{
			get
			{
				if (backend.ShowLotPriceHasValue) return backend.ShowLotPrice;
				// Uses the same fallback as ShowFractionalLots: false when there is neither a
				// stored value nor a parent.
				return parent != null && parent.ShowLotPrice;
			}
			set
			{
				backend.ShowLotPrice = value;
				backend.ShowLotPriceHasValue = true;
			}
		}
	}
}
