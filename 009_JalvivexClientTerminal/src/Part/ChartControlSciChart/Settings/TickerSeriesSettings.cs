/*
 * Adds a Ticker string to the series settings. It follows the same pattern of storing the value
 * and then raising a change notification.
 */
namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
	using System.Diagnostics;

	/// <summary>
	/// The debugger shows the quoted series name followed by the ticker.
	/// </summary>
	[DebuggerDisplay("TickerSeries \"{" + nameof(Name) + "}\" {" + nameof(Ticker) + "}")]
	public class TickerSeriesSettings : SeriesSettings, ITickerSeriesSettings
	{
		#region Protected Variables

		protected string ticker;
		#endregion

		#region Public Properties

		public virtual string Ticker
		{
			get => this.ticker;
			set
			{
				this.ticker = value;

				this.NotifyPropertyChanged(() => this.Ticker);
			}
		}
		#endregion
	}
}
