/*
 * Dispatches series requests to the first registered provider whose SupportsSettings accepts the
 * settings, trying providers in registration order; duplicates are kept and the earliest match
 * wins. A registered provider may itself be an aggregator, and HasProvider searches such nested
 * aggregators too. When a request comes with a parent, GetSeries either reuses that parent or
 * wraps the parent and this aggregator into a temporary one. The aggregator doing the dispatch is
 * passed down as the parent to the chosen provider. With no matching provider, SupportsSettings
 * returns false, while GetSeries and GetDataProviderParameters throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{
    public class SeriesProviderAggregator : ISeriesProviderAggregator
    {
        private readonly List<ISeriesProvider> providers = new List<ISeriesProvider>();

        public SeriesProviderAggregator()
        {
        }

        /// <summary>
        /// Used only by GetSeries to combine a parent with this aggregator; registering them in
        /// order puts the parent's providers ahead of this one's.
        /// </summary>
        private SeriesProviderAggregator(IEnumerable<ISeriesProvider> innerProviders)
        {
            foreach (ISeriesProvider innerProvider in innerProviders)
            {
                RegisterSeriesProvider(innerProvider);
            }
        }

        public bool SupportsSettings(ISeriesSettings seriesSettings)
        {
            for (var i = 0; i < providers.Count; i++)
            {
                if (providers[i].SupportsSettings(seriesSettings)) return true;
            }
            return false;
        }

        public ISeriesViewModel GetSeries(ISeriesSettings seriesSettings, PanelLayerContext context, ISeriesProvider parent)
        {
            if (parent == null)
            {
                return GetSeries(seriesSettings, context);
            }

            ISeriesProviderAggregator parentAggregator = parent as ISeriesProviderAggregator;

            // Example: with a plain provider P as parent, a new aggregator [P, this] is built and
            // dispatches with itself as parent. If a provider later passes that aggregator back as
            // parent, HasProvider(this) is true and no further wrapper is made.
            return parentAggregator != null && parentAggregator.HasProvider(this)
                ? GetSeriesInternal(seriesSettings, context, parent)
                : new SeriesProviderAggregator(new[] { parent, this }).GetSeries(seriesSettings, context);
        }

        public Common.Data.Generic.Provider.IDataProviderParameters GetDataProviderParameters(ISeriesSettings seriesSettings)
        {
            for (var i = 0; i < providers.Count; i++)
            {
                var provider = providers[i];

                if (provider.SupportsSettings(seriesSettings))
                {
                    return provider.GetDataProviderParameters(seriesSettings);
                }
            }

            throw new InvalidOperationException("Couldn't find the appropriate provider for series settings " + seriesSettings);
        }

        public ISeriesViewModel GetSeries(ISeriesSettings seriesSettings, PanelLayerContext context)
        {
            return GetSeriesInternal(seriesSettings, context, this);
        }

        private ISeriesViewModel GetSeriesInternal(ISeriesSettings seriesSettings, PanelLayerContext context, ISeriesProvider parent)
        {
            for (var i = 0; i < providers.Count; i++)
            {
                var provider = providers[i];

                if (provider.SupportsSettings(seriesSettings))
                {
                    return provider.GetSeries(seriesSettings, context, parent);
                }
            }

            throw new InvalidOperationException("Couldn't find the appropriate provider for series settings " + seriesSettings);
        }

        public void RegisterSeriesProvider(ISeriesProvider seriesProvider)
        {
            providers.Add(seriesProvider);
        }

        public bool HasProvider(ISeriesProvider seriesProvider)
        {
            for (var i = 0; i < providers.Count; i++)
            {
                var provider = providers[i];

                // A direct match by Equals is checked before the provider is searched as a nested
                // aggregator.
                if (seriesProvider.Equals(provider))
                {
                    return true;
                }

                var aggregator = provider as ISeriesProviderAggregator;

                if (aggregator != null && aggregator.HasProvider(seriesProvider))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
