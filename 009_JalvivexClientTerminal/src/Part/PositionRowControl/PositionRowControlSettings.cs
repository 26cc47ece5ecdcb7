/*
 * Splits position-row settings into a backend that stores raw values with a HasValue flag for each
 * option, and a frontend that reads through it. A frontend getter returns the backend value when
 * its flag is set, otherwise the parent's value, otherwise a default: Shares for SizeUnits and
 * false for the two flags. A setter writes the backend value and sets its flag. Grid settings are
 * wrapped in a rollback proxy and chained to the parent's grid settings when Parent is assigned.
 */
using System.Linq.Expressions;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.PositionRowControl
{
	[FrontendSettingsType(typeof(PositionRowControlSettings))]
	public class PositionRowControlSettingsBackend :
		AbstractSettingsBackend, IPositionRowControlSettingsBackend
	{
		/// <summary>
		/// Each backend starts with its own new grid settings backend.
		/// </summary>
		protected CustomControl.Grid.IDataGridSettingsBackend gridSettings = new CustomControl.Grid.DataGridSettingsBackend();
		public CustomControl.Grid.IDataGridSettingsBackend GridSettings
		{
			get
			{
				return gridSettings;
			}
			set
			{
				gridSettings = value;
			}
		}

		protected SizeUnits sizeUnits;
		public SizeUnits SizeUnits
		{
			get	{
				return sizeUnits;
			}	
			set	{
				sizeUnits = value;
			}
		}
		/// <summary>
		/// The flag separates an explicit value from an inherited one, so SizeUnits counts as unset
		/// until something assigns it.
		/// </summary>
		public bool SizeUnitsHasValue { get; set; }

		protected bool showFractionalLots;
		public bool ShowFractionalLots
		{
			get	{
				return showFractionalLots;
			}	
			set	{
				showFractionalLots = value;
			}
		}
		public bool ShowFractionalLotsHasValue { get; set; }

		protected bool showLotPrice;
		public bool ShowLotPrice
		{
			get	{
				return showLotPrice;
			}	
			set	{
				showLotPrice = value;
			}
		}
		public bool ShowLotPriceHasValue { get; set; }
	}

	/// <summary>
	/// The virtual members allow a Castle proxy carrying InpcRollbackInterceptor to intercept them.
	/// </summary>
	[Interceptor(typeof(InpcRollbackInterceptor))]
	public abstract class PositionRowControlSettings:
		AbstractSettings, IPositionRowControlSettingsFrontend
	{
		private readonly PositionRowControlSettingsBackend backend;
		private IPositionRowControlSettingsFrontend parent;

		private CustomControl.Grid.IDataGridSettingsFrontend gridSettings;

		public PositionRowControlSettings(PositionRowControlSettingsBackend backend) : base(backend)
		{
			this.backend = backend;
			// The proxy is only built when the backend holds a DataGridSettingsBackend; otherwise
			// gridSettings stays null.
			var gridSettingsProxy = backend.GridSettings as CustomControl.Grid.DataGridSettingsBackend;

			if (gridSettingsProxy != null)
			{
				gridSettings = InpcRollbackProxyCreator.Instance.Create<CustomControl.Grid.DataGridSettings>(new object[]{gridSettingsProxy});
				NotifyPropertyChanged(()=> GridSettings);
			}
		}

		public override Framework.Settings.ISettings Parent
		{
			get { return base.Parent; }
			set
			{
				// A parent of any other type throws before base.Parent or the local parent field
				// is changed.
				if (!(value is IPositionRowControlSettingsFrontend))
				{
					throw new System.InvalidOperationException("Parent for " + GetType().Name + " must implement IPositionRowControlSettingsFrontend interface.");
				}
				base.Parent = value;
				parent = value as IPositionRowControlSettingsFrontend;
				// The grid settings are linked to the parent's grid settings so that grid values
				// inherit along the same chain.
				GridSettings.Parent = parent.GridSettings;
			}
		}		

		public virtual CustomControl.Grid.IDataGridSettingsFrontend GridSettings
		{
			get	{
				return gridSettings;
			}	
			set	{
				gridSettings = value;
			}
		}

		public virtual SizeUnits SizeUnits
		{
			get
			{
				if (backend.SizeUnitsHasValue)
				{
					return backend.SizeUnits;
				}

				// Example: with no flag set and no parent this returns Shares; with a parent it
				// returns whatever the parent resolves.
				return parent != null ? parent.SizeUnits : SizeUnits.Shares;
			}
			set
			{
				backend.SizeUnits = value;
				backend.SizeUnitsHasValue = true;
			}
		}

		public virtual bool ShowFractionalLots
		{
			get
			{
				if (backend.ShowFractionalLotsHasValue)
				{
					return backend.ShowFractionalLots;
				}

				return parent != null ? parent.ShowFractionalLots : default(bool);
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
				if (backend.ShowLotPriceHasValue)
				{
					return backend.ShowLotPrice;
				}

				// An explicit false with its flag set still overrides a parent's true, because the
				// flag is checked before the parent.
				return parent != null ? parent.ShowLotPrice : default(bool);
			}
			set
			{
				backend.ShowLotPrice = value;
				backend.ShowLotPriceHasValue = true;
			}
		}
	}
}
