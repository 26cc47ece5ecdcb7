/*
 * Connects a SciChart chart view to the series, annotation, symbol, time and tout services it
 * draws from. The constructor stores each dependency, wraps ApplySettings in a settings applier
 * and only then attaches itself to the view. A settings change goes through the applier to
 * ApplySettings, which updates the view and then the view model's settings manager. The zoom
 * commands are forwarded from the chart controls object. ChartInitSvc.Start sets the SciChart
 * runtime license key.
 */
using System.Windows.Input;

using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Users;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings.Mgmt;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated;
using Jalvivex.ClientTerminal.Part.ChartFormSciChart;
using Jalvivex.Common.Time;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart
{
    public class ChartControlPresenter : IChartControlPresenter, ISettingsAware<ChartSettings>, IDisposablePresenter
    {
        private readonly SimpleSettingsApplier<ChartSettings> settingsApplier;
        private readonly ISeriesProvider seriesProvider;
        private readonly IAnnotationProvider annotationProvider;
        private readonly ISciChartView view;
        private readonly IChartControls chartControls;
        private readonly ISymbolsService symbolsService;
        private readonly ITimeService timeService;
        private readonly IToutService toutService;

        public ChartControlPresenter(ISeriesProvider seriesProvider, IAnnotationProvider annotationProvider, ISciChartView view, IChartControls chartControls, ISymbolsService symbolsService, ITimeService timeService, IToutService toutService)
        {
            this.seriesProvider = seriesProvider;
            this.annotationProvider = annotationProvider;
            this.view = view;
            this.chartControls = chartControls;
            this.symbolsService = symbolsService;
            this.timeService = timeService;
            this.toutService = toutService;
            // The applier is built before view.Attach(this), so every field is already set when
            // the view first gets the presenter.
            this.settingsApplier = new SimpleSettingsApplier<ChartSettings>(ApplySettings);

            view.Attach(this);
        }

        /// <summary>
        /// oldSettings is ignored. The view is given the new settings before the settings manager
        /// stores them, so the view has already applied them by the time the manager holds them.
        /// </summary>
        private void ApplySettings(ChartSettings oldSettings, ChartSettings newSettings)
        {
            view.ApplySettings(newSettings);

            SettingsManager.Settings = newSettings;
        }

        /// <summary>
        /// This is looked up through view.ViewModel on each access, so it always follows whichever
        /// view model the view currently holds.
        /// </summary>
        public IChartControlSettingsManager SettingsManager
        {
            get { return view.ViewModel.SettingsManager; }
        }

        public ISciChartView View
        {
            get { return view; }
        }

		public ISymbolsService SymbolsService
		{
			get { return symbolsService; }
		}

		public ISeriesProvider SeriesProvider
        {
            get { return seriesProvider; }
        }

        public IAnnotationProvider AnnotationProvider
        {
	        get { return annotationProvider; }
        }


        /// <summary>
        /// Only the view is disposed here. The injected services are left alone, because the
        /// presenter does not own them.
        /// </summary>
        public void HandleViewDestroyed()
        {
            view.Dispose();
        }

        /// <summary>
        /// The zoom commands are taken from chartControls on each access rather than stored, so a
        /// replaced command there is picked up.
        /// </summary>
        public ICommand ZoomInCommand => chartControls.ZoomInCommand;

        public ICommand ZoomOutCommand => chartControls.ZoomOutCommand;

        public ICommand ResetZoomCommand => chartControls.ResetZoomCommand;

        /// <summary>
        /// The non-generic interface property and the public generic one return the same applier
        /// instance.
        /// </summary>
        ISettingsApplier ISettingsAware.SettingsApplier
        {
            get { return settingsApplier; }
        }

        public ISettingsApplier<ChartSettings> SettingsApplier
        {
            get { return settingsApplier; }
        }

        public ITimeService TimeService
        {
            get { return timeService; }
        }

        public IToutService ToutService
        {
            get { return toutService; }
        }
    }

    public class ChartInitSvc
    {
        public void Start ()
        {
            // SetRuntimeLicenseKey is static on SciChartSurface, so the key applies to the whole
            // process rather than to a single chart.
            SciChart.Charting.Visuals.SciChartSurface.SetRuntimeLicenseKey("<SCICHART_LICENSE_KEY>");
        }
    }
}
