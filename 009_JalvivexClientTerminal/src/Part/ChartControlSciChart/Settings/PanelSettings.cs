/*
 * Holds one chart panel's settings: its series, annotation collections grouped under string keys,
 * tick spacing on both axes, height and render quality. Each setter stores the new value and then
 * raises a change notification through the base class, so bindings see whole-object replacements.
 * Adding or removing items inside Series or Annotations does not pass through these setters; those
 * edits are reported only by the collections' own events.
 */
namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
	using System.Collections.ObjectModel;
	using Jalvivex.ClientTerminal.Framework.Collections;
	using Jalvivex.ClientTerminal.Framework.Settings.Collection;


	public class PanelSettings : SettingsBindingListMemberBase, IPanelSettings
	{
		#region Protected Variables

		protected ObservableCollection<ISeriesSettings> series = new ObservableCollection<ISeriesSettings>();
		protected ObservableKeyedCollection<string, ObservableCollection<IAnnotationSettings>> annotations = new ObservableKeyedCollection<string, ObservableCollection<IAnnotationSettings>>();
		/// <summary>
		/// Written as 1 * 60, so the default evaluates to 60.
		/// </summary>
		protected double xTickInterval = 1 * 60;
		protected double yTickInterval = 30;
		protected double height = 100;
		/// <summary>
		/// Has no initializer, so it starts at the enum's default value.
		/// </summary>
		protected RenderQuality renderHQ;

		#endregion

		#region Public Properties

		public virtual ObservableCollection<ISeriesSettings> Series
		{
			get => this.series;
			set
			{
				// There is no null or equality check. Assigning null makes the getter return null,
				// and assigning the same instance still raises a notification.
				this.series = value;

				this.NotifyPropertyChanged(() => this.Series);
			}
		}


		public virtual ObservableKeyedCollection<string, ObservableCollection<IAnnotationSettings>> Annotations
		{
			get => this.annotations;
			set
			{
				this.annotations = value;

				this.NotifyPropertyChanged(() => this.Annotations);
			}
		}


		public virtual double XTickInterval
		{
			get => this.xTickInterval;
			set
			{
				this.xTickInterval = value;

				this.NotifyPropertyChanged(() => this.XTickInterval);
			}
		}


		public virtual double YTickInterval
		{
			get => this.yTickInterval;
			set
			{
				this.yTickInterval = value;

				this.NotifyPropertyChanged(() => this.YTickInterval);
			}
		}


		public virtual double Height
		{
			get => this.height;
			set
			{
				this.height = value;

				this.NotifyPropertyChanged(() => this.Height);
			}
		}


		public virtual RenderQuality RenderHQ
		{
			get => this.renderHQ;
			set
			{
				this.renderHQ = value;

				this.NotifyPropertyChanged(() => this.RenderHQ);
			}
		}
		#endregion
	}
}
