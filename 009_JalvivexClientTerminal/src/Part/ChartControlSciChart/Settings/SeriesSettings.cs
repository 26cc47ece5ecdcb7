namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
	using System.Diagnostics;
	using Jalvivex.ClientTerminal.Framework.Settings.Collection;
	using Jalvivex.ClientTerminal.Framework.Settings.Library;

	/// <summary>
	/// The debugger shows a series named Price as: Series "Price".
	/// </summary>
	[DebuggerDisplay("Series \"{" + nameof(Name) + "}\"")]
	public class SeriesSettings : SettingsBindingListMemberBase, ISeriesSettings
	{
		#region Protected Variables

		protected string name;
		protected bool isMain;
		protected bool antiAliasing;
		protected bool isVisible = true;
		protected bool isSelected;
		/// <summary>
		/// The three-argument FromArgb makes the colour fully opaque (alpha 255). The assignment
		/// relies on a conversion from System.Drawing.Color to StorableColor.
		/// </summary>
		protected StorableColor lineColor = System.Drawing.Color.FromArgb(29, 136, 188);
		protected double lineThickness = 1.0;
		/// <summary>
		/// This fill uses the same RGB as the default line at alpha 160 of 255, which is about 63%
		/// opaque.
		/// </summary>
		protected StorableColor fillColor = System.Drawing.Color.FromArgb(160, 29, 136, 188);
		protected bool isColorUnifiedWithBars;

		#endregion

		#region Public Properties

		public virtual string Name
		{
			get => this.name;
			set
			{
				// The name is not validated, so null, empty or duplicate names across series are
				// all accepted.
				this.name = value;

				this.NotifyPropertyChanged(() => this.Name);
			}
		}


		public virtual bool IsMain
		{
			get => this.isMain;
			set
			{
				// Nothing here keeps IsMain exclusive: setting it on one series does not clear it
				// on any other.
				this.isMain = value;

				this.NotifyPropertyChanged(() => this.IsMain);
			}
		}


		public virtual bool AntiAliasing
		{
			get => this.antiAliasing;
			set
			{
				this.antiAliasing = value;

				this.NotifyPropertyChanged(() => this.AntiAliasing);
			}
		}


		public virtual bool IsVisible
		{
			get => this.isVisible;
			set
			{
				this.isVisible = value;

				this.NotifyPropertyChanged(() => this.IsVisible);
			}
		}


		public virtual bool IsSelected
		{
			get => this.isSelected;
			set
			{
				this.isSelected = value;

				this.NotifyPropertyChanged(() => this.IsSelected);
			}
		}
		

		public virtual StorableColor LineColor
		{
			get => this.lineColor;
			set
			{
				this.lineColor = value;

				this.NotifyPropertyChanged(() => this.LineColor);
			}
		}


		public virtual double LineThickness
		{
			get => this.lineThickness;
			set
			{
				this.lineThickness = value;

				this.NotifyPropertyChanged(() => this.LineThickness);
			}
		}


		public virtual StorableColor FillColor
		{
			get => this.fillColor;
			set
			{
				this.fillColor = value;

				this.NotifyPropertyChanged(() => this.FillColor);
			}
		}


		public virtual bool IsColorUnifiedWithBars
		{
			get => this.isColorUnifiedWithBars;
			set
			{
				this.isColorUnifiedWithBars = value;

				this.NotifyPropertyChanged(() => this.IsColorUnifiedWithBars);
			}
		}
		#endregion
	}
}
