/*
 * Connects a time-and-sales view to a model built over a link data service. The constructor
 * creates the model through its factory and attaches it to the view's view model. Filter changes
 * go into the model, and settings pass straight to the view.
 */
#region using

using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;

#endregion

namespace Jalvivex.ClientTerminal.Part.TimeSalesControl
{
	public class TimeSalesControlPresenter : IDisposablePresenter
	{
		private readonly TimeSalesControlModel model;
		private readonly ITimeSalesControlView view;

		public TimeSalesControlPresenter(ITimeSalesControlView view, ILinkDataService dataService)
		{
			this.view = view;
			model = TimeSalesControlModel.Create(dataService);
			view.ViewModel.Attach(model);
		}

		/// <summary>
		/// Both values are written together, and the model reads them on every live print.
		/// </summary>
		public void OnSizeFilterChanged(bool isUsingFilter, long sizeFilterValue)
		{
			model.UseFilter = isUsingFilter;
			model.SizeFilter = sizeFilterValue;
		}

		public void HandleViewDestroyed()
		{
			view.ViewModel.Dispose();
		}

		#region Settings

		/// <summary>
		/// Forwards the settings to the view.
		/// </summary>
		public void ApplySettings(ITimeSalesControlSettingsFrontend newSettings)
		{
			view.ApplySettings(newSettings);
		}

		#endregion
	}
}
