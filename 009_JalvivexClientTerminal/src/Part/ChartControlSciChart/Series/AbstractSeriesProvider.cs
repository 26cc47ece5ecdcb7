/*
 * Provides a base for series providers that registers each instance with the aggregator when it is
 * constructed. A two-argument GetSeries forwards to the abstract overload with a null parent.
 * AssertSettings gives subclasses a checked cast of the settings to their concrete type.
 */
using System;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.Common.Data.Generic.Provider;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{
    public abstract class AbstractSeriesProvider : ISeriesProvider
    {
        /// <summary>
        /// Registration happens in the base constructor, before any derived constructor body runs,
        /// so the aggregator receives an instance whose derived fields are not yet set.
        /// </summary>
        protected AbstractSeriesProvider(ISeriesProviderAggregator aggregator)
        {
            aggregator.RegisterSeriesProvider(this);
        }

        public abstract bool SupportsSettings(ISeriesSettings seriesSettings);

        public abstract ISeriesViewModel GetSeries(ISeriesSettings seriesSettings, PanelLayerContext context, ISeriesProvider parent);

        public virtual ISeriesViewModel GetSeries(ISeriesSettings seriesSettings, PanelLayerContext context)
        {
            return GetSeries(seriesSettings, context, null);
        }

        public abstract IDataProviderParameters GetDataProviderParameters(ISeriesSettings seriesSettings);

        /// <summary>
        /// A null argument throws ArgumentNullException, and a mismatched type throws
        /// InvalidOperationException naming both the expected and the actual type.
        /// </summary>
        protected static TSettings AssertSettings<TSettings>(ISeriesSettings seriesSettings) where TSettings : class
        {
            if (seriesSettings == null) throw new ArgumentNullException("seriesSettings");

            var castedSettings = seriesSettings as TSettings;
            if (castedSettings == null)
            {
                throw new InvalidOperationException(
                    "Only settings of type " + typeof(TSettings).Name +
                    " supported, but instead got " + seriesSettings.GetType().Name);
            }

            return castedSettings;
        }
    } // AbstractSeriesProvider
}
