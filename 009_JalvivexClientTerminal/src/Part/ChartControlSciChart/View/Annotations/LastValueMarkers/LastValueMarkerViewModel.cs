/*
 * Exposes a series' last-value marker as a series annotation view model, reading the annotation
 * from the series each time it is requested.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.LastValueMarkers
{
    public class LastValueMarkerViewModel : ISeriesAnnotationViewModel
    {
        private readonly IExtendedSeriesViewModel seriesViewModel;

        public LastValueMarkerViewModel(IExtendedSeriesViewModel seriesViewModel)
        {
            this.seriesViewModel = seriesViewModel;
        }

        public IAnnotation Annotation => seriesViewModel.LastValueMarker;

        public ISeriesViewModel Series => seriesViewModel;

        /// <summary>
        /// Two wrappers over the same series view model compare equal, and GetHashCode uses that
        /// series so equal wrappers hash alike; a null series hashes to 0.
        /// </summary>
        protected bool Equals(LastValueMarkerViewModel other)
        {
            return Equals(seriesViewModel, other.seriesViewModel);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is LastValueMarkerViewModel && Equals((LastValueMarkerViewModel) obj);
        }

        public override int GetHashCode()
        {
            return seriesViewModel?.GetHashCode() ?? 0;
        }
    }
}
