/*
 * Registers the chart window's presenter, view, model and settings pane, along with the series and
 * annotation providers its charts use. Each provider group is produced by a factory method. The
 * method builds an aggregator, constructs every provider against it and returns it. The result is
 * registered under both the aggregator interface and the provider interface. ChartInitSvc is
 * created and started through its Start method by the startable facility.
 */
using Castle.Facilities.Startable;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Volumes;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Box;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.HorizontalLine;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Line;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.LineArrow;
using Jalvivex.ClientTerminal.Part.ChartFormSciChart;

namespace Jalvivex.ClientTerminal
{
	public partial class TerminalInstaller
	{
		/// <summary>
		/// The chart window with its view, model and settings pane, the series and drawing providers
		/// of its charts, and the renderer's start.
		/// </summary>
		partial void InstallCharts(IWindsorContainer container)
		{
			// Registrations without a lifestyle use Windsor's default singleton, so a single
			// aggregator of each kind serves every resolve of both its interfaces.
			container.Register(
				Component.For<ChartInitSvc>().StartUsingMethod(service => service.Start),
				Component.For<ISeriesProviderAggregator, ISeriesProvider>().UsingFactoryMethod(CreateSeriesProviders),
				Component.For<BarsSeriesProvider>().LifestyleTransient(),
				Component.For<VolumesSeriesProvider>().LifestyleTransient(),
				Component.For<VwapParentSeriesProvider>().LifestyleTransient(),
				Component.For<IndicatorSeriesProvider>().LifestyleTransient(),
				Component.For<IAnnotationProviderAggregator, IAnnotationProvider>().UsingFactoryMethod(CreateAnnotationProviders),
				Component.For<ChartFormPresenter>().LifestyleTransient(),
				Component.For<IChartFormView>().ImplementedBy<ChartFormWpfView>().LifestyleTransient(),
				Component.For<ChartFormModel>().UsingFactoryMethod(() => AutoNotifyPropertyChangedProxyCreator.Instance.Create<ChartFormModel>()).LifestyleTransient(),
				Component.For<ChartFormSettingsInterfaceInstaller>().LifestyleTransient());
		}

		/// <summary>
		/// Each provider adds itself to the aggregator it is built with; indicators also reach their
		/// parents' series through it. Bars, volumes and VWAP parents come first.
		/// </summary>
		private static SeriesProviderAggregator CreateSeriesProviders(IKernel kernel)
		{
			var aggregator = new SeriesProviderAggregator();
			// The same aggregator is passed under two argument names, so any provider constructor
			// parameter named either aggregator or seriesProvider receives it.
			var arguments = Arguments.FromProperties(new { aggregator, seriesProvider = aggregator });
			// The returned providers are discarded. The providers are transient, so these calls
			// create the instances the aggregator is built with.
			kernel.Resolve<BarsSeriesProvider>(arguments);
			kernel.Resolve<VolumesSeriesProvider>(arguments);
			kernel.Resolve<VwapParentSeriesProvider>(arguments);
			// Indicators are resolved last, after the three providers whose series they may need.
			kernel.Resolve<IndicatorSeriesProvider>(arguments);
			return aggregator;
		}

		private static AnnotationProviderAggregator CreateAnnotationProviders()
		{
			// Annotation providers are built with new rather than through the kernel, so the only
			// thing they receive is the aggregator.
			var aggregator = new AnnotationProviderAggregator();
			new BoxAnnotationProvider(aggregator);
			new HorizontalLineAnnotationProvider(aggregator);
			new LineAnnotationProvider(aggregator);
			new LineArrowAnnotationProvider(aggregator);
			return aggregator;
		}
	}
}
